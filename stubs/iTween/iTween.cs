// Stand-in for the iTween plug-in: MoveTo and RotateAdd animate an object over their time (linear;
// keys that it does not know are ignored), written from the game's calls.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInOutExpo, easeOutQuad }

    bool m_Rotate;
    Vector3 m_From, m_To;
    float m_Time, m_Elapsed;
    Space m_Space;

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween t = target.AddComponent<iTween>();
        t.m_From = target.transform.position;
        // Only a Vector3 is taken here; iTween's MoveTo also accepts a Transform under this key.
        t.m_To = (Vector3)args["position"];
        t.m_Time = Arg(args, "time", 1);
    }

    public static void RotateAdd(GameObject target, Vector3 amount, float time)
    {
        Hashtable args = new Hashtable();
        args["amount"] = amount;
        args["time"] = time;
        RotateAdd(target, args);
    }

    public static void RotateAdd(GameObject target, Hashtable args)
    {
        iTween t = target.AddComponent<iTween>();
        t.m_Rotate = true;
        t.m_To = args.ContainsKey("amount") ? (Vector3)args["amount"] : new Vector3(Arg(args, "x", 0), Arg(args, "y", 0), Arg(args, "z", 0));
        t.m_Time = Arg(args, "time", 1);
        object space = args.ContainsKey("space") ? args["space"] : Space.Self;
        t.m_Space = space is string ? (Space)System.Enum.Parse(typeof(Space), (string)space, true) : (Space)space;
    }

    static float Arg(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : fallback;
    }

    void Update()
    {
        float before = Mathf.Clamp01(m_Time <= 0 ? 1 : m_Elapsed / m_Time);
        m_Elapsed += Time.deltaTime;
        float after = Mathf.Clamp01(m_Time <= 0 ? 1 : m_Elapsed / m_Time);
        if (m_Rotate) transform.Rotate(m_To * (after - before), m_Space);
        else transform.position = Vector3.LerpUnclamped(m_From, m_To, after);
        if (after >= 1) Destroy(this);
    }
}
