/*
 * Drives a 2D bulldozer from touch input and keeps its driver animation, engine sound and bucket
 * arm in step with what it meets. Finger down picks a direction by comparing the touch's world x
 * with the bulldozer's x. Finger up returns it to idle. FixedUpdate turns those flags into
 * movement, wheel spin and a volume ramp on the looping engine sound. Setting _PlayerState plays
 * the matching driver animation and voice, and the idle step keeps forcing Idle unless the driver
 * is Happy. Bucket hooks lower the arm and slow down when a stone trigger is entered from its left
 * and raise it again on exit, while the public PutProp shows a handed-in prop and keeps only the
 * previous one beside it.
 */
using System;
using UnityEngine;

/// <summary> 推土机开始控制 </summary>
public class BulldozerController : MonoBehaviour
{
    /// <summary> 推土机状态 </summary>
    public enum BulldozerState
    {
        Driving,//启动中
        Idle    //待机
    }
    /// <summary> 玩家状态 </summary>
    public enum PlayerState
    {
        Idle,    //待机
        Driving, //开车
        Happy,   //高兴
        Surprised//惊讶
    }
    /// <summary> 控制状态 </summary>
    public enum ControllerState
    {
        NoneControl,  //不受控制
        PlayerControl,//玩家控制
        SyetemControl //系统控制
    }

    /// <summary>
    /// Backing field for _PlayerState; its default is Idle, the first enum member.
    /// </summary>
    private PlayerState      m_PlayerState;

    /// <summary>
    /// Only PlayerControl lets touches start a drive, lets Driving actually move the bulldozer and
    /// lets idle fidgets play.
    /// </summary>
    public  ControllerState  _ControlState = ControllerState.PlayerControl;
    public  BulldozerState   _BulldozerState = BulldozerState.Idle;
    public  PlayerState      _PlayerState
    {
        get
        {
            return m_PlayerState;
        }
        set
        {
            // Animation and sound play only on a real change, so BulldozerStateInfo can assign the
            // same state every physics step without restarting them.
            if (value != m_PlayerState)
            {
                switch (value)
                {
                    case PlayerState.Idle:
                        _PlayerAni.Play("Player_Idle");
                        break;
                    case PlayerState.Driving:
                        _PlayerAni.Play("Player_Driving");
                        break;
                    case PlayerState.Happy:
                        // Range(0, 3) yields 0, 1 or 2; indices 0 and 2 play the same animation
                        // and clips, so that pair comes up two times in three.
                        int happyIndex = UnityEngine.Random.Range(0, 3);
                        if(happyIndex == 0)
                        {
                            _PlayerAni.Play("Player_Happy02");
                            App.MgrAudio.RandomPlay(new string[] { "m_aha_1", "m_aha_2", "m_aha_3", "m_aha_4" },false);
                        }else if (happyIndex == 1)
                        {
                            _PlayerAni.Play("Player_aou");
                            App.MgrAudio.RandomPlay(new string[] { "aou_1", "aou_2", "aou_3" },false);
                        }
                        else if(happyIndex == 2)
                        {
                            _PlayerAni.Play("Player_Happy02");
                            App.MgrAudio.RandomPlay(new string[] { "m_aha_1", "m_aha_2", "m_aha_3", "m_aha_4" }, false);
                        }
                        break;
                    case PlayerState.Surprised:
                        _PlayerAni.Play("Player_aou");
                        App.MgrAudio.RandomPlay(new string[] { "a01", "a02", "a03" },false);
                        break;
                }
                m_PlayerState = value;
            }
        }
    }

    public  GameObject       _Player;
    public  GameObject       _BulldozerBody;
    public  GameObject       _BigArm;
    public  GameObject       _SmallArm;
    public  GameObject       _Bucket;
    public  GameObject       _Prop;

    /// <summary>
    /// Also changed from outside: the bucket hooks set 1 and 4, and Crusher_Stone sets it back to
    /// 4.
    /// </summary>
    public  float            _Speed = 4f;

    public  GameObject[]     _BulldozerWheels;


    [HideInInspector]
    public  Animator         _PlayerAni;
    /// <summary>
    /// _Left and _Right are set by OnFingerDown, at most one at a time, and cleared by the idle
    /// step or by the LeftLimit collision.
    /// </summary>
    [HideInInspector]
    public  bool             _Left;
    [HideInInspector]
    public  bool             _Right;

