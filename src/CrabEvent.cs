/*
 * Runs a crab that waits in a cave at local x 0 and climbs out when a LoadCar-tagged collider
 * enters this object's trigger. It then walks to random local x targets and pauses 2 s at each. A
 * click, or leaving view, sends it left back to the cave, where it sinks and waits again. The
 * _CrabState setter plays the animations and starts or stops the walking sound loop, and
 * FixedUpdate does the moving.
 */
using UnityEngine;
using System.Collections;

public class CrabEvent : MonoBehaviour
{
	public enum CrabState
	{
		StandIdle,
		DownIdle,
		Walk,
		Back
	}

	[SerializeField]
	private CrabState m_CrabState = CrabState.StandIdle;
	public CrabState _CrabState
	{
		get{return m_CrabState;}
		
		set{
			if(value!=m_CrabState)
			{
				switch(value)
				{
				case CrabState.DownIdle:
					m_CrabAni.Play("Crab_DownIdle");
					App.MgrAudio.Stop("cartoon_accent_loop");
					break;
					
				case CrabState.StandIdle:
					m_CrabAni.Play("Crab_StandIdle");
					App.MgrAudio.Stop("cartoon_accent_loop");
					break;
					
				case CrabState.Walk:
					App.MgrAudio.Play("cartoon_accent_loop",true,1,1);
					m_CrabAni.Play("Crab_Walk");
					break;
					
				case CrabState.Back:
					m_CrabAni.Play("Crab_Walk");
					App.MgrAudio.Play("cartoon_accent_loop",true,1,1);
					break;
				}
				
				m_CrabState = value;
			}
		}
	}

	public GameObject _Crab;
	

	private Animator m_CrabAni;
	private Vector3 m_Target = Vector3.zero;
	private float m_Speed = 2;

	private bool m_Left;
	private bool m_Right;

	private bool m_StartMove;
	private bool m_BackCave;
	/// <summary>
	/// True only while the crab is in the cave, so a second trigger cannot restart the exit until
	/// the return has finished.
	/// </summary>
	private bool m_BackOrigin = true;

	// Use this for initialization
	void Start () 
	{
		m_CrabAni = _Crab.GetComponent<Animator>();
		m_CrabState = CrabState.DownIdle;
		// The field was set just before, so this assignment does nothing: no DownIdle animation
		// plays and no sound is stopped here.
		_CrabState = CrabState.DownIdle;

		App.MgrTool.RandomMethod(this.gameObject,()=>{
			if(_CrabState == CrabState.DownIdle
			   && _Crab.renderer.isVisible)
			{
				m_CrabAni.Play("Crab_DownIdle01");
			}

			if(_CrabState == CrabState.StandIdle 
			   && _Crab.renderer.isVisible)
			{
				int idleIndex = UnityEngine.Random.Range(0,2);

				if(idleIndex == 0)
				{
					m_CrabAni.Play("Crab_StandIdle01");
				}
				else if(idleIndex == 1)
				{
					m_CrabAni.Play("Crab_StandIdle02");
				}
			}

		},0.5f,1);

		VisibleEvent.Get(_Crab).Event_BecameInvisible += delegate {
			if(_CrabState == CrabState.Back)
				return;
			_CrabState = CrabState.Back;
			m_BackCave = true;
			m_Target = new Vector3 (0 , 0.5f , 0);
			App.MgrAudio.Stop("cartoon_accent_loop");
		};

		Collider2DEvent.Get(this.gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
			if (_CrabState == CrabState.DownIdle && other.CompareTag("LoadCar") && m_BackOrigin) {
					m_BackOrigin = false;
					m_BackCave = false;
					_CrabState = CrabState.Walk;
					TweenPosition.Begin(_Crab,0.2f, new Vector3 (0, 0.5f, 0));
					// The exit tween lasts 0.2 s and the coroutine waits 0.2 s before picking a
					// target, so walking begins only after the crab is up.
					StartCoroutine (IE_ExitCave ());
					App.MgrAudio.Play ("mouse_up", false, 1, 1);
			}
		};

		UIEventListener.Get(_Crab).onClick += delegate(GameObject go) {
			if(_CrabState == CrabState.StandIdle || _CrabState == CrabState.Walk)
			{
				App.MgrAudio.Play("item_click_3",false,1,1);
				_CrabState = CrabState.Back;
				m_BackCave = true;
				m_Target = new Vector3 (0 , 0.5f , 0);
			}	
		};
	}
	
	void FixedUpdate () 
	{
		if(_CrabState == CrabState.Walk && m_StartMove){
			if(m_Left)
			{
				_Crab.transform.Translate(Vector3.left * Time.fixedDeltaTime * m_Speed);
			}
			
			if(m_Right)
			{
				_Crab.transform.Translate(Vector3.right * Time.fixedDeltaTime * m_Speed);
			}

			float _Distance = _Crab.transform.localPosition.x - m_Target.x;
			// At speed 2 with a 0.02 s fixed step, the crab moves 0.04 per step. That is less than
			// the 0.4-wide arrival window, so it cannot step past its target.
			if( Mathf.Abs(_Distance) < 0.2f)
			{
				// 到达目标点
				m_Left = false;
				m_Right = false;
				m_StartMove = false;
				App.MgrAudio.Stop("cartoon_accent_loop");
				_CrabState = CrabState.StandIdle;

				App.MgrTool.YieldMethod(2,()=>{
					// If the crab was sent back during the 2 s pause, it stays on its way to the
					// cave, or in it.
					if(_CrabState != CrabState.StandIdle)
						return;
					_CrabState = CrabState.Walk;
					InitTargetPoint();
				});
			}
		}
		if( _CrabState == CrabState.Back && m_BackCave){
			// The return always moves left, because walk targets are never left of the cave at x
			// 0.
			_Crab.transform.Translate(Vector3.left * Time.fixedDeltaTime * m_Speed);

			float _Distance = _Crab.transform.localPosition.x - m_Target.x;
			
			// 在洞口
			if( Mathf.Abs(_Distance) < 0.2f) {
				_Crab.transform.localPosition = m_Target;
				m_StartMove = false;
				m_BackCave = false;
				TweenPosition.Begin(_Crab,0.2f,new Vector3(0,-0.2f,0));

				if(_Crab.renderer.isVisible)
				{
					App.MgrAudio.Play("mouse_down",false,1,1);
				}

				// m_BackOrigin is restored only after the 0.2 s sink, so the crab cannot be called
				// out while it is sinking.
				App.MgrTool.YieldMethod(0.2f,()=>{
					_CrabState = CrabState.DownIdle;
					m_BackOrigin = true;
				});
			}
		}
	}

	IEnumerator IE_ExitCave()
	{
		yield return new WaitForSeconds(0.2f);
		InitTargetPoint();
	}

	void InitTargetPoint()
	{
		// The int Range excludes 8, giving 2 to 7. If the target equals the current x, left is
		// chosen, and the arrival check then ends the walk at once.
		int targetX = UnityEngine.Random.Range(2,8);
		
		if(targetX>_Crab.transform.localPosition.x)
		{
			m_Left = false;
			m_Right = true;
		}
		else
		{
			m_Left = true;
			m_Right = false;
		}

		m_Target = new Vector3 (targetX,0.5f,0);
		m_StartMove = true;
	}
}
