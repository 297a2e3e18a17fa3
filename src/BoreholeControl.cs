/*
 * Drives a drilling vehicle from finger input and physics ticks. Finger down and up either start
 * and stop a dive, when the touched object is tagged Button, or set left or right driving, and
 * each of these switches _BoreholeState. FixedUpdate then acts on that state every tick: it moves
 * the body or the drill, scales the rod and fades the engine volume. Trigger callbacks registered
 * in Start end the descent on a Floor hit, record the TopTrigger depth and spawn road and splash
 * pieces. Lift only changes state after a matching Drill call has set m_OnPress.
 */
using UnityEngine;

public class BoreholeControl : MonoBehaviour
{
	public enum ControlMode
	{
		PlayerControl,
		SystemControl,
	}

	public enum BoreholeState
	{
		None, 
		Idle,
		Drill,
		Lift,
		Driving,
	}

	public enum PlayerState
	{
		Idle,
		Driving,
		Happy,
		Surprised,
	}
	 PlayerState m_PlayerState ;
	/// <summary>
	/// The setter reacts only to a change: it plays the animation and sound for the new state, then
	/// stores it. Assigning the current value again does nothing, so sounds are not restarted.
	/// </summary>
	public PlayerState  _PlayerState 
	{
		get {
			return m_PlayerState ;
		}
		set {
			if (value != m_PlayerState)
			{
				switch (value) {
				case PlayerState.Idle :
					_PlayerAni.Play("Player_Idle") ;
					App.MgrAudio.MultPlay("digger_rotate_2") ;
					break ;
				case PlayerState.Driving :
					_PlayerAni.Play("Player_Driving") ;
					App.MgrAudio.MultPlay("digger_rotate_1") ;
					break ;
				case PlayerState.Happy :
					// Integer Random.Range excludes its upper bound, so mHappy is 0, 1 or 2 and
					// exactly one branch below runs.
					int mHappy = Random.Range(0,3) ; 
					if (mHappy == 0 )
					{
						_PlayerAni.Play("Player_Happy02") ;
						App.MgrAudio.RandomPlay(new string[]{"m_aha_1" , "m_aha_2" , 
							                            "m_aha_3" , "m_aha_4"}) ;
					}
					else if (mHappy == 1 )
					{
						_PlayerAni.Play("Player_aou") ;
						App.MgrAudio.RandomPlay(new string[]{"aou_1" , "aou_2" , "aou_3"}) ;
					}
					else if ( mHappy == 2)
					{
						_PlayerAni.Play("Player_Happy") ;
						App.MgrAudio.RandomPlay(new string[]{"m_aha_1" , "m_aha_2" , 
							                            "m_aha_3" , "m_aha_4"}) ;
					}

					break ;
				case PlayerState.Surprised :
					_PlayerAni.Play("Player_aou") ;
					App.MgrAudio.RandomPlay(new string[]{"a01" , "a02" , "a03"}) ;
					break ;
				}
				m_PlayerState = value ;
			}
		}
	}
	[HideInInspector]
	public BoreholeState _BoreholeState  = BoreholeState.Idle;
	[HideInInspector]
	public ControlMode _ControlMode   ;
	[HideInInspector]
	public bool _Left   ; 
	[HideInInspector]
	public bool _Right  ; 
	[HideInInspector]
	public bool _StartDrill   ;
	[HideInInspector]
	public bool _isDrill = true ;             

	public GameObject[] _Springs  ;
	public GameObject _BoreholeDown  ;
	public GameObject _BoreholeBody  ;
	public GameObject _Drill ;
	public GameObject _RoadBit  ;
	public GameObject _FirstRoad  ;
	public GameObject  _Road ;
	public GameObject _Rod ;
	public GameObject _DownButton  ;
	public ParticleSystem _PS  ;
	public ParticleSystem _FirePS  ;
	public GameObject _Prop  ;
	public GameObject _SplashedTrigger  ;
	public GameObject _Splashed  ;
	public Animator _PlayerAni  ;
	public Transform _RoadParent  ;
	public Vector3 _BoreholeBodyCenter  = Vector3.zero;

	public float _Speed = 5f  ;
	public float _DrillSpeed = 4f  ;

