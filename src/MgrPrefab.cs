using System;
using UnityEngine;

/// <summary>
/// Opens the kid lock and the paywall from their prefabs in Resources.
/// </summary>
public class MgrPrefab : MonoBehaviour
{
    public void CreateNumLockView(Action passedHandle)
    {
        GameObject view = Instantiate(Resources.Load("NumLockView")) as GameObject;
        view.GetComponent<NumLockView>().Init(passedHandle);
    }

    /// <summary>
    /// Offline the NoNetwork view opens instead of the paywall. After a paid answer the handler
    /// runs while the paywall is still there, then it closes, finger input is on again and the
    /// scene unlocks.
    /// </summary>
    public void CreateUnlockView(Action<string> successHandle, UnlockView.CloseMode closeMode, Action cancelHandle)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameObject noNetwork = Instantiate(Resources.Load("NoNetwork")) as GameObject;
            noNetwork.GetComponent<NoNetwork>().Init(closeMode, cancelHandle);
            return;
        }

        UnlockView.ProductID = App.MgrConfig._ProductID;
        GameObject view = Instantiate(Resources.Load("UnlockView")) as GameObject;
        view.GetComponent<UnlockView>().Init(closeMode, cancelHandle);

        App.MgrUnlock._SuccessfulHandle = (id) =>
        {
            successHandle(id);
            if (FindObjectOfType<FingerGestures>())
                FindObjectOfType<FingerGestures>().enabled = true;
            Destroy(view);
            App.MgrScene.Unlock();
        };
    }
}
