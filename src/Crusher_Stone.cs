/*
 * Runs a crusher. Stones entering _StoneTrigger are frozen and tweened to _TargetPos, and a
 * coroutine for each stone counts it and lets gravel fall under the _DropPos points. Once every
 * stone of _StoneEvent is done, the coroutine sets the truck (One mode) or the harvesters (Three
 * mode) moving. Gravel comes from one shared callback whose limit grows with the stone count. When
 * _Visible leaves view with the bulldozer left of it and the vehicle allows a reset, counters are
 * cleared, stones and vehicle are reset and the spawned gravel is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Crusher_Stone : MonoBehaviour
{
    /// <summary> 粉碎机模式 </summary>
    public enum CrusherMode
    {
        One,
        Three
    }

    public CrusherMode       _CrusherMode = CrusherMode.One;

    public GameObject[]      _Gravels;
    public Transform[]       _DropPos;
    public GameObject        _StoneTrigger;
    public GameObject        _Visible;
    public Transform         _TargetPos;

    public StoneEvent        _StoneEvent;
    public TruckEvent        _TruckEvent;
    public HarvestersEvent   _HarvestersEvent;

    private GameObject      m_Bulldozer;
    private bool            m_Drop;
    private int             m_StoneNum;
    /// <summary>
    /// Gravel pieces spawned so far, compared with m_GravelTotalNum.
    /// </summary>
    private int             m_GravelsNum;
    private int             m_GravelTotalNum;
    private int             m_DropIndex;
    /// <summary>
    /// Copy of m_StoneNum taken 2 s after a stone is counted; the completion checks compare it with
    /// the stone count.
    /// </summary>
    private int             m_Num;
    private bool            m_Dripping;

    void Start()
    {
        m_Bulldozer = GameObject.FindGameObjectWithTag("Bulldozer");  
        Collider2DEvent.Get(_StoneTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if(other.tag == "Stone")
            {
                // The stone stops colliding and ignores physics, so only the 1.5 s tween moves it;
                // IE_Drop waits the same 1.5 s.
                other.GetComponent<Collider2D>().isTrigger = true;
                other.rigidbody2D.isKinematic = true;
                TweenPosition.Begin(other.gameObject, 1.5f, _TargetPos.position,true);
                StartCoroutine(IE_Drop(other.gameObject));
            }
        };
        VisibleEvent.Get(_Visible).Event_BecameInvisible += () =>
        {
            if(_CrusherMode == CrusherMode.One)
            {
                if (_TruckEvent._CanRest && m_Bulldozer)
                {
                    // A negative distance means the bulldozer is left of _Visible; only then is
                    // the crusher reset.
                    float dis = m_Bulldozer.transform.position.x - _Visible.transform.position.x;
                    if (dis < 0)
                    {
                        m_GravelsNum = 0;
                        m_StoneNum = 0;
                        m_Num = 0;
                        // Only One mode clears the truck's _CanRest here.
                        _TruckEvent._CanRest = false;
                        _StoneEvent.Rest();
                        _TruckEvent.Rest();
                        for (int i = 0; i < _DropPos.Length; i++)
                        {
                            DestroyStone(_DropPos[i]);
                        }
                    }
                }               
            }else if(_CrusherMode == CrusherMode.Three)
            {
                if(_HarvestersEvent._CanRest && m_Bulldozer)
                {
                    float dis = m_Bulldozer.transform.position.x - _Visible.transform.position.x;
                    if (dis < 0)
                    {
                        m_GravelsNum = 0;
                        m_StoneNum = 0;
                        m_Num = 0;
                        _StoneEvent.Rest();
                        _HarvestersEvent.Rest();
                        for (int i = 0; i < _DropPos.Length; i++)
                        {
                            DestroyStone(_DropPos[i]);
                        }
                    }
                }
            }
        };
    }

    IEnumerator IE_Drop(GameObject go)
    {
        yield return new WaitForSeconds(1.5f);
        App.MgrAudio.Play("rocks_blender_1",false,1f,1f);
        yield return new WaitForSeconds(1f);
        m_Drop = true;
        m_StoneNum++;
        // Read before this stone updates m_Num, so it reflects stones counted at least 2 s
        // earlier; when met, the bulldozer's speed returns to 4.
        if (m_Num >= _StoneEvent._Stones.Length)
        {
            BulldozerController BC = (BulldozerController)FindObjectOfType(typeof(BulldozerController));
            BC._Speed = 4;
        }
        // The drip callback is registered once, with the first stone, and lives with the crusher;
        // every stone shares its counters.
        if (!m_Dripping)
        {
            m_Dripping = true;
            App.MgrTool.RandomMethod(gameObject, () =>{
                if (_CrusherMode == CrusherMode.One)
                {
                    // For example, 2 stones in One mode allow 10 gravel pieces; a new stone raises
                    // the limit and sets m_Drop again, so spawning resumes.
                    m_GravelTotalNum = m_StoneNum * 5;
                }else if(_CrusherMode == CrusherMode.Three)
                {
                    m_GravelTotalNum = m_StoneNum * 10;
                }
                if (m_GravelsNum < m_GravelTotalNum)
                {
                    if (m_Drop)
                    {
                        // Range(-3, 5) gives -3 to 4, so the x offset runs from -0.3 to 0.4 in
                        // steps of 0.1.
                        int xValue = UnityEngine.Random.Range(-3, 5);
                        float randomX = xValue * 0.1f;

                        Vector3 Pos = new Vector3(randomX, 0, 0);
                        int randomNum = UnityEngine.Random.Range(0, _Gravels.Length);
                        GameObject gravel = Instantiate(_Gravels[randomNum]) as GameObject;
                        // Wrapping before use keeps the index valid and spreads gravel round robin
                        // over the drop points.
                        m_DropIndex %= _DropPos.Length;
                        gravel.transform.parent = _DropPos[m_DropIndex];
                        gravel.transform.localPosition = Pos;
                        m_DropIndex++;
                        m_GravelsNum++;
                    }
                }else{
                    // Limit reached: spawning pauses until the next counted stone sets m_Drop.
                    m_Drop = false;
                }
            }, 0.2f, 0.3f);
        }
        yield return new WaitForSeconds(2);
        m_Num = m_StoneNum;
        yield return new WaitForSeconds(2);       
        // After 2 more seconds, if every stone is counted, the mode's vehicle starts at speed 25
        // with a limit of 8 for the truck or 10 for the harvesters.
        if (m_Num >= _StoneEvent._Stones.Length)
        {
            if(_CrusherMode == CrusherMode.One && _TruckEvent)
            {
                _TruckEvent._StartMove = true;
                App.MgrAudio.Play("truck_engine_start",false,1f,1f);
                _TruckEvent._Speed = 25;
                _TruckEvent._LimitSpeed = 8;
            }else if(_CrusherMode == CrusherMode.Three && _HarvestersEvent)
            {
                for(int i = 0;i<_HarvestersEvent._Harvesters.Length;i++)
                {
                    // Harvester bodies are made dynamic before they are set moving.
                    _HarvestersEvent._Harvesters[i].rigidbody2D.isKinematic = false;
                }
                App.MgrAudio.Play("rail_car", true, 1f, 1f);
                _HarvestersEvent._StartMove = true;
                _HarvestersEvent._Speed = 25;
                _HarvestersEvent._LimitSpeed = 10;
            }
        }
    }

    private void DestroyStone(Transform parent)
    {
        // Destroy is deferred until the end of the frame, so childCount and the child indices stay
        // stable during the loop.
        for (int i = 0;i < parent.childCount;i++)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
    }
}
