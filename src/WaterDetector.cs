/*
 * Sits on each trigger strip that Water.CreateWater adds, and passes the velocity of every
 * rigidbody entering or leaving it to the parent Water's Splash at the strip's local x.
 */
using UnityEngine;

/// <summary>
/// 水面触发检测，把进出物体的速度传给水体生成波纹
/// </summary>
public class WaterDetector : MonoBehaviour
{
	Water m_Water;
	Transform m_Transform;

	// Use this for initialization
	void Start ()
	{
		m_Transform = transform;
		m_Water = transform.parent.GetComponent<Water> ();
	}


	void OnTriggerEnter2D (Collider2D Hit)
	{
		if (Hit.rigidbody2D != null) {
			m_Water.Splash (m_Transform.localPosition.x, Hit.rigidbody2D.velocity);
		}
	}

	void OnTriggerExit2D (Collider2D Hit)
	{
		if (Hit.rigidbody2D != null) {
			m_Water.Splash (m_Transform.localPosition.x, Hit.rigidbody2D.velocity);
		}
	}
}
