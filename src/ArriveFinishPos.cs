/*
 * Ends a level when the vehicle reaches the finish. A trigger on _StopTrigger passes the entering
 * object to SelectScene. If the tag matches _Tag, SelectScene silences the engine sounds, disables
 * the trigger, freezes the object and puts its vehicle script under system control in an idle or
 * stopped state. It then spawns the _Successful effect at the camera and plays the cheer sound.
 * The four scene types differ in which vehicle script they fetch, where the effect is placed and
 * when the engine sounds are stopped.
 */
using UnityEngine;

public class ArriveFinishPos : MonoBehaviour
{
	public enum SceneType
    {
		Building,
		Desert,
		Hills,
		Terminal
	}
	/// <summary>
	/// Chooses the branch in SelectScene and so which component is fetched from the arriving
	/// object.
	/// </summary>
	public SceneType _SceneType = SceneType.Building;
    
	public GameObject _StopTrigger = null;	// 停止触发器.
    public GameObject _Successful = null;	// 成功的画面.
	
	public string _Tag = string.Empty;		// 选择的tag.
	
	// 获取系统.
    private BulldozerController m_BulldozerControl = null;
	private DrillCarControl m_DrillCarControl = null;
	private BoreholeControl m_BoreholeControl = null;
	private LoadCar m_LoadCar = null;
    private GameObject m_Camera = null;
	
    void Start()
    {
        // Cached once; the success effect is later placed from this camera's position at the
        // moment of arrival.
        m_Camera = Camera.main.gameObject;
		
        // The handler gets the collider that entered, not the trigger, so SelectScene works on the
        // arriving object.
        Collider2DEvent.Get( _StopTrigger ).Event_TriggerEnter2D += delegate( GameObject go, Collider2D other )
        {
			SelectScene( other.gameObject );
		};
    }
	
