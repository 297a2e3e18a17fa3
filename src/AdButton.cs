/*
 * Fetches an ad config at startup, picks one other app to advertise, and shows that app's title
 * image on a button that opens the ad panel. The coroutine maps the downloaded JSON into the
 * static AdView.Message. It then picks an app ID from the fixed per-store list (Type 0) or from a
 * shuffled list of random-eligible entries, which it also stores in AdView.RandomList for the
 * panel. Last, it downloads that entry's button texture. A press turns clicks off for 0.3 seconds.
 */
using System.Collections;
using UnityEngine;

public class AdButton : MonoBehaviour
{
    public GameObject _Button;
    public TweenPosition _Tween;

    private IEnumerator Start()
    {
        // When offline, the button object is destroyed at once and no config request is made.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Destroy(gameObject);
            UIEventListener.Get(_Button).onClick += OnClick;
            yield break;
        }
        // appID stays 0 when no pick is made, as with an empty random list.
        int appID = 0;
        yield return new WaitForSeconds(0.1f);
        // The random query value makes each request URL different, which keeps a cached copy of
        // the config from being reused.
        string path = AdView.AdUrlRoot + "AdConfig.json?t=" + Random.value;
        using (WWW www = new WWW(path))
        {
            yield return www;
            // On a failed request Message keeps whatever it held before, and if that is null the
            // check below removes the button.
            if (string.IsNullOrEmpty(www.error))
            {
                AdView.Message = LitJson.JsonMapper.ToObject<AdMessage>(www.text);
            }
        }
        // Without an ad list, as offline, there is no button.
        if (AdView.Message == null)
        {
            Destroy(gameObject);
            yield break;
        }
        // Type 0 compares this app with the first list entry so it never shows itself: with
        // AppleList [12, 34], app 12 shows 34 and any other app shows 12. The list needs at least
        // one entry, and two when this app is first.
        if (AdView.Message.Type == 0)
        {
            switch (App.MgrConfig._ExportType)
            {
                case ExportType.ApplePay:
                    if (App.MgrConfig._AppID == AdView.Message.AppleList[0])
                        appID = AdView.Message.AppleList[1];
                    else
                        appID = AdView.Message.AppleList[0];
                    break;
                case ExportType.AmazonFree:
                case ExportType.AmazonPaid:
                    if (App.MgrConfig._AppID == AdView.Message.AmazonList[0])
                        appID = AdView.Message.AmazonList[1];
                    else
                        appID = AdView.Message.AmazonList[0];
                    break;
                case ExportType.GoogleFree:
                case ExportType.GooglePaid:
                    if (App.MgrConfig._AppID == AdView.Message.GoogleList[0])
                        appID = AdView.Message.GoogleList[1];
                    else
                        appID = AdView.Message.GoogleList[0];
                    break;
            }
        }
        else
        {
            // 随机查找模式
            var appIDs = new System.Collections.Generic.List<int>();
            // Random mode keeps only entries marked RandomAd that have a store address for the
            // current export type.
            foreach (AdItemMessage msg in AdView.Message.ADItemMessages)
            {
                if (!msg.RandomAd) continue;
                switch (App.MgrConfig._ExportType)
                {
                    case ExportType.ApplePay:
                        if (string.IsNullOrEmpty(msg.AppleAdd)) continue;
                        break;
                    case ExportType.AmazonFree:
                    case ExportType.AmazonPaid:
                        if (string.IsNullOrEmpty(msg.AmazonAdd)) continue;
                        break;
                    case ExportType.GoogleFree:
                    case ExportType.GooglePaid:
                        if (string.IsNullOrEmpty(msg.GoogleAdd)) continue;
                        break;
                }
                appIDs.Add(msg.AppID);
            }

            // Trims the candidates to at most MaxNum by dropping random ones: 7 candidates with
            // MaxNum 4 lose 3.
            while (appIDs.Count > AdView.Message.MaxNum)
            {
                appIDs.RemoveAt(Random.Range(0, appIDs.Count));
            }

            // Shuffles by moving a randomly chosen entry to the front MaxNum times. AdView lays
            // out the panel in this same order through RandomList.
            for (int i = 0; i < AdView.Message.MaxNum && appIDs.Count > 0; i++)
            {
                int id = Random.Range(0, appIDs.Count);
                int temp = appIDs[id];
                appIDs.RemoveAt(id);
                appIDs.Insert(0, temp);
            }
            AdView.RandomList = appIDs;

            // Takes the first ID unless it is this app, then the second; a one-entry list holding
            // only this app leaves appID at 0.
            if (AdView.RandomList.Count > 0 && App.MgrConfig._AppID == AdView.RandomList[0])
                appID = AdView.RandomList.Count > 1 ? AdView.RandomList[1] : 0;
            else if (AdView.RandomList.Count > 0)
                appID = AdView.RandomList[0];
        }

        for (int i = 0; i < AdView.Message.ADItemMessages.Count; i++)
        {
            if (appID == AdView.Message.ADItemMessages[i].AppID)
            {
                string pathButton;
                string pathTex;
                if (Application.systemLanguage == SystemLanguage.Chinese)
                {
                    pathButton = AdView.AdUrlRoot + "Texture/" + AdView.Message.ADItemMessages[i].TitleButtonTexNameCn + ".png";
                    pathTex = AdView.AdUrlRoot + "Texture/" + AdView.Message.ADItemMessages[i].BigAdTexNameCn + ".jpg";
                }
                else
                {
                    pathButton = AdView.AdUrlRoot + "Texture/" + AdView.Message.ADItemMessages[i].TitleButtonTexNameEn + ".png";
                    pathTex = AdView.AdUrlRoot + "Texture/" + AdView.Message.ADItemMessages[i].BigAdTexNameEn + ".jpg";
                }
                // On success the texture is drawn at half its pixel size (256×128 becomes 128×64),
                // and only then does the tween start.
                using (WWW wwwIco = new WWW(pathButton))
                {
                    wwwIco.threadPriority = ThreadPriority.High;

                    yield return wwwIco;
                    if (string.IsNullOrEmpty(wwwIco.error))
                    {
                        var uitex = _Button.GetComponent<UITexture>();
                        uitex.mainTexture = wwwIco.texture;
                        uitex.height = wwwIco.texture.height / 2;
                        uitex.width = wwwIco.texture.width / 2;
                        _Tween.enabled = true;
                    }
                }
            }
        }
        // The click handler is attached whether or not the texture loaded.
        UIEventListener.Get(_Button).onClick += OnClick;
    }

    /// <summary>
    /// Setting onClick to null removes every handler, so repeated taps are ignored until
    /// IE_UnlockClick adds OnClick back after 0.3 seconds. The panel prefab is loaded only while
    /// the network is reachable.
    /// </summary>
    void OnClick(GameObject go)
    {
        UIEventListener.Get(_Button).onClick = null;
        App.MgrAudio.MultPlay("button_press");
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            var getObj = Resources.Load("Ad/AdView");
            Instantiate(getObj);
        }
        StartCoroutine(IE_UnlockClick());
    }

    IEnumerator IE_UnlockClick()
    {
        yield return new WaitForSeconds(0.3f);
        UIEventListener.Get(_Button).onClick += OnClick;
    }
}
