// Stand-in for the NGUI plug-in: UICamera, UIEventListener, the widgets, UIPanel, the tweens,
// NGUITools, UIPopupList, EventDelegate and Localization, with only the members that the game's
// scripts call, written from those calls.
using System.Collections.Generic;
using UnityEngine;

public static class UICamera
{
    /// <summary>The object under the touch; set by the host's touches.</summary>
    public static GameObject currentObject;
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100, height = 100;
    public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UISprite : UIWidget { }

public class UILabel : UIWidget
{
    public string text = "";
}

public class UIPanel : MonoBehaviour
{
    /// <summary>The clipping rectangle: centre and size.</summary>
    public Vector4 finalClipRegion;
    public void SetRect(float x, float y, float width, float height) { finalClipRegion = new Vector4(x, y, width, height); }
}

public struct Vector4
{
    public float x, y, z, w;
    public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
}

/// <summary>Animates from 'from' to 'to' over duration once enabled, then disables itself.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1;
    float m_Elapsed;

    void OnEnable() { if (m_Elapsed >= duration) m_Elapsed = 0; }

    void Update()
    {
        m_Elapsed += Time.deltaTime;
        if (m_Elapsed + 1e-4f >= duration) m_Elapsed = duration; // the step that reaches the duration ends it, as a wait of that length does
        Sample(Mathf.Clamp01(duration <= 0 ? 1 : m_Elapsed / duration));
        if (m_Elapsed >= duration) enabled = false;
    }

    protected abstract void Sample(float factor);

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.duration = duration;
        tween.m_Elapsed = 0;
        tween.enabled = true;
        if (duration <= 0) tween.Update();
        return tween;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    public bool worldSpace;

    protected override void Sample(float f)
    {
        Vector3 p = Vector3.LerpUnclamped(from, to, f);
        if (worldSpace) transform.position = p; else transform.localPosition = p;
    }

    /// <summary>Without a space, the tween keeps the one it had (local for a new tween).</summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition t = go.GetComponent<TweenPosition>();
        return Begin(go, duration, pos, t != null && t.worldSpace);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
    {
        TweenPosition t = go.GetComponent<TweenPosition>() ?? go.AddComponent<TweenPosition>();
        t.worldSpace = worldSpace;
        t.from = worldSpace ? go.transform.position : go.transform.localPosition;
        t.to = pos;
        return Begin<TweenPosition>(go, duration);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void Sample(float f) { transform.localScale = Vector3.LerpUnclamped(from, to, f); }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale t = go.GetComponent<TweenScale>() ?? go.AddComponent<TweenScale>();
        t.from = go.transform.localScale;
        t.to = scale;
        return Begin<TweenScale>(go, duration);
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1, to = 1;

    /// <summary>
    /// Only a UIWidget on the same object fades in this stub. NGUI's TweenAlpha also fades a
    /// UIPanel or other UIRect, so here such an object keeps its alpha.
    /// </summary>
    protected override void Sample(float f)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.alpha = Mathf.Lerp(from, to, f);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha t = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
        UIWidget w = go.GetComponent<UIWidget>();
        t.from = w != null ? w.alpha : 1;
        t.to = alpha;
        return Begin<TweenAlpha>(go, duration);
    }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}

public class EventDelegate
{
    public delegate void Callback();
    readonly Callback m_Callback;
    EventDelegate(Callback callback) { m_Callback = callback; }

    /// <summary>
    /// The same callback added twice is listed twice here, so Execute calls it twice. NGUI's Add
    /// finds the equal entry already in the list and returns it instead of adding another.
    /// </summary>
    public static void Add(List<EventDelegate> list, Callback callback) { list.Add(new EventDelegate(callback)); }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray()) d.m_Callback();
    }
}

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;
    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    string m_Value;

    /// <summary>Setting the value calls onChange with this list as current.</summary>
    public string value
    {
        get { return m_Value; }
        set
        {
            if (m_Value == value) return;
            m_Value = value;
            UIPopupList old = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = old;
        }
    }
}

public static class Localization
{
    /// <summary>The languages of the loaded dictionaries (a host setting).</summary>
    public static string[] knownLanguages = { "English", "Chinese" };
    /// <summary>
    /// This stub makes language a plain field, so setting it changes nothing else. In NGUI, setting
    /// Localization.language loads that language's dictionary and tells the localized labels to
    /// update their text.
    /// </summary>
    public static string language = "English";
}
