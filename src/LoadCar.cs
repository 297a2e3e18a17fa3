/*
 * Drives a tracked loader car whose arm picks up props and carries them to drop points. Under
 * PlayerControl, finger input moves the car left or right. Under SystemControl,
 * CarState.AutoDriving drives the car to a point 6 units left of _Target; LoadingThings then frees
 * the arm joints, and FixedUpdate pulls _Top toward the target. On arrival the arm calls GrabUp or
 * PutDown, chosen by _isGrabUp. Both paths end in UnLoadingThings: GrabUp after the arm has
 * travelled back to _OriginPos, PutDown after a 0.5 s delay. PropPutUp and PlaneEvent start these
 * runs by setting _Things, _Target and _CarState.
 */
using UnityEngine;

public class LoadCar : MonoBehaviour
{
    /// <summary>
    /// Stop and Driving serve player driving, AutoDriving serves the run to _Target, and Loading
    /// covers the time the arm works; CarControlInfo does nothing in Loading.
    /// </summary>
    public enum CarState
    {
        Stop,
        Driving,
        Loading,
        AutoDriving
    }

    /// <summary>
    /// PlayerControl lets finger input drive the car; SystemControl blocks it while an automatic
    /// run or an arm move is under way.
    /// </summary>
    public enum Control
    {
        PlayerControl,
        SystemControl
    }

    public enum GrabState
    {
        Null,
        GrabUp,
        TakeBack,
        Grabing,
        PutDown
    }

    #region
    public enum PlayerState
    {
        Idle,
        Driving,
        Happy,
        Surprised
    }

    private PlayerState m_PlayerState;
    /// <summary>
    /// A new value plays its animation and, for Happy and Surprised, a random voice clip. Assigning
    /// the current value again does nothing, so CarControlInfo can assign Driving every fixed step
    /// without restarting the clip. For Happy, outcomes 0 and 2 play the same animation and sounds,
    /// giving that pair a two in three chance.
    /// </summary>
    public PlayerState _PlayerState
    {
        set
        {
            if (value != m_PlayerState)
            {
                switch (value)
                {
                    case PlayerState.Idle:
                        {
                            _PlayerAni.Play("Player_Idle");
                        }
                        break;
                    case PlayerState.Driving:
                        {
                            _PlayerAni.Play("Player_Driving");
                        }
                        break;
                    case PlayerState.Happy:
                        {
                            int rand = Random.Range(0, 3);
                            if (rand == 0)
                            {
                                _PlayerAni.Play("Player_Happy02");
                                App.MgrAudio.RandomPlay(new string[] { "m_aha_1", "m_aha_2", "m_aha_3", "m_aha_4" }, false);
                            }
                            else if (rand == 1)
                            {
                                _PlayerAni.Play("Player_aou");
                                App.MgrAudio.RandomPlay(new string[] { "aou_1", "aou_2", "aou_3" }, false);
                            }
                            else if (rand == 2)
                            {
                                _PlayerAni.Play("Player_Happy02");
                                App.MgrAudio.RandomPlay(new string[] { "m_aha_1", "m_aha_2", "m_aha_3", "m_aha_4" }, false);
                            }
                        }
                        break;
                    case PlayerState.Surprised:
                        {
                            _PlayerAni.Play("Player_aou");
                            App.MgrAudio.RandomPlay(new string[] { "a01", "a02", "a03" }, false);
                        }
                        break;
                    default:
                        break;
                }
                m_PlayerState = value;
            }
        }
        get
        {
            return m_PlayerState;
        }
    }

