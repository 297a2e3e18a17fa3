/*
 * Tests the boot scene and the logo screen. The boot test registers a "Logo" scene whose factory
 * builds an App, checks each manager App exposes, then reloads that scene and expects one App and
 * one MgrAudio, the same instance as before. The logo tests drive LogoEvent through timed
 * Engine.Run calls and read sound and load entries back from the Engine log.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class Menus : Scene
{
    [Fact]
    public void J01_Boot_KeepsOneSetOfManagersAcrossLoads()
    {
        Engine.RegisterScene("Logo", () => Obj("App").AddComponent<App>());
        Engine.Step();
        MgrAudio audio = App.MgrAudio;
        Assert.NotNull(audio);
        Assert.NotNull(App.MgrTool);
        Assert.NotNull(App.MgrUnlock);
        Assert.NotNull(App.MgrPrefab);
        Assert.NotNull(App.MgrLevel);
        Assert.NotNull(App.MgrConfig);

        // Loading "Logo" again runs its registered factory, which adds a second App, so the
        // asserts below check that the duplicates do not remain.
        App.MgrLevel.Load("Logo", 0, LoadType.StreamAsync);
        Engine.Step(3);

        Assert.Single(Object.FindObjectsOfType<App>());
        Assert.Single(Object.FindObjectsOfType<MgrAudio>());
        Assert.Same(audio, App.MgrAudio);
        // A Unity Object converts to false once destroyed, so this shows the kept MgrAudio is
        // still alive.
        Assert.True((bool)App.MgrAudio);
    }

    [Fact]
    public void J02_Logo_PlaysItsSoundsAndLoadsOnTheFirstTouchOnly()
    {
        LogoEvent logo = Add<LogoEvent>(Obj("Logo"), l => l._LevelName = "Title");
        Engine.Step();
        Assert.True(Logged("play digger_begin"));
        // Counted from the start, digger_loop plays at 1.3 s and has stopped by 2.2 s, when
        // digger_over has played; the third sound comes between 2.2 and 6.6 s.
        Engine.Run(1.3f);
        Assert.True(App.MgrAudio.IsPlaying("digger_loop"));
        Engine.Run(0.9f);
        Assert.False(App.MgrAudio.IsPlaying("digger_loop"));
        Assert.True(Logged("play digger_over"));
        Assert.False(Logged("play fenrivex_brand"));
        Engine.Run(4.4f);
        Assert.True(Logged("play fenrivex_brand"));

        // After two taps the load must appear once, between 0.9 and 1.1 s later, so the second tap
        // starts nothing.
        Engine.Tap(null, new Vector2(100, 100));
        Engine.Tap(null, new Vector2(100, 100));
        Engine.Run(0.9f);
        Assert.False(Logged("load Title"));
        Engine.Run(0.2f);
        Assert.Single(Engine.Log, e => e == "load Title");
    }

    [Fact]
    public void J02_Logo_NextLevelLoadsAfterThreeSeconds()
    {
        LogoEvent logo = Add<LogoEvent>(Obj("Logo"), l => l._LevelName = "Title");
        Engine.Step();
        // Called directly, NextLevel loads between 2.9 and 3.1 s later.
        logo.NextLevel();
        Engine.Run(2.9f);
        Assert.False(Logged("load Title"));
        Engine.Run(0.2f);
        Assert.True(Logged("load Title"));
    }
}
