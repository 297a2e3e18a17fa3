/*
 * Runs a character that floats in place until it is clicked while LoadCar is grabbing under player
 * control. The click gives LoadCar this object's _Target and system control, and sends the
 * character back to its start position. While it is selected and LoadCar._PropDrop is set,
 * Stone-tagged props that enter _Trigger are parented here and tweened down. After the third prop
 * the character drives off along x, turns round and empties once it leaves view, then stops when
 * its local x crosses back past 0. FloatingAni switches the repeating FloatingEvent invoke that
 * makes it float.
 */
using UnityEngine;
using System.Collections;

public class CollectPropEvent : MonoBehaviour 
{
	public enum DrivingDir
	{
		Left,
		Right
	}

	public enum KuytState
	{
		Idle,
		Driving,
		Happy
	}

	private KuytState m_KuytState = KuytState.Idle;
	/// <summary>
	/// The animation or sound plays only when the state actually changes, and writing m_KuytState
	/// directly skips it. Entering Idle also restarts floating.
	/// </summary>
	public KuytState _KuytState
	{
		get{return m_KuytState;}

		set{
			if(value!=m_KuytState)
			{
				switch(value)
				{
				case KuytState.Idle:
					_KuytDragonAni.Play("Idle");
					FloatingAni(true);
					break;

				case KuytState.Driving:
					_KuytDragonAni.Play("KuytDragon_Driving");
					break;

				case KuytState.Happy:
					App.MgrAudio.Play("m_aha_7",false,1,1);
					// An int Range excludes its maximum, so rdm is 0 or 1.
					int rdm = Random.Range(0,2);
					if(rdm==0)
					{
						_KuytDragonAni.Play("KuytDragon_Smile");
					}
					else if(rdm == 1)
					{
						_KuytDragonAni.Play("KuytDragon_Happy");
					}
					break;
				}

				m_KuytState = value;
			}
		}
	}



	public DrivingDir _Dir = DrivingDir.Left;
	/// <summary>
	/// Sign of the x scale. The off-screen handler negates it to mirror the character.
	/// </summary>
	public int _DirVaum = 1;

	public LoadCar _LoadCar;
	public Transform _Target;
	public GameObject _Trigger;
	public Animator _KuytDragonAni;


	private Transform m_Transform;
	private Collider2D m_Collider;

	private GameObject m_CurrentProp;
	private GameObject m_LastProp;

	private Vector3 m_OriginPos = Vector3.zero;
	private PropPutUp m_PropPutUp;

	private float m_Speed = 5;
	private float m_Time = 1;
	private int m_Phase;
	/// <summary>
	/// Sign of the Translate direction in FixedUpdate: 1 moves right and -1 moves left.
	/// </summary>
	private int m_Dir = 1;
	private bool m_BackPos;
	private bool m_isSelect;
	private bool m_Move;
	private bool m_isNullCar;
	private int m_CollectPropNum;

	// Use this for initialization
	void Start () {
		if(!_LoadCar)
		{
			_LoadCar = GameObject.FindGameObjectWithTag("LoadCar").GetComponent<LoadCar>();
		}

		m_Transform = this.transform;
		// Setting the field first makes the property assignment that follows do nothing. Floating
		// is therefore started by the explicit call below, not by the setter.
		m_KuytState = KuytState.Idle;
		_KuytState = KuytState.Idle;

		m_OriginPos = this.transform.position;

		FloatingAni(true);

		if(_Dir == DrivingDir.Left)
		{
			m_Dir = -1;
		}
		else if(_Dir == DrivingDir.Right)
		{
			m_Dir = 1;
		}

		App.MgrTool.RandomMethod(gameObject,()=>{
			if(_KuytState == KuytState.Idle
			   && !m_isSelect
			   && _KuytDragonAni.renderer.isVisible)
			{
				int idleIndex = UnityEngine.Random.Range(0,3);

				if(idleIndex == 0)
				{
					_KuytDragonAni.Play("KuytDragon_Yawning");
					App.MgrAudio.Play("haqian_3",false,1,1);
				}
				else if(idleIndex == 1)
				{
					_KuytDragonAni.Play("KuytDragon_Sleep");
					App.MgrAudio.Play("haqian_1",false,1,1);
				}
				else if(idleIndex == 2)
				{
					_KuytDragonAni.Play("KuytDragon_BinkEye");
				}
			}

		},3,8);

		Collider2DEvent.Get(_Trigger ).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
			// _PropDrop is cleared at once, so later stones are ignored until LoadCar sets it
			// again.
			if(other.CompareTag("Stone")&&m_isSelect&&_LoadCar._PropDrop){
				_LoadCar._PropDrop = false;
				_LoadCar._ThingsLayer = 100;
				m_PropPutUp = other.GetComponent<PropPutUp>();
				other.GetComponent<SpriteRenderer>().sortingOrder = 100;
				m_PropPutUp._State = PropPutUp.State.Collect;
				other.transform.parent = transform;
				// Multiplying x by the parent's x sign cancels its mirroring. With a parent scale
				// of -1, the child gets -1.25 locally and 1.25 in the world.
				other.transform.localScale = new Vector3(m_Transform.localScale.x*1.25f,1.25f,1);
				
				CollectPropAni(other.gameObject);
				App.MgrAudio.Play("gem_incar",false,1,1);
			}
		};

