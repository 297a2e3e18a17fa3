/*
 * Builds the scrolling ad panel from the static Message that AdButton filled, so Message must be
 * set before this component starts. Start colours the background and picks the ID list: the
 * per-store list for Type 0, otherwise the RandomList that AdButton shuffled. It then stacks one
 * AdItem per matching entry with spacers between. Pressing close destroys the panel and frees
 * unused assets.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdView : MonoBehaviour
{
    public GameObject _Root;
    public GameObject _AdItem;
    public GameObject _AdSpace;

    public GameObject _Close;
    public GameObject _MoveView;
    public UITexture _BG;

    public static AdMessage Message;
    public static List<int> RandomList;
    public static string AdUrlRoot = "http://ads.example/AD/";

    void Start()
    {
        // Alpha is forced to 255, so the configured colour is drawn opaque.
        Message.BGColor.a = 255;
        _BG.color = Message.BGColor;
        if (Message.Type == 0)
        {
            switch (App.MgrConfig._ExportType)
            {
                case ExportType.ApplePay:
                    InitAdItems(Message.AppleList);
                    break;
                case ExportType.GoogleFree:
                case ExportType.GooglePaid:
                    InitAdItems(Message.GoogleList);
                    break;
                case ExportType.AmazonFree:
                case ExportType.AmazonPaid:
                    InitAdItems(Message.AmazonList);
                    break;
            }
        }
        else
        {
            InitAdItems(RandomList);
        }
        // Closing reacts on press down, not on release.
        UIEventListener.Get(_Close).onPress = (go, isDown) =>
        {
            if (isDown)
            {
                App.MgrAudio.MultPlay("button_press");
                Destroy(gameObject);
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
        };
    }

    public void InitAdItems(List<int> list)
    {
        // HeightOffset is the running top edge moving downward. With one 300-high item: a spacer
        // at -10, the item centred at -20-150 = -170, the next spacer at -330, ending at -340.
        int HeightOffset = 0;

        var space = NGUITools.AddChild(_MoveView, _AdSpace);
        space.transform.localPosition = new Vector3(0, -10, 0);
        HeightOffset -= 20;
        foreach (int appid in list)
        {
            // The running app is skipped.
            if (appid == App.MgrConfig._AppID)
            {
                continue;
            }
            // An ID that matches several entries adds an item for each; an ID with no entry adds
            // nothing.
            foreach (var item in Message.ADItemMessages)
            {
                if (appid == item.AppID)
                {
                    var go = NGUITools.AddChild(_MoveView, _AdItem);
                    go.GetComponent<AdItem>().Init(item);

                    if (Application.systemLanguage == SystemLanguage.Chinese)
                    {
                        go.transform.localPosition = new Vector3(0, HeightOffset - item.BigAdTexHeightCn / 2, 0);
                        HeightOffset -= item.BigAdTexHeightCn;
                    }
                    else
                    {
                        go.transform.localPosition = new Vector3(0, HeightOffset - item.BigAdTexHeightEn / 2, 0);
                        HeightOffset -= item.BigAdTexHeightEn;
                    }

                    var spaceA = NGUITools.AddChild(_MoveView, _AdSpace);
                    spaceA.transform.localPosition = new Vector3(0, HeightOffset - 10, 0);
                    HeightOffset -= 20;
                }
            }
        }
    }
}
