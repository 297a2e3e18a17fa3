/*
 * While the car's TopTrigger is inside, both splash emitters are turned off and the car's gravity
 * scale is set to 1.
 */
using UnityEngine;

public class WeightlessnessState : MonoBehaviour {

	public DrillCarControl _DrillCarControl;

	void OnTriggerStay2D (Collider2D other) 
	{
		if( other.tag == "TopTrigger")
		{
			_DrillCarControl._SplashedPar02.enableEmission = false;
			_DrillCarControl._SplashedPar01.enableEmission = false;
			_DrillCarControl.rigidbody2D.gravityScale = 1;
		}
	}
}
