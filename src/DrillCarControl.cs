/*
 * Drives a player-steered digging vehicle. Finger down and up events set a direction and a car
 * state, and FixedUpdate moves the car, spins its wheels, tilts it toward a held touch and ramps
 * the engine volume. The direction and mood property setters also act as triggers: on an actual
 * change they spawn a road piece, or play an animation with a random sound clip. Timers started in
 * Start spawn road segments while driving and play idle animations. Each spawned piece is swapped
 * for a collapse effect after a delay. InitGem hands collected objects to PutProp, which keeps at
 * most two of them.
 */
using UnityEngine;
using System.Collections;

public class DrillCarControl : MonoBehaviour 
{
	/// <summary>
	/// System blocks finger input, because OnFingerDown and OnFingerUp act only under Player.
	/// InitGem sets System while a gem flies to the car.
	/// </summary>
	public enum ControlState
	{
		System 			= 0,
		Player 			= 1,
	}

	/// <summary>
	/// Driving() branches only on Stop and Driving.
	/// </summary>
	public enum DrillCarState
	{
		Start 			= 0,
		Stop 			= 1,
		Driving 		= 2,
		Close 			= 3,
	}

	public enum MoveDir
	{
		None 			= 0,
		Left 			= 1,
		Right 			= 2,
	}

	public enum PlayerState
	{
		Idle 			= 0,
		Driving 		= 1,
		Happy 			= 2,
		Surprised 		= 3,
	}

	private MoveDir m_MoveDir;
	private PlayerState m_PlayerState;
	
	public ControlState _ControlState = ControlState.Player;
	public DrillCarState _CarState = DrillCarState.Stop;
	
	public GameObject _Road;
	public GameObject _LocalRoad;
	public GameObject _Collapse;
	public GameObject _RoadBit;
	public GameObject _LocalRoadBit;
	public GameObject _Prop;
	public ParticleSystem _SplashedPar01;
	public ParticleSystem _SplashedPar02;
	public GameObject _Smoke;
	
	public float _Speed = 2f;
	public Transform _RoadBitTr;
	public Transform _RoadParent;
	public Animator _DrillAnis;
	public Animator _PlayerAni;
	public GameObject[] _Wheels;
	
	/// <summary>
	/// _Left and _Right must match _MoveDir for Driving() to move the car. The Stop branch of
	/// Driving() clears both each physics step.
	/// </summary>
	[HideInInspector]
	public bool _Left;
	[HideInInspector]
	public bool _Right;
	/// <summary>
	/// Enables the periodic road-segment spawn and the touch-following tilt and steering in
	/// FixedUpdate.
	/// </summary>
	[HideInInspector]
	public bool _NewRoad;
	/// <summary>
	/// When true, each change of _MoveDir to Left or Right drops a road piece at _RoadBitTr.
	/// </summary>
	[HideInInspector]
	public bool _NewSplashed;
	[HideInInspector]
	public bool _ChangeControlMode = true;

	/// <summary>
	/// Applied to the rigidbody's centre of mass in Init.
	/// </summary>
	public Vector3 _CenterOfMass;

	private Transform m_Transform;

	private GameObject m_CurrentProp;
	private GameObject m_LastProp;

	private Vector3 m_world = Vector3.zero;
	private Vector3 m_TouchPos = Vector3.zero;

	private bool m_OnPress;
	/// <summary>
	/// m_Down and m_Up request an engine volume ramp up or down in Driving(). Each clears itself
	/// once m_Volume reaches 1 or 0.5.
	/// </summary>
	private bool m_Down;
	private bool m_Up;
	private float m_Volume = 0.5f;
	
