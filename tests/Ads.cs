/*
 * Builds the ad button, ad view and kid lock by hand, registering the view and lock as resources
 * under the names the game opens them by, and points the ad root at the local data folder or at an
 * edited temporary copy of it. Each test then steps the engine and checks picture sizes, item
 * positions, clip regions, logged store links and what is destroyed. Dispose restores the ad root,
 * message, random list, language and screen size and deletes any copy, so the next test starts
 * from the same statics. Prefabs must be registered before the button is tapped, and Copy runs
 * before the URL that points at it is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The cross-promotion ads (J29) and the NGUI helpers (J30). The folder tests/data/ad stands for the
/// ad server; AdView.AdUrlRoot points at it through a file URL.
/// </summary>
public class Ads : Scene
{
    /// <summary>
    /// Read-only source data next to the test binaries; a test that needs the server in another
    /// state works on a copy made by Copy instead.
    /// </summary>
    static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data", "ad");
    /// <summary>
    /// Read once, when the test object is built and before any test changes it, so Dispose can put
    /// the original root back.
    /// </summary>
    readonly string m_Address = AdView.AdUrlRoot;
    /// <summary>
    /// Set by Copy and deleted recursively by Dispose; only the last copy is remembered, and each
    /// test here calls Copy at most once.
    /// </summary>
    string m_Copy;

    public override void Dispose()
    {
        AdView.AdUrlRoot = m_Address;
        AdView.Message = null;
        AdView.RandomList = null;
        Localization.language = "English";
        Screen.width = 1024;
        Screen.height = 768;
        // Null when the test made no copy, so nothing is deleted.
        if (m_Copy != null) Directory.Delete(m_Copy, true);
        base.Dispose();
    }

    static string Url(string folder) { return new Uri(folder + Path.DirectorySeparatorChar).AbsoluteUri; }

    /// <summary>A copy of the ad folder with its list edited, for a server in another state.</summary>
    string Copy(Func<string, string> edit)
    {
        // A new GUID in the name keeps separate runs from sharing or deleting each other's folder.
        m_Copy = Path.Combine(Path.GetTempPath(), "ads-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(m_Copy, "Texture"));
        // Only the Texture pictures and the edited AdConfig.json are copied; any other file of the
        // data folder is absent from the copy.
        foreach (string f in Directory.GetFiles(Path.Combine(Data, "Texture")))
            File.Copy(f, Path.Combine(m_Copy, "Texture", Path.GetFileName(f)));
        // The edit gets the whole JSON text and returns the new text, e.g. every "Type": 0 turned
        // into "Type": 1.
        File.WriteAllText(Path.Combine(m_Copy, "AdConfig.json"), edit(File.ReadAllText(Path.Combine(Data, "AdConfig.json"))));
        return m_Copy;
    }

    /// <summary>The title's ad button: a hidden picture under the AdButton, slid in by a tween.</summary>
    GameObject AdButton(out UITexture picture, out TweenPosition tween)
    {
        GameObject root = Obj("AdButton");
        GameObject button = Obj("Button", Vector3.zero, root);
        picture = button.AddComponent<UITexture>();
        // An out parameter cannot be used inside a lambda, so the AdButton gets the tween through
        // the local t; it starts disabled, and the tests wait for it to be enabled before they
        // check the picture.
        TweenPosition t = tween = Add<TweenPosition>(button, tp => { tp.to = new Vector3(0, -60, 0); tp.enabled = false; });
        Add<AdButton>(root, b => { b._Button = button; b._Tween = t; });
        // The child is returned, not the root: it is what gets tapped, and what the offline test
        // watches turn null.
        return button;
    }

    GameObject AdItemPrefab()
    {
        GameObject item = Obj("AdItem", Vector3.zero, Prefabs);
        item.AddComponent<UITexture>();
        // The collider is what the item resizes to its loaded picture, 64 x 16 for app 9 in the
        // first ad test.
        item.AddComponent<BoxCollider2D>();
        AdItem ad = item.AddComponent<AdItem>();
        // _Empty and _Loading are placeholders that the item destroys once its picture arrives;
        // Loaded and the retry test read their becoming null as the picture having loaded.
        ad._Empty = Obj("Empty", Vector3.zero, item).AddComponent<UISprite>();
        ad._Loading = Obj("Loading", Vector3.zero, item);
        return item;
    }

    /// <summary>The "Ad/AdView" prefab: background, close button, and the scroll view (FixAdView) that holds the items.</summary>
    void AdViewPrefab()
    {
        GameObject view = Obj("AdView", Vector3.zero, Prefabs);
        AdView v = view.AddComponent<AdView>();
        v._Root = view;
        v._AdItem = AdItemPrefab();
        v._AdSpace = Obj("AdSpace", Vector3.zero, Prefabs);
        v._Close = Obj("Close", Vector3.zero, view);
        v._BG = Obj("BG", Vector3.zero, view).AddComponent<UITexture>();
        v._MoveView = Obj("MoveView", Vector3.zero, view);
        // The panel's clip region is what the first ad test checks against the screen size.
        v._MoveView.AddComponent<UIPanel>();
        v._MoveView.AddComponent<FixAdView>();
        Engine.RegisterResource("Ad/AdView", view);
    }

    /// <summary>The kid lock prefab that MgrPrefab.CreateNumLockView opens.</summary>
    void KidLockPrefab()
    {
        GameObject view = Obj("NumLockView", Vector3.zero, Prefabs);
        view.AddComponent<Animator>();
        NumLockView n = view.AddComponent<NumLockView>();
        n._Close = Obj("Close", Vector3.zero, view);
        n._AddNum1 = Obj("A", Vector3.zero, view).AddComponent<UILabel>();
        n._AddNum2 = Obj("B", Vector3.zero, view).AddComponent<UILabel>();
        n._QuePos = Obj("Question", Vector3.zero, view).transform;
        n._HiEn = Obj("HiEn", Vector3.zero, view);
        n._HiCn = Obj("HiCn", Vector3.zero, view);
        // Three answers, each with a label; AnswerKidLock picks the right one by its label text.
        n._Anses = new GameObject[3];
        n._AnsNums = new UILabel[3];
        for (int i = 0; i < 3; i++)
            n._AnsNums[i] = (n._Anses[i] = Obj("Answer" + i, Vector3.zero, view)).AddComponent<UILabel>();
        Engine.RegisterResource("NumLockView", view);
    }

    /// <summary>Answers the open kid lock rightly and waits for its handler.</summary>
    static void AnswerKidLock()
    {
        // One step first, so the lock opened by the previous tap exists and its numbers are set.
        Engine.Step();
        NumLockView n = Object.FindObjectOfType<NumLockView>();
        // Labels 3 and 4, for example, give "7", and the answer whose label reads 7 is the one
        // pressed; with no matching label FindIndex gives -1 and the indexing throws, failing the
        // test.
        string sum = (int.Parse(n._AddNum1.text) + int.Parse(n._AddNum2.text)).ToString();
        GameObject right = n._Anses[Array.FindIndex(n._AnsNums, l => l.text == sum)];
        // Press then release, as a finger would; the 0.6 s run is the wait the callers rely on
        // before they look for the store link in the log.
        Engine.Press(right, Vector2.zero);
        Engine.Release(right, Vector2.zero);
        Engine.Run(0.6f);
    }

    /// <summary>
    /// An empty list counts as loaded too, since All holds for no items.
    /// </summary>
    static bool Loaded(IEnumerable<AdItem> items) { return items.All(i => i._Loading == null); }

    [Fact]
    public void J29_Ads_ButtonShowsTheOtherApp_ItsListOpensTheStoreLinkAfterTheKidLock()
    {
        AdView.AdUrlRoot = Url(Data);
        // This app is 7, so the list shown leaves 7 out.
        App.MgrConfig._AppID = 7;
        // A 1280 x 720 screen taken as 1024 wide is 720 * 1024 / 1280 = 576 high.
        Screen.width = 1280;
        Screen.height = 720;
        AdViewPrefab();
        KidLockPrefab();
        UITexture picture;
        TweenPosition tween;
        GameObject button = AdButton(out picture, out tween);

        // Waiting for the tween to switch on waits for the button to be ready; its picture is
        // checked just after.
        Assert.True(Engine.StepUntil(() => tween.enabled));
        Assert.Equal(new[] { 20, 10 }, new[] { picture.width, picture.height }); // app 8's English button (40 x 20), half size
        Assert.NotNull(picture.mainTexture);

        // Two quick taps must open one view and play the press sound once, as the single log entry
        // shows.
        Engine.Tap(button);
        Engine.Tap(button);
        Engine.Step();
        Assert.Single(Engine.Log, e => e == "play button_press");
        AdView view = Assert.Single(Object.FindObjectsOfType<AdView>());
        // The background colour as 0-255 values, compared after rounding the 0-1 floats.
        Assert.Equal(new[] { 32, 96, 160, 255 }, new[] { view._BG.color.r, view._BG.color.g, view._BG.color.b, view._BG.color.a }.Select(c => Mathf.RoundToInt(c * 255)));
        // 576 - 60 = 516 is the height w, and its centre lies 60 + 516 / 2 = 318 below the top,
        // hence y -318.
        Vector4 rect = view._MoveView.GetComponent<UIPanel>().finalClipRegion; // 1024 wide: 576 high, less the 60 of the title
        Assert.Equal(new[] { 0f, -318f, 2000f, 516f }, new[] { rect.x, rect.y, rect.z, rect.w });

        // Google's list 7, 8, 9 without this app (7): 8 then 9, spaced by their picture heights 24 and 16.
        AdItem[] items = Object.FindObjectsOfType<AdItem>();
        // App 9 sits 40 below app 8, which is 24 + 16, the two picture heights.
        Assert.Equal(new[] { -32f, -72f }, items.Select(i => i.transform.localPosition.y));
        Assert.True(Engine.StepUntil(() => Loaded(items)));
        // Loaded items are 64 wide with their own heights: 24 for app 8, 16 for app 9.
        Assert.Equal(new[] { 64, 24, 64, 16 }, items.SelectMany(i => new[] { i.GetComponent<UITexture>().width, i.GetComponent<UITexture>().height }));
        // The collider takes the picture's size, so a tap anywhere on app 9's picture hits it.
        Assert.Equal(new Vector2(64, 16), items[1].GetComponent<BoxCollider2D>().size);

        // The tap alone opens no link; the store link is logged only after the kid lock is
        // answered.
        Engine.Tap(items[1].gameObject);
        Assert.False(Logged("url https://google.example/9"));
        AnswerKidLock();
        Assert.True(Logged("url https://google.example/9"));

        // A press on Close followed by one step is enough to close the view.
        Engine.Press(view._Close, Vector2.zero);
        Engine.Step();
        // Closing removes the view and every item it held.
        Assert.Empty(Object.FindObjectsOfType<AdView>());
        Assert.Empty(Object.FindObjectsOfType<AdItem>());

        Engine.Tap(button); // taken again 0.3 s after the first click
        Engine.Step();
        Assert.Single(Object.FindObjectsOfType<AdView>());
    }

    [Fact]
    public void J29_OfflineOrWithoutTheAdList_TheButtonGoes()
    {
        AdView.AdUrlRoot = Url(Data);
        // Offline, the button removes itself at the first step, before any download.
        Application.internetReachability = NetworkReachability.NotReachable;
        UITexture picture;
        TweenPosition tween;
        GameObject button = AdButton(out picture, out tween);
        Engine.Step();
        // UnityEngine's overloaded == makes a destroyed object equal null, which Assert.Null on
        // the reference would not see.
        Assert.True(button == null);
        Assert.Null(Object.FindObjectOfType<AdButton>());

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // A folder that does not exist: the list cannot be read, and the button goes once that
        // failure is known.
        AdView.AdUrlRoot = Url(Path.Combine(Data, "missing"));
        button = AdButton(out picture, out tween);
        Assert.True(Engine.StepUntil(() => button == null));
    }

    [Fact]
    public void J29_RandomMode_ChoosesAmongTheRandomAppsWithALinkForTheStore_InChinese()
    {
        // A copy where every list type 0 becomes 1, which is the random mode this test checks.
        AdView.AdUrlRoot = Url(Copy(list => list.Replace("\"Type\": 0", "\"Type\": 1")));
        App.MgrConfig._AppID = 7;
        // With the Amazon export the items link to the Amazon store, which leaves out app 11 that
        // has no Amazon link.
        App.MgrConfig._ExportType = ExportType.AmazonFree;
        Application.systemLanguage = SystemLanguage.Chinese;
        AdViewPrefab();
        KidLockPrefab();
        UITexture picture;
        TweenPosition tween;
        GameObject button = AdButton(out picture, out tween);

        Assert.True(Engine.StepUntil(() => tween.enabled));
        // 8 is no random ad and 11 has no Amazon link: two of 7, 9 and 10 (MaxNum 2).
        Assert.Equal(2, AdView.RandomList.Distinct().Count());
        // Every chosen app is one of 7, 9 and 10.
        Assert.Subset(new HashSet<int> { 7, 9, 10 }, new HashSet<int>(AdView.RandomList));
        Assert.Equal(new[] { 30, 15 }, new[] { picture.width, picture.height }); // the Chinese button (60 x 30)

        Engine.Tap(button);
        Engine.Step();
        // The pick may include this app, 7, which the view leaves out: with 7 and 9 only 9 is
        // shown, at -36; with 9 and 10 both are shown, at -36 and -88.
        int[] shown = AdView.RandomList.Where(id => id != 7).ToArray();
        AdItem[] items = Object.FindObjectsOfType<AdItem>();
        Assert.Equal(new[] { -36f, -88f }.Take(shown.Length), items.Select(i => i.transform.localPosition.y));
        Assert.True(Engine.StepUntil(() => Loaded(items)));
        Engine.Tap(items[0].gameObject);
        AnswerKidLock();
        // The first item shown opens its Amazon link, built from its app number.
        Assert.True(Logged("url https://amazon.example/" + shown[0]));
    }

    [Fact]
    public void J29_AdItem_RetriesItsPictureUntilTheServerHasIt()
    {
        // An unedited copy, so a picture can be moved away without touching the shared data.
        string root = Copy(list => list);
        string picture = Path.Combine(root, "Texture", "big8_en.jpg"), away = Path.Combine(root, "away.jpg");
        // With the picture moved out, the item's first loads fail.
        File.Move(picture, away);
        AdView.AdUrlRoot = Url(root);
        // NGUITools.AddChild clones the item prefab under a MoveView object, as the view does with
        // its items.
        AdItem item = NGUITools.AddChild(Obj("MoveView"), AdItemPrefab()).GetComponent<AdItem>();
        // App 8 with an English picture 24 high; the height is known before the picture loads.
        item.Init(new AdItemMessage { AppID = 8, BigAdTexNameEn = "big8_en", BigAdTexHeightEn = 24 });

        // Steps for 0.3 s with a condition that never holds, just to let time pass while the
        // picture is missing.
        Engine.StepUntil(() => false, 0.3f);
        // Meanwhile the placeholder takes the height from the message, 24.
        Assert.Equal(24, item._Empty.height);
        Assert.True(item._Loading != null);
        Assert.Null(item.GetComponent<UITexture>().mainTexture);

        // With the picture back, a later attempt finds it.
        File.Move(away, picture);
        Assert.True(Engine.StepUntil(() => item._Loading == null));
        Assert.Equal(new Vector2(64, 24), item.GetComponent<BoxCollider2D>().size);
        // The placeholder is destroyed once the picture is in.
        Assert.True(item._Empty == null);
    }

    [Fact]
    public void J30_LanguageListSetsTheLanguage_ButtonActivateSetsItsTarget()
    {
        // Starting from Chinese shows that the list picks up the current language.
        Localization.language = "Chinese";
        GameObject popup = Obj("Language");
        UIPopupList list = popup.AddComponent<UIPopupList>();
        popup.AddComponent<LanguageSelection>();
        Engine.Step();
        Assert.Equal(Localization.knownLanguages, list.items);
        Assert.Equal("Chinese", list.value);
        // Setting the value stands for the player's pick, and it sets Localization.language at
        // once, without a step.
        list.value = "English"; // the player picks English
        Assert.Equal("English", Localization.language);

        GameObject target = Obj("Panel");
        GameObject hide = Obj("Hide"), show = Obj("Show");
        // Hide sets state false; Show keeps the default state, which the last check shows turns
        // the target on.
        Add<UIButtonActivate>(hide, b => { b.target = target; b.state = false; });
        Add<UIButtonActivate>(show, b => b.target = target);
        Engine.Tap(hide);
        Assert.False(target.activeSelf);
        Engine.Tap(show);
        Assert.True(target.activeSelf);
    }
}