    private GameObject       m_CurrentProp;
    private GameObject       m_LastProp;
    private Transform        m_Transform;

    /// <summary>
    /// Applied to the Rigidbody2D once in Awake; later edits are not reapplied.
    /// </summary>
    public  Vector2          _CenterOfmass = Vector2.zero;

    /// <summary>
    /// True while the arm is lowered, so PutDownArm and PackUpArm alternate and their opposite
    /// rotations cancel out.
    /// </summary>
    private bool             m_PutDown;
    /// <summary>
    /// m_Down and m_Up request the engine volume ramp up or down; each is cleared when its ramp
    /// reaches its limit or the other direction starts.
    /// </summary>
    private bool             m_Down;
    private bool             m_Up;

    /// <summary>
    /// Counts stone-trigger overlaps that began with the bucket left of the trigger; the arm reacts
    /// only to the first such enter and the matching last exit.
    /// </summary>
    private int              m_EnterNum = 0;

    /// <summary>
    /// Engine loop volume, held between 0.5 while idle and 1 while driving.
    /// </summary>
    private float            m_Volume = 0.5f;

    void Awake()
    {
        m_Transform = transform;
        m_Transform.rigidbody2D.centerOfMass = _CenterOfmass;
        _PlayerAni = _Player.GetComponent<Animator>();
        // m_PlayerState already defaults to Idle, so this assignment fails the setter's change
        // check and plays no animation.
        _PlayerState = PlayerState.Idle;
    }

    void Start()
    {
        App.MgrAudio.Play("engine_start",false, 1f, 1f);
        // The start clip's length is handed to YieldMethod along with the callback that starts the
        // high engine loop at m_Volume; the IsPlaying check stops a second copy of the loop from
        // being started.
        float time = App.MgrAudio.Play("engine_start",false, 1f, 1f).clip.length;
        App.MgrTool.YieldMethod(time, () => {
            if(!App.MgrAudio.IsPlaying("engine_loop_high"))
            {
               App.MgrAudio.Play("engine_loop_high", true, 1f, 1f).volume = m_Volume;
            }
        });

        // Idle fidgets: the callback acts only while the driver is Idle under player control, and
        // Range(0, 5) picks one of five animation and voice pairs; 3 and 8 are the bounds passed
        // to RandomMethod.
        App.MgrTool.RandomMethod(gameObject, () =>{
            if (_PlayerState == PlayerState.Idle && _ControlState == ControllerState.PlayerControl)
            {
                int idleIndex = UnityEngine.Random.Range(0, 5);
                if (idleIndex == 0)
                {
                    _PlayerAni.Play("Player_Sneezing");
                    App.MgrAudio.RandomPlay(new string[] { "aqie_3", "aqie_5", "aqie_6", "aqie_7", "aqie_8" },false);
                }
                else if (idleIndex == 1)
                {
                    _PlayerAni.Play("Player_Yawning");
                    App.MgrAudio.RandomPlay(new string[] { "haqian_1", "haqian_2", "haqian_3" },false);
                }
                else if (idleIndex == 2)
                {
                    _PlayerAni.Play("Player_BlinkEye");
                    App.MgrAudio.RandomPlay(new string[] { "en_2", "en_3" },false);
                }
                else if (idleIndex == 3)
                {
                    _PlayerAni.Play("Player_Happy02");
                    App.MgrAudio.RandomPlay(new string[] { "m_aha_1", "m_aha_2", "m_aha_3", "m_aha_4" },false);
                }
                else if (idleIndex == 4)
                {
                    _PlayerAni.Play("Player_aou");
                    App.MgrAudio.RandomPlay(new string[] { "a01", "a02", "a03" },false);
                }
            }
        },3,8);

        // An enter counts only while the bucket is still left of the trigger; the first counted
        // enter lowers the arm and drops speed from 4 to 1.
        Collider2DEvent.Get(_Bucket).Event_TriggerEnter2D += (go, other) =>
        {
            if(other.tag == "StoneTrigger")
            {
                if(_Bucket.transform.position.x < other.transform.position.x)
                {
                    if(!m_PutDown && m_EnterNum == 0)
                    {
                        _Speed = 1f;
                        PutDownArm();
                    }
                    m_EnterNum++;
                }
            }
        };
        // A stone or fruit touching the bucket gets a rightward force of 30 on every stay
        // callback, which pushes it ahead of the bulldozer.
        Collider2DEvent.Get(_Bucket).Event_ColliderStay2D += (go,other) =>
        {
            if(other.transform.tag == "Stone" || other.transform.tag == "Fruit")
            {
                other.transform.rigidbody2D.AddForce(Vector3.right * 30);
            }
        };
        Collider2DEvent.Get(_Bucket).Event_TriggerExit2D += (go, other) =>
        {
            if (other.tag == "StoneTrigger")
            {
                // The arm comes up and speed returns to 4 only when the last counted overlap ends;
                // with two overlapping triggers, leaving the first at count 2 changes nothing.
                if (m_PutDown && m_EnterNum == 1)
                {
                    _Speed = 4f;
                    PackUpArm();
                }
                // Exits whose enter came from behind the bucket were not counted, so the count
                // stops at zero.
                if (m_EnterNum > 0)
                {
                    m_EnterNum--;
                }
            }
        };
        // A LeftLimit hit clears _Left, which stops leftward movement while the state stays
        // Driving until the finger lifts.
        Collider2DEvent.Get(gameObject).Event_ColliderEnter2D += (go,other) =>
        {
            if(other.transform.CompareTag("LeftLimit"))
            {
                if(_Left)
                {
                    _Left = false;
                }
            }
        };
    }
 
