/*
 * Counts Stone-tagged objects entering the truck trigger and starts the truck one second after the
 * sixth. When _Visible leaves view to the right of the bulldozer, the truck and stones are reset
 * if _CanRest allows it.
 */
using UnityEngine;
using System.Collections;

public class Truck_Stone : MonoBehaviour
{
	public GameObject _StoneTrigger  ;
	public GameObject _Visible  ;
	public TruckEvent _TruckEvent  ;
	public StoneEvent _StoneEvent  ;

	GameObject m_Bulldozer  ;
	int m_StoneNum  ;

	void Start ()
	{
		m_Bulldozer = GameObject.FindGameObjectWithTag ("Bulldozer"); 

		Collider2DEvent.Get (_StoneTrigger ).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
			if (other.tag == "Stone")
			{
				m_StoneNum ++ ;
				other.GetComponent<SpriteRenderer>().sortingOrder =85 ;
				// The count restarts at zero, so every further six stones start the truck again.
				if (m_StoneNum>= 6 )
				{
					m_StoneNum = 0 ;
					StartCoroutine(IE_StartMoveTruck ()) ;

				}
			}

		} ;

		VisibleEvent.Get (_Visible).Event_BecameInvisible  += delegate {
			if ( m_Bulldozer  && _TruckEvent._CanRest)
			{
				// A positive dif means the visible marker is to the right of the bulldozer.
				float dif = _Visible.transform.position.x - m_Bulldozer.transform.position.x  ;
				if (dif > 0)
				{
					_TruckEvent.Rest() ;
					_StoneEvent.Rest() ;
					_TruckEvent._CanRest = false ;
					m_StoneNum = 0;
				}
			}
		} ;
	}

	IEnumerator IE_StartMoveTruck()
	{
		// The one-second wait runs before the engine sound and the speed values are set.
		yield return new WaitForSeconds(1) ;
		App.MgrAudio.Play("truck_engine_start") ;
		_TruckEvent._StartMove = true ;
		_TruckEvent._LimitSpeed = 15 ;
		_TruckEvent._Speed = 20 ;
	}
}
