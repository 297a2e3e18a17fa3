/*
 * Rock zone for the drill car's TopTrigger. While inside, speed drops to 3 and, if the car is
 * driving, the second splash emitter runs and the sound changes to digger_loop_rock. On exit, the
 * emitter stops and digger_loop returns.
 */
using UnityEngine;

public class StoneOp : MonoBehaviour
{
	public DrillCarControl _DrillCarControl;

	void OnTriggerStay2D (Collider2D other) 
	{
		if ( other.tag == "TopTrigger" ) 
		{
			_DrillCarControl._NewSplashed = true;
			_DrillCarControl._Speed = 3;

			if(_DrillCarControl._CarState == DrillCarControl.DrillCarState.Driving)
			{
				_DrillCarControl._SplashedPar02.enableEmission = true;

				if(App.MgrAudio.IsPlaying("digger_loop"))
				{
					App.MgrAudio.Stop("digger_loop");
				}
				
				App.MgrAudio.Play("digger_loop_rock",true,1,1);
			}
		}
	}

	void OnTriggerExit2D (Collider2D other) 
	{
		if( other.tag == "TopTrigger")
		{
			_DrillCarControl._NewSplashed = false;

			if(_DrillCarControl._CarState == DrillCarControl.DrillCarState.Driving)
			{
				_DrillCarControl._SplashedPar02.enableEmission = false;

				if(App.MgrAudio.IsPlaying("digger_loop_rock"))
				{
					App.MgrAudio.Stop("digger_loop_rock");
				}
				
				App.MgrAudio.Play("digger_loop",true,1,1);
			}
		}
	}
}
