/*
 * Sets who drives the level's vehicle. MS_Exp waits three seconds after start and asks the unlock
 * manager. It then switches the component on _Car, chosen by _ExpType, to player or system
 * control. Mgr_MS only forwards Lock and Unlock to MgrScene.
 */
using UnityEngine;

public class MS_Exp : MgrScene
{
    public enum ExpType
    {
        Exp_01,
        Exp_02,
        Exp_04
    }
	/// <summary>
	/// Picks which vehicle component Unlock looks for on _Car, so it must match what _Car actually
	/// carries.
	/// </summary>
	public ExpType _ExpType = ExpType.Exp_01;
	
	public GameObject _Car = null;		// 获取车辆.
    public bool _isFree = false;		// 是否是自由的.
    
	private BulldozerController m_BulldozerControl = null;	// 压路机.
	private BoreholeControl m_BoreholeControl = null;
	private LoadCar m_LoadCar = null;
	
	private void Start()
	{
        // A free scene leaves the vehicle's control state exactly as it was set in the scene.
        if( _isFree )
        {
            return;
        }
        
        // 等待3秒.
		App.MgrTool.YieldMethod( 3f, delegate()
        {
            // 检查解锁，解锁成功时开放玩家控制.
            if( !App.MgrUnlock.CheckUnlock( delegate() { Unlock( true ); } ) )
            {
                // 未解锁，交由系统控制.
                Unlock( false );
            }
        });
	}
	
	private void Unlock( bool isUnlock )
    {
		// Player mode for Exp_02 also calls LockLeftRestState, and Exp_04 sets _CanControl
		// together with its mode so the two always agree.
		switch( _ExpType )
        {
		case ExpType.Exp_01:
			m_BulldozerControl = _Car.GetComponent<BulldozerController>();
			if( isUnlock )
            {
				m_BulldozerControl._ControlState = BulldozerController.ControllerState.PlayerControl;
			}
			else
            {
				m_BulldozerControl._ControlState = BulldozerController.ControllerState.SyetemControl;
			}
			break;
		case ExpType.Exp_02:
			m_BoreholeControl = _Car.GetComponent<BoreholeControl>();
			if( isUnlock )
            {
				m_BoreholeControl._ControlMode = BoreholeControl.ControlMode.PlayerControl;
				m_BoreholeControl.LockLeftRestState();
			}
			else
			{
				m_BoreholeControl._ControlMode = BoreholeControl.ControlMode.SystemControl;
			}
			break;
		case ExpType.Exp_04:
			m_LoadCar = _Car.GetComponent<LoadCar>();
			if( isUnlock )
            {
				m_LoadCar._Control = LoadCar.Control.PlayerControl;
				m_LoadCar._CanControl = true;
			}
			else
            {
				m_LoadCar._Control = LoadCar.Control.SystemControl;
				m_LoadCar._CanControl = false;
			}
			break;
		}
	}
}

public class Mgr_MS : MgrScene
{
    public override void Lock()
    {
        base.Lock();
    }
    
    public override void Unlock()
    {
        base.Unlock();
    }
}
