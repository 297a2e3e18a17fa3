/*
 * Runs a stone blender scene: when a stone enters the trigger it is frozen in place and a
 * coroutine starts the blender animations, sound, a lowered rod and a mud flow. The coroutine
 * counts the stone 2.5 s later, and from the sixth stone on it sets the bulldozer's speed to 4. If
 * no newer stone arrived in that time, the mud flow ends and a second coroutine stops the blender,
 * raises the rod and, at six stones, starts the truck. When the visible marker leaves the screen
 * with the bulldozer to its left, the count resets and the truck and stone events reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Blender_StoneEvent : MonoBehaviour 
{
    public enum BlenderState
    {
        Null = 0,
        Blender = 1,
    }

    public enum MudState
    {
        Null = 0,
        MudFlow = 1,
    }

    public GameObject _StoneTrigger;
    public GameObject _Visible;
    public GameObject _Rod;

    public Animator _BlenderAni;
    public Animator _Mud_Par01Ani;
    public Animator _Mud_Par02Ani;
    public Animator _MudFlowAni;
    public Animator _MudPileAni;


    public StoneEvent _StoneEvent;
    public TruckEvent _TruckEvent;

    private BlenderState m_BlenderState;
    private MudState m_MudState;
    /// <summary>
    /// Found once by tag in Start and may be null. The invisibility handler checks it before use.
    /// </summary>
    private GameObject m_Bulldozer;


    /// <summary>
    /// Counts stones fed into the blender. Only the invisibility handler sets it back to 0.
    /// </summary>
    private int m_StoneNum;
    /// <summary>
    /// Time the most recent stone entered. Each entry overwrites it, so a waiting coroutine can
    /// tell whether a later stone arrived.
    /// </summary>
    private float m_dTime;
    /// <summary>
    /// Rod rest position, captured before any tween moves it.
    /// </summary>
    private Vector3 m_RodPos;

	// Use this for initialization
    void Start()
    {
        m_Bulldozer = GameObject.FindGameObjectWithTag("Bulldozer");
        m_RodPos = _Rod.transform.localPosition;

        Collider2DEvent.Get(_StoneTrigger).Event_TriggerEnter2D += (GameObject go, Collider2D other) =>{
            if (other.tag == "Stone")
            {
                // Making the stone a kinematic trigger stops physics from pushing it, so the
                // blender animation can take over.
                other.GetComponent<Collider2D>().isTrigger = true;
                other.rigidbody2D.isKinematic = true;
                StartCoroutine(IE_StartBlender());
                // Set after StartCoroutine, but the coroutine reads it only after its waits.
                m_dTime = Time.time;
            }
        };

        VisibleEvent.Get(_Visible).Event_BecameInvisible += () =>
        {
            if (_TruckEvent._CanRest && m_Bulldozer)
            {
                float px = m_Bulldozer.transform.position.x - _Visible.transform.position.x;

                // A negative px means the bulldozer is left of the marker.
                if (px < 0.0f)
                {
                    // Cleared first, so later invisibility events do nothing until the truck sets
                    // it again.
                    _TruckEvent._CanRest = false;
                    m_StoneNum = 0;

                    _TruckEvent.Rest();
                    _StoneEvent.Rest();

                    _MudPileAni.Play("Empty");
                }
               
            }
        };    
    }

    IEnumerator IE_StartBlender()
    {
        // Only a stone arriving while the blender is idle starts it. Stones arriving during
        // blending go straight to the 2.5 s wait.
        if (m_BlenderState == BlenderState.Null)
        {
            _Mud_Par01Ani.Play("WaterJamPart_Start");
            _BlenderAni.Play("Blender_Loop");
            App.MgrAudio.Play("rocks_blender_2");

            // Lowers the rod 0.8 in y over 1 s.
            Vector3 v3 = new Vector3(m_RodPos.x, m_RodPos.y - 0.8f, m_RodPos.z);
            TweenPosition.Begin(_Rod, 1.0f, v3);

            m_BlenderState = BlenderState.Blender;

            yield return new WaitForSeconds(0.5f);

            if (m_MudState == MudState.Null)
            {
                _MudFlowAni.Play("WaterJam02_Start"); 
                m_MudState = MudState.MudFlow;

                yield return new WaitForSeconds(0.5f);
                _Mud_Par02Ani.Play("WaterJamPart_Start");
                _MudPileAni.Play("WaterJamPile");
            }
        }

        yield return new WaitForSeconds(2.5f);

        float dtime = Time.time - m_dTime;

        m_StoneNum += 1;


        if (m_StoneNum >= 6)
        {
            BulldozerController BC = FindObjectOfType(typeof(BulldozerController)) as BulldozerController;
            BC._Speed = 4.0f;
        }

        // While blending, stones at t=10 and t=11 wake at 12.5 (dtime 1.5, keep running) and 13.5
        // (dtime 2.5, stop). Resetting MudState stops a second end.
        if (dtime > 2.45f && m_MudState == MudState.MudFlow)
        { 
             _MudFlowAni.Play("WaterJam02_End");
             m_MudState = MudState.Null;
            StartCoroutine(IE_EndBlender());
        }

    }

    IEnumerator IE_EndBlender()
    { 
        yield return new WaitForSeconds(0.2f);
        _Mud_Par02Ani.Play("WaterJamPart_End");
        yield return new WaitForSeconds(0.2f);
        // Back to Null so the next stone restarts the blender.
        m_BlenderState = BlenderState.Null;
        _Mud_Par01Ani.Play("WaterJamPart_End");
        _BlenderAni.Play("Stop");
        App.MgrAudio.Stop("rocks_blender_2");

        // Raises the rod back to where it rested, 0.8 above where it was lowered.
        TweenPosition.Begin(_Rod, 0.5f, m_RodPos);
        yield return new WaitForSeconds(2.0f);

        // The truck moves only once six stones have been counted.
        if (m_StoneNum >= 6)
        {
            _TruckEvent._StartMove = true; // 卡车前向移动
            App.MgrAudio.Play("truck_engine_start");
        }
     
    }

}
