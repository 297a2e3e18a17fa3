/*
 * Runs a fruit-mixing station. Fruit tagged Fruit that enters _Trigger is tweened to _EndTr,
 * hidden and counted, while animators and looping sounds show the mixer starting, looping and
 * stopping. Each accepted fruit runs its own IE_Suction coroutine, which starts IE_StartAndLoop
 * and may start IE_End; m_State keeps those two from replaying their sequences over each other.
 * Once _FruitNum fruit are mixed, IE_End starts the truck (Banana, Grapes) or the harvesters
 * (Pineapple). When _Visible leaves view after a vehicle has set _CanRest, the counters and the
 * vehicle are reset for another round.
 */
using UnityEngine;
using System.Collections;

public class Fruit_Agitator : MonoBehaviour 
{
	/// <summary>
	/// Banana and Grapes share one branch that drives _TruckEvent with _WaterJam01, _WaterJam02 and
	/// _WaterJamPar; Pineapple drives _HarvesterEvent with the _WaterJam03 array.
	/// </summary>
	public enum WaterJamMode
	{
		Grapes = 0,
		Pineapple = 1,
		Banana = 2,
	}
	
	/// <summary>
	/// The coroutines move m_State from Null to Start to Loop when mixing begins, and back to Null
	/// when it ends.
	/// </summary>
	public enum WaterJamState
	{
		Null = 0,
		Start = 1,
		Loop = 2,
		End = 3,
	}
	
	public WaterJamMode		_WaterJamMode;
	
	public FruitEvent		_FruitEvent;
	public TruckEvent		_TruckEvent;
	public HarvestersEvent	_HarvesterEvent;

	public int				_FruitNum = 9;
	public GameObject		_Trigger;
	public GameObject		_Visible;
	public Animator			_WaterJam01;
	public Animator			_WaterJam02;
	public Animator			_DustAni;
	public Animator[]		_WaterJam03;
	public Animator			_WaterJamPar;
	public Animator[]		_WaterJamPile;
	public Transform		_EndTr;
	
	/// <summary>
	/// Seconds between the latest fruit vanishing and a suction's check. It is shared by every
	/// running IE_Suction.
	/// </summary>
	private float			m_Due = 4;
	private WaterJamState	m_State;
	private GameObject[]	m_Fruits;
	private GameObject		m_Bulldozer;
	/// <summary>
	/// Number of fruit hidden so far; reaching _FruitNum finishes the round.
	/// </summary>
	private int				m_MixedNum;
	/// <summary>
	/// Number of fruit accepted by the trigger, which is also the next free slot in m_Fruits.
	/// </summary>
	private int				m_TakeNum;
	private float			m_dTime;
	