    [HideInInspector]
    public CarState _CarState = CarState.Stop;
    [HideInInspector]
    public GrabState _GrabState = GrabState.Null;
    /// <summary>
    /// Prop the arm is aiming at or holding; PropPutUp sets it before an auto run, and PutDown's
    /// delayed step clears it.
    /// </summary>
    [HideInInspector]
    public GameObject _Things;
    /// <summary>
    /// Direction flags set from a tap. The Stop case clears both, and a LeftLimit collision clears
    /// _Left.
    /// </summary>
    [HideInInspector]
    public bool _Left = false;
    [HideInInspector]
    public bool _Right = false;
    /// <summary>
    /// Set by PlaneEvent when the held prop is bound for the plane; PutDown then raises _PropDrop
    /// instead of returning the prop to Idle.
    /// </summary>
    [HideInInspector]
    public bool _isCollect = false;
    [HideInInspector]
    public bool _PropDrop = false;
    /// <summary>
    /// Sorting order that PutDown gives back to the dropped prop; PropPutUp sets 30 and PlaneEvent
    /// sets 20.
    /// </summary>
    [HideInInspector]
    public int _ThingsLayer = 0;
    #endregion
    #region
    public GameObject _Body;
    public GameObject _Arm01;
    public GameObject _Arm02;
    public GameObject _Arm03Up;
    public GameObject _Arm03Down;
    public GameObject _Point04;
    public GameObject _Arm04Up;
    public GameObject _Top;
    public Animator _CaterpillarAni;
    public Animator _PlayerAni;
    /// <summary>
    /// World point the arm's _Top returns to after a grab and at start.
    /// </summary>
    public Transform _OriginPos;
    /// <summary>
    /// Parent for props once dropped, while _PropPos is their parent while carried.
    /// </summary>
    public Transform _Prop;
    public Transform _PropPos;
    /// <summary>
    /// Car speed along x in units per second, used by both player and automatic driving.
    /// </summary>
    public float _Speed;
    public GameObject[] _Wheels;
    #endregion
    #region
    private PropPutUp m_PropPutUp;
    private Transform m_Transform;
    private SpriteRenderer m_Arm03UpSp;
    private SpriteRenderer m_Point04Sp;
    private SpriteRenderer m_Arm04UpSp;
    private HingeJoint2D m_Arm01HJ;
    private HingeJoint2D m_Arm02HJ;
    private HingeJoint2D m_TopHJ;
    /// <summary>
    /// These limit structs are copied from the joints once. LoadingThings and UnLoadingThings edit
    /// the copies and assign them back, because JointAngleLimits2D is a struct and changing a copy
    /// alone does not reach the joint.
    /// </summary>
    private JointAngleLimits2D m_Arm01AL;
    private JointAngleLimits2D m_Arm02AL;
    private JointAngleLimits2D m_TopAL;
    #endregion
    #region
    [HideInInspector]
    public Control _Control = Control.SystemControl;
    [HideInInspector]
    public Vector3 _Target = Vector3.zero;
    /// <summary>
    /// Chooses what the arm does on arrival: true grabs, false puts down. GrabUp clears it and
    /// PutDown sets it again.
    /// </summary>
    [HideInInspector]
    public bool _isGrabUp = true;
    /// <summary>
    /// Checked only on finger down; lifting the finger still stops the car.
    /// </summary>
    [HideInInspector]
    public bool _CanControl = true;
    public Vector3 _CenterOfMass = Vector3.zero;
    private Vector3 m_Dir = Vector3.zero;
    /// <summary>
    /// Point the arm's _Top is moving to, either _Target or _OriginPos.
    /// </summary>
    private Vector3 m_Target = Vector3.zero;
    private bool m_Move = false;
    private bool m_BackOriginPos = false;
    /// <summary>
    /// Horizontal gap left between the car and _Target when AutoDriving stops, so the arm reaches
    /// out across roughly this distance.
    /// </summary>
    private float m_DueDis = 6f;
    private float m_ArmSpeed = 5f;
    /// <summary>
    /// Ramp requests for the engine loop volume: m_Down raises it toward 1 while driving, m_Up
    /// lowers it to 0.5 after stopping, and each clears the other.
    /// </summary>
    private bool m_Down = false;
    private bool m_Up = false;
    /// <summary>
    /// Engine loop volume, kept between 0.5 and 1 and changed by 1 per second, so a full ramp takes
    /// half a second.
    /// </summary>
    private float m_Volume = 0.5f;
    #endregion

