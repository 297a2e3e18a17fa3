/*
 * Throws a picked prop into the bulldozer. A click on an Active prop starts a ballistic flight,
 * then the prop homes onto the bulldozer's _Prop object, is parented there and is handed to
 * PutProp. PropState runs Idle, then Active once InitProp sees the prop land, then Throw.
 */
using UnityEngine;
using System.Collections;

public class PickUpProps : MonoBehaviour
{
	public enum PropState
	{
		Idle = 0,
		Active = 1,
		Throw = 2,
	}
	
	public GameObject		_Prop;
	
	[HideInInspector]
	public PropState		m_PropState;
	
	private Transform		m_Transform;
	
	private SpriteRenderer	m_PropSp;
	private Collider2D		m_PropCo;
	
	private BulldozerController m_BulldozerControl;
	private GameObject		m_Target;
	private bool			m_Throw;
	private bool			m_Move;
	private float			m_dTime;
	
	public float 			_G 		= -50.0f;
	private Vector3 		m_StartSpeed	= Vector3.zero;
	private Vector3			m_Gravity		= Vector3.zero;

	private float 			m_MoveTime		= 0.8f;
	private float			m_Speed		 	= 20;

	private void Start()
	{
		m_Transform 	= transform;
		m_PropCo	= GetComponent<Collider2D>();
		m_PropSp	= _Prop.GetComponent<SpriteRenderer>();
		m_BulldozerControl = GameObject.FindGameObjectWithTag("Bulldozer").GetComponent<BulldozerController>();
		m_PropSp.sortingOrder = 35;
		m_Target 	= m_BulldozerControl._Prop;	
	}
	
	private void OnClick()
	{
		if(m_PropState == PropState.Active)
		{
			App.MgrAudio.MultPlay("touch_gem", 1, 1);
			App.MgrTool.TweenShake(gameObject, 0);
			
			m_PropState 		= PropState.Throw;
			m_PropCo.enabled 	= false;
			
			// The starting velocity solves y = v t + G t²/2 so the prop reaches the target after
			// m_MoveTime. For example, G -50, time 0.8 and no height difference give a vertical
			// speed of 20.
			m_StartSpeed = new Vector3((m_Target.transform.position.x - m_Transform.position.x) / m_MoveTime,
										(m_Target.transform.position.y - m_Transform.position.y) / m_MoveTime - 0.5f * _G * m_MoveTime, 0);	
			m_Gravity 	 = Vector3.zero;
			m_dTime 	 = 0;	
				
			StartCoroutine(IE_OnClick());
		}
	}
	
	private void FixedUpdate()
	{		
		if(m_Throw)
		{
			m_dTime += Time.fixedDeltaTime;
			// Gravity grows linearly with elapsed time and is applied as a second displacement
			// each step, a stepwise form of the same parabola.
			m_Gravity.y = _G * m_dTime ;
			
			m_Transform.Translate(m_StartSpeed * Time.fixedDeltaTime, Space.World);
			m_Transform.Translate(m_Gravity * Time.fixedDeltaTime, Space.World);
				
			// The throw phase ends at 80 percent of m_MoveTime, which is 0.64 seconds by default,
			// and homing takes over from there.
			if(m_dTime > m_MoveTime * 0.8f)
			{
				m_Throw = false;
				m_Move	= true;
				m_Gravity.y = 0;
				m_StartSpeed = Vector3.zero;
				m_PropSp.sortingOrder = 35;
			}
		}
			
		if(m_Move)
		{
			Vector3 dir 	= m_Target.transform.position - m_Transform.position;
			// Each step covers m_Speed times the step length of the remaining offset, which is 40
			// percent with a 0.02 second step.
			m_Transform.Translate(dir * Time.fixedDeltaTime * m_Speed);
			
			float distance = Vector3.Distance(m_Target.transform.position, m_Transform.position);
				if(Mathf.Abs(distance) < 0.5f) 
				{
					m_Move = false;
					// The prop snaps exactly onto the target before it is reparented.
					m_Transform.position 	= m_Target.transform.position;
					m_Transform.parent 	= m_BulldozerControl._Prop.transform;
					m_BulldozerControl.PutProp(gameObject);
				}
		}
	}
	
	private IEnumerator IE_OnClick()
	{
		yield return new WaitForSeconds(0.3f);
		m_Throw = true;
	}
}
