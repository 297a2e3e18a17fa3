/*
 * Builds a bulldozer by hand (driver, arms, bucket tool, prop holder, wheels) and the scenery it
 * works on, then feeds the engine presses, taps, contacts and time and checks positions, angles,
 * animation names, sounds and prop states. Contacts never come from physics here: each test
 * reports them with Engine.Touch, so the test decides when the bucket enters or leaves a trigger
 * and in what order. Positions and angles are read after fixed Engine.Run spans, so the expected
 * numbers follow from speed times time. Sounds are counted through Engine.Log lines that start
 * with "play ", and the driver's state through the animator's last clip.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The bulldozer (J10), its stones and prop (J11), fruit (J12) and chain (J19).</summary>
public class Bulldozer : Scene
{
    /// <summary>
    /// Press points right and left of the bulldozer, which stands at x 0; in J10 the first drives
    /// it right and the second left.
    /// </summary>
    static readonly Vector2 RightOf = new Vector2(900, 384), LeftOf = new Vector2(100, 384);

    /// <summary>
    /// Every drive press lands on m_Ground; the J10 tests show that presses on a tagged button or
    /// on the bulldozer itself do not drive it.
    /// </summary>
    GameObject m_Bucket, m_Holder, m_Ground = Obj("Ground");

    /// <summary>The bulldozer at x 0: driver, arms, the bucket (a tool) at x 2, prop holder, wheels.</summary>
    BulldozerController Dozer()
    {
        // Kinematic, so gravity never moves it; only the controller does.
        GameObject d = Body("Bulldozer", "Bulldozer", Vector3.zero, kinematic: true);
        GameObject player = Obj("Player", Vector3.zero, d);
        player.AddComponent<Animator>();
        GameObject big = Obj("BigArm", new Vector3(1, 0, 0), d), small = Obj("SmallArm", new Vector3(1.5f, 0, 0), big);
        // The bucket is a kinematic body tagged Tools under both arms; tests report its contacts
        // with triggers, stones and fruit.
        m_Bucket = Body("Bucket", "Tools", new Vector3(2, 0, 0), kinematic: true, parent: small);
        m_Holder = Obj("PropHolder", new Vector3(0, 1, 0), d);
        GameObject[] wheels = { Obj("Wheel1", new Vector3(-1, -1, 0), d), Obj("Wheel2", new Vector3(1, -1, 0), d) };
        return Add<BulldozerController>(d, b =>
        {
            b._Player = player; b._BigArm = big; b._SmallArm = small; b._Bucket = m_Bucket;
            b._Prop = m_Holder; b._BulldozerWheels = wheels;
        });
    }

    /// <summary>An InitProp at x with a prop floor below it and a prop prefab (tag Prop, a sprite child).</summary>
    InitProp PropSpot(float x)
    {
        // The prop prefab sits under Prefabs and is handed to the spot in _Props; the spot's prop
        // ends up as its child, where PropOf looks for it.
        GameObject gem = Body("Gem", "Prop", Vector3.zero, parent: Prefabs);
        GameObject sprite = Obj("GemSprite", Vector3.zero, gem);
        sprite.AddComponent<SpriteRenderer>();
        Add<PickUpProps>(gem, p => p._Prop = sprite);
        // A kinematic trigger one unit below the spot; tests touch the prop against it to land it.
        GameObject floor = Body("PropFloor", "Untagged", new Vector3(x, -1, 0), trigger: true, kinematic: true);
        return Add<InitProp>(Obj("PropSpot", new Vector3(x, 0, 0)), ip => { ip._Props = new[] { gem }; ip._PropFloor = floor; });
    }

    /// <summary>
    /// Searches the spot's children, so it finds whichever prop the spot holds now, such as a fresh
    /// one after Rest.
    /// </summary>
    static PickUpProps PropOf(InitProp spot) { return spot.GetComponentInChildren<PickUpProps>(); }

    static GameObject[] Pile(string tag, int count, GameObject parent)
    {
        return Enumerable.Range(0, count).Select(i =>
        {
            // Piece i sits 0.3 i right of and 0.2 i above its parent, so for a parent at 5, 0 the
            // second (i = 1) is at 5.3, 0.2, the spot Rest brings it back to.
            GameObject s = Body(tag + i, tag, parent.transform.position + new Vector3(0.3f * i, 0.2f * i, 0), parent: parent);
            s.AddComponent<SpriteRenderer>();
            return s;
        }).ToArray();
    }

    static float Angle(GameObject go)
    {
        float z = go.transform.localEulerAngles.z;
        // Folds 0-360 degrees into -180 to 180: 300 gives -60, so a wheel turning forward reads
        // negative.
        return z > 180 ? z - 360 : z;
    }

    static float EngineVolume()
    {
        // Single fails unless exactly one source plays the engine loop, so a loop started twice
        // fails the test too.
        return Object.FindObjectsOfType<AudioSource>().Single(s => s.clip.name == "engine_loop_high").volume;
    }

    static string Shown(BulldozerController b) { return b._Player.GetComponent<Animator>().Played.Last(); }

    /// <summary>
    /// Counts the log lines that begin with "play " followed by the prefix.
    /// </summary>
    static int Count(string prefix) { return Engine.Log.Count(e => e.StartsWith("play " + prefix)); }

    [Fact]
    public void J10_Bulldozer_DrivesTowardTheFingerWithWheelsAndEngineRamp()
    {
        BulldozerController b = Dozer();
        // After 1.1 s the start sound has played and the engine idles at volume 0.5.
        Engine.Run(1.1f);
        Assert.True(Logged("play engine_start"));
        Assert.Equal(0.5f, EngineVolume(), 3);

        Engine.Press(m_Ground, RightOf);
        Engine.Run(0.2f);
        // 0.8 after 0.2 s is 4 units a second, the default speed the bucket test reads.
        Assert.Equal(0.8f, b.transform.position.x, 3);
        // Wheel 2 turned -60 degrees in 0.2 s, so 300 degrees a second.
        Assert.Equal(-60f, Angle(b._BulldozerWheels[1]), 2);
        Assert.Equal("Player_Driving", Shown(b));
        // While driving the volume climbs 1 a second: 0.5 + 0.2 = 0.7 after 0.2 s, and 1 after 0.5
        // s, where it stops.
        Assert.Equal(0.7f, EngineVolume(), 3);
        Engine.Run(0.4f);
        Assert.Equal(1f, EngineVolume(), 3);

        Engine.Release(m_Ground, RightOf);
        Engine.Run(0.2f);
        // 2.4 is 4 * 0.6 s of pressing: the bulldozer stops at once on release and moves no
        // further in these 0.2 s.
        Assert.Equal(2.4f, b.transform.position.x, 3);
        Assert.Equal("Player_Idle", Shown(b));
        // Without a press the volume falls 1 a second: 1 - 0.2 = 0.8, then down to 0.5 and no
        // lower.
        Assert.Equal(0.8f, EngineVolume(), 3);
        Engine.Run(0.4f);
        Assert.Equal(0.5f, EngineVolume(), 3);

        Engine.Press(m_Ground, LeftOf);
        Engine.Run(0.3f);
        // 0.3 s left at 4 a second: 2.4 - 1.2 = 1.2.
        Assert.Equal(1.2f, b.transform.position.x, 3);
        // Wheel 1 turned -180 in the 0.6 s to the right (300 a second) and back +90 in the 0.3 s
        // to the left, ending at -90.
        Assert.Equal(-180f + 90f, Angle(b._BulldozerWheels[0]), 2);
    }

    [Fact]
    public void J10_Bulldozer_IgnoresButtonsItselfAndSystemControl_AndStopsAtTheLeftLimit()
    {
        BulldozerController b = Dozer();
        GameObject button = Obj("Button");
        button.tag = "Button";
        // One step lets the controller start before the presses.
        Engine.Step();

        // Presses over the button or over the bulldozer itself must not move it.
        foreach (GameObject over in new[] { button, b.gameObject })
        {
            Engine.Press(over, RightOf);
            Engine.Run(0.2f);
            Engine.Release(over, RightOf);
        }
        // Under system control even a ground press leaves it at 0.
        b._ControlState = BulldozerController.ControllerState.SyetemControl;
        Engine.Press(m_Ground, RightOf);
        Engine.Run(0.2f);
        Engine.Release(m_Ground, RightOf);
        Assert.Equal(0f, b.transform.position.x, 3);

        b._ControlState = BulldozerController.ControllerState.PlayerControl;
        GameObject limit = Body("LeftLimit", "LeftLimit", new Vector3(-1, 0, 0), kinematic: true);
        Engine.Press(m_Ground, LeftOf);
        Engine.Run(0.1f);
        Engine.Touch(b.gameObject, limit, Contact.Enter);
        Engine.Run(0.2f);
        // 0.1 s at 4 a second brings it to -0.4; after touching the left limit the next 0.2 s add
        // nothing.
        Assert.Equal(-0.4f, b.transform.position.x, 3);
        Engine.Release(m_Ground, LeftOf);
        Engine.Press(m_Ground, RightOf);
        Engine.Run(0.1f);
        // Driving right is still allowed at the limit: 0.1 s brings it back from -0.4 to 0.
        Assert.Equal(0f, b.transform.position.x, 3);
    }

    [Fact]
    public void J10_Bulldozer_BucketLowersAtTriggersAheadLiftsAfterTheLastPushesStonesAndFruitAndIgnoresExitsFromBehind()
    {
        BulldozerController b = Dozer();
        // Kinematic triggers: one behind the bucket at -3, two ahead at 5 and 6.
        GameObject behind = Body("Behind", "StoneTrigger", new Vector3(-3, 0, 0), true, true);
        GameObject first = Body("First", "StoneTrigger", new Vector3(5, 0, 0), true, true);
        GameObject second = Body("Second", "StoneTrigger", new Vector3(6, 0, 0), true, true);
        Engine.Step();

        Engine.Touch(m_Bucket, behind, Contact.Enter);
        // Entering a trigger behind the bucket keeps full speed, 4.
        Assert.Equal(4f, b._Speed);
        Engine.Touch(m_Bucket, first, Contact.Enter);
        Engine.Touch(m_Bucket, second, Contact.Enter);
        // Two triggers entered ahead, yet the arms lower once: after 0.6 s the speed is 1 and the
        // arms stand at -8 and -20 degrees.
        Engine.Run(0.6f);
        Assert.Equal(1f, b._Speed);
        Assert.Equal(1, Count("rotate_down"));
        Assert.Equal(-8f, Angle(b._BigArm), 2);
        Assert.Equal(-20f, Angle(b._SmallArm), 2);

        // Leaving one of the two keeps the bucket down; only the last exit lifts it.
        Engine.Touch(m_Bucket, first, Contact.Exit);
        Engine.Run(0.6f);
        Assert.Equal(1f, b._Speed);
        Assert.Equal(-8f, Angle(b._BigArm), 2);
        Engine.Touch(m_Bucket, second, Contact.Exit);
        Engine.Run(0.6f);
        // After the last exit the speed is back to 4 and both arms are level.
        Assert.Equal(4f, b._Speed);
        Assert.Equal(0f, Angle(b._BigArm), 2);
        Assert.Equal(0f, Angle(b._SmallArm), 2);

        GameObject[] bodies = { Body("Stone", "Stone", new Vector3(3, 0, 0)), Body("Fruit", "Fruit", new Vector3(3, 0, 0)), Body("Ground", "Ground", new Vector3(3, 0, 0)) };
        foreach (GameObject o in bodies)
        {
            // With gravity off, the only velocity the step can show is the bucket's push.
            o.rigidbody2D.gravityScale = 0;
            Engine.Touch(m_Bucket, o, Contact.Stay);
        }
        Engine.Step();
        // Stone and fruit get an x velocity of 0.6 from the contact; the ground gets none.
        Assert.Equal(new[] { 0.6f, 0.6f, 0f }, bodies.Select(o => (float)System.Math.Round(o.rigidbody2D.velocity.x, 3)));

        // Backing out of a trigger that was entered from behind, then driving into one ahead.
        Engine.Touch(m_Bucket, behind, Contact.Exit);
        // The exit from behind does not count as leaving a trigger ahead, so this entry lowers the
        // bucket again and the speed drops to 1.
        Engine.Touch(m_Bucket, first, Contact.Enter);
        Engine.Run(0.6f);
        Assert.Equal(1f, b._Speed);
    }

    [Fact]
    public void J10_Bulldozer_PutPropKeepsTwoPropsAndTheDriverIsHappyThenIdle()
    {
        BulldozerController b = Dozer();
        Engine.Step();
        // Three props at the holder's position, as its children.
        GameObject[] props = Enumerable.Range(0, 3).Select(i => Obj("Prop" + i, m_Holder.transform.position, m_Holder)).ToArray();

        b.PutProp(props[0]);
        Assert.True(Logged("play gem_incar"));
        // Either happy clip may play; the choice is not fixed.
        Assert.Contains(Shown(b), new[] { "Player_Happy02", "Player_aou" });
        Engine.Run(0.6f);
        Assert.Equal(BulldozerController.PlayerState.Happy, b._PlayerState);
        // After 0.6 s the driver is Happy and the first prop has dropped to 1 below the holder.
        Assert.Equal(-1f, props[0].transform.localPosition.y, 3);
        Engine.Run(0.5f);
        // 1.1 s after the drop the driver is back to idle.
        Assert.Equal("Player_Idle", Shown(b));

        b.PutProp(props[1]);
        Engine.Run(0.6f);
        b.PutProp(props[2]);
        Engine.Run(0.6f);
        // A third prop destroys the oldest: the second slides to -2 and the newest takes -1.
        Assert.True(props[0] == null);
        Assert.Equal(new[] { -2f, -1f }, props.Skip(1).Select(p => (float)System.Math.Round(p.transform.localPosition.y, 3)));
    }

    [Fact]
    public void J11_Stones_ToolFreesThemThirdOutPopsThePropWhichATapFliesToTheBulldozer()
    {
        BulldozerController b = Dozer();
        // A kinematic trigger at x 5, ahead of the bucket at x 2, with its floor below it.
        GameObject pile = Body("StonePile", "Untagged", new Vector3(5, 0, 0), true, true);
        GameObject floor = Body("StoneFloor", "Untagged", new Vector3(5, -2, 0), kinematic: true);
        GameObject[] stones = Pile("Stone", 4, pile);
        InitProp spot = PropSpot(7);
        StoneEvent ev = Add<StoneEvent>(pile, s => { s._FloorCo = floor.GetComponent<Collider2D>(); s._InitProp = spot; s._Stones = stones; });
        Engine.Step();
        // Before the tool arrives the floor is off and the stones are kinematic triggers, held in
        // place.
        Assert.False(floor.GetComponent<Collider2D>().enabled);
        Assert.All(stones, s => Assert.True(s.rigidbody2D.isKinematic && s.GetComponent<Collider2D>().isTrigger));

        // The bucket entering from the left frees them: floor on, stones solid and moved by
        // physics, one drag sound.
        Engine.Touch(m_Bucket, pile, Contact.Enter);
        Assert.True(floor.GetComponent<Collider2D>().enabled);
        Assert.All(stones, s => Assert.False(s.rigidbody2D.isKinematic || s.GetComponent<Collider2D>().isTrigger));
        Assert.Equal(1, Count("drag_rocks_"));

        PickUpProps prop = PropOf(spot);
        Engine.Touch(stones[0], pile, Contact.Exit);
        Engine.Touch(stones[1], pile, Contact.Exit);
        Assert.False(Logged("play dino_jump"));
        // The third stone to leave the pile pops the prop, with the jump sound; the first two do
        // not.
        Engine.Touch(stones[2], pile, Contact.Exit);
        Assert.True(Logged("play dino_jump"));
        Engine.Run(0.5f);
        // Half a second later the popped prop is above y 2.
        Assert.True(prop.transform.position.y > 2);

        Engine.Tap(prop.gameObject);
        // Landing on the prop floor makes it Active and kinematic; 1.1 s later it is back under
        // the spot.
        Engine.Touch(prop.gameObject, spot._PropFloor, Contact.Enter);
        Assert.Equal(PickUpProps.PropState.Active, prop.m_PropState);
        Assert.True(prop.rigidbody2D.isKinematic);
        Engine.Run(1.1f);
        Assert.Same(spot.transform, prop.transform.parent);

        // A tap on the landed prop sends it to the bulldozer: within 2 s it sits in the holder, 1
        // below it, with the sound of a gem in the car.
        Engine.Tap(prop.gameObject);
        Assert.True(Logged("play touch_gem"));
        Engine.Run(2f);
        Assert.Same(m_Holder.transform, prop.transform.parent);
        Assert.True(Logged("play gem_incar"));
        Assert.Equal(-1f, prop.transform.localPosition.y, 2);

        // Rest puts a moved stone back at its start 5, 0 as a kinematic trigger, turns the floor
        // off and gives the spot an idle prop, while the prop already delivered stays alive.
        stones[0].transform.position = new Vector3(20, -5, 0);
        ev.Rest();
        Engine.Step();
        Assert.Equal(new Vector3(5, 0, 0), stones[0].transform.position);
        Assert.True(stones[0].rigidbody2D.isKinematic && stones[0].GetComponent<Collider2D>().isTrigger);
        Assert.False(floor.GetComponent<Collider2D>().enabled);
        Assert.Equal(PickUpProps.PropState.Idle, PropOf(spot).m_PropState);
        Assert.True((bool)prop);
    }

    [Fact]
    public void J11_Stones_ToolFromTheRightFreesNothingAndTheTriggerRestsAfterAllStonesUntilRest()
    {
        Dozer();
        GameObject pile = Body("StonePile", "Untagged", new Vector3(1, 0, 0), true, true);
        GameObject floor = Body("StoneFloor", "Untagged", new Vector3(1, -2, 0), kinematic: true);
        GameObject[] stones = Pile("Stone", 3, pile);
        InitProp spot = PropSpot(3);
        StoneEvent ev = Add<StoneEvent>(pile, s => { s._FloorCo = floor.GetComponent<Collider2D>(); s._InitProp = spot; s._Stones = stones; });
        Engine.Step();

        // The pile at x 1 lies left of the bucket at x 2, so this entry comes from the right and
        // frees nothing: the stone stays kinematic and the floor off.
        Engine.Touch(m_Bucket, pile, Contact.Enter);
        Engine.Touch(stones[0], pile, Contact.Exit);
        Assert.True(stones[0].rigidbody2D.isKinematic);
        Assert.False(floor.GetComponent<Collider2D>().enabled);

        // With the pile at x 5 the bucket is on its left, so the next entry frees the stones.
        pile.transform.position = new Vector3(5, 0, 0);
        Engine.Touch(m_Bucket, pile, Contact.Enter);
        Assert.False(stones[0].rigidbody2D.isKinematic);
        // All stones out and the bucket gone: the pile's trigger and its floor are switched off.
        foreach (GameObject s in stones) Engine.Touch(s, pile, Contact.Exit);
        Engine.Touch(m_Bucket, pile, Contact.Exit);
        Assert.False(pile.GetComponent<Collider2D>().enabled);
        Assert.False(floor.GetComponent<Collider2D>().enabled);

        PickUpProps shown = PropOf(spot);
        // Rest destroys the landed prop that was never collected and switches the pile back on, so
        // a new entry turns the floor on again.
        Engine.Touch(shown.gameObject, spot._PropFloor, Contact.Enter);
        ev.Rest();
        Engine.Step();
        Assert.True(shown == null);
        Assert.True(pile.GetComponent<Collider2D>().enabled);
        Engine.Touch(m_Bucket, pile, Contact.Enter);
        Assert.True(floor.GetComponent<Collider2D>().enabled);
    }

    FruitEvent Fruits(out GameObject[] fruits, out Animator dust, out InitProp spot)
    {
        // Six fruit on a kinematic trigger bin at x 5, a dust animator there and a prop spot at 8.
        GameObject bin = Body("FruitBin", "Untagged", new Vector3(5, 0, 0), true, true);
        GameObject[] f = fruits = Pile("Fruit", 6, bin);
        Animator d = dust = Obj("Dust", new Vector3(5, 0, 0)).AddComponent<Animator>();
        InitProp s = spot = PropSpot(8);
        return Add<FruitEvent>(bin, e => { e._Fruits = f; e._DustAni = d; e._InitProp = s; });
    }

    [Fact]
    public void J12_Fruit_ToolDropsTheFruitFifthOutPopsThePropTriggerOffUntilRest()
    {
        Dozer();
        GameObject[] fruits; Animator dust; InitProp spot;
        FruitEvent ev = Fruits(out fruits, out dust, out spot);
        Engine.Step();
        Assert.All(fruits, f => Assert.True(f.rigidbody2D.isKinematic && f.GetComponent<Collider2D>().isTrigger));

        Engine.Touch(m_Bucket, ev.gameObject, Contact.Enter);
        Assert.All(fruits, f => Assert.False(f.rigidbody2D.isKinematic || f.GetComponent<Collider2D>().isTrigger));
        // Entering from the left starts the dust, the vacuum loop and one drag sound.
        Assert.Equal("Dust_Start", dust.Played.Last());
        Assert.True(App.MgrAudio.IsPlaying("vacuum_loop"));
        Assert.Equal(1, Count("drag_fruit_"));

        for (int i = 0; i < 4; i++) Engine.Touch(fruits[i], ev.gameObject, Contact.Exit);
        Assert.False(Logged("play dino_jump"));
        // The fifth fruit out pops the prop; the first four do not.
        Engine.Touch(fruits[4], ev.gameObject, Contact.Exit);
        Assert.True(Logged("play dino_jump"));
        Engine.Touch(fruits[5], ev.gameObject, Contact.Exit);
        // The bucket leaving after all fruit are out ends the dust and the loop and switches the
        // trigger off.
        Engine.Touch(m_Bucket, ev.gameObject, Contact.Exit);
        Assert.Equal("Dust_End", dust.Played.Last());
        Assert.False(App.MgrAudio.IsPlaying("vacuum_loop"));
        Assert.False(ev._Trigger.enabled);

        fruits[0].SetActive(false);
        fruits[1].transform.position = new Vector3(9, -4, 0);
        // Rest brings back a hidden fruit and one moved away: fruit 1 returns to 5.3, 0.2, that is
        // 5 + 0.3 and 0 + 0.2.
        ev.Rest();
        Engine.Step();
        Assert.True(ev._Trigger.enabled);
        Assert.True(fruits[0].activeSelf);
        Assert.Equal(new Vector3(5.3f, 0.2f, 0), fruits[1].transform.position);
        Assert.All(fruits, f => Assert.True(f.rigidbody2D.isKinematic && f.GetComponent<Collider2D>().isTrigger));
        Assert.Equal(PickUpProps.PropState.Idle, PropOf(spot).m_PropState);
    }

    [Fact]
    public void J12_Fruit_ToolFromTheRightFreesNothingAndLeavingEarlyKeepsTheTriggerOn()
    {
        BulldozerController b = Dozer();
        GameObject[] fruits; Animator dust; InitProp spot;
        FruitEvent ev = Fruits(out fruits, out dust, out spot);
        // With the bulldozer at x 6 its bucket comes at the bin at x 5 from the right.
        b.transform.position = new Vector3(6, 0, 0);
        Engine.Step();

        Engine.Touch(m_Bucket, ev.gameObject, Contact.Enter);
        // Entered from the right, the fruit stay kinematic and no vacuum loop starts.
        Assert.True(fruits[0].rigidbody2D.isKinematic);
        Assert.False(App.MgrAudio.IsPlaying("vacuum_loop"));
        Engine.Touch(m_Bucket, ev.gameObject, Contact.Exit);

        // Back at 0 the bucket frees the fruit, but leaving with only five of six out stops the
        // loop and keeps the trigger on.
        b.transform.position = Vector3.zero;
        Engine.Touch(m_Bucket, ev.gameObject, Contact.Enter);
        for (int i = 0; i < 5; i++) Engine.Touch(fruits[i], ev.gameObject, Contact.Exit);
        Engine.Touch(m_Bucket, ev.gameObject, Contact.Exit);
        Assert.False(App.MgrAudio.IsPlaying("vacuum_loop"));
        Assert.True(ev._Trigger.enabled);
    }

    [Fact]
    public void J19_Chain_SoundsEveryOneToTwoSecondsWhileTheBulldozerIsInsideAndTheChainVisible()
    {
        BulldozerController b = Dozer();
        GameObject chain = Obj("Chain", new Vector3(3, 2, 0));
        chain.AddComponent<SpriteRenderer>();
        // A kinematic trigger under the chain; JointAudio is told which object's visibility to
        // watch.
        GameObject joint = Body("Joint", "Untagged", new Vector3(3, 0, 0), true, true);
        Add<JointAudio>(joint, j => j._Visible = chain);
        Engine.Step();

        // Inside, but with the chain not on screen, no chain sound comes in 2.1 s.
        Engine.Touch(b.gameObject, joint, Contact.Stay);
        Engine.Run(2.1f);
        Assert.Equal(0, Count("chain_"));

        Engine.SetVisible(chain, true);
        Engine.Touch(b.gameObject, joint, Contact.Stay);
        Engine.Run(6f);
        int n = Count("chain_");
        // Visible and inside for 6 s, with one sound every 1 to 2 s, allows 3 to 6 sounds.
        Assert.InRange(n, 3, 6);

        // After the exit no more chain sounds come in 4 s.
        Engine.Touch(b.gameObject, joint, Contact.Exit);
        Engine.Run(4f);
        Assert.Equal(n, Count("chain_"));
    }
}