    void Start()
    {
        // Init runs first so the cached joints and renderers exist before any callback uses them.
        // The idle callback plays only while the driver is Idle under SystemControl, and it calls
        // _PlayerAni.Play directly, leaving _PlayerState as Idle.
        Init();
        App.MgrTool.RandomMethod(gameObject, () =>
        {
            if (_PlayerState == PlayerState.Idle && _Control == Control.SystemControl)
            {
                int rand = Random.Range(0, 5);
                if (rand == 0)
                {
                    _PlayerAni.Play("Player_Sneezing");
                    App.MgrAudio.RandomPlay(new string[] { "aqie_3", "aqie_5", "aqie_6", "aqie_7", "aqie_8" }, false);
                }
                else if (rand == 1)
                {
                    _PlayerAni.Play("Player_Yawning");
                    App.MgrAudio.RandomPlay(new string[] { "haqian_1", "haqian_2", "haqian_3" }, false);
                }
                else if (rand == 2)
                {
                    _PlayerAni.Play("Player_BlinkEye");
                    App.MgrAudio.RandomPlay(new string[] { "en_2", "en_3" }, false);
                }
                else if (rand == 3)
                {
                    _PlayerAni.Play("Player_Happy02");
                    App.MgrAudio.RandomPlay(new string[] { "m_aha_1", "m_aha_2", "m_aha_3", "m_aha_4" }, false);
                }
                else if (rand == 4)
                {
                    _PlayerAni.Play("Player_aou");
                    App.MgrAudio.RandomPlay(new string[] { "a01", "a02", "a03" }, false);
                }
            }
        }, 3, 8);
        // Hitting an object tagged LeftLimit clears _Left, so the car stops moving left even with
        // the finger still down; _Right is untouched.
        Collider2DEvent.Get(gameObject).Event_ColliderEnter2D += delegate (GameObject go, Collision2D other)
        {
            if (other.transform.CompareTag("LeftLimit"))
            {
                if (_Left)
                {
                    _Left = false;
                }
            }
        };
    }

    private void Init()
    {
        App.MgrAudio.Play("engine_start", false);
        // Play is called twice, so "engine_start" is requested twice; the clip length read from
        // the second call sets the delay before the loop begins.
        float startTime = App.MgrAudio.Play("engine_start", false).clip.length;
        // The loop starts once the start clip's length has passed, and is skipped if it is already
        // playing.
        App.MgrTool.YieldMethod(startTime, () =>
        {
            if (!App.MgrAudio.IsPlaying("engine_loop_high"))
            {
                App.MgrAudio.Play("engine_loop_high", true).volume = m_Volume;
            }
        });
        m_Transform = transform;
        // Assigning the field first makes the property setter see no change, so no idle animation
        // is replayed here.
        m_PlayerState = PlayerState.Idle;
        _PlayerState = PlayerState.Idle;
        m_Arm01HJ = _Arm01.GetComponent<HingeJoint2D>();
        m_Arm02HJ = _Arm02.GetComponent<HingeJoint2D>();
        m_TopHJ = _Top.GetComponent<HingeJoint2D>();
        m_Arm03UpSp = _Arm03Up.GetComponent<SpriteRenderer>();
        m_Point04Sp = _Point04.GetComponent<SpriteRenderer>();
        m_Arm04UpSp = _Arm04Up.GetComponent<SpriteRenderer>();
        m_Arm01AL = m_Arm01HJ.limits;
        m_Arm02AL = m_Arm02HJ.limits;
        m_TopAL = m_TopHJ.limits;
        // Starting under SystemControl sends the arm back to _OriginPos. On arrival FixedUpdate
        // calls UnLoadingThings, which hands control to the player with GrabState Null because
        // nothing is held.
        if (_Control == Control.SystemControl)
        {
            App.MgrAudio.MultPlay("machine_move_end");
            m_BackOriginPos = true;
            m_Target = _OriginPos.position;
        }
    }

    private void OnFingerDown(FingerEvent e)
    {
        // Taps on stones, buttons or props are left to their own handlers. Any other tap while the
        // player has control drives the car toward the tapped side and starts raising the engine
        // volume.
        if (UICamera.currentObject.CompareTag("Stone"))
        {
            return;
        }
        if (UICamera.currentObject.CompareTag("Button"))
        {
            return;
        }
        if (UICamera.currentObject.CompareTag("Prop"))
        {
            return;
        }
        if (_Control == Control.PlayerControl)
        {
            if (_CanControl)
            {
                Vector3 screenPos = e.Position;
                // Subtracting the camera's z turns the depth into a distance from the camera; with
                // a camera at z -10 and an input z of 0, the depth is 10 and the point lands on
                // the z = 0 plane.
                screenPos.z -= Camera.main.transform.position.z;
                Vector3 tapPos = Camera.main.ScreenToWorldPoint(screenPos);
                // A tap exactly at the car's x counts as left.
                if (tapPos.x > m_Transform.position.x)
                {
                    _Left = false;
                    _Right = true;
                }
                else
                {
                    _Left = true;
                    _Right = false;
                }
                _CarState = CarState.Driving;
                m_Down = true;
            }
        }
    }

