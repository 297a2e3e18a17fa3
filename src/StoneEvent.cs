/*
 * Holds a pile of stones frozen as triggers until an object tagged Tools enters from the left,
 * then drops them onto _FloorCo under physics. Stones leaving this trigger are counted. The third
 * one launches the prop through _InitProp, and after all have left, the next Tools exit disables
 * the floor and this collider. Rest returns every stone to its recorded pose and state and spawns
 * a new prop.
 */
using UnityEngine;

public class StoneEvent : MonoBehaviour 
{
	public Collider2D	_FloorCo;
	public InitProp		_InitProp;
	public GameObject[]	_Stones;
	
	[HideInInspector]
	public bool			_Rest;
	
	private Collider2D		m_Collider;
	private Collider2D[]	m_StoneCos;
	private Vector3[]		m_RestPos;
	private Quaternion[]	m_RestRot;
	private SpriteRenderer[]m_StoneSp;
	private int				m_ColliderLayer;
	private int 			m_DefaultSortingOrder;
	private int				m_StoneNum;
	private bool			m_isEnter;

	private void Start()
	{
		m_StoneCos 	= new Collider2D[_Stones.Length];
		m_RestPos	= new Vector3[_Stones.Length];
		m_RestRot	= new Quaternion[_Stones.Length];
		m_StoneSp 	= new SpriteRenderer[_Stones.Length];
		
		m_Collider = GetComponent<Collider2D>();
		
		_FloorCo.enabled = false;
		
		// Layer and sorting order are read from the first stone and Rest applies them to all
		// stones, so _Stones must not be empty.
		m_ColliderLayer = _Stones[0].layer;

		for (int i = 0 ; i < _Stones.Length ; i ++)
		{
			m_StoneCos[i] = _Stones[i].GetComponent<Collider2D>();
			m_StoneSp[i]  = _Stones[i].GetComponent<SpriteRenderer>();
			
			m_StoneCos[i].isTrigger = true;
			_Stones[i].rigidbody2D.isKinematic = true;
				
			m_RestPos[i] = _Stones[i].transform.localPosition;
			m_RestRot[i] = _Stones[i].transform.localRotation;	
		}
			
		m_DefaultSortingOrder = m_StoneSp[0].sortingOrder;
		
		Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
		{
			if(other.tag == "Tools"){
				
				// Only a tool left of this object's position releases the stones; a tool on the
				// right just turns the floor off.
				if(other.transform.position.x < transform.position.x)
				{
					AudioEvent();
					_FloorCo.enabled  = true;
					m_isEnter = true;
				
					for (int i = 0 ; i < _Stones.Length ; i ++)
					{
						_Stones[i].rigidbody2D.isKinematic = false;
						m_StoneCos[i].isTrigger    = false;		
					}
				}
				else{
					_FloorCo.enabled  = false;
				}
			}		
		};
		
		Collider2DEvent.Get(gameObject).Event_TriggerExit2D += delegate(GameObject go, Collider2D other)
		{
			if(other.tag == "Stone" && m_isEnter)
			{
				// Falling stones get gravity scale 2.5 until Rest sets it back to 1. The prop is
				// shown exactly when the count reaches 3.
				m_StoneNum ++;
				other.rigidbody2D.gravityScale = 2.5f;
				
				if(m_StoneNum == 3)
				{
					_InitProp.ShowProp();
				}
			}
			
			// Disabling this collider ends all trigger events here until Rest turns it back on.
			if(other.tag == "Tools" && m_isEnter && m_StoneNum >= _Stones.Length)
			{
				_FloorCo.enabled = false;
				m_Collider.enabled 		= false;
				m_isEnter			= false;
				m_StoneNum 		= 0;
			}
		};	
	}
	
	public void Rest()
	{
		_FloorCo.enabled = false;
		m_Collider.enabled 		= true;
		
		m_StoneNum 		= 0;
		_InitProp.RandomInitProp();
		
		for (int i = 0 ; i < _Stones.Length ; i ++)
		{
			m_StoneCos[i].isTrigger    = true;
			_Stones[i].rigidbody2D.isKinematic = true;
			
			_Stones[i].transform.localPosition = m_RestPos[i];
			_Stones[i].transform.localRotation = m_RestRot[i];
			
			_Stones[i].rigidbody2D.gravityScale = 1;
			
			_Stones[i].layer = m_ColliderLayer;
			m_StoneSp[i].sortingOrder = m_DefaultSortingOrder;
		}
	}
	
	private void AudioEvent()
	{
		int i = Random.Range(0, 3);
		
		if(i == 0)
			App.MgrAudio.Play("drag_rocks_3", false, 1, 1);
		else if(i == 1)
			App.MgrAudio.Play("drag_rocks_2", false, 1, 1);
		else if(i == 2)
			App.MgrAudio.Play("drag_rocks_1", false, 1, 1);	
	}
}