	public MoveDir _MoveDir
	{
		get { return m_MoveDir; }

		set
		{
			// Effects fire only on a real change, so repeated touches in the same direction spawn
			// no extra road pieces.
			if (value != m_MoveDir)
			{
				switch (value)
				{
				case MoveDir.None:
					break;
					
				case MoveDir.Left:
					if (_NewSplashed)
					{
						GameObject go = Instantiate (_RoadBit) as GameObject; 
						go.transform.position = _RoadBitTr.position;
						go.transform.rotation = _RoadBitTr.rotation;
						go.transform.parent = _RoadParent;
						// Negative x scale mirrors the piece for leftward travel, and
						// IE_DestroyRoad mirrors its collapse effect the same way.
						go.transform.localScale = new Vector3 (-1f, 1f, 1f);
						StartCoroutine (IE_DestroyRoad (go, MoveDir.Left));
					}
					break;
					
				case MoveDir.Right:
					if (_NewSplashed)
					{
						GameObject go = Instantiate (_RoadBit) as GameObject; 
						go.transform.position = _RoadBitTr.position;
						go.transform.rotation = _RoadBitTr.rotation;
						go.transform.parent = _RoadParent;
						go.transform.localScale = new Vector3 (1f, 1f, 1f);
						StartCoroutine (IE_DestroyRoad (go, MoveDir.Right));
					}
					break;
				}
				m_MoveDir = value;
			}
		}
	}

	public PlayerState _PlayerState
	{
		get { return m_PlayerState; }
		
		set
		{
			if (value != m_PlayerState)
			{
				switch (value)
				{
				case PlayerState.Idle:
					_PlayerAni.Play ("Player_Idle");
					break;
					
				case PlayerState.Driving:
					_PlayerAni.Play ("Player_Driving");
					break;
					
				case PlayerState.Happy:
					// Random.Range with ints excludes the upper bound, so r is 0, 1 or 2, and each
					// value picks one animation and clip set.
					int r = Random.Range (0, 3);

					if (r == 0)
					{
						_PlayerAni.Play ("Player_Happy02");
						App.MgrAudio.RandomPlay (new string[4] {"m_aha_1", "m_aha_2", "m_aha_3", "m_aha_4"}, false);
					}
					else if (r == 1)
					{
						_PlayerAni.Play ("Player_aou");
						App.MgrAudio.RandomPlay (new string[3] {"aou_1", "aou_2", "aou_3"}, false);
					}
					else if (r == 2)
					{
						_PlayerAni.Play ("Player_Happy");
						App.MgrAudio.RandomPlay (new string[4] {"m_aha_1", "m_aha_2", "m_aha_3", "m_aha_4"}, false);
					}

					break;
					
				case PlayerState.Surprised:
					_PlayerAni.Play ("Player_aou");
					App.MgrAudio.RandomPlay (new string[3] {"a01", "a02", "a03"}, false);
					
					// After one second the lambda returns the player to Driving if exactly one
					// touch is still down, otherwise to Idle.
					App.MgrTool.YieldMethod (1f, () => 
					{
						if (FingerGestures.Touches.Count != 1)
						{
							_PlayerState = PlayerState.Idle;
						}
						else
						{
							_PlayerState = PlayerState.Driving;
						}
					});
					break;
				}

				m_PlayerState = value;
			}
		}
	}
	
	void Start () 
	{
		Init ();

		App.MgrAudio.Play ("engine_start", false, 1f, 1f);
		AudioSource m_Source = App.MgrAudio.Play ("engine_start", false, 1f, 1f);
		App.MgrTool.YieldMethod (m_Source.clip.length, () => 
		{
			if (!App.MgrAudio.IsPlaying ("engine_loop_high"))
			{
				App.MgrAudio.Play ("engine_loop_high", true, 1f, 1f).volume = m_Volume;
			}
		});

		// Idle flavour: only when the player sprite is visible, idle and under player control, r
		// (0 to 4) picks one of five animation and sound pairs.
		App.MgrTool.RandomMethod (gameObject, () => 
		{
			if (!_PlayerAni.renderer.isVisible)
			{
				return;
			}

			if (_PlayerState == PlayerState.Idle && _ControlState == ControlState.Player)
			{
				int r = Random.Range (0, 5);
				if (r == 0)
				{
					_PlayerAni.Play ("Player_Sneezing");
					App.MgrAudio.RandomPlay (new string[5] {"aqie_3", "aqie_5", "aqie_6", "aqie_7", "aqie_8"}, false);
				}
				else if (r == 1)
				{
					_PlayerAni.Play ("Player_Yawning");
					App.MgrAudio.RandomPlay (new string[3] {"haqian_1", "haqian_2", "haqian_3"}, false);
				}
				else if (r == 2)
				{
					_PlayerAni.Play ("Player_BlinkEye");
					App.MgrAudio.RandomPlay (new string[2] {"en_2", "en_3"}, false);
				}
				else if (r == 3)
				{
					_PlayerAni.Play ("Player_Happy02");
					App.MgrAudio.RandomPlay (new string[4] {"m_aha_1", "m_aha_2", "m_aha_3", "m_aha_4"}, false);
				}
				else if (r == 4)
				{
					_PlayerAni.Play ("Player_aou");
					App.MgrAudio.RandomPlay (new string[3] {"a01", "a02", "a03"}, false);
				}
			}
		}, 3f, 7f);

		// The callback checks driving state, _NewRoad and player control itself, so a segment is
		// dropped at the car only while all three hold.
		App.MgrTool.RandomMethod (gameObject, () => 
		{
			if (_CarState == DrillCarState.Driving && _NewRoad && _ControlState == ControlState.Player)
			{
				InstanceNewRoad();
			}
		}, 0.25f, 0.25f);

		// A leftward drive stops when the drill touches an object tagged LeftLimit. Clearing _Left
		// makes further stay events do nothing until the player steers left again.
		Collider2DEvent.Get (_DrillAnis.gameObject).Event_TriggerStay2D += delegate(GameObject go, Collider2D other) 
		{
			if (other.transform.CompareTag ("LeftLimit") && _Left)
			{
				_CarState = DrillCarState.Stop;
				_Left = false;
			}
		};
		
		Collider2DEvent.Get (gameObject).Event_ColliderEnter2D += delegate(GameObject go, Collision2D other) 
		{
			// Only impacts with a relative speed above 3 units/s play the hit sound.
			if (other.relativeVelocity.magnitude > 3)
			{
				App.MgrAudio.MultPlay ("car_falldown_hit", 1f, 1f);
			}
		};
	}

