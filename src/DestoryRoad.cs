/*
 * Destroys this object when it goes off screen while below _Drill; while _Drill is unset nothing
 * happens.
 */
using UnityEngine;

public class DestoryRoad : MonoBehaviour
{
	[HideInInspector]
	public Transform _Drill  ;
	
	void Start () {

		VisibleEvent.Get (gameObject).Event_BecameInvisible += delegate {
			if (_Drill  )
			{
				if (transform.position.y < _Drill.position.y  )
					{
						Destroy(gameObject) ;
						
					}
			}
		} ;
	}
	

}