    void OnFingerDown(FingerDownEvent e)
    {
        if (_ControlState == ControllerState.PlayerControl)
        {     
            // Touches over objects tagged Button or Bulldozer are ignored and do not steer.
            if (UICamera.currentObject.tag == "Button" || UICamera.currentObject.tag == "Bulldozer")
            {
                return;
            }
            Vector3 screenPos = e.Position;
            // Subtracts the camera's z from the depth: with a camera at z = -10 and a touch z of 0
            // the depth becomes 10, the distance to the z = 0 plane that ScreenToWorldPoint then
            // lands on.
            screenPos.z -= Camera.main.transform.position.z;
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
            // A touch at exactly the bulldozer's x falls to the else branch and drives left.
            if (worldPos.x > m_Transform.position.x)
            {
                _Right = true;
                _Left = false;
                _BulldozerState = BulldozerState.Driving;
            }
            else
            {
                _Right = false;
                _Left = true;
                _BulldozerState = BulldozerState.Driving;
            }
            // Requests the engine volume ramp up in the next physics steps.
            m_Down = true;
        }
    }

    void OnFingerUp(FingerUpEvent e)
    {
        // Only a drive under way is stopped, and m_Up then ramps the engine down.
        if (_BulldozerState == BulldozerState.Driving)
        {
            _BulldozerState = BulldozerState.Idle;
            m_Up = true;
        }
    }

    /// <summary>
    /// Runs once per physics step, so movement and the volume ramp advance by Time.fixedDeltaTime
    /// on each call.
    /// </summary>
    void FixedUpdate()
    {
        BulldozerStateInfo();
    }