	private void Start()
	{
		m_Fruits 	 = new GameObject[_FruitNum];
		m_Bulldozer  = GameObject.FindGameObjectWithTag("Bulldozer");
		
		Collider2DEvent.Get(_Trigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
		{	
			if(other.tag == "Fruit")
			{
				// Fruit is counted as taken when it enters, so extra fruit past _FruitNum, or a
				// fruit already taken, is ignored and m_Fruits is never indexed out of range.
				if(m_TakeNum >= _FruitNum || System.Array.IndexOf(m_Fruits, other.gameObject, 0, m_TakeNum) >= 0)
					return;			
				
				m_Fruits[m_TakeNum] = other.gameObject;				
				
				// Random.Range with ints excludes 4, so the delay is 0.2, 0.4 or 0.6 seconds.
				int i = Random.Range(1, 4);
				
				float time = i * 0.2f;
				
				// The post-increment passes the fruit just stored, then moves m_TakeNum to the
				// next slot.
				StartCoroutine(IE_Suction(time, m_Fruits[m_TakeNum++]));		
				
				_DustAni.Play("Dust_Start");
				
				App.MgrAudio.Play("vacuum_loop", true, 1, 1);
			}
		};
		
		VisibleEvent.Get(_Visible).Event_BecameInvisible += delegate()
		{
			if(_WaterJamMode == WaterJamMode.Banana || _WaterJamMode == WaterJamMode.Grapes)
			{
				if(_TruckEvent._CanRest && m_Bulldozer != null)
				{
					// A positive x means _Visible lies right of the bulldozer; leaving view on the
					// other side resets nothing.
					float x = _Visible.transform.position.x - m_Bulldozer.transform.position.x;
					
					if(x > 0)
					{
						m_MixedNum 			= 0;
						m_TakeNum 				= 0;
						// Clearing _CanRest stops later invisibility events from resetting again
						// until the truck reaches its end point once more.
						_TruckEvent._CanRest = false;
						
						_TruckEvent.Rest();
						_FruitEvent.Rest();
						
						for(int i = 0 ; i < _WaterJamPile.Length ; i ++)
						{
							_WaterJamPile[i].Play("Empty");
						}
					}
				}
			}
			else if(_WaterJamMode == WaterJamMode.Pineapple)
			{
				if(_HarvesterEvent._CanRest && m_Bulldozer)
				{
					float x = _Visible.transform.position.x - m_Bulldozer.transform.position.x;
					
					if(x > 0)
					{
						m_MixedNum = 0;
						m_TakeNum = 0;
						_HarvesterEvent._CanRest = false;
						
						_HarvesterEvent.Rest();
						_FruitEvent.Rest();
						
						for(int i = 0 ; i < _WaterJamPile.Length ; i ++)
						{
							_WaterJamPile[i].Play("Empty");
						}
					}
				}
			}
		};
	}

	private IEnumerator IE_Suction(float dtime, GameObject go)
	{
		yield return new WaitForSeconds(dtime);
		
		// Kinematic and trigger, so physics and collisions no longer act on the fruit during the
		// tween.
		go.rigidbody2D.isKinematic 			= true;
		go.GetComponent<Collider2D>().isTrigger 	= true;
		
		TweenPosition.Begin(go, 1f, _EndTr.position, true);
		
		yield return new WaitForSeconds(1f);
		
		go.SetActive(false);
		// It is started once per fruit, but IE_StartAndLoop does nothing unless m_State is Null
		// after its wait.
		StartCoroutine(IE_StartAndLoop());
		m_dTime = Time.time;
		
		yield return new WaitForSeconds(2.1f);
		
		// m_dTime is shared, so a newer fruit vanishing overwrites it. For example, fruit A
		// vanishes at t=10 and fruit B at t=11. At 12.1, A reads m_Due=1.1 and skips IE_End; at
		// 13.1, B reads 2.1 and starts it. The mixer therefore stops only after about two seconds
		// pass with no new fruit.
		m_Due = Time.time - m_dTime;
		// Counted as mixed only after the fruit vanishes.
		m_MixedNum ++;
		
		if(m_MixedNum >= _FruitNum)
		{
			BulldozerController BC	= (BulldozerController)FindObjectOfType(typeof(BulldozerController));
			BC._Speed				= 4;
		}
		
		if(m_Due > 2)
			StartCoroutine(IE_End());
	}
	
	private IEnumerator IE_StartAndLoop()
	{
		yield return new WaitForSeconds(0.5f);
		
		if(_WaterJamMode == WaterJamMode.Banana || _WaterJamMode == WaterJamMode.Grapes)
		{
			// The Null check stops a later fruit from replaying the start sequence while mixing is
			// under way, including during the 0.2 second Start phase.
			if(m_State == WaterJamState.Null)
			{
				App.MgrAudio.Play("stirring_fruit_loop", true, 1, 1);
				
				_WaterJam01.Play("WaterJam01_Start");
				m_State = WaterJamState.Start;
				
				yield return new WaitForSeconds(0.2f);
				m_State = WaterJamState.Loop;
				
				yield return new WaitForSeconds(0.5f);
				_WaterJam02.Play("WaterJam02_Start");
				
				yield return new WaitForSeconds(1f);
				_WaterJamPar.Play("WaterJamPart_Start");
	
				for(int i = 0 ; i < _WaterJamPile.Length ; i ++)
				{
					_WaterJamPile[i].Play("WaterJamPile");
				}
			}
		}
		else if(_WaterJamMode == WaterJamMode.Pineapple)
		{
			if(m_State == WaterJamState.Null)
			{
				App.MgrAudio.Play("stirring_fruit_loop", true, 1, 1);
				
				_WaterJam01.Play("WaterJam01_Start");
				m_State = WaterJamState.Start;
				
				yield return new WaitForSeconds(0.2f);
				m_State = WaterJamState.Loop;
				
				yield return new WaitForSeconds(1f);
				for(int i = 0 ; i < _WaterJam03.Length ; i ++)
				{
					_WaterJam03[i].Play("WaterJam03_Start");
				}
				
				yield return new WaitForSeconds(1f);
				for(int i = 0 ; i < _WaterJamPile.Length ; i ++)
				{
					_WaterJamPile[i].Play("WaterJamPile");
				}
			}		
		}	
	}
	
	private IEnumerator IE_End()
	{
		yield return new WaitForSeconds(0.5f);

		// The vacuum stop and Dust_End happen only if the vacuum loop is still playing.
		if(App.MgrAudio.IsPlaying("vacuum_loop"))
		{
			App.MgrAudio.Stop("vacuum_loop");
			_DustAni.Play("Dust_End");
		}
		
		if(_WaterJamMode == WaterJamMode.Banana || _WaterJamMode == WaterJamMode.Grapes)
		{
			// Only a mixer that has reached Loop is stopped; if IE_End runs while m_State is still
			// Start, the whole end sequence is skipped.
			if(m_State == WaterJamState.Loop)
			{
				_WaterJam01.Play("WaterJam01_End");
				App.MgrAudio.Stop("stirring_fruit_loop");
				
				yield return new WaitForSeconds(0.2f);
				m_State = WaterJamState.Null;
				
				yield return new WaitForSeconds(0.5f);			
				_WaterJam02.Play("WaterJam02_End");
				
				_WaterJamPar.Play("WaterJamPart_End");
				
				yield return new WaitForSeconds(1f);
				
				// This is checked after the end animations, so the truck leaves only when the
				// whole round is mixed. Otherwise the mixer idles until more fruit arrives.
				if(m_MixedNum >= _FruitNum)
				{
					_TruckEvent._StartMove = true;
					App.MgrAudio.Play("truck_engine_start", false, 1, 1);
				}
			}	
		}
		else if(_WaterJamMode == WaterJamMode.Pineapple)
		{
			if(m_State == WaterJamState.Loop)
			{
				_WaterJam01.Play("WaterJam01_End");
				App.MgrAudio.Stop("stirring_fruit_loop");
				
				yield return new WaitForSeconds(0.2f);
				m_State = WaterJamState.Null;
				
				yield return new WaitForSeconds(0.5f);
				for(int i = 0 ; i < _WaterJam03.Length ; i ++)
				{
					_WaterJam03[i].Play("WaterJam03_End");
				}
				
				yield return new WaitForSeconds(1f);
				if(m_MixedNum >= _FruitNum)
				{
					_HarvesterEvent._StartMove = true;
					App.MgrAudio.Play("rail_car", true, 1, 1);
					
					// The harvesters are made dynamic so the wheel torque in
					// HarvestersEvent.FixedUpdate can move them.
					for (int i = 0 ; i < _HarvesterEvent._Harvesters.Length ; i ++)
					{
						_HarvesterEvent._Harvesters[i].rigidbody2D.isKinematic = false;
					}					
				}
			}
		}		
	}
}