    private void OnFingerUp(FingerEvent e)
    {
        // Releasing stops the car and starts lowering the engine volume; the Stop case in
        // CarControlInfo then clears the direction flags.
        if (_Control == Control.PlayerControl)
        {
            _CarState = CarState.Stop;
            _PlayerState = PlayerState.Idle;
            m_Up = true;
        }
    }

    private void FixedUpdate()
    {
        // CarControlInfo runs before the arm moves. m_Move carries the arm to a grab or drop point
        // and m_BackOriginPos carries it home; both step _Top toward m_Target at m_ArmSpeed, 5
        // units per second, and finish within 0.2 units.
        CarControlInfo();
        if (m_Move)
        {
            if (_Control == Control.SystemControl)
            {
                m_Dir = (m_Target - _Top.transform.position);
                _Top.transform.Translate(m_Dir.normalized * Time.fixedDeltaTime * m_ArmSpeed);
                float dis = Vector3.Distance(_Top.transform.position, m_Target);
                if (Mathf.Abs(dis) < 0.2f)
                {
                    // m_Move is cleared before the action so the grab or drop runs only once;
                    // _isGrabUp picks which one.
                    m_Move = false;
                    if (_isGrabUp)
                    {
                        GrabUp();
                    }
                    else
                    {
                        PutDown();
                    }
                }
            }
        }
        if (m_BackOriginPos)
        {
            m_Dir = m_Target - _Top.transform.position;
            _Top.transform.Translate(m_Dir.normalized * Time.fixedDeltaTime * m_ArmSpeed);
            float distance = Vector3.Distance(_Top.transform.position, m_Target);
            if (Mathf.Abs(distance) < 0.2f)
            {
                // Arriving home hands the arm back through UnLoadingThings, which also restores
                // player control.
                m_BackOriginPos = false;
                UnLoadingThings();
            }
        }
    }

