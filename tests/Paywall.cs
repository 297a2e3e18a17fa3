/*
 * Tests the paywall, the number kid lock, the offline notice and the Exp scenes that open the
 * paywall on their own. Each view is registered as a Resources prefab so App.MgrUnlock and
 * App.MgrPrefab can create it. CheckUnlock returns true when nothing needs buying; otherwise it
 * returns false, opens a view on the next step, runs its first callback on unlock and its second
 * on cancel. Store.SetAnswer sets the store's reply to a purchase or restore, and Answer reads the
 * live kid lock to find a right or wrong button.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class Paywall : Scene
{
    /// <summary>
    /// Child makes a named child at the parent's origin and sets its active flag; optional texts
    /// start inactive so the tests can see which ones the view turns on.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject go = Obj(name, Vector3.zero, parent);
        go.SetActive(active);
        return go;
    }

    static UILabel Label(GameObject parent, string name) { return Child(parent, name).AddComponent<UILabel>(); }

    /// <summary>
    /// The tests expect this FingerGestures component to be disabled while a view is open and
    /// enabled again afterwards.
    /// </summary>
    static FingerGestures Fingers { get { return Object.FindObjectOfType<FingerGestures>(); } }

    /// <summary>
    /// Open finds a live object of the type, so null means that view is closed or destroyed.
    /// </summary>
    static T Open<T>() where T : Object { return Object.FindObjectOfType<T>(); }

    /// <summary>The paywall prefab in Resources, as its scene asset would hold it.</summary>
    void UnlockViewPrefab(bool kidLock)
    {
        // The prefab sits under Prefabs and is registered by name; kidLock sets _UseKidLock, which
        // the Apple test turns on so Get goes through the number lock.
        GameObject go = Obj("UnlockView", Vector3.zero, Prefabs);
        UnlockView v = go.AddComponent<UnlockView>();
        v._Close = Child(go, "Close");
        v._Get = Child(go, "Get");
        v._Restore = Child(go, "Restore");
        v._Waite = Child(go, "Waite", false);
        v._Chinese = Child(go, "Chinese", false);
        v._English = Child(go, "English", false);
        v._ChinesePrice = Label(go, "ChinesePrice");
        v._EnglishPrice = Label(go, "EnglishPrice");
        v._Restores = new[] { Child(go, "RestoreText", false) };
        v._Laters = new[] { Child(go, "LaterText", false) };
        v._UseKidLock = kidLock;
        Engine.RegisterResource("UnlockView", go);
    }

    void NumLockPrefab()
    {
        GameObject go = Obj("NumLockView", Vector3.zero, Prefabs);
        go.AddComponent<Animator>();
        NumLockView n = go.AddComponent<NumLockView>();
        n._Close = Child(go, "Close");
        n._AddNum1 = Label(go, "A");
        n._AddNum2 = Label(go, "B");
        // _QuePos sits at (0, 3, 0), and a right answer tweens there.
        n._QuePos = Obj("Question", new Vector3(0, 3, 0), go).transform;
        n._HiEn = Child(go, "HiEn", false);
        n._HiCn = Child(go, "HiCn", false);
        // Three answer labels are made; _Anses holds their GameObjects, which the tests press.
        n._AnsNums = Enumerable.Range(0, 3).Select(i => Label(go, "Answer" + i)).ToArray();
        n._Anses = n._AnsNums.Select(l => l.gameObject).ToArray();
        Engine.RegisterResource("NumLockView", go);
    }

    void NoNetworkPrefab()
    {
        GameObject go = Obj("NoNetwork", Vector3.zero, Prefabs);
        NoNetwork n = go.AddComponent<NoNetwork>();
        n._Close = Child(go, "Close");
        n._Chinese = Child(go, "Chinese", false);
        n._English = Child(go, "English", false);
        Engine.RegisterResource("NoNetwork", go);
    }

    /// <summary>A level-select picker in a level-select scene: its lock shows while the scene is locked.</summary>
    static SelectLevels Picker()
    {
        // An MS_SL is added so the picker is in a level-select scene; its lock child starts hidden
        // and it gets no sprites.
        Add<MS_SL>(Obj("MS_SL"));
        GameObject level = Obj("Level");
        return Add<SelectLevels>(level, s => { s._Level = level; s._Lock = Child(level, "Lock", false); s._Sprite = new SpriteRenderer[0]; });
    }

    static GameObject Answer(bool right)
    {
        NumLockView n = Open<NumLockView>();
        // Answer sums the two shown addends and returns the first answer whose text equals the sum
        // when right is true, or differs from it when false; with 13 and 5 the right answer reads
        // "18".
        string sum = (int.Parse(n._AddNum1.text) + int.Parse(n._AddNum2.text)).ToString();
        return n._Anses.First(a => (a.GetComponent<UILabel>().text == sum) == right);
    }

    static void PassKidLock()
    {
        // One step lets the number lock fill its labels before they are read, and the 0.6 s run
        // outlasts the wait before its handler runs.
        Engine.Step();
        GameObject right = Answer(true);
        Engine.Press(right, Vector2.zero);
        Engine.Release(right, Vector2.zero);
        Engine.Run(0.6f);
    }

    [Fact]
    public void J06_Paywall_AppleGetPassesTheKidLockWaitsAndUnlocksWhenPaid()
    {
        SelectLevels picker = Picker();
        App.MgrConfig._ExportType = ExportType.ApplePay;
        Store.AddProduct(App.MgrConfig._ProductID, "0.99", "US");
        UnlockViewPrefab(true);
        NumLockPrefab();
        // With Unlock saved, CheckUnlock passes at once and the picker shows open; once the key is
        // deleted, the next check opens the paywall and shows the lock again.
        PlayerPrefs.SetString("Unlock", "True");
        Engine.Step();
        Assert.True(App.MgrUnlock.CheckUnlock(null));
        PlayerPrefs.DeleteKey("Unlock");
        Assert.False(picker._Lock.activeSelf);

        bool unlocked = false;
        // A false result means the paywall will show on the next step, with input off while it is
        // open.
        Assert.False(App.MgrUnlock.CheckUnlock(() => unlocked = true));
        Engine.Step();
        UnlockView view = Open<UnlockView>();
        Assert.True(picker._Lock.activeSelf);
        Assert.False(Fingers.enabled);
        Assert.True(view._English.activeSelf);
        Assert.False(view._Chinese.activeSelf);
        Assert.True(view._Restores[0].activeSelf);
        Assert.False(view._Laters[0].activeSelf);
        // The US product priced "0.99" reads "$0.99" in both labels; the DE product later reads
        // "0,99 €".
        Assert.Equal("$0.99", view._EnglishPrice.text);
        Assert.Equal("$0.99", view._ChinesePrice.text);

        // With _UseKidLock set, Get opens the number lock first, and the wait panel shows only
        // once it is passed.
        Engine.Tap(view._Get);
        Assert.NotNull(Open<NumLockView>());
        Assert.False(view._Waite.activeSelf);
        PassKidLock();
        Assert.True(view._Waite.activeSelf);
        // Before SetAnswer the store's reply does not unlock: after 3 s the wait panel closes with
        // no callback and no saved key.
        Engine.Run(3f);
        Assert.False(view._Waite.activeSelf);
        Assert.False(unlocked);
        Assert.False(PlayerPrefs.HasKey("Unlock"));

        // With Paid, the same Get path saves Unlock, runs the callback, closes the view, turns
        // input back on and hides the picker's lock.
        Store.SetAnswer(Store.Answer.Paid);
        Engine.Tap(view._Get);
        PassKidLock();
        Engine.Run(3f);
        Assert.True(unlocked);
        Assert.True(PlayerPrefs.HasKey("Unlock"));
        Assert.Null(Open<UnlockView>());
        Assert.True(Fingers.enabled);
        Assert.False(picker._Lock.activeSelf);
    }

    [Theory]
    [InlineData(ExportType.GoogleFree)]
    [InlineData(ExportType.AmazonFree)]
    public void J06_Paywall_StoreGetOpensTheStoreUrlAfterTheKidLockAndLaterCancels(ExportType type)
    {
        App.MgrConfig._ExportType = type;
        UnlockViewPrefab(false);
        NumLockPrefab();
        Engine.Step();
        bool cancelled = false;
        Assert.False(App.MgrUnlock.CheckUnlock(null, () => cancelled = true));
        Engine.Step();
        UnlockView view = Open<UnlockView>();
        // Free store exports hide the restore text and show the later text.
        Assert.False(view._Restores[0].activeSelf);
        Assert.True(view._Laters[0].activeSelf);

        // For these exports Get opens the number lock even with _UseKidLock false and logs one
        // store url only after it is passed: _StoreUrlGoogle for GoogleFree, _StoreUrlAmazon for
        // AmazonFree.
        Engine.Tap(view._Get);
        Assert.DoesNotContain(Engine.Log, e => e.StartsWith("url "));
        PassKidLock();
        string url = type == ExportType.GoogleFree ? App.MgrConfig._StoreUrlGoogle : App.MgrConfig._StoreUrlAmazon;
        Assert.Equal(new[] { "url " + url }, Engine.Log.Where(e => e.StartsWith("url ")));

        // Here the Restore button cancels: it runs the cancel callback, closes the view and turns
        // input back on without loading Title.
        Engine.Tap(view._Restore);
        Engine.Step();
        Assert.True(cancelled);
        Assert.Null(Open<UnlockView>());
        Assert.True(Fingers.enabled);
        Assert.False(Logged("load Title"));
    }

    [Fact]
    public void J06_Paywall_CloseCancelsOrReturnsToTitleAndPaidExportsOpenNothing()
    {
        UnlockViewPrefab(false);
        Engine.Step();
        // Paid exports pass CheckUnlock with one or two callbacks and open no view.
        App.MgrConfig._ExportType = ExportType.GooglePaid;
        Assert.True(App.MgrUnlock.CheckUnlock(null));
        App.MgrConfig._ExportType = ExportType.AmazonPaid;
        Assert.True(App.MgrUnlock.CheckUnlock(null, null));
        Engine.Step();
        Assert.Null(Open<UnlockView>());

        App.MgrConfig._ExportType = ExportType.GoogleFree;
        bool cancelled = false;
        // When a cancel callback is given, Close runs it and turns input back on; when none is
        // given, as below, Close turns input on at once and loads Title a step later.
        Assert.False(App.MgrUnlock.CheckUnlock(null, () => cancelled = true));
        Engine.Step();
        Assert.False(Fingers.enabled);
        Engine.Tap(Open<UnlockView>()._Close);
        Engine.Step();
        Assert.True(cancelled);
        Assert.True(Fingers.enabled);
        Assert.Null(Open<UnlockView>());

        Assert.False(App.MgrUnlock.CheckUnlock(null));
        Engine.Step();
        Engine.Tap(Open<UnlockView>()._Close);
        Assert.True(Fingers.enabled);
        Engine.Step();
        Assert.True(Logged("load Title"));
    }

    [Fact]
    public void J06_Paywall_AppleRestoreWithoutKidLockAnswersUnpaidCancelledThenPaid()
    {
        App.MgrConfig._ExportType = ExportType.ApplePay;
        // The DE product priced "0,99" reads "0,99 €".
        Store.AddProduct(App.MgrConfig._ProductID, "0,99", "DE");
        UnlockViewPrefab(false);
        NumLockPrefab();
        Engine.Step();
        bool unlocked = false;
        App.MgrUnlock.CheckUnlock(() => unlocked = true);
        Engine.Step();
        UnlockView view = Open<UnlockView>();
        Assert.Equal("0,99 €", view._EnglishPrice.text);

        // Without the kid lock, Restore goes straight to the wait panel; with a second tap while
        // waiting and the default reply, the panel still closes by 3.1 s with no unlock.
        Engine.Tap(view._Restore);
        Assert.Null(Open<NumLockView>());
        Assert.True(view._Waite.activeSelf);
        Engine.Tap(view._Restore);
        Engine.Run(3.1f);
        Assert.False(view._Waite.activeSelf);
        Assert.False(unlocked);

        // Cancelled also closes the wait panel without unlocking.
        Store.SetAnswer(Store.Answer.Cancelled);
        Engine.Tap(view._Restore);
        Assert.True(view._Waite.activeSelf);
        Engine.Run(3.1f);
        Assert.False(view._Waite.activeSelf);
        Assert.False(unlocked);

        // Paid unlocks between 2.9 and 3.1 s after the tap, saves the key and closes the view.
        Store.SetAnswer(Store.Answer.Paid);
        Engine.Tap(view._Restore);
        Engine.Run(2.9f);
        Assert.False(unlocked);
        Engine.Run(0.2f);
        Assert.True(unlocked);
        Assert.True(PlayerPrefs.HasKey("Unlock"));
        Assert.Null(Open<UnlockView>());
    }

    [Fact]
    public void J07_Offline_NoNetworkCancelsOrLoadsHomePage()
    {
        // With no network, CheckUnlock shows NoNetwork, here in Chinese, instead of the paywall;
        // Close cancels when a callback is given and loads HomePage when none is.
        Application.internetReachability = NetworkReachability.NotReachable;
        Application.systemLanguage = SystemLanguage.Chinese;
        UnlockViewPrefab(false);
        NoNetworkPrefab();
        Engine.Step();
        bool cancelled = false;
        Assert.False(App.MgrUnlock.CheckUnlock(null, () => cancelled = true));
        Engine.Step();
        Assert.Null(Open<UnlockView>());
        NoNetwork offline = Open<NoNetwork>();
        Assert.True(offline._Chinese.activeSelf);
        Assert.False(offline._English.activeSelf);
        Engine.Tap(offline._Close);
        Engine.Step();
        Assert.True(cancelled);
        Assert.Null(Open<NoNetwork>());
        Assert.False(Logged("load HomePage"));

        Assert.False(App.MgrUnlock.CheckUnlock(null));
        Engine.Step();
        Engine.Tap(Open<NoNetwork>()._Close);
        Engine.Step();
        Assert.True(Logged("load HomePage"));
    }

    [Fact]
    public void J08_NumLock_RightReleaseTweensAndRunsTheHandlerHalfASecondLater()
    {
        NumLockPrefab();
        Engine.Step();
        bool passed = false;
        App.MgrPrefab.CreateNumLockView(() => passed = true);
        Engine.Step();
        NumLockView lockView = Open<NumLockView>();
        // The addends lie in 10..20 and 1..10, so the sum lies in 11..30.
        Assert.InRange(int.Parse(lockView._AddNum1.text), 10, 20);
        Assert.InRange(int.Parse(lockView._AddNum2.text), 1, 10);
        // No Chinese language is set in this test, so the English hint shows.
        Assert.True(lockView._HiEn.activeSelf);
        Assert.False(lockView._HiCn.activeSelf);

        GameObject right = Answer(true);
        Engine.Press(right, Vector2.zero);
        Engine.Release(right, Vector2.zero);
        // A right release tweens the answer onto _QuePos by 0.32 s, runs the handler between 0.32
        // and 0.52 s, plays no Shake and destroys the view by 0.62 s.
        Engine.Run(0.32f);
        Assert.Equal(lockView._QuePos.localPosition, right.transform.localPosition);
        Assert.False(passed);
        Engine.Run(0.2f);
        Assert.True(passed);
        Assert.DoesNotContain("Shake", lockView.GetComponent<Animator>().Played);
        Engine.Run(0.1f);
        Assert.Null(Open<NumLockView>());
    }

    [Fact]
    public void J08_NumLock_AlwaysThreeDifferentAnswersWithTheSumAmongThem()
    {
        NumLockPrefab();
        Engine.Step();
        // Forty fresh views sample the random addends; DestroyImmediate removes each one so the
        // next Open finds the new view.
        for (int i = 0; i < 40; i++)
        {
            App.MgrPrefab.CreateNumLockView(null);
            Engine.Step();
            NumLockView lockView = Open<NumLockView>();
            int[] answers = lockView._AnsNums.Select(l => int.Parse(l.text)).ToArray();
            Assert.Equal(3, answers.Distinct().Count());
            Assert.Contains(int.Parse(lockView._AddNum1.text) + int.Parse(lockView._AddNum2.text), answers);
            Object.DestroyImmediate(lockView.gameObject);
        }
    }

    [Fact]
    public void J08_NumLock_WrongPressShakesAndClosesWithoutTheHandlerAndCloseCloses()
    {
        NumLockPrefab();
        Engine.Step();
        bool passed = false;
        App.MgrPrefab.CreateNumLockView(() => passed = true);
        Engine.Step();
        NumLockView lockView = Open<NumLockView>();
        GameObject wrong = Answer(false);
        Engine.Press(wrong, Vector2.zero);
        Engine.Release(wrong, Vector2.zero);
        // A wrong release plays Shake at once and closes the view between 0.56 and 0.62 s without
        // the handler; pressing Close also shuts it without the handler.
        Assert.Equal("Shake", lockView.GetComponent<Animator>().Played.Last());
        Engine.Run(0.56f);
        Assert.NotNull(Open<NumLockView>());
        Engine.Run(0.06f);
        Assert.Null(Open<NumLockView>());
        Engine.Run(1f);
        Assert.False(passed);

        App.MgrPrefab.CreateNumLockView(() => passed = true);
        Engine.Step();
        Engine.Press(Open<NumLockView>()._Close, Vector2.zero);
        Engine.Step();
        Assert.Null(Open<NumLockView>());
        Assert.False(passed);
    }

    /// <summary>The vehicle of an Exp scene, with only what its Awake and Start need.</summary>
    static GameObject Car(MS_Exp.ExpType type)
    {
        GameObject car = Body("Car", "Untagged", Vector3.zero, false, true);
        GameObject player = Child(car, "Player");
        Animator ani = player.AddComponent<Animator>();
        // Exp_01 gets a BulldozerController, Exp_02 a BoreholeControl and any other type, such as
        // Exp_04, a LoadCar.
        switch (type)
        {
            case MS_Exp.ExpType.Exp_01:
                Add<BulldozerController>(car, c => { c._Player = player; c._Bucket = Child(car, "Bucket"); c._BulldozerWheels = new GameObject[0]; });
                break;
            case MS_Exp.ExpType.Exp_02:
                Add<BoreholeControl>(car, c =>
                {
                    c._BoreholeBody = c._BoreholeDown = car;
                    c._Drill = c._SplashedTrigger = c._DownButton = Child(car, "Drill");
                    c._RoadBit = Child(car, "RoadBit");
                    c._PS = Child(car, "Dust").AddComponent<ParticleSystem>();
                    c._FirePS = Child(car, "Fire").AddComponent<ParticleSystem>();
                    c._Springs = new[] { Child(car, "Spring") };
                    c._PlayerAni = ani;
                });
                break;
            default:
                Add<LoadCar>(car, c =>
                {
                    c._Arm01 = c._Arm02 = c._Top = Child(car, "Arm");
                    c._Top.AddComponent<HingeJoint2D>();
                    c._Top.AddComponent<Rigidbody2D>().isKinematic = true;
                    c._Arm03Up = c._Point04 = c._Arm04Up = c._Top;
                    c._OriginPos = car.transform;
                    c._PlayerAni = c._CaterpillarAni = ani;
                    c._Wheels = new GameObject[0];
                });
                break;
        }
        return car;
    }

    /// <summary>
    /// PlayerControls checks whichever controller the car has, in the order bulldozer, borehole,
    /// loader, and for the loader it also needs _CanControl.
    /// </summary>
    static bool PlayerControls(GameObject car)
    {
        BulldozerController b = car.GetComponent<BulldozerController>();
        if (b) return b._ControlState == BulldozerController.ControllerState.PlayerControl;
        BoreholeControl d = car.GetComponent<BoreholeControl>();
        if (d) return d._ControlMode == BoreholeControl.ControlMode.PlayerControl;
        LoadCar l = car.GetComponent<LoadCar>();
        return l._Control == LoadCar.Control.PlayerControl && l._CanControl;
    }

    [Theory]
    [InlineData(MS_Exp.ExpType.Exp_01)]
    [InlineData(MS_Exp.ExpType.Exp_02)]
    [InlineData(MS_Exp.ExpType.Exp_04)]
    public void J09_Exp_PaywallAndSystemControlAfterThreeSecondsThenPlayerControlWhenPaid(MS_Exp.ExpType type)
    {
        App.MgrConfig._ExportType = ExportType.ApplePay;
        Store.AddProduct(App.MgrConfig._ProductID, "0.99", "US");
        UnlockViewPrefab(false);
        GameObject car = Car(type);
        Add<MS_Exp>(Obj("MS_Exp"), m => { m._ExpType = type; m._Car = car; });
        Engine.Step();
        Engine.Press(Obj("Ground"), new Vector2(1000, 384));
        // After a ground press the player keeps control until 2.9 s; by 3.1 s the paywall is open
        // and the car is under system control.
        Engine.Run(2.9f);
        Assert.Null(Open<UnlockView>());
        Assert.True(PlayerControls(car));
        Engine.Run(0.2f);
        UnlockView view = Open<UnlockView>();
        Assert.NotNull(view);
        Assert.False(PlayerControls(car));

        // Paying without the kid lock closes the paywall, hands control back, turns input on and,
        // for Exp_02, leaves the borehole idle.
        Store.SetAnswer(Store.Answer.Paid);
        Engine.Tap(view._Get);
        Engine.Run(3.1f);
        Assert.Null(Open<UnlockView>());
        Assert.True(PlayerControls(car));
        Assert.True(Fingers.enabled);
        if (type == MS_Exp.ExpType.Exp_02)
            Assert.Equal(BoreholeControl.BoreholeState.Idle, car.GetComponent<BoreholeControl>()._BoreholeState);
    }

    [Theory]
    [InlineData(true, ExportType.ApplePay, false)]
    [InlineData(false, ExportType.GooglePaid, false)]
    [InlineData(false, ExportType.GoogleFree, true)]
    public void J09_Exp_PlayerKeepsControlWhenBoughtPaidOrFree(bool bought, ExportType type, bool free)
    {
        // A saved Unlock key, a paid export or _isFree on a free export each keep the paywall shut
        // past 3 s.
        if (bought) PlayerPrefs.SetString("Unlock", "True");
        App.MgrConfig._ExportType = type;
        UnlockViewPrefab(false);
        GameObject car = Car(MS_Exp.ExpType.Exp_01);
        Add<MS_Exp>(Obj("MS_Exp"), m => { m._Car = car; m._isFree = free; });
        Engine.Run(3.5f);
        Assert.Null(Open<UnlockView>());
        Assert.True(PlayerControls(car));
    }
}