	void Init()
	{
		m_Transform = transform;
		m_Transform.rigidbody2D.centerOfMass = _CenterOfMass;

		// Writing the backing field first makes the property setter see no change, so setup spawns
		// no road piece.
		m_MoveDir = MoveDir.Right;
		_MoveDir = MoveDir.Right;
		_PlayerState = PlayerState.Idle;

		_NewRoad = false;
		_NewSplashed = false;
	}

	void OnFingerDown(FingerEvent e)
	{
		// Touches over an object tagged Button are left to the UI.
		if (UICamera.currentObject.CompareTag ("Button"))
		{
			return;
		}

		// The steering mode is chosen per touch. If the car is more than 1 unit left of the camera
		// centre, direction is set relative to the car's world position; otherwise it is set by
		// which half of the screen was touched.
		if (m_Transform.position.x < Camera.main.transform.position.x - 1f)
		{
			_ChangeControlMode = true;
		}
		else
		{
			_ChangeControlMode = false;
		}
		
		if (_ControlState == ControlState.Player)
		{
			if (_ChangeControlMode)
			{
				Vector3 pos = e.Position;
				// This is the same screen-to-world conversion as in AdjustAngle, landing the touch
				// on the z = 0 plane.
				pos.z -= Camera.main.transform.position.z;
				Vector3 p = Camera.main.ScreenToWorldPoint (pos);
				
				if (p.x > m_Transform.position.x)
				{
					_MoveDir = MoveDir.Right;
					_Left = false;
					_Right = true;
				}
				else
				{
					_MoveDir = MoveDir.Left;
					_Left = true;
					_Right = false;
				}
			}
			else
			{
				if (e.Position.x > Screen.width * 0.5f)
				{
					_MoveDir = MoveDir.Right;
					_Left = false;
					_Right = true;
				}
				else
				{
					_MoveDir = MoveDir.Left;
					_Left = true;
					_Right = false;
				}
				
				m_OnPress = true;
				if (_NewRoad)
				{
					AdjustAngle (e.Position);
				}
			}

			// Any accepted touch starts driving, cuts a fading digger_over and starts
			// digger_begin. After that clip's length, digger_loop starts unless digger_over is
			// playing again.
			_CarState = DrillCarState.Driving;
			_PlayerState = PlayerState.Driving;

			if (App.MgrAudio.IsPlaying ("digger_over"))
			{
				App.MgrAudio.Stop ("digger_over");
			}

			App.MgrAudio.Play ("digger_begin", false, 1f, 1f);
			AudioSource m_Source = App.MgrAudio.Play ("digger_begin", false, 1f, 1f);
			App.MgrTool.YieldMethod (m_Source.clip.length, () => 
			{
				if (!App.MgrAudio.IsPlaying ("digger_over"))
				{
					App.MgrAudio.Play ("digger_loop", true, 1f, 1f);
				}
			});

			// Requests the engine volume ramp-up handled in Driving().
			m_Down = true;
		}
	}
	
