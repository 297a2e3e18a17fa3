/*
 * Resets the crane and its stones after the crane has dumped (_Rest set) and _Visible leaves view
 * while still to the right of the bulldozer.
 */
using UnityEngine;

public class Crane_Stone : MonoBehaviour {

	public ChangeColliderLayer _ColliderLayerEvent;
	public StoneEvent _StoneEvent;
	public GameObject _Visible;
    private GameObject m_Bulldozer;

    void Start()
    {
        m_Bulldozer = GameObject.FindGameObjectWithTag("Bulldozer");
        VisibleEvent.Get(_Visible).Event_BecameInvisible += () =>
        {
            if (m_Bulldozer && _ColliderLayerEvent._Rest)
            {
                float dis = _Visible.transform.position.x - m_Bulldozer.transform.position.x;
                if (dis > 0)
                {
                    _StoneEvent.Rest();
                    _ColliderLayerEvent.Rest();
                }
            }
        };
    }
}
