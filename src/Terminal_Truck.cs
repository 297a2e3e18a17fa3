/*
 * Runs a collecting truck with a dinosaur on it. If the player clicks the truck while LoadCar is
 * grabbing, the car auto-drives to _Target, and a stone dropped into _Trigger is parented to the
 * truck and stacked. After the third stone the truck is released to physics and pushed by wheel
 * torque until a Traffic-tagged object hits _StopTrigger. When _Visible goes off screen,
 * everything resets to the pose captured half a second after start. The _State property plays the
 * dinosaur animation on each state change.
 */
using UnityEngine;

public class Terminal_Truck : MonoBehaviour
{
    private Vector3 m_OriginPos = Vector3.zero;
	private Quaternion m_OriginRot = new Quaternion();
	
	public enum StegoSaurusState
	{
		Idle,
		Happy,
		Driving
	}
	private StegoSaurusState m_State;
	/// <summary>
	/// The setter acts only when the value changes, so setting the current state again plays
	/// nothing.
	/// </summary>
	public StegoSaurusState _State
	{
		get
		{
			return m_State;
		}
		set
		{
			if( value != m_State )
			{
				switch( value )
				{
				case StegoSaurusState.Idle:
			        _StegosaurusAni.Play( "Idle" );
					break;
				case StegoSaurusState.Driving:
			        _StegosaurusAni.Play( "Stegosaurus_Driving" );
					break;
				case StegoSaurusState.Happy:
					App.MgrAudio.Play( "m_aha_7", false, 1f, 1f );
					
					// Random.Range(0, 2) yields 0 or 1, choosing one of two happy animations with
					// equal chance.
					int number = Random.Range( 0, 2 );
					if( number == 0 )
					{
			            _StegosaurusAni.Play( "Stegosaurus_Happy" );
					}
					else if( number == 1 )
					{
						_StegosaurusAni.Play( "Stegosaurus_Smile" );
					}
					break;
				}
				m_State = value;
			}
		}
	}
	
	public LoadCar _LoadCar = null;		// 查找车辆信息.
    public GameObject _Trigger = null;
    public GameObject _StopTrigger = null;
	public GameObject _Visible = null;		// 可见性触发器.
    public Transform _Target = null;		// 传送至终点的位置.
    public Animator _StegosaurusAni = null;
	public GameObject[] _Wheels = null;
	
	private GameObject m_CurrentProp = null;	// 目前获取到的物品体.
	private GameObject m_LastProp = null;		// 上一个物品体.
	private Transform m_Transform = null;		// 组件.
	private PropPutUp m_PropPutUp = null;		// 物品体脚本.
	private bool m_isSelect = false;			// 是否选择.
	private bool m_Move = false;				// 左右运动.
	private int m_CollectPropNum = 0;			// 物品体数量计数器.
	
	
	private void Start()
	{
		m_Transform = transform;
        // m_State is set first, so the setter call that follows sees no change and plays no
        // animation.
        m_State = StegoSaurusState.Idle;
        _State = StegoSaurusState.Idle;
        // 0.5秒后将动力学设置会kinematic. 如果一开始关闭kinematic，那么会有一个瞬移的过程.
        App.MgrTool.YieldMethod( 0.5f, delegate()
        {
            m_Transform.rigidbody2D.isKinematic = true;
            m_OriginPos = m_Transform.localPosition;
            m_OriginRot = m_Transform.localRotation;
        });
        
        // Idle animations play only while the truck is idle, unselected and visible, so they never
        // interrupt collecting or driving.
        App.MgrTool.RandomMethod( gameObject, delegate()
        {
            if( _State == StegoSaurusState.Idle && !m_isSelect )
            {
                if( _StegosaurusAni.renderer.isVisible )
                {
                    int index = Random.Range( 0, 3 );
                    if( index == 0 )
                    {
                        _StegosaurusAni.Play( "Stegosaurus_Yawning" );
                        App.MgrAudio.Play( "haqian_1", false, 1f, 1f );
                    }
                    else if( index == 1 )
                    {
                        _StegosaurusAni.Play( "Stegosaurus_Sleep" );
                        App.MgrAudio.Play( "haqian_3", false, 1f, 1f );
                    }
                    else if( index == 2 )
                    {
                        _StegosaurusAni.Play( "Stegosaurus_BlinkEye" );
                    }
                }
            }
        }, 3f, 8f );
		
		Collider2DEvent.Get( _Trigger ).Event_TriggerEnter2D += delegate( GameObject go, Collider2D other )
        {
			// A stone is taken only after a click has set m_isSelect and LoadCar has flagged
			// _PropDrop; the flag is cleared at once so one drop is handled once.
			if( other.CompareTag( "Stone" ) && m_isSelect )
            {
				if( _LoadCar._PropDrop )
                {
					_LoadCar._PropDrop = false;
					// The same sorting order, -85, is written to the car's layer value and to the
					// stone's renderer.
					_LoadCar._ThingsLayer = -85;
					m_PropPutUp = other.GetComponent<PropPutUp>();
					other.GetComponent<SpriteRenderer>().sortingOrder = -85;
					m_PropPutUp._State = PropPutUp.State.Collect;
					
					other.transform.parent = transform;
					
					// 将物品体移动至小恐龙身底下.
					Vector3 pos = new Vector3( _Target.position.x, other.gameObject.transform.position.y, 0 );
					TweenPosition.Begin( other.gameObject, 0.2f, pos );
					// 将物品体从屏幕上移除，并制造小恐龙开心的画面.
					CollectPropAni( other.gameObject );
			        App.MgrAudio.Play( "gem_incar", false, 1f, 1f );
				}
			}
		};
        
        Collider2DEvent.Get( _StopTrigger ).Event_TriggerEnter2D += delegate( GameObject go, Collider2D other )
        {
            if( other.tag == "Traffic" )
            {
				// Stopping clears m_Move, so FixedUpdate stops applying wheel torque.
				m_Transform.rigidbody2D.isKinematic = true;
                m_Move = false;
                _State = StegoSaurusState.Idle;
            }
        };
		
		VisibleEvent.Get( _Visible ).Event_BecameInvisible += delegate()
        {
			// Going off screen restores the captured pose, clears the selection and destroys both
			// held stones, leaving the truck ready for a new round.
			m_Transform.localPosition = m_OriginPos;
			m_Transform.localRotation = m_OriginRot;
            m_Transform.rigidbody2D.isKinematic = true;
			m_isSelect = false;
            _State = StegoSaurusState.Idle;
            Destroy( m_LastProp );
			Destroy( m_CurrentProp );
		};
	}
	
