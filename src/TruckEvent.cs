/*
 * Controls the truck. It settles under physics, freezes after 0.8 seconds, and plays random idle
 * animations while idle and visible. When _StartMove is set, FixedUpdate makes it dynamic and
 * drives the wheels until it enters _EndPos. There it freezes and sets _CanRest, and Rest then
 * returns it to its starting pose.
 */
using UnityEngine;
using System.Collections;

public class TruckEvent : MonoBehaviour 
{
	public enum StegosaurusState
	{
		Idle 		= 0,
		Drive 		= 1,
	}

	private StegosaurusState 		m_State;
	public StegosaurusState 		_State
	{
		get 			{ return m_State; }
		set	
		{
			// Only a real change does anything. FixedUpdate assigns Drive every step, and this
			// check keeps the driving animation from restarting each time.
			if(value != m_State) 
			{
				switch (value) 
				{
				case StegosaurusState.Idle:   		
					break;
				case StegosaurusState.Drive:  		
					_StegosaurusAni.Play ("Stegosaurus_Driving");		
					break;
				}
				m_State = value;
			}
		}
	}
	
	public GameObject[]		_TruckWheels;
	public GameObject		_EndPos;
	public Animator			_StegosaurusAni;
	
	public float			_Speed = 5;
	public float			_LimitSpeed = 5;
	[HideInInspector]
	public bool				_StartMove;
	[HideInInspector]
	public bool				_CanRest;
	
	private Transform		m_Transform;
	private Vector3			m_RestPos;
	private Quaternion		m_RestRot;
	
	private void Start()
	{
		m_Transform = transform;
		// The rest pose is captured at Start, before the truck settles and IE_Handbrake freezes
		// it.
		m_RestPos = m_Transform.localPosition;
		m_RestRot = m_Transform.localRotation;
		
		StartCoroutine(IE_Handbrake());
		
		_State = StegosaurusState.Idle;
		
		App.MgrTool.RandomMethod(gameObject, delegate()
		{
			// One of five idle animations is picked uniformly, only while the truck is idle and on
			// screen.
			if(_State == StegosaurusState.Idle && _StegosaurusAni.gameObject.renderer.isVisible == true)
			{
				int i = Random.Range(0, 5);
				
				if(i == 0){
					_StegosaurusAni.Play ("Stegosaurus_Yawning");
				}	
				else if(i == 1)
				{					
					_StegosaurusAni.Play ("Stegosaurus_Sleep");
				}
				else if(i == 2)
				{					
					_StegosaurusAni.Play ("Stegosaurus_Smile");
				}
				else if(i == 3)
				{					
					_StegosaurusAni.Play ("Stegosaurus_Happy");
				}
				else if(i == 4)
				{					
					_StegosaurusAni.Play ("Stegosaurus_BlinkEye");
				}
			}
		}, 3f, 8f);
		
		Collider2DEvent.Get(_EndPos).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
		{
			// Only an active drive ends here, so an entry while parked is ignored.
			if(other.tag == "Truck" && _StartMove)
			{
				_StartMove	= false;
				m_Transform.rigidbody2D.isKinematic = true;
				_CanRest	= true;
				_StegosaurusAni.Play("Idle");
			}
		};

		//	Collider2D
		Collider2DEvent.Get(gameObject).Event_ColliderEnter2D += delegate(GameObject go, Collision2D other)
		{			
			// Stone impact sounds play only while parked, not while driving or waiting for a
			// reset.
			if(other.transform.CompareTag("Stone") && !_CanRest && !_StartMove)
			{
				int i = Random.Range(0, 2);
				
				if(i == 0)
					App.MgrAudio.Play("rocks_down_1", false, 1, 1);
				else if(i == 1)
					App.MgrAudio.Play("rocks_down_2", false, 1, 1);
			}
		};
	}
	
	private IEnumerator IE_Handbrake()
	{
		yield return new WaitForSeconds(0.8f);
		m_Transform.rigidbody2D.isKinematic = true;		
	}
	
	private void FixedUpdate()
	{		
		if(_StartMove)
		{
			_State = StegosaurusState.Drive;
			
			// Made dynamic every step while driving, because Start, Rest and the end point all
			// freeze it.
			m_Transform.rigidbody2D.isKinematic = false;
			
			if(m_Transform.rigidbody2D.velocity.x > - _LimitSpeed)
			{
				if(m_Transform.rigidbody2D.velocity.x < _LimitSpeed)
				{
					for(int i = 0 ; i < _TruckWheels.Length ; i ++)
					{
						// For example, _Speed 5 with a 0.02 second step gives a torque of -10 per
						// wheel per step.
						_TruckWheels[i].rigidbody2D.AddTorque(-100 * Time.fixedDeltaTime * _Speed);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// _CanRest is not cleared here; Fruit_Agitator clears it before calling Rest.
	/// </summary>
	public void Rest()
	{
		m_Transform.localPosition = m_RestPos;
		m_Transform.localRotation = m_RestRot;
		
		m_Transform.rigidbody2D.isKinematic = true;
		
		_State = StegosaurusState.Idle;
	}
}
