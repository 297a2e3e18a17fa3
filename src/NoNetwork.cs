/*
 * Shows a no-network notice in the device language and locks the scene while it is open. Init
 * picks what closing does: ReturnTitle loads the HomePage level, and CloseView calls the optional
 * cancel handler. Either way the notice then destroys itself. Without Init the mode stays
 * ReturnTitle, the enum's first value.
 */
using UnityEngine;

public class NoNetwork : MonoBehaviour
{
    public GameObject _Close;
    public GameObject _Chinese;
    public GameObject _English;

    System.Action m_CancelHandle;

    private UnlockView.CloseMode m_CloseMode;

    public void Init(
        UnlockView.CloseMode closeMode = UnlockView.CloseMode.ReturnTitle,
        System.Action cancelHandle = null)
    {
        m_CloseMode = closeMode;
        m_CancelHandle = cancelHandle;
    }

    void Start()
    {
        App.MgrScene.Lock();
        if (Application.systemLanguage == SystemLanguage.Chinese)
        {
            _Chinese.SetActive(true);
            _English.SetActive(false);
        }
        else
        {
            _Chinese.SetActive(false);
            _English.SetActive(true);
        }

        UIEventListener.Get(_Close).onClick += go =>
        {
            App.MgrAudio.MultPlay("button_press");

            switch (m_CloseMode)
            {
                case UnlockView.CloseMode.ReturnTitle:
                    App.MgrLevel.Load("HomePage", 0, LoadType.LoadingCacheStreamFadeAsync);
                    break;

                case UnlockView.CloseMode.CloseView:
                    if (m_CancelHandle != null)
                    {
                        m_CancelHandle();
                    }
                    break;
            }
            Destroy(gameObject);
        };
    }
}
