// Stand-in for the FingerGestures plug-in: the component whose presence (enabled) lets finger
// events out, the list of fingers down, and the finger events that the game's scripts read.
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    public class Finger { }

    /// <summary>The fingers down; kept by the host's touches.</summary>
    public static readonly List<Finger> Touches = new List<Finger>();
}

public class FingerEvent
{
    public Vector2 Position;
}

public class FingerDownEvent : FingerEvent { }

public class FingerUpEvent : FingerEvent { }
