/*
 * Spins its object about the Z axis at _MoveSpeed degrees per second, stepped each physics tick.
 */
using UnityEngine;

public class MoveBG : MonoBehaviour {

    private Transform m_Transform;
    private Vector3 m_InitPos;
    public float _MoveSpeed = 2.5f;

	void Start () 
    {
        m_Transform = transform;
	}

	void FixedUpdate () 
    {
        m_Transform.Rotate(Vector3.forward, _MoveSpeed * Time.fixedDeltaTime);
	}
}
