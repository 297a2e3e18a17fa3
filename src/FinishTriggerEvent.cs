/*
 * While a DrillCar-tagged collider is inside this trigger, drilling is disabled on its parent's
 * BoreholeControl, the camera pulls back to z -14 and _Button shrinks away. Leaving the trigger
 * restores z -10, full button scale and drilling.
 */
using UnityEngine;

public class FinishTriggerEvent : MonoBehaviour
{
	public GameObject _Button  ;
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag ("DrillCar")) {
			// Expects the DrillCar collider's parent object to carry BoreholeControl.
			BoreholeControl mBoreholeControl = other.transform.parent.GetComponent<BoreholeControl>() ;
			mBoreholeControl._isDrill = false ;
			GameObject mCamera = Camera.main.gameObject ;
			Vector3 mTo = new Vector3(mCamera.transform.position.x , mCamera.transform.position.y , -14) ;
			TweenPosition.Begin(mCamera , 1f , mTo) ;
			TweenScale.Begin(_Button , 0.5f , new Vector3(0 , 0 , 0)) ;

		}

	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (other.CompareTag ("DrillCar")) {
			BoreholeControl mBoreholeControl = other.transform.parent.GetComponent<BoreholeControl>() ;
			mBoreholeControl._isDrill = true ;
			GameObject mCamera = Camera.main.gameObject ;
			Vector3 mTo = new Vector3(mCamera.transform.position.x , mCamera.transform.position.y , -10) ;
			TweenPosition.Begin(mCamera , 1f , mTo) ;
			
			TweenScale.Begin(_Button , 0.5f , new Vector3(1 , 1 , 1)) ;
		}
	}
}
