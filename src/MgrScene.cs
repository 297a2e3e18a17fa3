using UnityEngine;

/// <summary>
/// Base of the scene managers: registers itself as App.MgrScene; MgrUnlock calls Lock or Unlock on
/// each level load, and the paywall calls Lock when it shows.
/// </summary>
public class MgrScene : MonoBehaviour
{
    void Awake()
    {
        App.MgrScene = this;
    }

    public virtual void Lock()
    {
    }

    public virtual void Unlock()
    {
    }
}
