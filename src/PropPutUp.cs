/*
 * Makes a prop the loader car can fetch on a click. Its State drives the collider and rigidbody.
 * While Idle, touching a floor or stone makes it solid again and sets its draw order. OnClick
 * sends LoadCar on an automatic run to the prop, first dropping any prop the car already holds.
 */
using UnityEngine;

public class PropPutUp : MonoBehaviour
{
    public enum State
    {
        Idle,
        GrabUp,
        Collect,
    }
    [SerializeField]
    private State m_State = State.Idle;
    public LoadCar _LoadCar;
    [HideInInspector]
    private Collider2D m_Collider;
    private SpriteRenderer m_Sp;
    private Transform m_Transform;
    [HideInInspector]
    public float _Time = 1.6f;

    /// <summary>
    /// Idle makes the prop a solid dynamic body, GrabUp and Collect make it kinematic, and Collect
    /// also disables the collider; the setter acts only on a change.
    /// </summary>
    public State _State
    {
        set
        {
            if (value != m_State)
            {
                switch (value)
                {
                    case State.Idle:
                        {
                            m_Collider.isTrigger = false;
                            m_Transform.rigidbody2D.isKinematic = false;
                        }
                        break;
                    case State.GrabUp:
                        {
                            m_Transform.rigidbody2D.isKinematic = true;
                        }
                        break;
                    case State.Collect:
                        {
                            m_Collider.enabled = false;
                            m_Transform.rigidbody2D.isKinematic = true;
                        }
                        break;
                    default:
                        break;
                }
                m_State = value;
            }
        }
        get
        {
            return m_State;
        }
    }
    
    void Start()
    {
        m_Transform = transform;
        m_Collider = GetComponent<Collider2D>();
        m_Sp = GetComponent<SpriteRenderer>();
        // Assigning the field first means the setter sees no change, so Start leaves the collider
        // and rigidbody as set up in the scene.
        m_State = State.Idle;
        _State = State.Idle;
        // With no car assigned, the object tagged LoadCar is used.
        if (!_LoadCar)
        {
            _LoadCar = GameObject.FindGameObjectWithTag("LoadCar").GetComponent<LoadCar>();
        }
        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate (GameObject go, Collider2D other)
        {
            // A prop falling as a trigger becomes solid on touching a floor or stone, and the
            // floors also raise its draw order to 30.
            if (other.transform.CompareTag("PropFloor") && _State == State.Idle)
            {
                m_Collider.isTrigger = false;
                m_Sp.sortingOrder = 30;
            }
            if (other.CompareTag("Stone") && _State == State.Idle)
            {
                m_Collider.isTrigger = false;
            }
            if (other.CompareTag("ThowFloor") && _State == State.Idle)
            {
                m_Collider.isTrigger = false;
                m_Sp.sortingOrder = 30;
            }
        };
        Collider2DEvent.Get(gameObject).Event_ColliderEnter2D += delegate (GameObject go, Collision2D other)
        {
            // Landing on a ThowFloor parents the prop to that floor's parent, so it moves with
            // that object.
            if (other.transform.CompareTag("ThowFloor")&&_State == State.Idle)
            {
                m_Collider.isTrigger = false;
                m_Sp.sortingOrder = 30;
                m_Transform.parent = other.transform.parent; 
            }
        };
    }

    void OnClick()
    {
        // Clicks count only for an Idle prop while the player controls the car, and not while the
        // arm is grabbing, returning or putting down.
        if (_State == State.Idle && (_LoadCar._Control == LoadCar.Control.PlayerControl))
        {
            if (_LoadCar._GrabState == LoadCar.GrabState.GrabUp)
            {
                return;
            }
            if (_LoadCar._GrabState == LoadCar.GrabState.TakeBack)
            {
                return;
            }
            if (_LoadCar._GrabState == LoadCar.GrabState.PutDown)
            {
                return;
            }
            _LoadCar._Control = LoadCar.Control.SystemControl;
            App.MgrAudio.MultPlay("touch_gem");
            // When another prop is held, PutDown drops it first. The new target is set 0.55 s
            // later, after PutDown's 0.5 s step has cleared _Things and reset GrabState, so that
            // step cannot wipe the new target. _ThingsLayer 30 is the order this prop gets when it
            // is later put down.
            if (_LoadCar._GrabState == LoadCar.GrabState.Grabing)
            {
                _State = State.GrabUp;
                App.MgrTool.TweenShake(gameObject);
                _LoadCar.PutDown();
                App.MgrTool.YieldMethod(0.55f, () =>
                {
                    _LoadCar._Things = gameObject;
                    _LoadCar._Target = m_Transform.position;
                    _LoadCar._ThingsLayer = 30;
                    _LoadCar._CarState = LoadCar.CarState.AutoDriving;

                });
            }
            else if (_LoadCar._GrabState == LoadCar.GrabState.Null)
            {
                _LoadCar._Things = gameObject;
                _LoadCar._Target = m_Transform.position;
                _LoadCar._ThingsLayer = 30;
                _State = State.GrabUp;
                App.MgrTool.TweenShake(gameObject);
                _LoadCar._CarState = LoadCar.CarState.AutoDriving;
            }           
        }
    }
}
