/*
 * Runs a rotating tray with two stone slots. Start spawns a stone in each slot. Whenever a slot
 * has no children, FixedUpdate turns the tray 180 degrees over three seconds, keeping both trays
 * pinned to _Up and _Down meanwhile, and then spawns a new stone. Only the older stone's collider
 * is enabled, and each stone gets _LoadCar through PropPutUp.
 */
using UnityEngine;
using System.Collections;

public class TransferEvent : MonoBehaviour
{
	public LoadCar _LoadCar = null;			// 查找车辆信息.
    public Transform _Up = null;			// 上方位置.
    public Transform _Down = null;			// 下方位置.
	public GameObject _Tray = null;			// 托盘.
    public GameObject _TrayUp = null;		// 上托盘.
    public GameObject _TrayDown = null;		// 下托盘.
	public Transform _InitStonePos_Up = null;		// 石头生成位置.
    public Transform _InitStonePos_Down = null;		// 石头生成位置.
	public GameObject[] _Stones = null;		// 存储石头资源.
	
	private PropPutUp m_PropPutUp = null;		// 石头的物品体组件.
	private Collider2D m_StoneCo = null;		// 石头的触发器.
	private Collider2D m_StoneUpCo = null;		// 上石头的触发器.
    private GameObject m_StoneUp = null;		// 上石头.
	private GameObject m_StoneDown = null;		// 下石头.
	private bool m_Open = true;					// 是否开启.
	private bool m_isRotate = false;			// 是否旋转.
	private int m_StoneIndex = 0;				// 石头数组索引.
	private int m_Num = 0;						// 石头计算.
	
	private void Start()
	{
        _TrayUp.transform.position = _Up.position;
        _TrayDown.transform.position = _Down.position;
		// Order matters: the first call creates m_StoneDown, and the second moves it into
		// m_StoneUp and m_StoneUpCo, which must be set before the next line enables it.
		InitStone( _InitStonePos_Up );
        InitStone( _InitStonePos_Down );
        m_StoneUpCo.enabled = true;
	}
		
	private void FixedUpdate()
    {
        if( m_isRotate )
        {
            _TrayDown.transform.position = _Down.position;
            _TrayUp.transform.position = _Up.position;
        }
        
		// m_Open is cleared before rotating, so only one rotation runs at a time until
		// RotateTray's callback sets it back. If m_StoneIndex is 6 or more, it returns with m_Open
		// still false, so no further rotation starts.
		if( _InitStonePos_Down.childCount == 0 && m_Open == true )
        {
			m_Open = false;
	        
			// 制造大于6，停止旋转.
			if( m_StoneIndex >= 6 )
            {
				return;
			}
            
			RotateTray();
            m_isRotate = true;
		}
		
	    if( _InitStonePos_Up.childCount == 0 && m_Open == true )
        {
			m_Open = false;
            
			// 制造大于6，终止动画.
			if( m_StoneIndex >= 6 )
            {
				return;
			}
            
			RotateTray();
			m_isRotate = true;
		}
	}
    
    // 旋转托盘动画.
	private void RotateTray()
    {
	    // 屏幕可见，开启声音.
		if( _Tray.renderer.isVisible )
        {
			App.MgrAudio.Play( "rotate_down", false, 1f, 1f );
		}
        // 屏幕消失，关闭声音.
		else if( App.MgrAudio.IsPlaying( "rotate_down" ) )
        {
			App.MgrAudio.Stop( "rotate_down" );
		}
		
		// 旋转动画.
		Hashtable ht = new Hashtable();
        ht.Add( "time", 3f );
        ht.Add( "x", 0f );
        ht.Add( "y", 0f );
        ht.Add( "z", 180f );
        ht.Add( "easetype", "linear" );
        ht.Add( "space", "self" );
        iTween.RotateAdd( _Tray, ht );

        App.MgrTool.YieldMethod( 3f, delegate()
        {
            // If _TrayDown now sits below _TrayUp, the new stone goes under _InitStonePos_Down;
            // otherwise it goes under _InitStonePos_Up.
            if( _TrayDown.transform.localPosition.y < _TrayUp.transform.localPosition.y )
            {
                InitStone( _InitStonePos_Down );
            }
            else
            {
                InitStone( _InitStonePos_Up );
            }
            
            m_StoneUpCo.enabled = true;
			m_Open = true;
            m_isRotate = false;
		});
	}
	
	// 实例化石头函数.
	private void InitStone( Transform parent )
    {
		// 索引超过8，重新计数.
		if( m_StoneIndex > 8 )
        {
			m_StoneIndex = 0;
			m_Num = 0;
			return;
		}
		
		// 下物体为空，创建石头资源.
        if( m_StoneDown == null )
        {
			// 石头数量.
			m_StoneIndex = m_Num % 5;
			m_StoneDown = Instantiate( _Stones[m_StoneIndex] ) as GameObject;
			m_StoneDown.transform.parent = parent;
			m_StoneDown.transform.localPosition = new Vector3( 0f, 1f, 0f );
			m_StoneDown.rigidbody2D.isKinematic = true;
			
			// 初始化石头触发器.
			m_StoneCo = m_StoneDown.GetComponent<Collider2D>();
			m_PropPutUp = m_StoneDown.GetComponent<PropPutUp>();
			m_PropPutUp._LoadCar = _LoadCar;
			// New stones start with their collider off, so the newest cannot be touched until it
			// becomes the upper stone.
			m_StoneCo.enabled = false;
			
			m_StoneIndex++;
			m_Num++;
		}
        else
        {
            // The previous lower stone becomes the upper one, and its collider is kept so
            // RotateTray's callback can enable it.
            m_StoneUp = m_StoneDown;
            m_StoneUpCo = m_StoneCo;
            
			// 石头数量.
			m_StoneIndex = m_Num % 5;
			m_StoneDown = Instantiate( _Stones[m_StoneIndex] ) as GameObject;
			m_StoneDown.transform.parent = parent;
			m_StoneDown.transform.localPosition = new Vector3( 0f, 1f, 0f );
			m_StoneDown.rigidbody2D.isKinematic = true;
			
			// 初始化石头触发器.
			m_StoneCo = m_StoneDown.GetComponent<Collider2D>();
			m_PropPutUp = m_StoneDown.GetComponent<PropPutUp>();
			m_PropPutUp._LoadCar = _LoadCar;
			m_StoneCo.enabled = false;
			
			m_StoneIndex++;
			m_Num++;
		}
	}
}