	private void FixedUpdate()
	{
		if( m_Move )
        {
            // Torque is added only while horizontal speed is below 5, which caps how hard the
            // truck is pushed.
            if( Mathf.Abs( m_Transform.rigidbody2D.velocity.x ) < 5f )
            {
                for( int i = 0; i < _Wheels.Length; i++ )
                {
                    _Wheels[i].rigidbody2D.AddTorque( -10f );
                }
            }
		}
	}
    
    private void OnClick()
    {
        // The click counts only while the player controls a grabbing LoadCar and no collection is
        // in progress; control then passes to the system.
        if( _LoadCar._Control == LoadCar.Control.PlayerControl && _LoadCar._GrabState == LoadCar.GrabState.Grabing && !m_isSelect )
        {
            m_isSelect = true;
            _LoadCar._isCollect = true;
            _LoadCar._Target = _Target.position;
	        _LoadCar._Control = LoadCar.Control.SystemControl;
	        _LoadCar._CarState = LoadCar.CarState.AutoDriving;
            m_Transform.rigidbody2D.isKinematic = true;
            App.MgrTool.TweenShake( gameObject ); 
            App.MgrAudio.Play( "item_click_3", false, 1f, 1f );
        }
    }
	
	private void CollectPropAni( GameObject go )
    {
		// At most two stones are kept. When one is already held, the older one is destroyed, the
		// held one becomes m_LastProp and the new one becomes m_CurrentProp, and both slide down
		// 1.5 units.
		if( m_CurrentProp )
        {
			if( m_LastProp )
            {
				Destroy( m_LastProp );
			}
			
			m_LastProp = m_CurrentProp;
			m_CurrentProp = go;
			m_CurrentProp.rigidbody2D.isKinematic = true;
			m_LastProp.rigidbody2D.isKinematic = true;
			
			// 小手移走；重新设置位置.
            TweenPosition.Begin( m_CurrentProp, 0.5f, new Vector3( m_CurrentProp.transform.position.x, 
                                                                   m_CurrentProp.transform.position.y - 1.5f, 
                                                                   0f ), true  );
		    TweenPosition.Begin( m_LastProp, 0.5f, new Vector3( m_LastProp.transform.position.x, 
                                                                m_LastProp.transform.position.y - 1.5f, 
                                                                0f ) );
		}
        else
        {
			m_CurrentProp = go;
			m_CurrentProp.rigidbody2D.isKinematic = true;
			TweenPosition.Begin( m_CurrentProp, 0.5f, new Vector3( m_CurrentProp.transform.position.x, 
                                                                   m_CurrentProp.transform.position.y - 1.5f, 
                                                                   0f  ), true );
		}
        
        _State = StegoSaurusState.Happy;
		App.MgrTool.YieldMethod( 0.8f, delegate()
		{
            _State = StegoSaurusState.Idle;
			// The first two stones only reset the selection; the third makes the count 3, which is
			// greater than 2, so the count goes back to 0 and driving starts.
			m_CollectPropNum++;
			m_isSelect = false;
			_LoadCar._isCollect = false;
			
			//设置开始移动.
			if( m_CollectPropNum > 2 )
			{
				m_CollectPropNum = 0;
				// m_isSelect stays true while driving, so clicks and drops are ignored until the
				// off-screen reset clears it.
				m_isSelect = true;
				m_Transform.rigidbody2D.isKinematic = false;
				m_Move = true;
                _State = StegoSaurusState.Driving;
			}
		});
	}
}
