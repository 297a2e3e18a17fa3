/*
 * Spawns one random prop prefab as a child of this object, launches it upward on ShowProp, and
 * marks it Active for picking once it lands on _PropFloor.
 */
using UnityEngine;
using System.Collections;

public class InitProp : MonoBehaviour 
{
	public GameObject[]	_Props;
	public GameObject	_PropFloor;
	
	private GameObject	m_Prop;
	private SpriteRenderer m_PropSp;
	private PickUpProps m_PickUpProps;
	private float		m_Force = 5;
	
	private void Start()
	{
		RandomInitProp();
		
		Collider2DEvent.Get(_PropFloor).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
		{
			if(other.tag == "Prop"){
				other.rigidbody2D.isKinematic = true;
				m_PickUpProps.m_PropState = PickUpProps.PropState.Active;
			}
		};	
	}
	
	public void RandomInitProp()
	{
		// A prop that is still Idle or already thrown stays; only a landed, unclaimed prop is
		// destroyed before the respawn.
		if(m_Prop && m_PickUpProps.m_PropState == PickUpProps.PropState.Active)
			Destroy(m_Prop);
		
		int i = Random.Range(0, _Props.Length);
		
		m_Prop 			= Instantiate(_Props[i]) as GameObject;
		m_PickUpProps 	= m_Prop.GetComponent<PickUpProps>();
		m_PropSp 		= m_PickUpProps._Prop.GetComponent<SpriteRenderer>();
		m_Prop.transform.parent	   = transform;
		m_Prop.transform.localPosition = new Vector3(0,0,0);
		
		m_PickUpProps.m_PropState = PickUpProps.PropState.Idle;
	}
	
	public void ShowProp()
	{
		App.MgrAudio.MultPlay("dino_jump", 1, 1);
		
		m_Prop.rigidbody2D.isKinematic = false;
		// m_Force 5 times 100 gives a single upward force of 500.
		m_Prop.rigidbody2D.AddForce(Vector2.up * m_Force * 100);
		StartCoroutine(IE_PropLoading());
	}	
	
	private IEnumerator IE_PropLoading()
	{
		yield return new WaitForSeconds(1f);
		// Raised one second after the launch; PickUpProps sets it back to 35 when its throw phase
		// ends.
		m_PropSp.sortingOrder = 160;
	}
}
