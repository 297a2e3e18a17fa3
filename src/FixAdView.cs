/*
 * Sizes the panel to the screen aspect: at 768×1024 the scroll height is 1024·1024/768 ≈ 1365,
 * minus the 60 title ≈ 1305.
 */
using UnityEngine;

public class FixAdView : MonoBehaviour
{
    public float m_TitleHeight = 60;

    void Start()
    {
        var panel = GetComponent<UIPanel>();
        var scrollHeight = 1024f * Screen.height / Screen.width;
        panel.SetRect(0, -0.5f * scrollHeight - 0.5f * m_TitleHeight, 2000, scrollHeight - m_TitleHeight);
    }
}
