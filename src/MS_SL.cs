/*
 * Extends the base scene's lock and unlock by finding every SelectLevels component in the scene
 * and locking or unlocking each one after the base call.
 */
using UnityEngine;

public class MS_SL : MgrScene
{
    public override void Lock()
    {
        base.Lock();

        SelectLevels[] sl = GameObject.FindObjectsOfType<SelectLevels>();

        foreach (SelectLevels item in sl)
        {
            item.Lock();
        }
    }

    public override void Unlock()
    {
        base.Unlock();

        SelectLevels[] sl = GameObject.FindObjectsOfType<SelectLevels>();

        foreach (SelectLevels item in sl)
        {
            item.UnLock();
        }
    }
}
