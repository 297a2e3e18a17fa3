/*
 * Holds a randomly chosen gem. The gem spawns the first time _Visible becomes visible, since the
 * state starts as Empty, and again after each collection. When the drill bit enters the trigger,
 * the car is stopped and switched to System control, digging sounds are cut, and the gem is thrown
 * along a one-second arc to the car's prop holder. FixedUpdate integrates that arc; on arrival the
 * gem is reparented and passed to PutProp, and control returns to the player.
 */
using UnityEngine;

public class InitGem : MonoBehaviour 
{
	public enum GemState
	{
		Empty 			= 0,
		Instance 		= 1,
	}
	
	public GameObject _Visible;
	public GameObject[] _Gmes;
	
	[HideInInspector]
	public GemState _State;
	[HideInInspector]
	public float _G = -80f;

	private Animator m_GemFlashAni;
	private GameObject m_Gem;
	private DrillCarControl m_DrillCarControl;
	private Transform m_Target;

	private SpriteRenderer m_GemSp;
	private SpriteRenderer m_GemFlashSp;
	private int m_Index;
	
	private float m_dTime;
	private bool m_Move;
	private Vector3 m_StartSpeed = Vector3.zero;
	private Vector3 m_Gravity = Vector3.zero;

	private float m_MoveTime = 1f;

	void Start () 
	{
		m_GemFlashAni = GetComponent <Animator>();
		m_GemFlashSp = GetComponent <SpriteRenderer>();

		VisibleEvent.Get (_Visible).Event_BecameInvisible += () => 
		{
			m_GemFlashSp.enabled = false;
			m_GemFlashAni.enabled = false;
		};
		
		VisibleEvent.Get (_Visible).Event_BecameVisible += () => 
		{
			m_GemFlashSp.enabled = true;
			m_GemFlashAni.enabled = true;

			if (_State == GemState.Empty)
			{
				NewGem();
			}
		};
		
		Collider2DEvent.Get (gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) 
		{
			if (other.tag == "Bit" && m_Gem != null && _State == GemState.Instance)
			{	
				// Looks the car up by its DrillCar tag on each hit. Setting System makes
				// OnFingerDown and OnFingerUp ignore touches until the gem arrives.
				m_DrillCarControl = GameObject.FindGameObjectWithTag ("DrillCar").GetComponent <DrillCarControl>();
				m_DrillCarControl._CarState = DrillCarControl.DrillCarState.Stop;
				m_DrillCarControl._PlayerState = DrillCarControl.PlayerState.Happy;
				m_DrillCarControl._ControlState = DrillCarControl.ControlState.System;
				
				m_DrillCarControl._SplashedPar01.enableEmission = false;
				m_DrillCarControl._SplashedPar02.enableEmission = false;
				
				m_GemFlashAni.enabled = false;
				m_GemFlashSp.enabled = false;
				
				m_Target = m_DrillCarControl._Prop.transform;
				TweenScale.Begin (m_Gem, 1f, new Vector3 (0.8f, 0.8f, 0.8f));

				// This is the same launch formula as the antiques use. With T = 1 and G = -80, vy
				// = dy + 40, e.g. 42 for a 2 unit rise.
				m_StartSpeed = new Vector3 ((m_Target.transform.position.x - m_Gem.transform.position.x) / m_MoveTime, 
				                            (m_Target.transform.position.y - m_Gem.transform.position.y) / m_MoveTime - 0.5f * _G * m_MoveTime, 0f);
				
				m_Gravity = Vector3.zero;
				m_dTime = 0f;

				m_Move = true;

				if (App.MgrAudio.IsPlaying ("digger_loop_rock"))
				{
					App.MgrAudio.Stop ("digger_loop_rock");
				}

				if (App.MgrAudio.IsPlaying ("digger_loop"))
				{
					App.MgrAudio.Stop ("digger_loop");
				}

				if (App.MgrAudio.IsPlaying ("digger_begin"))
				{
					App.MgrAudio.Stop ("digger_begin");
				}

				App.MgrAudio.Play ("digger_over", false, 1f, 1f);
				App.MgrAudio.MultPlay ("gem_incar", 1f, 1f);
			}
		};
	}

	void NewGem()
	{
		m_Index = Random.Range (0, _Gmes.Length);
		m_Gem = Instantiate (_Gmes[m_Index]) as GameObject;
		m_Gem.transform.parent = transform;
		m_Gem.transform.localPosition = new Vector3 (0f, 0f, 0f);
		m_GemSp = m_Gem.GetComponent <SpriteRenderer> ();

		_State = GemState.Instance;
	}

	void FixedUpdate()
	{
		if (m_Move)
		{
			m_dTime += Time.fixedDeltaTime;
			m_Gravity.y = m_dTime * _G;

			// Two world-space Translates add this step's launch and accumulated gravity
			// displacements.
			m_Gem.transform.Translate (m_StartSpeed * Time.fixedDeltaTime, Space.World);
			m_Gem.transform.Translate (m_Gravity * Time.fixedDeltaTime, Space.World);
			
			float dis = Vector3.Distance(m_Gem.transform.position, m_Target.position);

			if (m_dTime > m_MoveTime * 0.8f)
			{
				m_GemSp.sortingOrder = 80;
			}
			
			// The arrival radius is 0.3. _State returns to Empty only here, so the next visibility
			// event can spawn a new gem.
			if (Mathf.Abs (dis) < 0.3f)
			{
				_State = GemState.Empty;
				m_Move = false;

				m_Gem.transform.position = m_Target.position;
				m_Gem.transform.parent = m_DrillCarControl._Prop.transform;

				m_DrillCarControl.PutProp (m_Gem);
				m_DrillCarControl._ControlState = DrillCarControl.ControlState.Player;
			}
		}
	}
}