	GameObject m_CurrentProp   ;
	GameObject m_LastProp   ;
	Animator m_DrillAni   ;
	Vector3 m_DrillPos  = Vector3.zero ;
	Vector3 m_Down  = Vector3.zero;
	Vector3 m_SplashedPos = Vector3.zero;
	float m_H  ;
	float m_W  ;
	/// <summary>
	/// Current drill depth below its rest position, m_DrillPos.y minus its local y. It is
	/// recomputed each tick while drilling or lifting.
	/// </summary>
	float m_High  ;
	/// <summary>
	/// m_High at the moment the drill entered TopTrigger. It stays zero until the first such hit,
	/// and Drill treats zero as never reached.
	/// </summary>
	float m_TopTriggerDepth ;
	/// <summary>
	/// m_High captured when Lift starts. It decides which road piece Lift spawns and whether the
	/// body gets a bounce on return.
	/// </summary>
	float m_DivingDepth  ;
	/// <summary>
	/// The rod's y scale grows by this factor per unit of depth. At depth 4 the scale is 1 + 4 *
	/// 0.25 = 2.
	/// </summary>
	float m_Ratio = 0.25f;
	/// <summary>
	/// Engine loop volume, kept between 0.5 and 1 by the fades in BoreholeInfo.
	/// </summary>
	float m_Volume = 0.5f;

	/// <summary>
	/// True once the drill has reached the splash trigger, so the 0.15 s timer in Start lays road
	/// behind it.
	/// </summary>
	bool m_NewRoad  ;
	/// <summary>
	/// Set once the drill has passed TopTrigger. It turns on dust emission while drilling and
	/// allows road and splash spawning in Lift.
	/// </summary>
	bool m_OpenPar   ;
	/// <summary>
	/// Pairs Drill with Lift: Drill needs it false and sets it, Lift needs it true and clears it,
	/// so one press gives one dive.
	/// </summary>
	bool m_OnPress  ;
	bool m_HideButton  ;
	/// <summary>
	/// Set when a press starts on a Button-tagged object, so the next finger up calls Lift instead
	/// of stopping driving.
	/// </summary>
	bool m_isPress  ;
	/// <summary>
	/// m_Add raises the engine volume while driving and m_Less lowers it while idle. Each one
	/// clears the other.
	/// </summary>
	bool m_Add  ;
	bool m_Less  ;
	bool m_InitSplashed = true ; 

	
	void Start () 
	{
		Init () ;

		App.MgrAudio.Play ("engine_start");
		// Play is called a second time here to read the clip length; the loop starts after that
		// delay unless it is already running.
		float startSoundTime = App.MgrAudio.Play ("engine_start").clip.length;
		App.MgrTool.YieldMethod(startSoundTime, delegate {
			if( !App.MgrAudio.IsPlaying("engine_loop_high") ){
				App.MgrAudio.Play ("engine_loop_high" , true).volume = m_Volume;
			}
		});

		// The callback does nothing unless the player is idle under PlayerControl.
		App.MgrTool.RandomMethod (gameObject, delegate {
			if ( _PlayerState == PlayerState.Idle && _ControlMode == ControlMode.PlayerControl )
			{
				// Range(0,5) yields 0 to 4, one value per branch.
				int mIdleAnimation = Random.Range(0,5) ; 
				if (mIdleAnimation == 0 )
				{
					_PlayerAni.Play("Player_Sneezing") ;
					App.MgrAudio.RandomPlay(new string[]{"aqie_3" , "aqie_5" , "aqie_6" , 
						                               "aqie_7" , "aqie_8" }) ;
				}
				else if (mIdleAnimation == 1 )
				{
					_PlayerAni.Play("Player_Yawning") ;
					App.MgrAudio.RandomPlay(new string[]{"haqian_1" , "haqian_2" , 
						                               "haqian_3"}) ;
				}
				else if (mIdleAnimation == 2 )
				{
					_PlayerAni.Play("Player_BlinkEye") ;
					App.MgrAudio.RandomPlay(new string[]{"en_2" , "en_3"}) ;
				}
				else if ( mIdleAnimation == 3)
				{
					_PlayerAni.Play("Player_Happy02") ;
					App.MgrAudio.RandomPlay(new string[]{"m_aha_1" , "m_aha_2" , 
						                               "m_aha_3" , "m_aha_4"}) ;
				}
				else if ( mIdleAnimation == 4)
				{
					_PlayerAni.Play("Player_aou") ;
					App.MgrAudio.RandomPlay(new string[]{"a01" , "a02" , "a03"}) ;
				}
			}
		}, 3, 8);

		Collider2DEvent.Get (_Drill).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
			// A Floor hit ends the descent: dust stops, sparks start, and the rock sound loops.
			// The state becomes None so BoreholeInfo no longer moves the drill.
			if (other.tag == "Floor" && _StartDrill )
			{
				_PS.enableEmission = false ;
				_FirePS.enableEmission = true ;
				if (App.MgrAudio.IsPlaying ("digger_loop")) {
						App.MgrAudio.Stop ("digger_loop");
				}
				App.MgrAudio.Play ("digger_loop_rock" , true);
                _StartDrill = false ;
				m_NewRoad = false;
				m_OpenPar = false;
				_BoreholeState = BoreholeState.None ;
				m_Down = _Drill.transform.localPosition ;
				_Drill.transform.localPosition = m_Down ;
			}

			// Passing TopTrigger during a dive stores the splash point 0.95 below the drill and
			// the depth at which it happened.
			if (other.tag == "TopTrigger" && _BoreholeState == BoreholeState.Drill )
			{
				m_SplashedPos = new Vector3(_Drill.transform.position.x , _Drill.transform.position.y - 0.95f , 0);
				m_OpenPar = true ;
				m_TopTriggerDepth = m_High ;
			}

		} ;

