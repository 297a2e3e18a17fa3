/*
 * Tests the title, parent gate, level select and finish screens, each built by hand with Obj and
 * Add and only the fields the component reads. Builders return the component together with the
 * objects the asserts inspect. RegisterSelectLevel adds a scene factory, so App.MgrLevel.Load can
 * build a level-select scene with one locked and one open picker. Each delayed action is bracketed
 * between two Engine.Run calls, one just before and one just after its due time, and sounds and
 * loads are read back from the Engine log through Logged.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenusAndFinish : Scene
{
    // ---- J03 title ----

    Title BuildTitle(out GameObject button, out GameObject wheel)
    {
        // The out parameters are copied into the locals b and w because C# lambdas cannot capture
        // out parameters.
        GameObject b = button = Obj("Button"), w = wheel = Obj("Wheel");
        GameObject en = Obj("English"), cn = Obj("Chinese");
        Animator two = Obj("Two").AddComponent<Animator>();
        return Add<Title>(Obj("Title"), t =>
        {
            t._Button = b; t._English = en; t._Chinese = cn; t._TwoAni = two;
            // _Wheels holds only w, so the rotation assert below reads that one wheel.
            t._LevelName = "Home"; t._Wheels = new[] { w };
        });
    }

    [Fact]
    public void J03_Title_ChineseTitleMusicWheelsAndTheFirstPressLoads()
    {
        // The language is set before the first Engine.Step, and by that step Title must already
        // show the Chinese title and play the title loop.
        Application.systemLanguage = SystemLanguage.Chinese;
        GameObject button, wheel;
        Title title = BuildTitle(out button, out wheel);
        Engine.Step();
        Assert.True(title._Chinese.activeSelf);
        Assert.False(title._English.activeSelf);
        Assert.True(App.MgrAudio.IsPlaying("playtime_loop_1_2"));
        Engine.Step(9);
        // Euler angles come back in the range 0 to 360, so 340 is a net turn of -20 degrees about
        // z from the wheel's starting zero.
        Assert.Equal(340, wheel.transform.eulerAngles.z, 1);

        // The first tap starts the button wobble, so its z angle is off zero three steps later;
        // the Single asserts below show the second tap adds no load and no sound.
        Engine.Tap(button, new Vector2(500, 300));
        Engine.Step(3);
        Assert.NotEqual(0, button.transform.localEulerAngles.z, 1);
        Engine.Tap(button, new Vector2(500, 300));
        // Timed from the second tap, the button is back at zero by 0.8 s with nothing loaded yet,
        // and Home loads by 1.0 s.
        Engine.Run(0.8f);
        Assert.Equal(0, button.transform.localEulerAngles.z, 3);
        Assert.False(Logged("load Home"));
        Engine.Run(0.2f);
        Assert.Single(Engine.Log, e => e == "load Home");
        Assert.Single(Engine.Log, e => e == "play digger_2_indexplay");

        // TwoAni needs no tap; its effect shows as the last name in the animator's Played list.
        title.TwoAni();
        Assert.Equal("Two", title._TwoAni.Played.Last());
    }

    [Fact]
    public void J03_Title_OtherLanguagesShowTheEnglishTitle()
    {
        // French covers any language other than Chinese, for which the English title shows.
        Application.systemLanguage = SystemLanguage.French;
        GameObject button, wheel;
        Title title = BuildTitle(out button, out wheel);
        Engine.Step();
        Assert.False(title._Chinese.activeSelf);
        Assert.True(title._English.activeSelf);
    }

    // ---- J04 parent gate ----

    Home BuildHome()
    {
        // Both sprites get a UISprite because the asserts read the alpha of the unlock sprite.
        GameObject locked = Obj("LockSprite"), unlocked = Obj("UnlockSprite");
        locked.AddComponent<UISprite>();
        unlocked.AddComponent<UISprite>();
        return Add<Home>(Obj("Home"), h => { h._LockSprite = locked; h._UnlockSprite = unlocked; h._NextLevel = "Title"; });
    }

    [Fact]
    public void J04_Home_PressScalesATapUnlocksAndATapWhenUnlockedLoads()
    {
        Home home = BuildHome();
        Engine.Step();
        // Before any touch the unlock sprite is scaled to zero, so only the lock shows.
        Assert.Equal(Vector3.zero, home._UnlockSprite.transform.localScale);

        // Holding the press grows the lock sprite to 1.2 within 0.2 s; the release swaps the two,
        // with the lock at zero and the unlock at one with full alpha within 0.3 s.
        Engine.Press(home.gameObject, new Vector2(500, 300));
        Engine.Run(0.2f);
        Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), home._LockSprite.transform.localScale);
        Engine.Release(home.gameObject, new Vector2(500, 300));
        Engine.Run(0.3f);
        Assert.Equal(Vector3.zero, home._LockSprite.transform.localScale);
        Assert.Equal(Vector3.one, home._UnlockSprite.transform.localScale);
        Assert.Equal(1, home._UnlockSprite.GetComponent<UISprite>().alpha, 3);

        // A tap straight after the release plays nothing, while a tap 0.3 s later confirms and
        // then loads between 0.28 and 0.32 s after it.
        Engine.Tap(home.gameObject);
        Assert.False(Logged("play button_confirm"));
        Engine.Run(0.3f);
        Engine.Tap(home.gameObject);
        Assert.True(Logged("play button_confirm"));
        Engine.Run(0.28f);
        Assert.False(Logged("load Title"));
        Engine.Run(0.04f);
        Assert.True(Logged("load Title"));
    }

    [Fact]
    public void J04_Home_RelocksTwoSecondsAfterUnlocking()
    {
        // A single tap unlocks; _Lock is still false at 1.9 s and true again by 2.4 s, with scales
        // and alpha back to the locked look.
        Home home = BuildHome();
        Engine.Step();
        Engine.Tap(home.gameObject);
        Engine.Run(1.9f);
        Assert.False(home._Lock);
        Engine.Run(0.5f);
        Assert.True(home._Lock);
        Assert.Equal(Vector3.one, home._LockSprite.transform.localScale);
        Assert.Equal(Vector3.zero, home._UnlockSprite.transform.localScale);
        Assert.Equal(0, home._UnlockSprite.GetComponent<UISprite>().alpha, 3);
    }

    // ---- J05 level select ----

    static SelectLevels Picker(string level, bool isLock)
    {
        // The Level and Lock objects are children of the picker root, and only the Level child
        // gets a SpriteRenderer, which becomes the one entry of _Sprite.
        GameObject root = Obj("Picker " + level), button = Obj("Level", default(Vector3), root), shown = Obj("Lock", default(Vector3), root);
        SpriteRenderer sprite = button.AddComponent<SpriteRenderer>();
        return Add<SelectLevels>(root, s =>
        {
            s._Level = button; s._Lock = shown; s._LevelName = level; s._isLock = isLock; s._Sprite = new[] { sprite };
        });
    }

    /// <summary>
    /// Locked and Open each check the lock child and the sprite tint together, gray for locked and
    /// white for open, so a picker that shows only one of the two fails both.
    /// </summary>
    static bool Locked(SelectLevels s) { return s._Lock.activeSelf && s._Sprite[0].color == Color.gray; }
    static bool Open(SelectLevels s) { return !s._Lock.activeSelf && s._Sprite[0].color == Color.white; }

    void RegisterSelectLevel()
    {
        // The factory runs when the scene loads: an MS_SL, a Building picker with _isLock true and
        // a Desert picker with _isLock false whose lock child is hidden.
        Engine.RegisterScene("SelectLevel", () =>
        {
            Obj("MgrScene").AddComponent<MS_SL>();
            Picker("Building", true);
            Picker("Desert", false)._Lock.SetActive(false);
        });
    }

    static SelectLevels Find(string level) { return Object.FindObjectsOfType<SelectLevels>().Single(s => s._LevelName == level); }

    [Fact]
    public void J05_LevelSelect_LockedOnLoadAndTheFirstTapLoadsItsLevel()
    {
        RegisterSelectLevel();
        // Two steps after the load the scene is built, and App.MgrScene points at its new MS_SL.
        App.MgrLevel.Load("SelectLevel", 0, LoadType.LoadingCacheStreamFadeAsync);
        Engine.Step(2);
        Assert.Same(Object.FindObjectOfType<MS_SL>(), App.MgrScene);
        SelectLevels building = Find("Building"), desert = Find("Desert");
        Assert.True(Locked(building));
        Assert.True(Open(desert));

        // A tap on the locked Building still plays press_train and wobbles it; the later taps on
        // Desert and on Building add no sound and no load, and Building loads between 0.7 and 0.74
        // s into the runs that follow.
        Engine.Tap(building._Level);
        Assert.True(Logged("play press_train"));
        Engine.Step(3);
        Assert.NotEqual(0, building._Level.transform.localEulerAngles.z, 1);
        Engine.Tap(desert._Level);
        Engine.Tap(building._Level);
        Engine.Run(0.7f);
        Assert.False(Logged("load Building"));
        Engine.Run(0.04f);
        Assert.Single(Engine.Log, e => e == "load Building");
        Assert.Single(Engine.Log, e => e == "play press_train");
        Assert.False(Logged("load Desert"));
    }

    [Theory]
    [InlineData(ExportType.GoogleFree, true)]
    [InlineData(ExportType.GooglePaid, false)]
    public void J05_LevelSelect_BoughtOrPaidExportsOpenThePickers(ExportType export, bool buy)
    {
        RegisterSelectLevel();
        // The Unlock key in PlayerPrefs (GoogleFree row) or a paid export alone (GooglePaid row)
        // shows the locked Building picker as open.
        App.MgrConfig._ExportType = export;
        if (buy) PlayerPrefs.SetString("Unlock", "True");
        App.MgrLevel.Load("SelectLevel", 0, LoadType.LoadingCacheStreamFadeAsync);
        Engine.Step(2);
        Assert.True(Open(Find("Building")));
    }

    [Fact]
    public void J05_LevelSelect_MgrUnlockStartLocksTheFirstSceneAndANewStartAllowsATapAgain()
    {
        // Built without a scene load; the Hills picker is inactive before its first step, and its
        // sprite stays white, so the locked tint is not put on it.
        Obj("MgrScene").AddComponent<MS_SL>();
        SelectLevels building = Picker("Building", true), hidden = Picker("Hills", true);
        hidden.gameObject.SetActive(false);
        Engine.Step();
        Assert.True(Locked(building));
        Assert.Equal(Color.white, hidden._Sprite[0].color);

        // After a tap on the first Building, a fresh load of the scene gives a new Building whose
        // tap plays press_train again, so the count is two.
        Engine.Tap(building._Level);
        RegisterSelectLevel();
        App.MgrLevel.Load("SelectLevel", 0, LoadType.LoadingCacheStreamFadeAsync);
        Engine.Step(2);
        Engine.Tap(Find("Building")._Level);
        Assert.Equal(2, Engine.Log.Count(e => e == "play press_train"));
    }

    // ---- J20 finish ----

    [Theory]
    [InlineData(ArriveFinishPos.SceneType.Building, 2, 0)]
    [InlineData(ArriveFinishPos.SceneType.Desert, 1, 2)]
    [InlineData(ArriveFinishPos.SceneType.Hills, 2, 0)]
    [InlineData(ArriveFinishPos.SceneType.Terminal, 2, 2)]
    public void J20_Finish_TheTaggedVehicleStopsOnceWithCheersAndTheSuccessAtTheCamera(ArriveFinishPos.SceneType type, float y, float z)
    {
        // The camera sits at (3, 2, -8), and the Successful effect is expected at camera x with
        // the row's y and z; for Desert that is (3, 1, 2).
        Camera.transform.position = new Vector3(3, 2, -8);
        // hit is the body that enters the trigger: the car itself, except in Desert, where the car
        // is untagged and a Player-tagged child body enters instead.
        GameObject car = Body("Car", "Player", Vector3.zero), hit = car;
        System.Func<bool> stopped = null;
        switch (type)
        {
            case ArriveFinishPos.SceneType.Building:
                GameObject driver = Obj("Driver");
                driver.AddComponent<Animator>();
                // Each controller starts disabled and in its driving state, and stopped checks for
                // the system-control mode and the idle or stop state the finish must set.
                BulldozerController b = Add<BulldozerController>(car, c => { c._Player = driver; c.enabled = false; c._BulldozerState = BulldozerController.BulldozerState.Driving; });
                stopped = () => b._ControlState == BulldozerController.ControllerState.SyetemControl && b._BulldozerState == BulldozerController.BulldozerState.Idle;
                break;
            case ArriveFinishPos.SceneType.Desert:
                car.tag = "Untagged";
                hit = Body("BoreholeBody", "Player", Vector3.zero, parent: car);
                BoreholeControl h = Add<BoreholeControl>(car, c => { c.enabled = false; c._BoreholeState = BoreholeControl.BoreholeState.Driving; });
                stopped = () => h._ControlMode == BoreholeControl.ControlMode.SystemControl && h._BoreholeState == BoreholeControl.BoreholeState.Idle;
                break;
            case ArriveFinishPos.SceneType.Hills:
                DrillCarControl d = Add<DrillCarControl>(car, c => { c.enabled = false; c._CarState = DrillCarControl.DrillCarState.Driving; });
                stopped = () => d._ControlState == DrillCarControl.ControlState.System && d._CarState == DrillCarControl.DrillCarState.Stop;
                break;
            case ArriveFinishPos.SceneType.Terminal:
                LoadCar l = Add<LoadCar>(car, c => { c.enabled = false; c._Control = LoadCar.Control.PlayerControl; c._CarState = LoadCar.CarState.Driving; });
                stopped = () => l._Control == LoadCar.Control.SystemControl && l._CarState == LoadCar.CarState.Stop;
                break;
        }
        GameObject trigger = Body("StopTrigger", "Untagged", new Vector3(5, 0, 0), true, true);
        // Successful is placed under Prefabs, so the effect the finish spawns is found by the name
        // "Successful(Clone)".
        GameObject success = Obj("Successful", Vector3.zero, Prefabs);
        Add<ArriveFinishPos>(Obj("Finish"), f => { f._SceneType = type; f._StopTrigger = trigger; f._Successful = success; f._Tag = "Player"; });
        Engine.Step();
        // Both loops are playing before the finish so the asserts can show that it stops them.
        App.MgrAudio.Play("engine_loop_high", true);
        App.MgrAudio.Play("digger_loop", true);

        // A body tagged Stone entering the trigger must not count; only the tag set in _Tag does.
        Engine.Touch(Body("Stone", "Stone", Vector3.zero, kinematic: true), trigger, Contact.Enter);
        Assert.False(Logged("play end_cheers"));
        // A second entry 0.6 s later must not repeat the finish: there is still one cheer and one
        // clone.
        Engine.Touch(hit, trigger, Contact.Enter);
        Engine.Run(0.6f);
        Engine.Touch(hit, trigger, Contact.Enter);

        Assert.True(hit.rigidbody2D.isKinematic);
        Assert.True(stopped());
        Assert.False(App.MgrAudio.IsPlaying("engine_loop_high"));
        Assert.False(App.MgrAudio.IsPlaying("digger_loop"));
        Assert.Single(Engine.Log, e => e == "play end_cheers");
        // Assert.Single over every GameObject proves there is exactly one clone.
        GameObject effect = Assert.Single(Object.FindObjectsOfType<GameObject>(), g => g.name == "Successful(Clone)");
        Assert.Equal(new Vector3(3, y, z), effect.transform.position);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J20_SuccessScreen_TweensInPlaysThePlayerAndReturnsAfterTwoAndAHalfSeconds(bool stars)
    {
        GameObject white = Obj("White"), body = Obj("MainBody");
        // The sprite starts at alpha 0, the body at zero scale and both tweens disabled, so 0.6 s
        // of running before SuccessfulStart changes nothing.
        white.AddComponent<UISprite>().alpha = 0;
        body.transform.localScale = Vector3.zero;
        TweenAlpha fade = Add<TweenAlpha>(white, t => { t.from = 0; t.to = 1; t.duration = 0.5f; t.enabled = false; });
        TweenScale grow = Add<TweenScale>(body, t => { t.from = Vector3.zero; t.to = Vector3.one; t.duration = 0.5f; t.enabled = false; });
        Animator player = Obj("Player").AddComponent<Animator>(), star = Obj("Stars").AddComponent<Animator>();
        SuccessfulEvent screen = Add<SuccessfulEvent>(Obj("Successful"), s =>
        {
            s._White = fade; s._MainBody = grow; s._Player = player; s._Stars = star; s._LevelName = "SelectLevel"; s._UserStarsAni = stars;
        });
        Engine.Run(0.6f);
        Assert.Equal(0, white.GetComponent<UISprite>().alpha, 3);

        // SuccessfulStart runs both 0.5 s tweens, which sit at their end values 0.6 s later.
        screen.SuccessfulStart();
        Engine.Run(0.6f);
        Assert.Equal(1, white.GetComponent<UISprite>().alpha, 3);
        Assert.Equal(Vector3.one, body.transform.localScale);

        // PlayPlayerAni plays Successful_Player, plays Successful_Stars only when _UserStarsAni is
        // true, logs heheng_2 and loads SelectLevel between 2.48 and 2.52 s later.
        screen.PlayPlayerAni();
        Assert.Equal(new[] { "Successful_Player" }, player.Played);
        Assert.Equal(stars, star.Played.Contains("Successful_Stars"));
        Assert.True(Logged("play heheng_2"));
        Engine.Run(2.48f);
        Assert.False(Logged("load SelectLevel"));
        Engine.Run(0.04f);
        Assert.True(Logged("load SelectLevel"));
    }

    [Fact]
    public void J20_FireWorks_ShowOnceAnEntryWithOneSoundUntilTheParticlesEnd()
    {
        GameObject fireworks = Obj("FireWorks");
        // The particle start lifetime is 2 s, and the later 2.5 s run ends with the fireworks
        // hidden again.
        fireworks.AddComponent<ParticleSystem>().startLifetime = 2;
        GameObject zone = Body("Zone", "Untagged", Vector3.zero, true, true);
        Add<FireWorks>(zone, f => { f._FireWorks = fireworks; f._Tag = "Player"; });
        GameObject car = Body("Car", "Player", Vector3.zero, kinematic: true);
        Engine.Step();
        Assert.False(fireworks.activeSelf);

        // A Stone-tagged entry is ignored, while a Player entry shows the fireworks at once and
        // plays one fireworks sound between 0.48 and 0.52 s later.
        Engine.Touch(Body("Stone", "Stone", Vector3.zero, kinematic: true), zone, Contact.Enter);
        Assert.False(fireworks.activeSelf);
        Engine.Touch(car, zone, Contact.Enter);
        Assert.True(fireworks.activeSelf);
        Engine.Run(0.48f);
        Assert.DoesNotContain(Engine.Log, e => e.StartsWith("play fireworks_"));
        Engine.Run(0.04f);
        Assert.Single(Engine.Log, e => e.StartsWith("play fireworks_"));

        // An entry while they are showing adds no sound; once they are hidden, a new entry shows
        // them again.
        Engine.Touch(car, zone, Contact.Enter);
        Engine.Run(2.5f);
        Assert.False(fireworks.activeSelf);
        Assert.Single(Engine.Log, e => e.StartsWith("play fireworks_"));
        Engine.Touch(car, zone, Contact.Enter);
        Assert.True(fireworks.activeSelf);
    }
}
