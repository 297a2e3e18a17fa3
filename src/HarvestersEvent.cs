/*
 * Drives a set of harvester cars. They rest in a recorded pose, start rolling once enough stones
 * land in _Trigger or when _StartMove is set from outside, and stop at _EndPos. IE_Landing lets
 * the cars settle under physics for 0.8 seconds, then freezes them and records that pose, which
 * Rest restores later. Reaching _EndPos sets _CanRest, which Fruit_Agitator reads before calling
 * Rest.
 */
using UnityEngine;
using System.Collections;

public class HarvestersEvent : MonoBehaviour 
{
	public GameObject[]		_Wheels;
	public GameObject[]		_Harvesters;
	public GameObject		_Trigger;
	public GameObject		_EndPos;
	
	public int				_StoneNum;
	
	[HideInInspector]
	public bool				_CanRest;
	[HideInInspector]
	public float			_LimitSpeed = 3;
	[HideInInspector]
	public float			_Speed = 10;
	[HideInInspector]
	public bool				_StartMove;
	
	public bool				_UsePhysics = true;
	
	private Vector3[]		m_RestPos;
	private Quaternion[]	m_RestRot;
	private int				m_Num;
	
	private void Start()
	{
		m_RestPos = new Vector3[_Harvesters.Length];
		m_RestRot = new Quaternion[_Harvesters.Length];
		
		StartCoroutine(IE_Landing());
		
		// The cars stay dynamic until IE_Landing freezes them, so they drop onto the ground before
		// their rest pose is captured.
		for (int i = 0; i < _Harvesters.Length; i++) 
		{
			_Harvesters[i].rigidbody2D.isKinematic = false;
		}
		
		if(_UsePhysics && _Trigger != null)
			_Trigger.GetComponent<Collider2D>().enabled = true;
		else if(_Trigger != null)
			_Trigger.GetComponent<Collider2D>().enabled = false;
		
		if(_UsePhysics && _Trigger != null)
		{
			Collider2DEvent.Get(_Trigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
			{
				if(other.tag == "Stone")
				{
					// Every Stone that enters is counted, so with _StoneNum 3 the third stone
					// starts the move. Disabling the trigger stops further counting until Rest
					// re-enables it.
					m_Num ++;
					if(m_Num >= _StoneNum)
					{
						m_Num = 0;
						_Trigger.GetComponent<Collider2D>().enabled = false;
						StartCoroutine(IE_StartMove());
						BulldozerController BC	= (BulldozerController)FindObjectOfType(typeof(BulldozerController));
						BC._Speed				= 4;
					}
				}
			};		
		}
		
		Collider2DEvent.Get(_EndPos).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
		{
			if(other.tag == "Traffic" || other.tag == "Truck")
			{
				// An object tagged Traffic or Truck in _EndPos ends the run: torque stops, the
				// cars freeze, and _CanRest signals that a reset may happen.
				_StartMove = false;
				if(App.MgrAudio.IsPlaying("rail_car"))
					App.MgrAudio.Stop("rail_car");
				
				_CanRest = true;
			
				for (int i = 0; i < _Harvesters.Length; i++) 
				{
					_Harvesters[i].rigidbody2D.isKinematic = true;
				}
			}
		};
		
		for (int i = 0 ; i < _Harvesters.Length ; i ++)
		{
			Collider2DEvent.Get(_Harvesters[i]).Event_ColliderEnter2D += delegate(GameObject go, Collision2D other)
			{
				// Stone impact sounds play only while the cars are parked, not while moving or
				// waiting for a reset.
				if(other.transform.CompareTag("Stone") && !_StartMove && !_CanRest)
				{
					int index = Random.Range(0, 2);
					
					if(index == 0)
						App.MgrAudio.Play("rocks_down_1", false, 1, 1);
					else if(index == 1)
						App.MgrAudio.Play("rocks_down_2", false, 1, 1);
				}
			};
		}
	}
	
	private void FixedUpdate()
	{
		if(_StartMove)
		{		
			// Torque is applied only while the first harvester's horizontal speed lies strictly
			// between -_LimitSpeed and _LimitSpeed. _Harvesters must not be empty.
			if(_Harvesters[0].rigidbody2D.velocity.x > - _LimitSpeed)
			{
				if(_Harvesters[0].rigidbody2D.velocity.x < _LimitSpeed)
				{
					for(int i = 0 ; i < _Wheels.Length ; i ++)
					{
						// For example, _Speed 10 with a 0.02 second fixed step gives a torque of
						// -20 per wheel per step.
						_Wheels[i].rigidbody2D.AddTorque(-100 * Time.fixedDeltaTime * _Speed);
					}
				}
			}		
		}
	}
	
	private IEnumerator IE_StartMove()
	{
		yield return new WaitForSeconds(1);
		_StartMove = true;
		App.MgrAudio.Play("rail_car", true, 1, 1);
		
		for (int i = 0 ; i < _Harvesters.Length ; i ++)
		{
			_Harvesters[i].rigidbody2D.isKinematic = false;
		}	
	}
	
	/// <summary>
	/// IE_Landing must have run first; before that, the rest arrays still hold default values.
	/// </summary>
	public void Rest()
	{
		_CanRest = false;

		if(_UsePhysics && _Trigger != null)
		{
			_Trigger.GetComponent<Collider2D>().enabled = true;
		}

		for (int i = 0; i < _Harvesters.Length; i++) 
		{
			_Harvesters[i].transform.localPosition 	= m_RestPos[i];
			_Harvesters[i].transform.localRotation 	= m_RestRot[i];
			_Harvesters[i].rigidbody2D.isKinematic 	= true;
		}
	}
	
	private IEnumerator IE_Landing()
	{
		yield return new WaitForSeconds(0.8f);
		
		for (int i = 0; i < _Harvesters.Length; i++) 
		{
			_Harvesters[i].rigidbody2D.isKinematic = true;
			m_RestPos[i] = _Harvesters[i].transform.localPosition;
			m_RestRot[i] = _Harvesters[i].transform.localRotation;
		}	
	}
}
