/*
 * Spawns waves of props under this object, one array per wave, and spawns the next wave once fewer
 * than two children remain. Each prop is thrown upward with its collider off for 1 s. Start spawns
 * the _Items01 wave and sets m_Index to 1.
 */
using UnityEngine;

public class InitWaterProp : MonoBehaviour 
{

	public GameObject[] _Items01;
	public GameObject[] _Items02;
	public GameObject[] _Items03;

	private LoadCar m_LoadCar;
	private int m_Index = 0;
	private bool m_Init = true;
	private Transform m_Transform;

	void Awake()
	{
		m_LoadCar = GameObject.FindGameObjectWithTag("LoadCar").GetComponent<LoadCar>();

		m_Transform = this.transform;

	}


	// Use this for initialization
	void Start () {

		for(int i = 0 ; i < _Items01.Length ; i++)
		{
			GameObject go = Instantiate(_Items01[i]) as GameObject;
			go.transform.parent = this.transform;
			// The local x is 5i - 5, so three items sit at -5, 0 and 5.
			go.transform.localPosition = new Vector3(5 * i - 5 ,0,0);
			Collider2D m_Co = go.GetComponent<Collider2D>();
			m_Co.enabled = false;
			PropPutUp temp = go.GetComponent<PropPutUp>();
			temp._LoadCar = m_LoadCar;
			go.rigidbody2D.AddForce(Vector2.up * 550);
			// These are set inside the loop, so with an empty array m_Index and m_Init stay
			// unchanged.
			m_Index = 1;
			m_Init = true;

			App.MgrTool.YieldMethod(1,()=>{m_Co.enabled = true;});
		}
	}

	void Update()
	{
		if(m_Transform.childCount < 2 && m_Init)
		{
			// m_Init is cleared before spawning, so one drop below two children spawns one wave.
			// InstanceProp sets it again only if its array is not empty.
			m_Init = false;
			InstanceProp();
		}
	}

	void InstanceProp()
	{
		switch (m_Index) {
		case 0:
			for(int i = 0 ; i < _Items01.Length ; i++)
			{
				GameObject go = Instantiate(_Items01[i]) as GameObject;
				go.transform.parent = this.transform;
				go.transform.localPosition = new Vector3(5 * i - 5 ,0,0);
				Collider2D m_Co = go.GetComponent<Collider2D>();
				m_Co.enabled = false;
				PropPutUp temp = go.GetComponent<PropPutUp>();
				temp._LoadCar = m_LoadCar;
				go.rigidbody2D.AddForce(Vector2.up * 550);
				m_Index = 1;
				m_Init = true;

				App.MgrTool.YieldMethod(1,()=>{m_Co.enabled = true;});
			}
			break;
		case 1:
			for(int i = 0 ; i < _Items02.Length ; i++)
			{
				GameObject go = Instantiate(_Items02[i]) as GameObject;
				go.transform.parent = this.transform;
				go.transform.localPosition = new Vector3(5 * i - 5 ,0,0);
				Collider2D m_Co = go.GetComponent<Collider2D>();
				m_Co.enabled = false;
				PropPutUp temp = go.GetComponent<PropPutUp>();
				temp._LoadCar = m_LoadCar;
				go.rigidbody2D.AddForce(Vector2.up * 550);
				m_Index = 2;
				m_Init = true;

				App.MgrTool.YieldMethod(1,()=>{m_Co.enabled = true;});
			}
			break;
		case 2:
			for(int i = 0 ; i < _Items03.Length ; i++)
			{
				GameObject go = Instantiate(_Items03[i]) as GameObject;
				go.transform.parent = this.transform;
				go.transform.localPosition = new Vector3(5 * i - 5 ,0,0);
				Collider2D m_Co = go.GetComponent<Collider2D>();
				m_Co.enabled = false;
				PropPutUp temp = go.GetComponent<PropPutUp>();
				temp._LoadCar = m_LoadCar;
				go.rigidbody2D.AddForce(Vector2.up * 550);
				// After the _Items03 wave, m_Index is 3, which matches no case, so later calls
				// spawn nothing.
				m_Index = 3;
				m_Init = true;

				App.MgrTool.YieldMethod(1,()=>{m_Co.enabled = true;});
			}
			break;
		}
	}
}
