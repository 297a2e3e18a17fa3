/*
 * Trigger zone for the drill car. While the car is inside, its gravity is off and the local road
 * pieces are shown. When it leaves, a new road is made, speed goes to 6 and control goes to the
 * system; 0.5 s later gravity returns and control goes back to the player. The TopTrigger sets the
 * splash state and speed 4.
 */
using UnityEngine;

public class DropEvent : MonoBehaviour
{
	public DrillCarControl _DrillCarControl;

	void OnTriggerStay2D (Collider2D other) 
	{
		if ( other.tag == "DrillCar" ) 
		{
			other.rigidbody2D.gravityScale = 0;
			_DrillCarControl._NewRoad = true;
			_DrillCarControl._LocalRoad.SetActive(true);
			_DrillCarControl._LocalRoadBit.SetActive(true);
		}

		if ( other.tag == "TopTrigger" ) 
		{
			_DrillCarControl._NewSplashed = true;
			_DrillCarControl._Speed = 4;

			if(_DrillCarControl._CarState == DrillCarControl.DrillCarState.Driving)
			{
				_DrillCarControl._SplashedPar01.enableEmission = true;

				App.MgrAudio.Play("digger_loop",true,1,1);
			}
		}
	}

	void OnTriggerExit2D (Collider2D other) 
	{
		if ( other.tag == "DrillCar" ) 
		{
			_DrillCarControl._NewRoad = false;
			_DrillCarControl.InstanceNewRoad();
			_DrillCarControl._LocalRoad.SetActive(false);
			_DrillCarControl._LocalRoadBit.SetActive(false);
			_DrillCarControl._Speed = 6;
			_DrillCarControl._ControlState = DrillCarControl.ControlState.System;
			_DrillCarControl._PlayerState = DrillCarControl.PlayerState.Surprised;

			App.MgrTool.YieldMethod(0.5f , ()=>
			                        {
				other.rigidbody2D.gravityScale = 2;
				_DrillCarControl._ControlState = DrillCarControl.ControlState.Player;
				// The car keeps driving only if exactly one touch is held; zero or several touches
				// stop it.
				if(FingerGestures.Touches.Count != 1)
				{
					_DrillCarControl._CarState = DrillCarControl.DrillCarState.Stop;
				}
				

			});
		}

		if( other.tag == "TopTrigger")
		{
			_DrillCarControl._NewSplashed = false;

			if(_DrillCarControl._CarState == DrillCarControl.DrillCarState.Driving)
			{
				_DrillCarControl._SplashedPar01.enableEmission = false;
			}
		}
	}
}