    /// <summary> 推土机状态信息 </summary>
    void BulldozerStateInfo()
    {
        switch (_BulldozerState)
        {
            case BulldozerState.Idle:
                // Happy survives the idle step until PutProp's delayed callback clears it; any
                // other idle step forces Idle and clears both directions.
                if(_PlayerState == PlayerState.Happy)
                {
                    return;
                }
                _PlayerState = PlayerState.Idle;
                _Left = false;
                _Right = false;
                if (m_Up)
                {                          
                    m_Down = false;
                    // Volume falls one unit per second of fixed time, so 1 to 0.5 takes 0.5 s,
                    // e.g. 25 steps at 0.02 s, and it is reapplied through Play on each step.
                    m_Volume -= Time.fixedDeltaTime;
                    m_Volume = Mathf.Clamp(m_Volume, 0.5f, 1);
                    if(m_Volume <= 0.5f)
                    {
                        m_Volume = 0.5f;
                        m_Up = false;
                    }
                    App.MgrAudio.Play("engine_loop_high", true, 1f, 1f).volume = m_Volume;
                }               
                break;
            case BulldozerState.Driving:
                // Driving overrides Happy at once and stays even when neither direction flag is
                // set, e.g. after a LeftLimit hit.
                _PlayerState = PlayerState.Driving;
                if (_Left && _ControlState == ControllerState.PlayerControl)
                {
                    // Translate moves in local space at _Speed units per second, 0.08 units per
                    // 0.02 s step at the default speed of 4.
                    m_Transform.Translate(Vector3.left * Time.fixedDeltaTime * _Speed);
                    for (int i = 0; i < _BulldozerWheels.Length; i++)
                    {
                        // Wheels turn _Speed * 1.5 degrees per step about z, which is 6 at speed 4
                        // and 1.5 at the bucket's slowed speed of 1; left is positive and right is
                        // negative.
                        _BulldozerWheels[i].transform.Rotate(new Vector3(0, 0, _Speed * 1.5f));
                    }
                }
                else if (_Right && _ControlState == ControllerState.PlayerControl)
                {
                    m_Transform.Translate(Vector3.right * Time.fixedDeltaTime * _Speed);
                    for (int i = 0; i < _BulldozerWheels.Length; i++)
                    {
                        _BulldozerWheels[i].transform.Rotate(new Vector3(0, 0, -_Speed * 1.5f));
                    }
                }
                if (m_Down)
                {                    
                    m_Up = false;
                    // Mirror of the idle ramp: 0.5 to 1 over 0.5 s of fixed time, after which
                    // m_Down is cleared.
                    m_Volume += Time.fixedDeltaTime;
                    m_Volume = Mathf.Clamp(m_Volume, 0.5f, 1);
                    if (m_Volume >= 1)
                    {
                        m_Volume = 1;
                        m_Down = false;
                    }
                    App.MgrAudio.Play("engine_loop_high", true, 1f, 1f).volume = m_Volume;
                }               
                break;
            default:
                break;
        }
    }

    private void PackUpArm()
    {
        // Adds +8 degrees to the big arm and +20 to the small arm over 0.5 s, exactly undoing
        // PutDownArm's rotation.
        App.MgrAudio.MultPlay("rotate_down",1f,1f);
        iTween.RotateAdd(_BigArm, new Vector3(0f, 0f, 8f), 0.5f);
        iTween.RotateAdd(_SmallArm, new Vector3(0f, 0f, 20f), 0.5f);
        m_PutDown = false;
    }

    private void PutDownArm()
    {
        // Adds -8 and -20 degrees over 0.5 s; called only from the bucket's first counted
        // stone-trigger enter.
        App.MgrAudio.MultPlay("rotate_down",1f,1f);
        iTween.RotateAdd(_BigArm, new Vector3(0f, 0f, -8f), 0.5f);
        iTween.RotateAdd(_SmallArm, new Vector3(0f, 0f, -20f), 0.5f);
        m_PutDown = true;
    }

    /// <summary> 放下石头 </summary>
    public void PutProp(GameObject current)
    {
        // Happy keeps the idle step from overriding the driver. Of the props handed in, only the
        // last two are kept: after A, B and C, A is destroyed and B and C remain, and each kept
        // prop moves 1 down in local y on every call.
        _PlayerState = PlayerState.Happy;
        if (m_LastProp)
        {
            Destroy(m_LastProp);
        }
        if (m_CurrentProp)
        {
            m_LastProp = m_CurrentProp;
        }
        m_CurrentProp = current;
        //播放定点音效
        App.MgrAudio.MultPlay("gem_incar", 1f, 1f);
        // The target is one unit below the prop's current local position, so the previous prop
        // sinks one more unit each time it is kept.
        Vector3 currentPos = new Vector3(m_CurrentProp.transform.localPosition.x,
                                        m_CurrentProp.transform.localPosition.y - 1,
                                        0);
        TweenPosition.Begin(m_CurrentProp, 0.5f, currentPos);
        if (m_LastProp)
        {
            Vector3 lastPos = new Vector3(m_LastProp.transform.localPosition.x,
                                                      m_LastProp.transform.localPosition.y - 1,
                                                      0);
            TweenPosition.Begin(m_LastProp, 0.5f, lastPos);
        }

        // After 1 s the driver goes back to Idle unless a drive has started in the meantime.
        App.MgrTool.YieldMethod(1f, () =>
        {
            if (_PlayerState != PlayerState.Driving)
            {
                _PlayerState = PlayerState.Idle;
            }
        });
    }
}