		Collider2DEvent.Get (_BoreholeDown).Event_ColliderEnter2D += delegate(GameObject go, Collision2D other) {
			// Hitting LeftLimit only stops leftward motion; the state stays Driving until the
			// finger is lifted.
			if (other.transform.CompareTag ("LeftLimit") && _Left )
			{
				_Left = false ;
			}
		} ;

		Collider2DEvent.Get (_SplashedTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
			// While drilling, this trigger places a splash and the first road piece, then shows
			// the road bit and sets m_NewRoad.
			if ( _BoreholeState == BoreholeState.Drill && m_InitSplashed )
			{
				Vector3 mPos = _SplashedTrigger.transform.position ;
				GameObject mSplashed = Instantiate(_Splashed) as GameObject ;

				mSplashed.transform.position = mPos ;
				mSplashed.transform.parent = _RoadParent ;

				// A spawned splash or road piece is destroyed only when it leaves the screen while
				// below the drill; above the drill it is kept.
				VisibleEvent.Get(mSplashed).Event_BecameInvisible += delegate {
					if (mSplashed && _Drill  )
					{
						if (mSplashed.transform.position.y < _Drill.transform.position.y )
						{
							Destroy(mSplashed) ;
						}

					}
				} ;

				GameObject mRoad = Instantiate(_Road) as GameObject ;
				mRoad.transform.position = _Drill.transform.position ;
				mRoad.transform.parent = _RoadParent ;
				VisibleEvent.Get(mRoad).Event_BecameInvisible += delegate {
					if (mRoad && _Drill  )
					{
						if (mRoad.transform.position.y < _Drill.transform.position.y )
						{
							Destroy(mRoad) ;
						}
						
					}
				} ;

				_RoadBit.SetActive(true) ;
				m_NewRoad = true ;
			}
		};

