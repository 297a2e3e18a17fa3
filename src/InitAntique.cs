/*
 * Spawns a random antique under this marker and, when the drill bit touches it, flies the antique
 * into the borehole's prop holder. Visibility events of _Visible toggle the star sprite, its
 * animation and the trigger, and refill an empty marker only while the drill is above it.
 * Collection runs in two FixedUpdate phases: first a straight climb until the antique is within 5
 * units of the target height, then an arc timed to land in m_MoveTime seconds. The flight ends
 * with _BoreholeControl.PutProp.
 */
using UnityEngine;

public class InitAntique : MonoBehaviour 
{
	public enum AntiqueState
	{
		Empty 			= 0,
		Instance 		= 1,
	}
	
	public GameObject _Visible;
	public BoreholeControl _BoreholeControl;
	public GameObject[] _Antiques;
	
	[HideInInspector]
	public AntiqueState _State;
	public float _G = -100f;

	private Transform m_Transform;
	private Animator m_StarAni;
	private GameObject m_Antique;
	private Transform m_Target;
	private SpriteRenderer m_AntiqueSp;
	private SpriteRenderer m_StarSp;
	private Collider2D m_Trigger;
	private int m_Index;

	private float m_dTime;
	private float m_Dis;
	private bool m_Move;
	private bool m_LinearMove;
	
	private Vector3 m_StartSpeed = Vector3.zero;
	private Vector3 m_Gravity = Vector3.zero;
	private float m_MoveTime = 1.2f;
	private float m_FlySpeed = 20f;

	void Start () 
	{
		Init ();

		VisibleEvent.Get (_Visible).Event_BecameInvisible += () => 
		{
			if (_State == AntiqueState.Instance)
			{
				m_StarSp.enabled = false;
				m_StarAni.enabled = false;
				m_Trigger.enabled = false;
			}
		};
		
		VisibleEvent.Get (_Visible).Event_BecameVisible += () => 
		{
			// dis is positive when the drill is higher than this marker, and only then is an empty
			// marker refilled.
			float dis = _BoreholeControl._Drill.transform.position.y - m_Transform.position.y;

			if (_State == AntiqueState.Empty)
			{
				if (dis > 0)
				{
					m_StarSp.enabled = true;
					m_StarAni.enabled = true;
					m_Trigger.enabled = true;

					NewAntique();
				}
			}
			else
			{
				m_StarSp.enabled = true;
				m_StarAni.enabled = true;
				m_Trigger.enabled = true;
			}
		};

		Collider2DEvent.Get (gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) 
		{
			if (other.tag == "Bit" && m_Antique != null && _State == AntiqueState.Instance)
			{	
				App.MgrAudio.MultPlay ("gem_incar", 1f, 1f);

				m_StarAni.enabled = false;
				m_StarSp.enabled = false;
				m_Trigger.enabled = false;
				_State = AntiqueState.Empty;

				// Setting the target and m_LinearMove hands the flight to FixedUpdate, which
				// starts the climb on its next step.
				m_Target = _BoreholeControl._Prop.transform;
				m_LinearMove = true;
			}
		};
	}

	void Init()
	{
		m_StarAni = GetComponent <Animator>();
		m_StarSp = GetComponent <SpriteRenderer>();
		m_Trigger = GetComponent <Collider2D>();
		m_Transform = transform;

		m_StarSp.enabled = true;
		m_StarAni.enabled = true;
		m_Trigger.enabled = true;

		NewAntique ();
	}

	void NewAntique()
	{
		m_Index = Random.Range (0, _Antiques.Length);
		m_Antique = Instantiate (_Antiques[m_Index]) as GameObject;
		m_Antique.transform.parent = transform;
		m_Antique.transform.localPosition = new Vector3 (0f, 0f, 0f);
		m_AntiqueSp = m_Antique.GetComponent <SpriteRenderer> ();

		_State = AntiqueState.Instance;
	}

	void FixedUpdate()
	{
		if (m_LinearMove)
		{
			// Translate without a space argument moves along the antique's own up axis at
			// m_FlySpeed units/s.
			m_Antique.transform.Translate (Vector3.up * m_FlySpeed * Time.fixedDeltaTime);
			m_Dis = m_Target.position.y - m_Antique.transform.position.y;
			if (m_Dis < 5f)
			{
				TweenScale.Begin (m_Antique, 1f, new Vector3 (0.8f, 0.8f, 0.8f));

				// The launch velocity solves start + v·T + ½·G·T² = target. With T = 1.2 and G =
				// -100, a 3 unit rise gives vy = 3/1.2 + 60 = 62.5.
				m_StartSpeed = new Vector3 ((m_Target.transform.position.x - m_Antique.transform.position.x) / m_MoveTime, 
				                            (m_Target.transform.position.y - m_Antique.transform.position.y) / m_MoveTime - 0.5f * _G * m_MoveTime, 0f);

				m_Gravity = Vector3.zero;
				m_dTime = 0f;
				m_Move = true;
				m_LinearMove = false;
			}
		}

		if (m_Move)
		{
			m_dTime += Time.fixedDeltaTime;
			m_Gravity.y = m_dTime * _G;

			m_Antique.transform.position += (m_StartSpeed + m_Gravity) * Time.fixedDeltaTime;
			float dis = Vector3.Distance(m_Antique.transform.position, m_Target.position);

			if (m_dTime > m_MoveTime * 0.8f)
			{
				// Late in the flight the sorting order rises to 60, so the antique draws over
				// sprites with a lower order as it lands.
				m_AntiqueSp.sortingOrder = 60;
			}
			
			// Within 0.5 units the antique snaps to the target and is reparented before PutProp
			// receives it.
			if (Mathf.Abs (dis) < 0.5f)
			{
				m_Move = false;
				m_Antique.transform.position = m_Target.position;
				m_Antique.transform.parent = _BoreholeControl._Prop.transform;
				_BoreholeControl.PutProp (m_Antique);
			}
		}
	}
}
