/*
 * Resets the harvesters and every stone group in _StoneEvents when _Visible leaves view, the
 * harvesters allow a reset and the bulldozer is left of this object's own position rather than
 * _Visible's.
 */
using UnityEngine;

public class Farvesters_Stone : MonoBehaviour
{
    public GameObject          _Visible;
    public HarvestersEvent     _HarvesterEvent;
    public StoneEvent[]        _StoneEvents;

    private GameObject         m_Bulldozer;
    private Transform          m_Transform;

    void Start()
    {
        m_Bulldozer = GameObject.FindGameObjectWithTag("Bulldozer");
        VisibleEvent.Get(_Visible).Event_BecameInvisible += () =>
        {
            if (_HarvesterEvent._CanRest && m_Bulldozer != null)
            {
                float dis = m_Bulldozer.transform.position.x - transform.position.x;
                if (dis < 0)
                {
                    _HarvesterEvent.Rest();
                    for (int i = 0; i < _StoneEvents.Length; i++)
                    {
                        _StoneEvents[i].Rest();

                    }
                }
            }
        };
    }
}