	void OnFingerUp(FingerEvent e)
	{
		// Only a release that ends a player-driven run has effect. It stops the car, particles and
		// digging loops, and sets m_Up for the volume fade.
		if (_ControlState == ControlState.Player && _CarState == DrillCarState.Driving)
		{
			_CarState = DrillCarState.Stop;
			_PlayerState = PlayerState.Idle;
			
			_SplashedPar01.enableEmission = false;
			_SplashedPar02.enableEmission = false;

			m_OnPress = false;
			m_Up = true;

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
		}
	}
		
	void FixedUpdate()
	{
		Driving();
		
		if (_NewRoad)
		{
			// While a touch is held with _NewRoad on, the pointer position re-steers the car every
			// physics step: it tilts toward the pointer and picks direction by screen half.
			if (m_OnPress)
			{
				if (_CarState != DrillCarState.Driving)
				{
					return;
				}

				m_TouchPos = Input.mousePosition;
				
				AdjustAngle (m_TouchPos);

				if (m_TouchPos.x > Screen.width * 0.5f)
				{
					_MoveDir = MoveDir.Right;
					_Left = false;
					_Right = true;
				}
				else
				{
					_MoveDir = MoveDir.Left;
					_Left = true;
					_Right = false;
				}
			}
		}
	}
	
	void AdjustAngle(Vector2 pressPos)
	{
		Vector3 pos = pressPos;
		// ScreenToWorldPoint takes z as distance from the camera. pressPos has z = 0, so with the
		// camera at z = -10 the depth is 10 and the point lands at world z = 0.
		pos.z -= Camera.main.transform.position.z;
		m_world = Camera.main.ScreenToWorldPoint (pos);
		
		// Atan2 gets the x offset first, so the angle is measured from vertical. With the car at
		// (0,0): a point at (1,0) gives -90 and rotZ 0; a point at (1,-1) gives -45 and rotZ -45,
		// clamped to -30; a point at (-1,-1) gives 45 and rotZ 45, clamped to 30.
		float angle = Mathf.Atan2 (m_Transform.position.x - m_world.x, m_Transform.position.y - m_world.y) * Mathf.Rad2Deg;

		if (angle < 0)
		{
			float rotZ = -angle - 90f;
			if (rotZ < -30f)
			{
				rotZ = -30f;
			}
			else if (rotZ > 30)
			{
				rotZ = 30f;
			}
			m_Transform.localRotation = Quaternion.Euler (0, 0, rotZ);
		}
		else
		{
			float rotZ = 90f - angle;
			if (rotZ < -30f)
			{
				rotZ = -30f;
			}
			else if (rotZ > 30)
			{
				rotZ = 30f;
			}
			m_Transform.localRotation = Quaternion.Euler (0, 0, rotZ);
		}
	}
	