    private void CarControlInfo()
    {
        switch (_CarState)
        {
            case CarState.Stop:
                {
                    if (m_Up)
                    {
                        m_Down = false;
                        // Volume falls by 1 per second: starting from 1, it reaches the 0.5 floor
                        // after 0.5 s, then m_Up is cleared and the ramp stops.
                        m_Volume -= Time.fixedDeltaTime;
                        m_Volume = Mathf.Clamp(m_Volume, 0.5f, 1f);
                        if (m_Volume <= 0.5f)
                        {
                            m_Volume = 0.5f;
                            m_Up = false;
                        }
                        App.MgrAudio.Play("engine_loop_high", true).volume = m_Volume;
                    }
                    // While the driver is Happy after a grab, the step returns before resetting
                    // the flags and state, so the Happy animation is not replaced by Idle.
                    if (_PlayerState == PlayerState.Happy) return;
                    _Left = false;
                    _Right = false;
                    _PlayerState = PlayerState.Idle;
                    break;
                }
            case CarState.Driving:
                {
                    // Under SystemControl the Driving case does nothing, so the car does not move.
                    if (_Control == Control.SystemControl) break;
                    _PlayerState = PlayerState.Driving;
                    _CaterpillarAni.Play("Caterpillar_Loop");
                    if (_Left)
                    {
                        m_Transform.Translate(Vector3.left * Time.fixedDeltaTime * _Speed);
                        for (int i = 0; i < _Wheels.Length; i++)
                        {
                            // Wheels turn 10 degrees per fixed step, positive when going left and
                            // negative when going right.
                            _Wheels[i].transform.Rotate(new Vector3(0, 0, 10));
                        }
                    }
                    if (_Right)
                    {
                        m_Transform.Translate(Vector3.right * Time.fixedDeltaTime * _Speed);
                        for (int i = 0; i < _Wheels.Length; i++)
                        {
                            _Wheels[i].transform.Rotate(new Vector3(0, 0, -10));
                        }
                    }
                    if (m_Down)
                    {
                        m_Up = false;
                        m_Volume += Time.fixedDeltaTime;
                        m_Volume = Mathf.Clamp(m_Volume, 0.5f, 1f);
                        if (m_Volume >= 1f)
                        {
                            m_Volume = 1f;
                            m_Down = false;
                        }
                        App.MgrAudio.Play("engine_loop_high", true).volume = m_Volume;
                    }
                    break;
                }
            case CarState.Loading:
                {
                    break;
                }
            case CarState.AutoDriving:
                {
                    _PlayerState = PlayerState.Driving;
                    // Forcing SystemControl every step keeps finger input from taking over during
                    // the run.
                    _Control = Control.SystemControl;
                    _CaterpillarAni.Play("Caterpillar_Loop");
                    // The car moves left while its x is right of _Target.x - 6, otherwise right.
                    // Example: with _Target.x 10 and car x 20, 20 > 4, so it drives left.
                    if (m_Transform.position.x > _Target.x - m_DueDis)
                    {
                        m_Transform.Translate(Vector3.left * Time.fixedDeltaTime * _Speed);
                        for (int i = 0; i < _Wheels.Length; i++)
                        {
                            _Wheels[i].transform.Rotate(new Vector3(0, 0, 10));
                        }
                    }
                    else
                    {
                        m_Transform.Translate(Vector3.right * Time.fixedDeltaTime * _Speed);
                        for (int i = 0; i < _Wheels.Length; i++)
                        {
                            _Wheels[i].transform.Rotate(new Vector3(0, 0, -10));
                        }
                    }
                    // stopDis is zero when x equals _Target.x - 6. In the example above it starts
                    // at 16, and the run ends once the car is within 0.2 of x 4.
                    float stopDis = m_Transform.position.x - _Target.x + m_DueDis;
                    if (Mathf.Abs(stopDis) < 0.2f)
                    {
                        _CarState = CarState.Stop;
                        _PlayerState = PlayerState.Idle;
                        // The body turns kinematic so it stays put while the arm works;
                        // UnLoadingThings makes it dynamic again.
                        m_Transform.rigidbody2D.isKinematic = true;
                        _CarState = CarState.Loading;
                        // Arm sprites move to orders 90 and 91 and _Things to 100, so the prop is
                        // drawn above the arm.
                        ChangeArmSp(90);
                        _Things.GetComponent<SpriteRenderer>().sortingOrder = 100;
                        m_Target = _Target;
                        LoadingThings();
                        m_Up = true;
                    }
                    if (m_Down)
                    {
                        m_Up = false;
                        m_Volume += Time.fixedDeltaTime;
                        m_Volume = Mathf.Clamp(m_Volume, 0.5f, 1f);
                        if (m_Volume >= 1f)
                        {
                            m_Volume = 1f;
                            m_Down = false;
                        }
                        App.MgrAudio.Play("engine_loop_high", true).volume = m_Volume;
                    }
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Widens the joint limits so Arm01 and Arm02 can swing from -45 to 60 degrees and Top from -25
    /// to 30. It makes all three dynamic with no gravity on Top, then sets m_Move so FixedUpdate
    /// pulls Top to m_Target.
    /// </summary>
    public void LoadingThings()
    {
        App.MgrAudio.MultPlay("magnet_move");
        _Control = Control.SystemControl;
        m_Arm01AL.max = 60f;
        m_Arm01AL.min = -45f;
        m_Arm01HJ.limits = m_Arm01AL;

        m_Arm02AL.max = 60f;
        m_Arm02AL.min = -45f;
        m_Arm02HJ.limits = m_Arm02AL;
        
        m_TopAL.max = 30f;
        m_TopAL.min = -25f;
        m_TopHJ.limits = m_TopAL;
        _Arm01.rigidbody2D.isKinematic = false;
        _Arm02.rigidbody2D.isKinematic = false;
        _Top.rigidbody2D.isKinematic = false;
        _Top.rigidbody2D.gravityScale = 0f;
        _GrabState = GrabState.GrabUp;
        m_Move = true;
    }

    /// <summary>
    /// Narrows the joint limits to a resting range, stops all arm movement and gives control back
    /// to the player, letting Top sink within those limits under a gravity scale of 0.1. GrabState
    /// becomes Grabing when a prop is still attached after a grab, or Null after a drop, because
    /// PutDown clears _Things first.
    /// </summary>
    public void UnLoadingThings()
    {
        m_Arm01AL.max = -20f;
        m_Arm01AL.min = -30f;
        m_Arm01HJ.limits = m_Arm01AL;
        m_Arm02AL.max = 10f;
        m_Arm02AL.min = 0f;
        m_Arm02HJ.limits = m_Arm02AL;

        m_TopAL.max = 30f;
        m_TopAL.min = 20f;
        m_TopHJ.limits = m_TopAL;
        m_Move = false;
        m_BackOriginPos = false;
        _Control = Control.PlayerControl;
        _Top.rigidbody2D.gravityScale = 0.1f;
        m_Transform.rigidbody2D.isKinematic = false;
        if (_Things != null)
        {
            _GrabState = GrabState.Grabing;
        }
        else
        {
            _GrabState = GrabState.Null;
        }
    }

    /// <summary>
    /// Closes the claw halves by 20 degrees each over 0.5 s and parents the prop to _PropPos so it
    /// travels with the arm. After the same 0.5 s the prop becomes a kinematic trigger drawn at
    /// order 100, and _isGrabUp is cleared so the next arrival drops it. The arm then heads back to
    /// _OriginPos.
    /// </summary>
    public void GrabUp()
    {
        iTween.RotateAdd(_Arm03Up, new Vector3(0, 0, -20), 0.5f);
        iTween.RotateAdd(_Arm03Down, new Vector3(0, 0, 20), 0.5f);
        _Things.transform.parent = _PropPos;
        App.MgrTool.YieldMethod(0.5f, () =>
        {
            _isGrabUp = false;
            _GrabState = GrabState.TakeBack;
            _Things.rigidbody2D.isKinematic = true;
            _Things.GetComponent<Collider2D>().isTrigger = true;
            _Things.GetComponent<SpriteRenderer>().sortingOrder = 100;
            m_Target = _OriginPos.position;
            m_BackOriginPos = true;
            App.MgrAudio.MultPlay("machine_move_end");
            _PlayerState = PlayerState.Happy;
        });
    }

    /// <summary>
    /// Opens the claw, hands the prop back to _Prop and lets physics act on it. A drop for the
    /// plane (_isCollect) raises _PropDrop for PlaneEvent's trigger; otherwise the prop's own state
    /// returns to Idle, which makes it solid again.
    /// </summary>
    public void PutDown()
    {
        _Control = Control.SystemControl;
        iTween.RotateAdd(_Arm03Up, new Vector3(0, 0, 20), 0.5f);
        iTween.RotateAdd(_Arm03Down, new Vector3(0, 0, -20), 0.5f);
        _Things.transform.parent = _Prop;
        _Things.rigidbody2D.isKinematic = false;
        m_PropPutUp = _Things.GetComponent<PropPutUp>();
        if (!_isCollect)
        {
            _PropDrop = false;
            m_PropPutUp._State = PropPutUp.State.Idle;
        }
        else
        {
            _PropDrop = true;
        }
        // After 0.5 s the prop gets _ThingsLayer as its sorting order, _Things is cleared, and
        // UnLoadingThings sets GrabState to Null. PropPutUp waits 0.55 s so that this step does
        // not clear the new _Things it sets.
        App.MgrTool.YieldMethod(0.5f, () =>
        {
            _isGrabUp = true;
            _Things.GetComponent<SpriteRenderer>().sortingOrder = _ThingsLayer;
            _Things = null;
            UnLoadingThings();
        });
    }

    /// <summary>
    /// Both arm sprites get the given order and the joint sprite sits one above; for example, 90
    /// gives 90, 91 and 90.
    /// </summary>
    public void ChangeArmSp(int mSortingOrder)
    {
        m_Arm03UpSp.sortingOrder = mSortingOrder;
        m_Point04Sp.sortingOrder = mSortingOrder + 1;
        m_Arm04UpSp.sortingOrder = mSortingOrder;
    }
}
