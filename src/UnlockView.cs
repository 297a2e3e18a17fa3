/*
 * Shows the purchase screen for the static ProductID and wires its buttons by export type. Start
 * locks the scene, gives App.MgrUnlock a handler that hides the waiting overlay on cancel or
 * failure, requests the product and price, sets the language and turns FingerGestures off. It then
 * shows either the restore or the later buttons. On ApplePay, Get and Restore start a purchase or
 * restore; on GoogleFree and AmazonFree, Get opens the store page and Restore closes the view.
 * Call Init right after instantiation.
 */
using System;
using UnityEngine;

public class UnlockView : MonoBehaviour
{
    /// <summary>
    /// Must be set before the view starts, since Start requests it and the Apple Get button buys
    /// it.
    /// </summary>
    public static string ProductID;
    public GameObject _Close;
    public GameObject _Get;
    public GameObject _Restore;
    public GameObject _Waite;
    public GameObject _Chinese;
    public GameObject _English;
    public UILabel _ChinesePrice;
    public UILabel _EnglishPrice;
    public GameObject[] _Restores;
    public GameObject[] _Laters;
    /// <summary>
    /// When set, ApplePay purchase and restore first go through the number-lock check.
    /// </summary>
    public bool _UseKidLock;

    /// <summary>
    /// How closing ends the view: ReturnTitle loads the Title level, and CloseView calls the cancel
    /// handler and stays in the scene.
    /// </summary>
    public enum CloseMode
    {
        ReturnTitle,
        CloseView,
    }

    System.Action m_CancelHandle;

    private CloseMode m_CloseMode;


    void Start()
    {
        App.MgrScene.Lock();
        // Cancel and failure both just hide _Waite, which lets the Apple buttons take clicks
        // again.
        App.MgrUnlock._CancelHandle = CancelHandle;
        App.MgrUnlock._FailedHandle = CancelHandle;
        App.MgrUnlock.GetProduct(ProductID);
        InitLanguage();
        InitListener();
        // Gestures stay off while the view is open, and each closing path turns them back on.
        if (FindObjectOfType<FingerGestures>())
            FindObjectOfType<FingerGestures>().enabled = false;
        if (m_CancelHandle == null)
            Debug.Log("Close handle is null ! ");
        // ApplePay shows the restore buttons and hides the later ones, and the free Google and
        // Amazon builds do the reverse; other export types keep the prefab's settings.
        switch (App.MgrConfig._ExportType)
        {
            case ExportType.ApplePay:
                foreach (var item in _Restores)
                {
                    item.SetActive(true);
                }
                foreach (var item in _Laters)
                {
                    item.SetActive(false);
                }
                break;
            case ExportType.GoogleFree:
            case ExportType.AmazonFree:
                foreach (var item in _Restores)
                {
                    item.SetActive(false);
                }
                foreach (var item in _Laters)
                {
                    item.SetActive(true);
                }
                break;
        }
        App.MgrUnlock.GetAppPrice();
    }

    public void Init(
        CloseMode closeMode = CloseMode.ReturnTitle,
        System.Action cancelHandle = null)
    {
        m_CloseMode = closeMode;
        m_CancelHandle = cancelHandle;
    }

