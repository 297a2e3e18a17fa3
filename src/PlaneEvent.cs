/*
 * Runs a plane, flown by a stegosaurus, that takes props delivered by LoadCar. Clicking the plane
 * while the car holds a prop sends the car on an automatic run to _Target. When a Stone-tagged
 * prop enters _Trigger after the drop, IE_Fly flies the plane off, destroys the prop and brings
 * the plane back before it can be chosen again. Visibility events of _Plane fade a looping
 * helicopter sound in and out in Update, and random idle animations play while it waits.
 */
using UnityEngine;
using System.Collections;

public class PlaneEvent : MonoBehaviour
{
    public enum StegoSaurusState
    {
        Idle,
        Happy,
        Driving,
    }

    private StegoSaurusState m_State;
    /// <summary>
    /// A changed value plays the Idle or Driving animation; Happy plays nothing here because the
    /// trigger handler picks Happy or Smile itself.
    /// </summary>
    public StegoSaurusState _State
    {
        set
        {
            if (value != m_State)
            {
                switch (value)
                {
                    case StegoSaurusState.Idle:
                        {
                            _StegosaurusAni.Play("Idle");
                        }
                        break;
                    case StegoSaurusState.Driving:
                        {
                            _StegosaurusAni.Play("Stegosaurus_Driving");
                        }
                        break;
                    case StegoSaurusState.Happy:
                        {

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

    public GameObject _Plane;
    public GameObject _Trigger;
    public Transform _Target;
    public LoadCar _LoadCar;
    public Animator _StegosaurusAni;
    private Collider2D m_PlaneCo;
    private GameObject m_Prop;
    /// <summary>
    /// True from a click until the plane has returned; it blocks further clicks and idle
    /// animations.
    /// </summary>
    private bool m_isSelect = false;
    private bool m_Enter = false;
    private bool m_Exit = false;
    /// <summary>
    /// Helicopter loop volume, from 0 to 1, changed by 1 per second.
    /// </summary>
    private float m_AudioVolume = 0;

    void Start()
    {
        m_PlaneCo = _Plane.GetComponent<Collider2D>();
        App.MgrTool.RandomMethod(gameObject, () =>
        {
            if (_State == StegoSaurusState.Idle && !m_isSelect)
            {
                // Idle animations play only while the stegosaurus is on screen.
                if (_StegosaurusAni.renderer.isVisible)
                {
                    int rand = Random.Range(0, 3);
                    if (rand == 0)
                    {
                        _StegosaurusAni.Play("Stegosaurus_Yawning");
                    }
                    else if (rand == 1)
                    {
                        _StegosaurusAni.Play("Stegosaurus_Sleep");
                    }
                    else if (rand == 2)
                    {
                        _StegosaurusAni.Play("Stegosaurus_BlinkEye");
                    }
                }
            }
        }, 3, 8);
        VisibleEvent.Get(_Plane).Event_BecameInvisible += ()=> 
        {
            // Fade-out starts only when there is sound to fade, and fade-in only when the volume
            // is not already full.
            if (m_AudioVolume > 0.1f)
            {
                m_Enter = false;
                m_Exit = true;
            }
        };
        VisibleEvent.Get(_Plane).Event_BecameVisible += () =>
        {
            if (m_AudioVolume < 1)
            {
                m_Enter = true;
                m_Exit = false;
            }
        };
        UIEventListener.Get(_Plane).onClick += delegate (GameObject go) 
        {
            // The click counts only while the player holds a prop and no delivery is in progress.
            // Disabling the plane's collider blocks further clicks, and _isCollect makes PutDown
            // raise _PropDrop.
            if (_LoadCar._Control == LoadCar.Control.PlayerControl && _LoadCar._GrabState == LoadCar.GrabState.Grabing && !m_isSelect)
            {
                m_PlaneCo.enabled = false;
                _LoadCar._isCollect = true;
                m_isSelect = true;
                _LoadCar._Target = _Target.position;
                _LoadCar._Control = LoadCar.Control.SystemControl;
                _LoadCar._CarState = LoadCar.CarState.AutoDriving;
                App.MgrTool.TweenShake(_Plane);
                App.MgrAudio.Play("item_click_3",false);
            }
        };
        Collider2DEvent.Get(_Trigger).Event_TriggerEnter2D += delegate (GameObject go, Collider2D other)
        {
            // Only a stone dropped for this delivery counts; clearing _PropDrop makes the handler
            // fire once per drop.
            if (other.transform.CompareTag("Stone") && m_isSelect && _LoadCar._PropDrop)
            {
                _State = StegoSaurusState.Happy;
                int rand = Random.Range(0, 2);
                if (rand == 0)
                {
                    _StegosaurusAni.Play("Stegosaurus_Happy");
                }
                else if (rand == 1)
                {
                    _StegosaurusAni.Play("Stegosaurus_Smile");
                }
                m_Prop = other.gameObject;
                _LoadCar._PropDrop = false;
                // Both values are set to 20, so the order stays 20 whether this handler or
                // PutDown's delayed restore of _ThingsLayer runs later. Parenting to _Trigger
                // makes the prop leave with the plane.
                _LoadCar._ThingsLayer = 20;
                m_Prop.GetComponent<SpriteRenderer>().sortingOrder = 20;
                m_Prop.GetComponent<Collider2D>().enabled = true;
                m_Prop.GetComponent<Collider2D>().isTrigger = false;
                m_Prop.transform.parent = _Trigger.transform;
                StartCoroutine(IE_Fly());
            }
        };
    }

    /// <summary>
    /// Waits 1 s, flies the plane to local (15, 20) over 3 s, destroys the prop, jumps the plane to
    /// (-15, 20) and flies it back to (0, 0) over 2 s, then re-enables clicks, about 6 s in all.
    /// _isCollect is cleared as the flight starts.
    /// </summary>
    IEnumerator IE_Fly()
    {
        yield return new WaitForSeconds(1f);
        _State = StegoSaurusState.Driving;
        _LoadCar._isCollect = false;
        Vector3 endPos = new Vector3(15, 20, 0);
        TweenPosition.Begin(_Plane, 3f, endPos);
        yield return new WaitForSeconds(3f);
        Destroy(m_Prop);
        _Plane.transform.localPosition = new Vector3(-15f, 20f, 0);
        TweenPosition.Begin(_Plane, 2f, new Vector3(0, 0, 0));
        yield return new WaitForSeconds(2f);
        m_PlaneCo.enabled = true;
        m_isSelect = false;
        _State = StegoSaurusState.Idle;
    }

    void Update()
    {
        // Fade-in raises the volume by 1 per second and stops at 1. Fade-out lowers it and stops
        // the clip once it drops below 0.1; from full volume that takes about 0.9 s.
        if (m_Enter)
        {
            m_AudioVolume += Time.deltaTime;
            m_AudioVolume = Mathf.Clamp(m_AudioVolume, 0, 1f);
            if (m_AudioVolume >= 1f)
            {
                m_AudioVolume = 1f;
                m_Exit = false;
                m_Enter = false;
            }
            App.MgrAudio.Play("helicopters_loop", true).volume = m_AudioVolume;
        }
        if (m_Exit)
        {
            App.MgrAudio.Play("helicopters_loop", true).volume = m_AudioVolume;
            m_AudioVolume -= Time.deltaTime;
            m_AudioVolume = Mathf.Clamp(m_AudioVolume, 0, 1f);
            if (m_AudioVolume < 0.1f)
            {
                m_AudioVolume = 0f;
                m_Enter = false;
                m_Exit = false;
                App.MgrAudio.Stop("helicopters_loop");
            }
        }
    }
}
