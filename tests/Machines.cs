/*
 * Scene tests for the bulldozer level's machines. The constructor builds one bulldozer and one
 * visibility marker per test, and the builder methods wire up each machine's parts (stones, props,
 * truck, harvesters, crusher, blender, fruit mixer, crane) with Body, Obj and Trigger. Every
 * machine is given the marker as _Visible, so LeaveView is how a test lets a machine reset: most
 * tests call it with the dozer at x 30 to arm the reset, seen as _CanRest, and then at x 0 to
 * carry it out. Finishing machines raise m_Dozer._Speed from 1 to 4, which several tests check.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Mode = Crusher_Stone.CrusherMode;
using Jam = Fruit_Agitator.WaterJamMode;

/// <summary>The bulldozer level's machines (J13-J18): the bulldozer at x 0, bucket down (speed 1), a marker at x 12.</summary>
public class Machines : Scene
{
    /// <summary>
    /// Built with _Speed 1; tests read this field to see when a machine has sped the dozer up to 4.
    /// </summary>
    BulldozerController m_Dozer;
    /// <summary>
    /// The marker at x 12 that every machine watches to decide when it is out of view.
    /// </summary>
    GameObject m_Visible;

    public Machines()
    {
        GameObject go = Body("Bulldozer", "Bulldozer", V(0), false, true), player = Obj("Player", V(0), go);
        player.AddComponent<Animator>();
        m_Dozer = Add<BulldozerController>(go, b =>
        {
            // BigArm, SmallArm and Prop all reference the same object.
            b._Player = player; b._BigArm = b._SmallArm = b._Prop = Obj("Arm", V(0), go);
            // The wheel array is empty, so the dozer has no wheels to turn.
            b._Bucket = Body("Bucket", "Tools", V(2), true, true, go); b._BulldozerWheels = new GameObject[0]; b._Speed = 1;
        });
        m_Visible = Obj("Visible", V(12));
        m_Visible.AddComponent<SpriteRenderer>();
    }

    static Vector3 V(float x, float y = 0) { return new Vector3(x, y); }
    /// <summary>Not yet one step before t seconds, then so at t.</summary>
    static void At(float t, System.Func<bool> done) { Engine.Run(t - 0.02f); Assert.False(done()); Engine.Run(0.02f); Assert.True(done()); }
    /// <summary>
    /// The failure message shows both vectors; the tolerance is 0.01.
    /// </summary>
    static void Near(Vector3 a, Vector3 b) { Assert.True((a - b).magnitude < 0.01f, a + " != " + b); }
    static GameObject Trigger(float x) { return Body("Trigger", "Untagged", V(x), true, true); }
    static void Enter(GameObject a, GameObject b) { Engine.Touch(a, b, Contact.Enter); }
    /// <summary>
    /// Each call makes a separate object, so every animator keeps its own Played list.
    /// </summary>
    static Animator Ani() { return Obj("Ani").AddComponent<Animator>(); }

    /// <summary>The marker goes off screen with the bulldozer at x.</summary>
    void LeaveView(float x)
    {
        // The dozer is placed first so its position is already set when the marker changes. Making
        // the marker visible before hiding it guarantees a change to hidden on every call,
        // whatever the marker's earlier state.
        m_Dozer.transform.position = V(x);
        Engine.SetVisible(m_Visible, true);
        Engine.SetVisible(m_Visible, false);
        Engine.Step();
    }

    InitProp Props()
    {
        // The prop is created under Prefabs with a sprite child that PickUpProps uses. InitProp is
        // built at (6, 2) with a floor trigger at x 6.
        GameObject prop = Body("Prop", "Prop", V(0), false, true, Prefabs), sprite = Obj("Sprite", V(0), prop);
        sprite.AddComponent<SpriteRenderer>();
        Add<PickUpProps>(prop, p => p._Prop = sprite);
        GameObject floor = Trigger(6);
        return Add<InitProp>(Obj("InitProp", V(6, 2)), i => { i._Props = new[] { prop }; i._PropFloor = floor; });
    }

    StoneEvent Stones(int n)
    {
        InitProp init = Props();
        GameObject root = Trigger(5), floor = Trigger(5);
        // Stones start 0.3 apart from x 5 at y 1; for example, n = 3 gives x 5, 5.3 and 5.6.
        GameObject[] stones = Enumerable.Range(0, n).Select(i => Body("Stone", "Stone", V(5 + i * 0.3f, 1), false, false, root)).ToArray();
        // Sorting order 30 is the resting value. J16 expects it to become 85 once the stones are
        // in the truck and to return to 30 after a reset.
        foreach (GameObject s in stones) s.AddComponent<SpriteRenderer>().sortingOrder = 30;
        return Add<StoneEvent>(root, s => { s._FloorCo = floor.GetComponent<Collider2D>(); s._InitProp = init; s._Stones = stones; });
    }

    TruckEvent Truck()
    {
        // The truck parks at x 20 with its end trigger at x 60, far past the view change at x 30.
        GameObject truck = Body("Truck", "Truck", V(20)), wheel = Body("Wheel", "Untagged", V(19, -1), false, false, truck);
        GameObject driver = Obj("Stegosaurus", V(20, 1), truck), end = Trigger(60);
        driver.AddComponent<SpriteRenderer>();
        return Add<TruckEvent>(truck, t => { t._TruckWheels = new[] { wheel }; t._EndPos = end; t._StegosaurusAni = driver.AddComponent<Animator>(); });
    }

    HarvestersEvent Harvesters(int stones)
    {
        GameObject root = Obj("Harvesters", V(20)), trigger = Trigger(21), end = Trigger(60);
        // The two harvesters start at x 20 and x 22, and the first one has the only wheel.
        GameObject[] cars = { Body("Car", "Traffic", V(20, 1), false, false, root), Body("Car", "Traffic", V(22, 1), false, false, root) };
        GameObject wheel = Body("Wheel", "Untagged", V(20, 0.5f), false, false, cars[0]);
        return Add<HarvestersEvent>(root, h => { h._Wheels = new[] { wheel }; h._Harvesters = cars; h._Trigger = trigger; h._EndPos = end; h._StoneNum = stones; });
    }

    Crusher_Stone Crusher(Mode mode, StoneEvent se, TruckEvent truck, HarvestersEvent harvesters)
    {
        GameObject gravel = Obj("Gravel", V(0), Prefabs), trigger = Trigger(10);
        // Gravel piles up as children of these two drop points, and Gravels adds their child
        // counts together.
        Transform[] drops = { Obj("Drop", V(10, -2)).transform, Obj("Drop", V(11, -2)).transform };
        return Add<Crusher_Stone>(Obj("Crusher"), c =>
        {
            c._CrusherMode = mode; c._Gravels = new[] { gravel }; c._DropPos = drops; c._StoneTrigger = trigger; c._Visible = m_Visible;
            c._TargetPos = Obj("Target", V(10, 3)).transform; c._StoneEvent = se; c._TruckEvent = truck; c._HarvestersEvent = harvesters;
        });
    }

    static int Gravels(Crusher_Stone c) { return c._DropPos.Sum(d => d.childCount); }

    [Fact]
    public void J13_Crusher_One_FiveGravelsAStoneThenTheTruckLeaves()
    {
        StoneEvent se = Stones(2);
        TruckEvent truck = Truck();
        Crusher_Stone c = Crusher(Mode.One, se, truck, null);
        Engine.Step();
        Vector3 rest = se._Stones[0].transform.position;
        Enter(se._Stones[0], c._StoneTrigger);
        // The crusher's sound starts exactly 1.5 s after the stone enters, and by then the stone
        // has been moved onto the target.
        At(1.5f, () => Logged("play rocks_blender_1"));
        Near(c._TargetPos.position, se._Stones[0].transform.position);
        Engine.Run(6);
        // Six more seconds yield five gravels from the first stone, which is not enough to send
        // the truck.
        Assert.Equal(5, Gravels(c));
        Assert.False(truck._StartMove);

        Enter(se._Stones[1], c._StoneTrigger);
        At(6.5f, () => truck._StartMove && Logged("play truck_engine_start"));
        // The second stone brings the total to five gravels at each drop point. The truck starts
        // 6.5 s after that stone enters.
        Assert.Equal(new[] { 5, 5 }, c._DropPos.Select(d => d.childCount));

        Enter(truck.gameObject, truck._EndPos);
        LeaveView(30);
        // With the dozer at x 30 the gravel is kept; it is cleared only when the marker leaves
        // view with the dozer back at 0.
        Assert.Equal(10, Gravels(c));
        LeaveView(0);
        Assert.Equal(0, Gravels(c));
        Near(rest, se._Stones[0].transform.position);
        Near(V(20), truck.transform.position);
        // Reset once: leaving view again before the truck leaves again does nothing.
        Enter(se._Stones[0], c._StoneTrigger);
        Engine.Run(3.2f);
        Assert.True(Gravels(c) < 5); // one drip, not one a stone crushed so far
        // This leave-view comes before the truck has left again, so it does not clear the gravel;
        // a full five still appears.
        LeaveView(0);
        Engine.Run(4);
        Assert.Equal(5, Gravels(c));
    }

    [Fact]
    public void J13_Crusher_Three_TenGravelsAStoneThenTheHarvestersLeave()
    {
        StoneEvent se = Stones(1);
        HarvestersEvent h = Harvesters(99);
        h._Trigger = null; // the crusher starts them
        Crusher_Stone c = Crusher(Mode.Three, se, null, h);
        // One second lets the harvesters settle before their parked position is recorded.
        Engine.Run(1);
        Vector3 parked = h._Harvesters[0].transform.position;
        Enter(se._Stones[0], c._StoneTrigger);
        // In Three mode a single stone gives ten gravels and starts the harvesters 6.5 s after it
        // enters.
        At(6.5f, () => h._StartMove && App.MgrAudio.IsPlaying("rail_car"));
        Assert.Equal(10, Gravels(c));
        Assert.False(h._Harvesters[0].rigidbody2D.isKinematic);
        Engine.Run(1);
        Enter(h._Harvesters[0], h._EndPos);
        LeaveView(0);
        Assert.Equal(0, Gravels(c));
        Near(parked, h._Harvesters[0].transform.position);
    }

    Blender_StoneEvent Blender(StoneEvent se, TruckEvent truck)
    {
        // The rod starts at local y 2. The blender lowers it to 1.2 while mixing and raises it
        // back to 2 after stopping.
        GameObject root = Obj("Blender", V(10)), rod = Obj("Rod", V(10, 2), root);
        return Add<Blender_StoneEvent>(root, b =>
        {
            b._StoneTrigger = Trigger(10); b._Visible = m_Visible; b._Rod = rod; b._StoneEvent = se; b._TruckEvent = truck;
            b._BlenderAni = Ani(); b._Mud_Par01Ani = Ani(); b._Mud_Par02Ani = Ani(); b._MudFlowAni = Ani(); b._MudPileAni = Ani();
        });
    }

    [Fact]
    public void J14_Blender_MixesSixStonesStopsAfterTheLastThenSendsTheTruck()
    {
        StoneEvent se = Stones(6);
        TruckEvent truck = Truck();
        Blender_StoneEvent b = Blender(se, truck);
        Engine.Step();
        Enter(se._Stones[0], b._StoneTrigger);
        // The blender, the first mud particles and the blender sound all start on the first
        // stone's contact.
        Assert.True(b._BlenderAni.Played.Any() && b._Mud_Par01Ani.Played.Any() && App.MgrAudio.IsPlaying("rocks_blender_2"));
        Engine.Run(0.5f);
        Assert.Equal(new[] { "WaterJam02_Start" }, b._MudFlowAni.Played);
        Engine.Run(0.5f);
        Assert.True(b._Mud_Par02Ani.Played.Any() && b._MudPileAni.Played.Any());
        Assert.Equal(1.2f, b._Rod.transform.localPosition.y, 3);
        // Stones 2 to 5 each get 0.4 s; the sixth enters with no wait, so the next timing counts
        // from it.
        for (int i = 1; i < 6; i++) { Enter(se._Stones[i], b._StoneTrigger); Engine.Run(i < 5 ? 0.4f : 0); }
        // Mixing ends 2.5 s after the sixth stone, at the same moment the dozer speeds up to 4.
        // The blender stops a second later, and the truck leaves 1.4 s after that.
        At(2.5f, () => b._MudFlowAni.Played.Last() == "WaterJam02_End" && m_Dozer._Speed == 4);
        Engine.Run(1);
        Assert.True(b._BlenderAni.Played.Last() == "Stop" && !App.MgrAudio.IsPlaying("rocks_blender_2"));
        Assert.Equal(2f, b._Rod.transform.localPosition.y, 3);
        Assert.False(truck._StartMove);
        Engine.Run(1.4f);
        Assert.True(truck._StartMove && Logged("play truck_engine_start"));

        Enter(truck.gameObject, truck._EndPos);
        LeaveView(30);
        // The mud pile stays while the dozer is at x 30 and is emptied once the reset happens at x
        // 0.
        Assert.Equal("WaterJamPile", b._MudPileAni.Played.Last());
        LeaveView(0);
        Assert.Equal("Empty", b._MudPileAni.Played.Last());
    }

    Fruit_Agitator Agitator(Jam mode, TruckEvent truck, HarvestersEvent harvesters)
    {
        GameObject root = Trigger(5);
        GameObject[] fruit = { Body("Fruit", "Fruit", V(5, 1), false, false, root), Body("Fruit", "Fruit", V(6, 1), false, false, root) };
        // The dust animator is shared by FruitEvent and the mixer, so the mixer's Dust_End comes
        // from the same animator.
        Animator dust = Ani();
        InitProp init = Props();
        FruitEvent fe = Add<FruitEvent>(root, f => { f._Fruits = fruit; f._DustAni = dust; f._InitProp = init; });
        return Add<Fruit_Agitator>(Obj("Agitator"), a =>
        {
            a._WaterJamMode = mode; a._FruitEvent = fe; a._TruckEvent = truck; a._HarvesterEvent = harvesters; a._FruitNum = 2;
            a._Trigger = Trigger(10); a._Visible = m_Visible; a._WaterJam01 = Ani(); a._WaterJam02 = Ani(); a._DustAni = dust;
            a._WaterJam03 = new[] { Ani() }; a._WaterJamPar = Ani(); a._WaterJamPile = new[] { Ani() }; a._EndTr = Obj("End", V(10, 4)).transform;
        });
    }

    /// <summary>
    /// The expected plays joined in the order WaterJam01, WaterJam02, WaterJamPar, WaterJam03,
    /// WaterJamPile, as the assertion below builds them.
    /// </summary>
    const string Mix = "WaterJam01_Start WaterJam01_End WaterJam02_Start WaterJam02_End WaterJamPart_Start WaterJamPart_End WaterJamPile";

    [Theory]
    [InlineData(Jam.Grapes, Mix)]
    [InlineData(Jam.Banana, Mix)]
    [InlineData(Jam.Pineapple, "WaterJam01_Start WaterJam01_End WaterJam03_Start WaterJam03_End WaterJamPile")]
    public void J15_FruitMixer_SucksInTheFruitMixesThenTheTruckOrHarvestersLeave(Jam mode, string played)
    {
        // Pineapple sends the harvesters, and the other modes send the truck.
        bool pine = mode == Jam.Pineapple;
        TruckEvent truck = pine ? null : Truck();
        HarvestersEvent h = pine ? Harvesters(99) : null;
        Fruit_Agitator mixer = Agitator(mode, truck, h);
        // For pineapple, leaving also requires the rail sound and the second harvester to be
        // non-kinematic; for a truck, _StartMove alone counts.
        System.Func<bool> gone = () => pine ? h._StartMove && App.MgrAudio.IsPlaying("rail_car") && !h._Harvesters[1].rigidbody2D.isKinematic : truck._StartMove;
        Engine.Run(1);
        GameObject[] fruit = mixer._FruitEvent._Fruits;
        Enter(fruit[0], mixer._Trigger);
        Assert.True(App.MgrAudio.IsPlaying("vacuum_loop"));
        Engine.Run(0.18f);
        // At 0.18 s the fruit is still at its start position. By 1.62 s it has been sucked in and
        // deactivated.
        Near(V(5, 1), fruit[0].transform.position);
        Engine.Run(1.44f);
        Assert.False(fruit[0].activeSelf);
        Engine.Run(5);
        Assert.Equal(played, string.Join(" ", new[] { mixer._WaterJam01, mixer._WaterJam02, mixer._WaterJamPar, mixer._WaterJam03[0], mixer._WaterJamPile[0] }.SelectMany(a => a.Played)));
        Assert.Equal("Dust_End", mixer._DustAni.Played.Last());
        // One fruit completes the mix but sends nothing, and the dozer stays at speed 1.
        Assert.False(App.MgrAudio.IsPlaying("stirring_fruit_loop") || gone());
        Assert.Equal(1, m_Dozer._Speed);

        Enter(fruit[1], mixer._Trigger);
        Engine.Run(6);
        Assert.True(gone() && m_Dozer._Speed == 4);
        Enter(pine ? h._Harvesters[0] : truck.gameObject, pine ? h._EndPos : truck._EndPos);
        LeaveView(30);
        Assert.False(fruit[1].activeSelf);
        LeaveView(0);
        // After the reset the second fruit is active again at its start (6, 1), and the vehicle's
        // _CanRest is cleared.
        Assert.True(fruit[1].activeSelf && !(pine ? h._CanRest : truck._CanRest));
        Near(V(6, 1), fruit[1].transform.position);
        Assert.Equal("Empty", mixer._WaterJamPile[0].Played.Last());
    }

    [Fact]
    public void J16_Truck_SixStonesStartItAfterASecondItDrivesToTheEndAndResets()
    {
        StoneEvent se = Stones(6);
        TruckEvent truck = Truck();
        GameObject trigger = Trigger(20);
        Add<Truck_Stone>(Obj("TruckStone"), t => { t._StoneTrigger = trigger; t._Visible = m_Visible; t._TruckEvent = truck; t._StoneEvent = se; });
        Engine.Run(1);
        for (int i = 0; i < 5; i++) Enter(se._Stones[i], trigger);
        // Each stone in the truck is raised to sorting order 85. Five stones with 2 s of waiting
        // do not start the truck.
        Assert.Equal(85, se._Stones[0].GetComponent<SpriteRenderer>().sortingOrder);
        Engine.Run(2);
        Assert.False(truck._StartMove);
        Enter(se._Stones[5], trigger);
        // The sixth stone starts the truck exactly 1 s after it enters.
        At(1, () => truck._StartMove && Logged("play truck_engine_start"));
        Engine.Step();
        Assert.Equal(new[] { "Stegosaurus_Driving" }, truck._StegosaurusAni.Played);
        Assert.False(truck.rigidbody2D.isKinematic);
        Rigidbody2D wheel = truck._TruckWheels[0].rigidbody2D;
        Assert.True(wheel.angularVelocity < 0);
        // With the truck's velocity forced to 15, one step must not push the wheel's angular
        // velocity below its earlier value.
        truck.rigidbody2D.velocity = new Vector2(15, 0);
        float spin = wheel.angularVelocity;
        Engine.Step();
        Assert.True(wheel.angularVelocity >= spin);

        Enter(truck.gameObject, truck._EndPos);
        // Reaching the end stops the truck right away: it is kinematic again and the driver plays
        // Idle.
        Assert.True(!truck._StartMove && truck.rigidbody2D.isKinematic && truck._StegosaurusAni.Played.Last() == "Idle");
        LeaveView(30);
        Assert.True(truck._CanRest);
        LeaveView(0);
        Assert.False(truck._CanRest);
        Near(V(20), truck.transform.position);
        Assert.Equal(30, se._Stones[0].GetComponent<SpriteRenderer>().sortingOrder);
    }

    [Fact]
    public void J17_Harvesters_SettleWaitForTheStonesDriveToTheEndAndReset()
    {
        StoneEvent se = Stones(3);
        HarvestersEvent h = Harvesters(3);
        GameObject car = h._Harvesters[0];
        Add<Farvesters_Stone>(Obj("Farvesters", V(12)), f => { f._Visible = m_Visible; f._HarvesterEvent = h; f._StoneEvents = new[] { se }; });
        Engine.Run(0.4f);
        // The harvesters drop below y 1 during the first 0.4 s and are parked by 0.82 s, staying
        // put for the following second.
        Assert.True(car.transform.position.y < 1);
        Engine.Run(0.42f);
        Vector3 parked = car.transform.position;
        Engine.Run(1);
        Near(parked, car.transform.position);
        Enter(m_Dozer._Bucket, se.gameObject);
        // A stone hitting a harvester plays one of the two rocks_down sounds.
        Enter(se._Stones[0], car);
        Assert.True(Logged("play rocks_down_1") || Logged("play rocks_down_2"));
        foreach (GameObject s in se._Stones) Enter(s, h._Trigger);
        // When all three stones (StoneNum) are in, the trigger is disabled and the dozer speeds up
        // to 4. The harvesters start 1 s later.
        Assert.False(h._Trigger.GetComponent<Collider2D>().enabled);
        Assert.Equal(4, m_Dozer._Speed);
        At(1, () => h._StartMove && App.MgrAudio.IsPlaying("rail_car"));
        Engine.Step();
        Assert.False(car.rigidbody2D.isKinematic);
        Assert.True(h._Wheels[0].rigidbody2D.angularVelocity < 0);
        Engine.Log.Clear();
        Enter(se._Stones[1], car);
        // Once the harvesters are moving, stone hits no longer play rocks_down.
        Assert.DoesNotContain(Engine.Log, e => e.StartsWith("play rocks_down"));

        Enter(car, h._EndPos);
        Assert.False(h._StartMove || App.MgrAudio.IsPlaying("rail_car"));
        Assert.True(car.rigidbody2D.isKinematic);
        LeaveView(30);
        Assert.True(h._CanRest);
        LeaveView(0);
        Assert.False(h._CanRest);
        Near(parked, car.transform.position);
        Assert.True(h._Trigger.GetComponent<Collider2D>().enabled);
        // The reset re-enables the trigger and makes the stones kinematic again.
        Assert.True(se._Stones[0].rigidbody2D.isKinematic);
    }

    [Fact]
    public void J18_Crane_SixStonesFallIntoTheSkipThenItIsLetGoAndTheCraneTurns()
    {
        StoneEvent se = Stones(6);
        GameObject crane = Obj("Crane", V(10, 5)), sling = Obj("Sling", V(10, 3), crane);
        GameObject skip = Body("Skip", "Untagged", V(10, 1), false, false, sling);
        ChangeColliderLayer layer = Add<ChangeColliderLayer>(Trigger(10), c => { c._ColliderLayer = 9; c._Crane = crane; c._Skip = skip; c._Sling = sling; });
        Add<Crane_Stone>(Obj("CraneStone"), c => { c._ColliderLayerEvent = layer; c._StoneEvent = se; c._Visible = m_Visible; });
        Engine.Step();
        Enter(m_Dozer._Bucket, se.gameObject);
        for (int i = 0; i < 6; i++)
        {
            // Each stone first leaves the stone area and then enters the layer trigger. After the
            // fifth stone the test waits 1 s, so the sixth stone sets the start of the timing.
            Engine.Touch(se._Stones[i], se.gameObject, Contact.Exit);
            Enter(se._Stones[i], layer.gameObject);
            if (i == 4) Engine.Run(1);
        }
        // Entering the trigger moves a stone to layer 9 with gravity 1 and plays the drag sound.
        Assert.True(se._Stones[0].layer == 9 && se._Stones[0].rigidbody2D.gravityScale == 1 && Logged("play drag_rocks_1"));
        // The skip is released 3 s after the sixth stone, together with the gears sound.
        At(3, () => !skip.rigidbody2D.isKinematic && Logged("play machines-gears_up"));
        Engine.Run(2.5f);
        LeaveView(0);
        Engine.Run(2.5f);
        // The crane ends up turned to 330 degrees, that is −30, even though the marker left view
        // partway through, and the skip has fallen.
        Assert.Equal(330, crane.transform.eulerAngles.z, 1);
        Assert.True(skip.transform.position.y < 1);
        LeaveView(30);
        Assert.Equal(9, se._Stones[0].layer);
        LeaveView(0);
        // The full reset puts the crane back to no rotation and the skip back at (10, 1)
        // kinematic, and returns the stones to layer 0.
        Assert.True(crane.transform.localRotation.w == 1 && skip.rigidbody2D.isKinematic);
        Near(V(10, 1), skip.transform.position);
        Assert.Equal(0, se._Stones[0].layer);
    }
}