		// With 0.15 as both arguments, this adds a road piece at the drill tip on each call while
		// the dive is past the splash trigger.
		App.MgrTool.RandomMethod (gameObject, delegate {
			if (_BoreholeState == BoreholeState.Drill && m_NewRoad)
			{
				GameObject mRoad = Instantiate(_Road) as GameObject ;
				mRoad.transform.position = _Drill.transform.position ;
				mRoad.transform.parent = _RoadParent ;
				VisibleEvent.Get(mRoad).Event_BecameInvisible += delegate {
					if (mRoad && _Drill  )
					{
						if (mRoad.transform.position.y < _Drill.transform.position.y )
						{
							Destroy(mRoad) ;
						}
						
					}
				} ;
			}

		}, 0.15f , 0.15f);
	}

	void Init()
	{
		_BoreholeBody.rigidbody2D.centerOfMass = _BoreholeBodyCenter;
		m_DrillPos = _Drill.transform.localPosition ;
		m_DrillAni = _Drill.GetComponent<Animator>() ;
		_BoreholeState = BoreholeState.Idle ;
		// Writing the field first makes the property assignment below a no-op, so no idle
		// animation or sound plays at start-up.
		m_PlayerState = PlayerState.Idle ;
		_PlayerState = PlayerState.Idle ;
		_PS.enableEmission = false ;
		_FirePS.enableEmission = false ;
		_RoadBit.SetActive(false) ;
	}

	/// <summary>
	/// The order of checks matters. A UI touch is ignored only while idle, and a Button touch
	/// starts drilling before any state check. Driving starts only from Idle or Driving under
	/// PlayerControl.
	/// </summary>
	void OnFingerDown( FingerEvent e)
	{
		if (UICamera.currentObject.CompareTag ("UI") && _BoreholeState == BoreholeState.Idle)
			return ;

		if (UICamera.currentObject.CompareTag ("Button") && !m_isPress )
		{
			Drill() ;
			m_isPress = true ;
			return ;
		}	

		if (_BoreholeState == BoreholeState.Drill) {
			return ;	
		}
		
		if (_BoreholeState == BoreholeState.Lift) {
			return ;
		}

		if (_BoreholeState == BoreholeState.None )
		{
			return ;
		}
		
		if (_ControlMode == ControlMode.PlayerControl) 
		{
			m_Add = true ;
			Vector3 position = e.Position;
			// This sets z to the distance from the camera so the point is projected onto the z = 0
			// plane. For example, with the camera at z -10, z becomes 10.
			position.z -= Camera.main.transform.position.z;
			Vector3 worldPosition = Camera.main.ScreenToWorldPoint (position);
			
			// A touch right of the vehicle drives right; any other touch drives left.
			if (worldPosition.x > _BoreholeDown.transform.position.x)
            {
                _Left = false;
                _Right = true;
            }
			else
			{
				_Left = true;
				_Right = false ;
			}
			
			_BoreholeState = BoreholeState.Driving;
            _PlayerState = PlayerState.Driving;
		}
	}

	/// <summary>
	/// Mirrors OnFingerDown. A pending Button press ends with Lift; otherwise driving stops and the
	/// engine fades down.
	/// </summary>
	void OnFingerUp( FingerEvent e ){
		if (UICamera.currentObject.CompareTag ("UI") && _BoreholeState == BoreholeState.Idle)
			return ;

		if ( m_isPress )
		{
			m_isPress = false ;
			Lift() ;
			return ;
		}

		if (_BoreholeState == BoreholeState.Drill) {
			return ;	
		}
		
		if (_BoreholeState == BoreholeState.Lift) {
			return ;
		}

		if (_BoreholeState == BoreholeState.None )
		{
			return ;
		}
		
		if (_ControlMode == ControlMode.PlayerControl) 
		{
			_BoreholeState = BoreholeState.Idle;
			_PlayerState = PlayerState.Idle;
			m_Less = true ;
		}
	}
	
	/// <summary>
	/// Each physics tick runs the state actions first, then the spring layout, then the button
	/// visibility check.
	/// </summary>
	void FixedUpdate ()
	{
		BoreholeInfo () ;
		SpringEffect () ;
		ShowAndHideButton() ;
	}

	/// <summary>
	/// The two thresholds, 54 and 52, together with m_HideButton, give hysteresis so the button
	/// does not toggle every tick near one x value. Past 54 the camera pulls back to z -14 and the
	/// button shrinks to zero; below 52 both are restored.
	/// </summary>
	void ShowAndHideButton()
	{
		if (_BoreholeDown.transform.localPosition.x > 54 && !m_HideButton )
		{
			_isDrill = false ;
			GameObject mCamera = Camera.main.gameObject ;
			Vector3 mTo = new Vector3(mCamera.transform.position.x , mCamera.transform.position.y , -14) ;
			TweenPosition.Begin(mCamera , 1f , mTo) ;

			TweenScale.Begin(_DownButton , 0.5f , new Vector3(0 , 0 , 0)) ;
			m_HideButton = true ;
			App.MgrAudio.MultPlay("menu_down") ;
		}
		
		if (_BoreholeDown.transform.localPosition.x < 52 && m_HideButton )
		{
			_isDrill = true ;
			GameObject mCamera = Camera.main.gameObject ;
			Vector3 mTo = new Vector3(mCamera.transform.position.x , mCamera.transform.position.y , -10) ;
			TweenPosition.Begin(mCamera , 1f , mTo) ;
			
			TweenScale.Begin(_DownButton , 0.5f , new Vector3(1 , 1 , 1)) ;
			m_HideButton = false ;

			App.MgrAudio.MultPlay("menu_up") ;
		}
	}

	void BoreholeInfo ()
	{
		// Under SystemControl nothing here runs, so the vehicle is not moved by this class.
		if (_ControlMode == ControlMode.PlayerControl) 
		{
			switch (_BoreholeState)
            {
				case BoreholeState.None:
					m_DrillAni.Play("Drill_Loop") ;
					_PS.enableEmission = false ;
					break ;
				case BoreholeState.Idle:
					_FirePS.enableEmission = false ;
					_PS.enableEmission = false ;
					if (m_Less )
					{
						m_Add = false;
						// The volume drops by 1 per second of fixed time, so the fade from 1 to
						// 0.5 takes about half a second. Clamping makes the 0.5 check hit exactly.
						m_Volume -= Time.fixedDeltaTime  ;
						m_Volume = Mathf.Clamp(m_Volume , 0.5f , 1f) ;
						
						if (m_Volume <= 0.5f)
						{
							m_Volume = 0.5f ;
							m_Less = false;
						}
						App.MgrAudio.Play( "engine_loop_high" , true).volume = m_Volume;
					}
					break;
                case BoreholeState.Drill:
					if ( m_OpenPar )
					{
						_PS.enableEmission = true ;
					}
					
					// The drill descends at _DrillSpeed units per second; the depth and the rod
					// scale follow its local position.
					_Drill.transform.Translate(Vector3.down * Time.fixedDeltaTime * _DrillSpeed);
					m_High = m_DrillPos.y - _Drill.transform.localPosition.y ;
					_Rod.transform.localScale = new Vector3(1, 1 + m_High * m_Ratio , 1) ;
					break;
				case BoreholeState.Lift:
					_PS.enableEmission = false ;
					_FirePS.enableEmission = false ;
					// Lifting runs at twice the descent speed.
					_Drill.transform.Translate(Vector3.up * Time.fixedDeltaTime * _DrillSpeed * 2 );
					m_High = m_DrillPos.y - _Drill.transform.localPosition.y ;
					_Rod.transform.localScale = new Vector3(1, 1 + m_High * m_Ratio , 1) ;
					// Within 0.1 of rest, the drill snaps home and body physics resume. A dive
					// deeper than 3 also pushes the body up by 300 and starts the landing sound
					// 0.2 s into the clip.
					if (m_High < 0.1f) {
						_BoreholeBody.rigidbody2D.isKinematic = false ;
						_BoreholeState = BoreholeState.Idle;
						m_OpenPar = false;
						_Drill.transform.localPosition = m_DrillPos;
						m_NewRoad = false;
						if (m_DivingDepth > 3f )
						{
							_BoreholeBody.rigidbody2D.AddForce(Vector3.up * 300);
							App.MgrAudio.Play("car_falldown_hit" , false).time = 0.2f;
						}
					}
					break;
				case BoreholeState.Driving:
					if (_Left) {
						_BoreholeDown.transform.Translate(Vector3.left * Time.fixedDeltaTime * _Speed);
					}
					
					if (_Right ) {
						_BoreholeDown.transform.Translate(Vector3.right * Time.fixedDeltaTime * _Speed);
					}
					
					if ( m_Add )
					{
						m_Less = false ;
						// The volume rises by 1 per second, so going from 0.5 to 1 takes about
						// half a second; reaching 1 ends the fade.
						m_Volume += Time.fixedDeltaTime  ;
						m_Volume = Mathf.Clamp(m_Volume , 0.5f , 1f) ;

						if (m_Volume >= 1f)
						{
							m_Volume = 1 ;
							m_Add = false;
						}
						App.MgrAudio.Play( "engine_loop_high" , true).volume = m_Volume;
					}
					break;
			}
		}
	}

	void SpringEffect ()
	{
		// The springs are spread evenly from the first to the last. Dividing by 4 gives quarter
		// steps, so with a 2-unit drop spring i sits 0.5 * i below the first. Each spring is
		// tilted by m_H * 10 degrees, here ±5, alternating direction.
		m_H = _Springs[0].transform.position.y - _Springs[_Springs.Length - 1].transform.position.y ;
		m_W = _Springs[0].transform.position.x - _Springs[_Springs.Length - 1].transform.position.x ;
		m_H /=4;
		m_W/=4;
		for (int i = 0; i < _Springs.Length; i++) {
			if (i > 0 && i < _Springs.Length) {
				_Springs[i].transform.position = new Vector3(_Springs[0].transform.position.x - m_W * i , _Springs[0].transform.position.y - m_H * i , 0) ;
			}
			
			// Only indices 0 to 4 are rotated; any further springs are moved but keep their
			// rotation.
			if (i == 0 || i == 2 || i == 4) {
				_Springs[i].transform.localRotation = Quaternion.Euler(0 , 0 , m_H * 10 ) ;
			}
			
			if (i == 1 || i == 3 ) {
				_Springs[i].transform.localRotation  = Quaternion.Euler(0 , 0 , -m_H * 10) ;
			}
		}
	}

	/// <summary>
	/// Keeps at most two props. The older one is destroyed, the current one becomes the last, and
	/// both slide down one unit over half a second. After one second the player returns to Idle
	/// unless driving.
	/// </summary>
	public void PutProp (GameObject current) 
	{
		_PlayerState = PlayerState.Happy ;
		if ( m_LastProp )
		{
			Destroy(m_LastProp) ;
		}

		if (m_CurrentProp)
		{
			m_LastProp = m_CurrentProp;
		}
		
		m_CurrentProp = current ;
		Vector3 mCurrentTo = new Vector3(m_CurrentProp.transform.localPosition.x,
		                                 m_CurrentProp.transform.localPosition.y - 1 , 0) ;
		TweenPosition.Begin (m_CurrentProp , 0.5f , mCurrentTo) ;
		
		if ( m_LastProp )
		{
			Vector3 mTo = new Vector3(m_LastProp.transform.localPosition.x,
			                          m_LastProp.transform.localPosition.y - 1 , 0) ;
			TweenPosition.Begin (m_LastProp , 0.5f , mTo) ;
		}
		App.MgrTool.YieldMethod (1 , delegate {
			if (_PlayerState == PlayerState.Driving )
				return ;
			_PlayerState = PlayerState.Idle ;
		});
	}

	public void Drill ()
	{
		if (FingerGestures.Touches.Count >= 2)  // 两指按下
			return;
		if (App.MgrAudio.IsPlaying ("digger_over"))
		{
			App.MgrAudio.Stop("digger_over") ;
		}
		// The begin sound plays on every call that passes the two-finger check. The dive itself
		// also needs PlayerControl, _isDrill, no unmatched press and a state other than Driving.
		App.MgrAudio.Play ("digger_begin");
		float startSoundTime = App.MgrAudio.Play ("digger_begin").clip.length;
		App.MgrTool.YieldMethod(startSoundTime, delegate {
			if( !App.MgrAudio.IsPlaying("digger_over") ){
				App.MgrAudio.Play ("digger_loop", true );
			}
		});
		if (_ControlMode == ControlMode.PlayerControl && _isDrill && !m_OnPress && _BoreholeState!=BoreholeState.Driving ) {
			m_OnPress = true ;
			TweenScale.Begin(_DownButton , 0.2f , new Vector3(1.2f , 1.2f , 1.2f)) ;
			// The body is made kinematic and levelled so physics neither moves nor tips it during
			// the dive. Lift re-enables physics once the drill is home.
			_BoreholeBody.rigidbody2D.isKinematic = true ;
			_BoreholeBody.transform.localRotation = Quaternion.Euler (0, 0, 0); 
			_StartDrill = true ;
			_BoreholeState = BoreholeState.Drill;
			m_DrillAni.Play("Drill_Start") ;
			// If Drill is called again while the drill is still below the recorded TopTrigger
			// depth during a lift, road laying resumes at once without waiting for the triggers.
			if (m_High > m_TopTriggerDepth && m_TopTriggerDepth != 0)
			{
				_RoadBit.SetActive (true);
				m_OpenPar = true;
				m_NewRoad = true;
			}
		}
	}

	/// <summary>
	/// The sounds are always switched; the state change happens only after a matching Drill.
	/// </summary>
	public void Lift ()
	{
		App.MgrAudio.Play ("digger_over");
		App.MgrAudio.Stop ("digger_loop");
		if( App.MgrAudio.IsPlaying("digger_begin") )
		{
			App.MgrAudio.Stop("digger_begin") ;
		}
		if( App.MgrAudio.IsPlaying("digger_loop_rock") )
		{
			App.MgrAudio.Stop("digger_loop_rock") ;
		}
			if (_ControlMode == ControlMode.PlayerControl && _isDrill && m_OnPress && _BoreholeState != BoreholeState.Driving)
			{
				m_OnPress = false ;
				TweenScale.Begin(_DownButton , 0.2f , new Vector3(1 , 1 , 1)) ;
				m_DrillAni.Play("Drill_End") ;
				m_DivingDepth = m_High ;
				_StartDrill = false ;
				_RoadBit.SetActive(false) ;
				_BoreholeState = BoreholeState.Lift ;
			// If the splash trigger was never reached but TopTrigger was, one piece is placed. A
			// dive deeper than 5 gets a normal road and a full-size splash; a shallower one gets a
			// first-road piece and a splash scaled by its distance from the drill.
			if (!m_NewRoad) 
			{
				if(m_DivingDepth > 5 && m_OpenPar)
				{

					GameObject mRoad = Instantiate(_Road) as GameObject ;
					mRoad.transform.position = _Drill.transform.position ;
					mRoad.transform.parent = _RoadParent ;
					VisibleEvent.Get(mRoad).Event_BecameInvisible += delegate {
						if (mRoad && _Drill  )
						{
							if (mRoad.transform.position.y < _Drill.transform.position.y )
							{
								Destroy(mRoad) ;
							}
							
						}
					} ;

					GameObject mSplashed = Instantiate(_Splashed) as GameObject ;
					mSplashed.transform.position = m_SplashedPos ;
					mSplashed.transform.parent = _RoadParent ;
					VisibleEvent.Get(mSplashed).Event_BecameInvisible += delegate {
						if (mSplashed && _Drill  )
						{
							if (mSplashed.transform.position.y < _Drill.transform.position.y )
							{
								Destroy(mSplashed) ;
							}
							
						}
					} ;
				}

				else if (m_DivingDepth <= 5  && m_OpenPar)
				{
					Vector3 mPos = _Drill.transform.position ;
					GameObject mRoad = Instantiate(_FirstRoad) as GameObject ;
					mRoad.transform.position = mPos ;
					mRoad.transform.parent = _RoadParent ;
					VisibleEvent.Get(mRoad).Event_BecameInvisible += delegate {
						if (mRoad && _Drill  )
						{
							if (mRoad.transform.position.y < _Drill.transform.position.y )
							{
								Destroy(mRoad) ;
							}
							
						}
					} ;

						
					// mY is the gap from the drill to the splash point plus 1, then it is halved
					// and clamped to 0.4..1. A gap of 1 gives (1 + 1) * 0.5 = 1; a gap of 0 gives
					// 0.5.
					float mY = m_SplashedPos.y - _Drill.transform.position.y  + 1;

					GameObject mSplashed = Instantiate(_Splashed) as GameObject ;
					mSplashed.transform.position = m_SplashedPos ;
					mSplashed.transform.parent = _RoadParent ;
					mY = Mathf.Clamp(mY *0.5f , 0.4f , 1 ) ;
					mSplashed.transform.localScale = new Vector3(mY , mY , 1) ;
					VisibleEvent.Get(mSplashed).Event_BecameInvisible += delegate {
						if (mSplashed && _Drill  )
						{
							if (mSplashed.transform.position.y < _Drill.transform.position.y )
							{
								Destroy(mSplashed) ;
							}
							
						}
					} ;
				}
				
			}
            
			m_NewRoad = false;
			m_OpenPar = false;
		}
	}



	/// <summary>
	/// Ends a dive through Lift and clears the pending press, or stops driving with the engine
	/// fade-down. Other states are left unchanged.
	/// </summary>
	public void LockLeftRestState()
	{
		switch (_BoreholeState) {
		case BoreholeState.Drill :
			Lift() ;
			m_isPress = false ;
			break ;
		case BoreholeState.Driving :
			_BoreholeState = BoreholeState.Idle;
			_PlayerState = PlayerState.Idle;
			m_Less = true ;
			break ;
		}
	}
}
