/*
 * Moves the object along local x at 1 unit per second, first heading toward -20, and reverses it
 * past -20 and past 20. At each turn its x scale is set to -1 or 1 to mirror it.
 */
using UnityEngine;

public class DackEvent : MonoBehaviour {

	public GameObject[] _Dacks;
	private Transform m_Transform;
	private float m_Speed = 1;
	private int m_Dir = 1;

	// Use this for initialization
	void Start () {
		m_Transform = this.transform;
	}
	
	// Update is called once per frame
	void Update () {
		m_Transform.Translate(Vector3 .left * Time.deltaTime * m_Speed * m_Dir);

		if(m_Transform.localPosition.x < -20){
			m_Dir = -1;
			m_Transform.localScale = new Vector3(-1,1,1);
		}
			
		if(m_Transform.localPosition.x > 20){
			m_Dir = 1;
			for(int i = 0 ; i < _Dacks.Length ; i++){
				m_Transform.localScale = new Vector3(1,1,1);
			}
		}
	}
}