	private void SelectScene( GameObject go )
    {
		switch( _SceneType )
        {
		case SceneType.Building:
	        // Objects with another tag are ignored and the trigger stays enabled, so it can still
	        // fire for the right object later.
	        if( go.tag == _Tag )
            {
				// 播放落地音效.
                App.MgrAudio.Play( "engine_stop", false, 1f, 1f );
                // Each stop is guarded by IsPlaying, so arriving while a loop is already silent
                // does nothing extra.
                if( App.MgrAudio.IsPlaying( "engine_loop_high" ) )
                {
					 App.MgrAudio.Stop( "engine_loop_high" ); 
				}
                
				if( App.MgrAudio.IsPlaying( "digger_loop" ) )
                {
			        App.MgrAudio.Stop( "digger_loop" );
				}
                
				// Disabling the collider makes the finish fire once; further contacts would
				// otherwise spawn another effect and cheer.
				_StopTrigger.GetComponent<Collider2D>().enabled = false;
                m_BulldozerControl = go.GetComponent<BulldozerController>();
				
				// Kinematic keeps physics from moving the vehicle further, and system control
				// keeps input from moving it again.
				go.rigidbody2D.isKinematic = true;
                m_BulldozerControl._ControlState = BulldozerController.ControllerState.SyetemControl;
                m_BulldozerControl._BulldozerState = BulldozerController.BulldozerState.Idle;
				
                GameObject successfulEffect = Instantiate( _Successful ) as GameObject;
                // z is forced to 0, so the effect sits at the camera's x and y on the zero plane.
                Vector3 pos = new Vector3( m_Camera.transform.position.x, m_Camera.transform.position.y, 0 );
                successfulEffect.transform.position = pos;
                successfulEffect.transform.localRotation = Quaternion.identity;
                
                // 播放胜利音效.
                App.MgrAudio.Play( "end_cheers", false, 1f, 1f );
				
				// 再次检查引擎音效.
				App.MgrTool.YieldMethod( 0.5f, delegate()
				{
					App.MgrAudio.Play( "engine_stop", false, 1f, 1f );
		            if( App.MgrAudio.IsPlaying( "engine_loop_high" ) )
		            {
						 App.MgrAudio.Stop( "engine_loop_high" ); 
					}
		            if( App.MgrAudio.IsPlaying( "digger_loop" ) )
		            {
				        App.MgrAudio.Stop( "digger_loop" );
					}
				});
			}
			break;
		case SceneType.Desert:
	        if( go.tag == _Tag )
            {
				// 0.5延迟检测声音；这样玩家心情好点.
				App.MgrTool.YieldMethod( 0.5f, delegate()
				{
					// 播放落地的音效.
	                App.MgrAudio.Play( "engine_stop", false, 1f, 1f );
	                if( App.MgrAudio.IsPlaying( "engine_loop_high" ) )
	                {
						 App.MgrAudio.Stop( "engine_loop_high" ); 
					}
	                if( App.MgrAudio.IsPlaying( "digger_loop" ) )
	                {
				        App.MgrAudio.Stop( "digger_loop" );
					}
				});
				
				_StopTrigger.GetComponent<Collider2D>().enabled = false;
				// The borehole script is read from the parent of the colliding object, so the
				// collider must be its child.
				m_BoreholeControl = go.transform.parent.GetComponent<BoreholeControl>();
                
				go.rigidbody2D.isKinematic = true;
				m_BoreholeControl._BoreholeState = BoreholeControl.BoreholeState.Idle;
                m_BoreholeControl._ControlMode = BoreholeControl.ControlMode.SystemControl;
            
				GameObject successfulEffect = Instantiate( _Successful ) as GameObject;
                // Placed one unit below the camera, with z set to the camera's z plus 10.
                Vector3 pos = new Vector3( m_Camera.transform.position.x, 
				                           m_Camera.transform.position.y - 1f, 
				                           m_Camera.transform.position.z + 10 );
                successfulEffect.transform.position = pos;
                successfulEffect.transform.localRotation = Quaternion.identity;
                
                // 播放胜利音效.
                App.MgrAudio.Play( "end_cheers", false, 1f, 1f );
			}
			break;
		case SceneType.Hills:
			if( go.tag == _Tag )
            {
				// 0.5秒后检测声音.
				App.MgrTool.YieldMethod( 0.5f, delegate()
                {
					// 播放落地的音效.
	                App.MgrAudio.Play( "engine_stop", false, 1f, 1f );
	                if( App.MgrAudio.IsPlaying( "engine_loop_high" ) )
	                {
						 App.MgrAudio.Stop( "engine_loop_high" ); 
					}
	                if( App.MgrAudio.IsPlaying( "digger_loop" ) )
	                {
				        App.MgrAudio.Stop( "digger_loop" );
					}
				});
                
				_StopTrigger.GetComponent<Collider2D>().enabled = false;
				// Hills reads DrillCarControl from the colliding object itself and sets its car,
				// player and control states together.
				m_DrillCarControl = go.GetComponent<DrillCarControl>();
				
				go.rigidbody2D.isKinematic = true;
			    m_DrillCarControl._CarState = DrillCarControl.DrillCarState.Stop;
			    m_DrillCarControl._PlayerState = DrillCarControl.PlayerState.Idle;
				m_DrillCarControl._ControlState = DrillCarControl.ControlState.System;
				
				GameObject successfulEffect = Instantiate( _Successful ) as GameObject;
                Vector3 pos = new Vector3( m_Camera.transform.position.x, m_Camera.transform.position.y, 0 );
                successfulEffect.transform.position = pos;
                successfulEffect.transform.localRotation = Quaternion.identity;
                
                // 播放胜利音效.
                App.MgrAudio.Play( "end_cheers", false, 1f, 1f );
			}
			break;
		case SceneType.Terminal:
			if( go.tag == _Tag )
            {
				// 0.5秒后检测声音.
				App.MgrTool.YieldMethod( 0.5f, delegate()
                {
					// 播放落地的音效.
	                App.MgrAudio.Play( "engine_stop", false, 1f, 1f );
	                if( App.MgrAudio.IsPlaying( "engine_loop_high" ) )
	                {
						 App.MgrAudio.Stop( "engine_loop_high" ); 
					}
	                if( App.MgrAudio.IsPlaying( "digger_loop" ) )
	                {
				        App.MgrAudio.Stop( "digger_loop" );
					}
				});
            
                _StopTrigger.GetComponent<Collider2D>().enabled = false;
				m_LoadCar = go.GetComponent<LoadCar>();
                
				go.rigidbody2D.isKinematic = true;
				m_LoadCar._PlayerState = LoadCar.PlayerState.Idle;
	            m_LoadCar._CarState = LoadCar.CarState.Stop;
	            m_LoadCar._Control = LoadCar.Control.SystemControl;
                
                GameObject successfulEffect = Instantiate( _Successful ) as GameObject;
                // Same placement as the desert case but without the downward offset.
                Vector3 pos = new Vector3( m_Camera.transform.position.x, 
			                               m_Camera.transform.position.y, 
			                               m_Camera.transform.position.z + 10 );
                successfulEffect.transform.position = pos;
                successfulEffect.transform.localRotation = Quaternion.identity;
                
                App.MgrAudio.Play( "end_cheers", false, 1f, 1f );
			}
			break;
		}
	}
}
