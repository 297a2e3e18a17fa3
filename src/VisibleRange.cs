/*
 * Toggles a target object on and off as this object's renderer enters or leaves any camera's view.
 * Each instance moves itself under one shared root that the first instance creates. Each instance
 * also prefixes its name with an open or closed eyes marker to show its state in the hierarchy.
 */
using UnityEngine;

public class VisibleRange : MonoBehaviour
{
    public GameObject _Target;

    public static Transform VisibleRoot;

    private string m_StartName;
    // Use this for initialization
    void Start()
    {
        m_StartName = name;

        if (!VisibleRoot)
        {
            VisibleRoot = new GameObject("Visible Root").transform;
        }

        if (!_Target)
        {
            // Must run before the reparent below, while the original parent is still known.
            _Target = transform.parent.gameObject;
        }
     
        // Moving out from under the target means deactivating the target does not deactivate this
        // object, so its visibility callbacks keep firing.
        transform.parent = VisibleRoot;

        if (!renderer.isVisible)
        {
            _Target.SetActive(false);
        }

        if (renderer.isVisible)
        {
            name = "( 0 0 )   " + m_StartName;
        }
        else
        {
            name = "( -  - )   " + m_StartName;
        }
    }

    ///--画面内
    void OnBecameVisible()
    {
        if (_Target)
        {
            _Target.SetActive(true);
        }

        if (renderer.isVisible)
        {
            name = "( 0 0 )   " + m_StartName;
        }
        else
        {
            name = "( -  - )   " + m_StartName;
        }
    }

    ///--画面外
    void OnBecameInvisible()
    {
        if (_Target)
        {
            _Target.SetActive(false);
        }

        if (renderer.isVisible)
        {
            name = "( 0 0 )   " + m_StartName;
        }
        else
        {
            name = "( -  - )   " + m_StartName;
        }
    }

    /// <summary>
    /// In the editor, draws the renderer's bounds as a yellow wire box.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(renderer.bounds.center, renderer.bounds.size);
    }

}
