/*
 * Shows one ad entry inside the ad panel. Init downloads the entry's large image for the device
 * language, sizes the item to it and then makes the item tappable; a tap goes through the
 * number-lock check before opening the store address for the current export type.
 */
using System.Collections;
using UnityEngine;

public class AdItem : MonoBehaviour
{
    public UISprite _Empty;
    public GameObject _Loading;

    private AdItemMessage m_Message;
    private UITexture m_Tex;

    void Start()
    {
        m_Tex = GetComponent<UITexture>();
    }

    public void Init(AdItemMessage message)
    {
        StartCoroutine(IE_Init(message));
    }

    IEnumerator IE_Init(AdItemMessage message)
    {
        // Kept in a field so the click handler reads the entry passed to Init.
        m_Message = message;

        string url;
        if (Application.systemLanguage == SystemLanguage.Chinese)
        {
            url = AdView.AdUrlRoot + "Texture/" + message.BigAdTexNameCn + ".jpg";
            // The placeholder takes the configured height, the same value AdView uses to place
            // this item, so spacing holds before the image arrives.
            _Empty.height = message.BigAdTexHeightCn;
        }
        else
        {
            url = AdView.AdUrlRoot + "Texture/" + message.BigAdTexNameEn + ".jpg";
            _Empty.height = message.BigAdTexHeightEn;
        }

        using (WWW www = new WWW(url))
        {
            www.threadPriority = ThreadPriority.High;

            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                m_Tex.mainTexture = www.texture;
                m_Tex.width = www.texture.width;
                m_Tex.height = www.texture.height;
                // The collider matches the full image so the whole picture responds to taps.
                GetComponent<BoxCollider2D>().size = new Vector2(m_Tex.width, m_Tex.height);
                Destroy(_Empty.gameObject);
                Destroy(_Loading);
                UIEventListener.Get(gameObject).onClick += go =>
                {
                    if (m_Message == null) return;
                    App.MgrAudio.MultPlay("button_press");

                    switch (App.MgrConfig._ExportType)
                    {
                        case ExportType.GoogleFree:
                        case ExportType.GooglePaid:
                            App.MgrPrefab.CreateNumLockView(() => { Application.OpenURL(m_Message.GoogleAdd); });
                            break;

                        case ExportType.AmazonFree:
                        case ExportType.AmazonPaid:
                            App.MgrPrefab.CreateNumLockView(() => { Application.OpenURL(m_Message.AmazonAdd); });
                            break;

                        case ExportType.ApplePay:
                            App.MgrPrefab.CreateNumLockView(() => { Application.OpenURL(m_Message.AppleAdd); });
                            break;
                    }
                };
            }
            else
            {
                // On a download error another attempt starts with the same entry, with no limit on
                // attempts.
                StartCoroutine(IE_Init(message));
            }
        }
    }
}
