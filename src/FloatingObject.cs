using UnityEngine;

/// <summary>
/// A body that floats in Water: its size, how deep it sinks and its density; Water reads its
/// position, kept current every physics step.
/// </summary>
public class FloatingObject : MonoBehaviour
{
    [HideInInspector]
    public Vector3 m_Pos;
    public Vector2 _Size = Vector2.one;
    public float _SinikDepth = 0f;
    public float _Density = 1f;
    public bool _FixRotation = false;

    void Awake()
    {
        m_Pos = transform.position;
    }

    void FixedUpdate()
    {
        m_Pos = transform.position;
    }
}