	void Driving()
	{
		// Volume falls by fixedDeltaTime per step, so a full fade from 1 to 0.5 takes 0.5 s. The
		// ramp up in the Driving branch climbs at the same rate.
		if (_CarState == DrillCarState.Stop)
		{
			_Left = false;
			_Right = false;

			if (m_Up)
			{
				m_Down = false;
				m_Volume -= Time.fixedDeltaTime;
				m_Volume = Mathf.Clamp (m_Volume, 0.5f, 1f);
				if (m_Volume <= 0.5f)
				{
					m_Volume = 0.5f;
					m_Up = false;
				}
				
				App.MgrAudio.Play ("engine_loop_high", true, 1f, 1f).volume = m_Volume;
			}
		}
		else if (_CarState == DrillCarState.Driving)
		{
			_DrillAnis.Play ("Bit_Loop");
			
			// Motion needs both _MoveDir and the matching flag. The mirror scale and particle and
			// smoke rotations follow the direction, and wheels turn a fixed 10 degrees per step.
			if (_MoveDir == MoveDir.Left && _Left)
			{
				m_Transform.localScale = new Vector3 (-1f, 1f, 1f);
				_Smoke.transform.localRotation = Quaternion.Euler (0, 90, 0);
				m_Transform.Translate (Vector3.left * Time.fixedDeltaTime * _Speed);
				_SplashedPar01.transform.localRotation = Quaternion.Euler (0, 90, 0);
				_SplashedPar02.transform.localRotation = Quaternion.Euler (0, 90, 0);
				
				for (int i = 0; i < _Wheels.Length; i ++)
				{
					_Wheels[i].transform.Rotate (new Vector3 (0, 0, -10));
				}
			}
			
			if (_MoveDir == MoveDir.Right && _Right)
			{
				m_Transform.localScale = new Vector3 (1f, 1f, 1f);
				_Smoke.transform.localRotation = Quaternion.Euler (0, -90, 0);
				m_Transform.Translate (Vector3.right * Time.fixedDeltaTime  * _Speed);
				_SplashedPar01.transform.localRotation = Quaternion.Euler (0, -90, 0);
				_SplashedPar02.transform.localRotation = Quaternion.Euler (0, -90, 0);
				
				for (int i = 0; i < _Wheels.Length; i ++)
				{
					_Wheels[i].transform.Rotate (new Vector3 (0, 0, -10));
				}
			}

			if (m_Down)
			{
				m_Up = false;
				m_Volume += Time.fixedDeltaTime;
				m_Volume = Mathf.Clamp (m_Volume, 0.5f, 1f);
				if (m_Volume >= 1f)
				{
					m_Volume = 1f;
					m_Down = false;
				}
				
				App.MgrAudio.Play ("engine_loop_high", true, 1f, 1f).volume = m_Volume;
			}
		}
	}

	public void InstanceNewRoad()
	{
		// Copies the car's pose, scales it by 1.1 under _RoadParent, and schedules its collapse
		// with the current direction.
		GameObject go = Instantiate (_Road) as GameObject; 
		go.transform.position = transform.position;
		go.transform.rotation = transform.rotation;
		go.transform.parent = _RoadParent;
		go.transform.localScale = new Vector3 (1.1f, 1.1f, 1.1f);
		StartCoroutine (IE_DestroyRoad (go, _MoveDir));
	}

	IEnumerator IE_DestroyRoad(GameObject go, MoveDir dir)
	{
		// After 2.5 s the piece is swapped for a collapse effect at the same local pose. The
		// effect is mirrored for Left, not rescaled for None, and removed 0.5 s later.
		yield return new WaitForSeconds (2.5f);

		GameObject collapse = Instantiate (_Collapse) as GameObject; 
		collapse.transform.parent = _RoadParent;
		collapse.transform.localPosition = go.transform.localPosition;
		collapse.transform.localRotation = go.transform.localRotation;
		
		if (dir == MoveDir.Left)
		{
			collapse.transform.localScale = new Vector3 (-1f, 1f, 1f);
		}
		else if (dir == MoveDir.Right)
		{
			collapse.transform.localScale = new Vector3 (1f, 1f, 1f);
		}
		Destroy (collapse, 0.5f);
		Destroy (go);
	}

	public void PutProp(GameObject current)
	{
		// Only two props are kept. For example, after A, B and C arrive, A is destroyed, B becomes
		// m_LastProp and C m_CurrentProp. Both then slide 1 unit down over 0.5 s with z set to 0.
		_PlayerState = PlayerState.Happy;

		if (m_LastProp)
		{
			Destroy (m_LastProp);
		}
	
		if (m_CurrentProp)
		{
			m_LastProp = m_CurrentProp;
		}
		
		m_CurrentProp = current;
		Vector3 target01 = new Vector3 (m_CurrentProp.transform.localPosition.x, m_CurrentProp.transform.localPosition.y - 1, 0f);
		TweenPosition.Begin (m_CurrentProp, 0.5f, target01);

		if (m_LastProp)
		{
			Vector3 target02 = new Vector3 (m_LastProp.transform.localPosition.x, m_LastProp.transform.localPosition.y - 1, 0f); 
			TweenPosition.Begin (m_LastProp, 0.5f, target02);
		}

		// A second later the mood returns to Idle, unless a touch has already switched it to
		// Driving.
		App.MgrTool.YieldMethod (1f, () => 
		{
			if (_PlayerState == PlayerState.Driving)
			{
				return;
			}
			_PlayerState = PlayerState.Idle;
		});
	}
}
