/*
 * Drifts a cloud to the right at a random speed while it is on screen, and wraps it back to
 * _InitPosX once its local x passes _TargetPosX.
 */
using UnityEngine;

public class CloudEvent : MonoBehaviour
{
    public float _InitPosX;			// 初始位置.
	public float _TargetPosX;			// 目标位置.
	public float _MinSpeed;				// 最小速度.
	public float _MaxSpeed;				// 最大速度.
	
	private Transform m_Transform = null;	// 云朵组件.
	private float m_MoveSpeed = 0;			// 速度.
	
	private void Start()
	{
        m_Transform = transform;
        m_MoveSpeed = Random.Range( _MinSpeed, _MaxSpeed );
	}
	
	private void Update()
	{
		// Clouds off screen do not move; each wrap also picks a new speed between _MinSpeed and
		// _MaxSpeed.
		if( renderer.isVisible )
        {
            m_Transform.Translate( Vector3.right * Time.deltaTime * m_MoveSpeed );
            if( m_Transform.localPosition.x > _TargetPosX )
            {
                m_Transform.localPosition = new Vector3( _InitPosX, m_Transform.localPosition.y, m_Transform.transform.localPosition.z );
                m_MoveSpeed = Random.Range( _MinSpeed, _MaxSpeed ); 
            }
        }
	}
}
