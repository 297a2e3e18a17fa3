/*
 * Moves a grabbed stone along a conveyor. A click while LoadCar is grabbing sends the car to
 * _Target in auto-driving. A stone then dropped into _Trigger is parented here, slid 3.9 units
 * right over one second while the gear turns once, and released to fall. It is destroyed one
 * second later, which also clears the selection.
 */
using UnityEngine;
using System.Collections;

public class WheelsTransport : MonoBehaviour
{
	public LoadCar _LoadCar = null;			// 查找车辆信息.
    public GameObject _Trigger = null;
	public GameObject _Gear = null;			// 齿轮
	public Transform _Target = null;		// 装载物体后的动画趋向目标.
	public Animator _TransportAni = null;	// 传送带动画.
	
	private GameObject m_CurrentProp = null;	// 获取到的物体.
	private Collider2D m_PropCo = null;			// 物体的触发器.
	private bool m_isSelect = false;			// 是否选择.
	
	void Start()
    {
	    Collider2DEvent.Get( _Trigger ).Event_TriggerEnter2D += delegate( GameObject go, Collider2D other )
        {
			// Both the click flag and LoadCar's _PropDrop are needed; clearing _PropDrop at once
			// keeps one drop from being handled twice.
			if( other.CompareTag( "Stone" ) && m_isSelect )
            {
				if( _LoadCar._PropDrop )
                {
					_LoadCar._PropDrop = false;
					_LoadCar._ThingsLayer = -90;
					
					m_CurrentProp = other.gameObject;
					m_CurrentProp.GetComponent<SpriteRenderer>().sortingOrder = -90;
					// 关闭触发器，避免转动中碰到还会掉到木板上.
					m_PropCo = m_CurrentProp.GetComponent<Collider2D>();
					m_PropCo.enabled = false;
					
					m_CurrentProp.transform.parent = this.transform;
					m_CurrentProp.rigidbody2D.isKinematic = true;
					_TransportAni.Play( "Transport_Loop" );
					
					// 衔接传送带的位置，改变localPosition.
					Vector3 pos = new Vector3( m_CurrentProp.transform.localPosition.x + 3.9f, 
					                           m_CurrentProp.transform.localPosition.y, 
					                           0 );
					TweenPosition.Begin( m_CurrentProp, 1f, pos );
					
					// 齿轮旋转.
		            Hashtable ht = new Hashtable();
		            ht.Add( "time", 1f );
		            ht.Add( "z", 360f );
		            ht.Add( "easetype", "linear" );
		            ht.Add( "space", "self" );
		            iTween.RotateAdd( _Gear, ht );
					
					// The coroutine's first one-second wait lines up with the one-second slide and
					// gear turn.
					StartCoroutine( IE_TransportProp() );
				}
			}
		};
	}
	
	private void OnClick()
    {
        if( _LoadCar._Control == LoadCar.Control.PlayerControl && _LoadCar._GrabState == LoadCar.GrabState.Grabing && !m_isSelect )
        {
            m_isSelect = true;
            _LoadCar._isCollect = true;
            _LoadCar._Target = _Target.position;
	        _LoadCar._Control = LoadCar.Control.SystemControl;
	        _LoadCar._CarState = LoadCar.CarState.AutoDriving;
            App.MgrTool.TweenShake( gameObject ); 
            App.MgrAudio.Play( "item_click_3", false, 1f, 1f );
        }
    }
	
	IEnumerator IE_TransportProp()
    {
		yield return new WaitForSeconds( 1f );
		_TransportAni.Play( "Idle" );
		
		// 开启触发器；物品下坠.
		m_CurrentProp.rigidbody2D.isKinematic = false;
		
		yield return new WaitForSeconds( 1f );
		// The selection is cleared only here, two seconds after the drop, so new clicks are
		// refused until then.
		m_isSelect = false;
		_LoadCar._isCollect = false;
		
        // 将物品销毁
		Destroy( m_CurrentProp );
		
    }
}