    void InitLanguage()
    {
        if (Application.systemLanguage == SystemLanguage.Chinese)
        {
            _Chinese.SetActive(true);
            _English.SetActive(false);
        }
        else
        {
            _English.SetActive(true);
            _Chinese.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the waiting overlay; no other code in this class turns _Waite off.
    /// </summary>
    void CancelHandle()
    {
        _Waite.SetActive(false);
    }

    void InitListener()
    {
        // Each close path plays the sound, applies the close mode, turns gestures back on and
        // destroys the view, in that order.
        UIEventListener.Get(_Close).onClick += go =>
        {
            App.MgrAudio.MultPlay("button_press");

            switch (m_CloseMode)
            {
                case CloseMode.ReturnTitle:
                    App.MgrLevel.Load("Title", 0, LoadType.LoadingCacheStreamFadeAsync);
                    break;

                case CloseMode.CloseView:
                    if (m_CancelHandle != null)
                    {
                        m_CancelHandle();
                    }
                    break;
            }
            if (FindObjectOfType<FingerGestures>())
                FindObjectOfType<FingerGestures>().enabled = true;
            Destroy(gameObject);
        };

        switch (App.MgrConfig._ExportType)
        {
            case ExportType.ApplePay:
                // An active _Waite marks a request in progress, so taps are ignored until the
                // unlock manager reports cancel or failure.
                UIEventListener.Get(_Get).onClick += go =>
                {
                    if (_Waite.activeSelf) return;
                    App.MgrAudio.MultPlay("button_press");
                    if (_UseKidLock)
                    {
                        // With _UseKidLock the overlay appears and the purchase starts only after
                        // a right answer; closing the check leaves this view idle.
                        App.MgrPrefab.CreateNumLockView(() =>
                        {
                            _Waite.SetActive(true);
                            App.MgrUnlock.Unlock(ProductID);
                        });
                    }
                    else
                    {
                        _Waite.SetActive(true);
                        App.MgrUnlock.Unlock(ProductID);
                    }
                };

                UIEventListener.Get(_Restore).onClick += go =>
                {
                    if (_Waite.activeSelf) return;
                    App.MgrAudio.MultPlay("button_press");
                    if (_UseKidLock)
                    {
                        App.MgrPrefab.CreateNumLockView(() =>
                        {
                            _Waite.SetActive(true);
                            App.MgrUnlock.Restore();
                        });
                    }
                    else
                    {
                        _Waite.SetActive(true);
                        App.MgrUnlock.Restore();
                    }
                };
                break;

            // AmazonFree makes no purchase here: Get opens the Amazon store page after the number
            // check.
            case ExportType.AmazonFree:
                UIEventListener.Get(_Get).onClick += go =>
                {
                    App.MgrAudio.MultPlay("button_press");
                    App.MgrPrefab.CreateNumLockView(() =>
                    {
                        Application.OpenURL(App.MgrConfig._StoreUrlAmazon);
                    });
                };

                // Restore acts as a later button, following the same steps as close.
                UIEventListener.Get(_Restore).onClick += go =>
                {
                    App.MgrAudio.MultPlay("button_press");
                    switch (m_CloseMode)
                    {
                        case CloseMode.ReturnTitle:
                            App.MgrLevel.Load("Title", 0, LoadType.LoadingCacheStreamFadeAsync);
                            break;

                        case CloseMode.CloseView:
                            if (m_CancelHandle != null)
                            {
                                m_CancelHandle();
                            }
                            break;
                    }
                    if (FindObjectOfType<FingerGestures>())
                        FindObjectOfType<FingerGestures>().enabled = true;
                    Destroy(gameObject);
                };
                break;

            // GoogleFree mirrors AmazonFree using the Google store address; other export types get
            // no Get or Restore handlers.
            case ExportType.GoogleFree:
                UIEventListener.Get(_Get).onClick += go =>
                {
                    App.MgrAudio.MultPlay("button_press");
                    App.MgrPrefab.CreateNumLockView(() =>
                    {
                        Application.OpenURL(App.MgrConfig._StoreUrlGoogle);
                    });
                };

                UIEventListener.Get(_Restore).onClick += go =>
                {
                    App.MgrAudio.MultPlay("button_press");
                    switch (m_CloseMode)
                    {
                        case CloseMode.ReturnTitle:
                            App.MgrLevel.Load("Title", 0, LoadType.LoadingCacheStreamFadeAsync);
                            break;

                        case CloseMode.CloseView:
                            if (m_CancelHandle != null)
                            {
                                m_CancelHandle();
                            }
                            break;
                    }
                    if (FindObjectOfType<FingerGestures>())
                        FindObjectOfType<FingerGestures>().enabled = true;
                    Destroy(gameObject);
                };
                break;
        }
    }
}