		VisibleEvent.Get(gameObject).Event_BecameInvisible += delegate {
			// m_isNullCar limits this to the first time the loaded character leaves view. It then
			// reverses, mirrors itself, resets the count and discards both props, and FixedUpdate
			// stops it on the way back.
			if(m_Move && !m_isNullCar)
			{
				if(_Dir == DrivingDir.Right)
				{
					m_isNullCar = true;
					m_Dir = -1;
					_DirVaum *= -1;
					m_Transform.localScale = new Vector3(_DirVaum,1,1);
					m_CollectPropNum = 0;
					Destroy(m_LastProp);
					Destroy(m_CurrentProp);
				}
				else if(_Dir == DrivingDir.Left)
				{
					m_isNullCar = true;
					m_Dir = 1;
					_DirVaum *= -1;
					m_Transform.localScale = new Vector3(_DirVaum,1,1);
					m_CollectPropNum = 0;
					Destroy(m_LastProp);
					Destroy(m_CurrentProp);
				}
			}
		};
	}


	void OnClick()
	{
		if(_LoadCar._Control == LoadCar.Control.PlayerControl 
		   && _LoadCar._GrabState == LoadCar.GrabState.Grabing 
		   && !m_isSelect
		   && !m_Move)
		{
			FloatingAni(false);
			m_isSelect = true;

			_LoadCar._isCollect = true;
			_LoadCar._Target = _Target.position;
			_LoadCar._Control = LoadCar.Control.SystemControl;
			_LoadCar._CarState = LoadCar.CarState.AutoDriving;
			App.MgrTool.TweenShake(gameObject,0);
			App.MgrAudio.Play("item_click_3",false,1,1);
			m_BackPos = true;
			// Floating was cancelled above, so this single call takes the m_BackPos branch and
			// moves the character to m_OriginPos over 0.5 s.
			Invoke("FloatingEvent",0.5f);
		}
	}

	void CollectPropAni(GameObject go)
	{
		// If a prop is already held, it becomes m_LastProp and is drawn at order 99 under the new
		// one. Both sink 1.5 units over 0.5 s, and the older one is destroyed 0.8 s later.
		if(m_CurrentProp)
		{
			m_LastProp = m_CurrentProp;
			m_CurrentProp = go;
			m_LastProp.GetComponent<SpriteRenderer>().sortingOrder = 99;
			m_CurrentProp.rigidbody2D.isKinematic = true;
			m_LastProp.rigidbody2D.isKinematic = true;

			TweenPosition.Begin(m_CurrentProp , 0.5f , new Vector3(m_CurrentProp.transform.position.x,m_CurrentProp.transform.position.y - 1.5f, 0) ,true);
			TweenPosition.Begin(m_LastProp, 0.5f , new Vector3(m_LastProp.transform.position.x,m_LastProp.transform.position.y - 1.5f,0));
		}
		else
		{
			m_CurrentProp = go;
			m_CurrentProp.rigidbody2D.isKinematic = true;
			TweenPosition.Begin(m_CurrentProp , 0.5f , new Vector3(m_CurrentProp.transform.position.x,m_CurrentProp.transform.position.y - 1.5f, 0) ,true);
		}

		_KuytState = KuytState.Happy;

		App.MgrTool.YieldMethod(0.8f,()=>{
			if(m_LastProp)
			{
				Destroy(m_LastProp);
			}
			// The field is set directly so the Idle animation is not replayed. Floating restarts
			// through the explicit call that follows.
			m_KuytState = KuytState.Idle;
			FloatingAni(true);

			m_CollectPropNum ++;
			m_isSelect = false;
			_LoadCar._isCollect = false;

			// The count starts at 0, so the third prop brings it to 3. That resets the count and
			// starts driving in the _Dir direction.
			if(m_CollectPropNum > 2)
			{
				FloatingAni(false);
				m_CollectPropNum = 0;
				m_Move = true;
				App.MgrAudio.Play("ship_horn",false,1,1);
				
				_KuytState = KuytState.Driving;

				if(_Dir == DrivingDir.Right)
				{
					m_Dir = 1 ;
				}
				else if( _Dir == DrivingDir.Left)
				{
					m_Dir = -1 ;
				}
			}
		});
	}

	void FixedUpdate () {
		if(m_Move)
		{
			m_Transform.Translate(Vector3.right * Time.fixedDeltaTime * m_Speed * m_Dir);

			// On the way back from a Right trip the character moves left and crosses local x -0.1.
			// It then snaps to x 0, and _Dir flips so the next trip goes left. Setting Idle
			// restarts floating.
			if(m_Transform.localPosition.x < -0.1f && _Dir == DrivingDir.Right){
				m_Transform.localPosition = new Vector3(0,m_Transform.localPosition.y,0);
				_Dir = DrivingDir.Left;
				m_Move = false;
				m_isNullCar = false;

				_KuytState = KuytState.Idle;
			}
			
			if(m_Transform.localPosition.x > 0.1f && _Dir == DrivingDir.Left){
				m_Transform.localPosition = new Vector3(0,m_Transform.localPosition.y,0);
				_Dir = DrivingDir.Right;
				m_Move = false;
				m_isNullCar = false;
				_KuytState = KuytState.Idle;
			}

		}
	}

	private void FloatingAni(bool isFloating)
	{
		if(isFloating)
		{
			InvokeRepeating("FloatingEvent",0f,m_Time);
		}
		else
		{
			CancelInvoke("FloatingEvent");
			// With m_Phase reset to 0, the next bob after a restart moves down first.
			m_Phase = 0;
		}
	}

	void FloatingEvent()
	{
		// Hidden ticks return before m_Phase advances, so the bob stays paired.
		if( m_Transform.renderer.isVisible == false)
		{
			return;
		}

		if(m_BackPos)
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("time",0.5f);
			hashtable.Add("position",m_OriginPos);
			hashtable.Add("easetype", "linear");
			
			iTween.MoveTo(m_Transform.gameObject , hashtable );

			m_BackPos = false;
		}
		else
		{
			m_Phase++;
			m_Phase %= 2;
			if(m_Phase == 0)
			{
				Vector3 target = new Vector3(m_Transform.position.x,
				                             m_Transform.position.y + 0.2f,
				                             m_Transform.position.z);
				
				Hashtable hashtable = new Hashtable();
				hashtable.Add("time",m_Time);
				hashtable.Add("position",target);
				hashtable.Add("easetype", "linear");
				
				iTween.MoveTo(m_Transform.gameObject , hashtable );
			}
			else if( m_Phase == 1)
			{
				Vector3 target = new Vector3(m_Transform.position.x,
				                             m_Transform.position.y - 0.2f,
				                             m_Transform.position.z);
				
				Hashtable hashtable = new Hashtable();
				hashtable.Add("time",m_Time);
				hashtable.Add("position",target);
				hashtable.Add("easetype", "linear");
				
				iTween.MoveTo(m_Transform.gameObject , hashtable );
			}
		}

	}
}
