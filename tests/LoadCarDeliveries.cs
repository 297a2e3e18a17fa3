/*
 * Scene tests for the load car and the receivers it delivers gems to. Each test builds the car
 * with BuildCar, places gems and receiver objects through the Scene helpers, then advances time
 * with Engine and asserts positions, states, animator plays and logged sounds. Deliver chains
 * Grab, a tap on a receiver and a hand-sent trigger contact, so every receiver test follows one
 * route from picking a gem up to the gem landing. Car is set only by BuildCar, and every test
 * calls BuildCar before reading Car; gems created before BuildCar already exist during the car's
 * half-second start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LoadCarDeliveries : Scene
{
    /// <summary>
    /// Clip names the mood test accepts as idle moods. An assertion passes if any clip the player
    /// animator played is one of these.
    /// </summary>
    static readonly string[] Moods = { "Player_Sneezing", "Player_Yawning", "Player_BlinkEye", "Player_Happy02", "Player_aou" };
    /// <summary>
    /// Presses on this object count as touches on open floor, which is how the drive test steers
    /// the car. It is created once in the constructor, and xUnit builds a new instance for each
    /// test.
    /// </summary>
    readonly GameObject Ground;
    LoadCar Car;

    public LoadCarDeliveries() { Ground = Obj("Ground"); }

    /// <summary>The load car at x 0: its arm hangs on hinges, the top 1 above the arm's origin.</summary>
    void BuildCar()
    {
        GameObject car = Body("LoadCar", "LoadCar", Vector3.zero);
        car.rigidbody2D.gravityScale = 0; // the ground holds it: the stand-in has no contacts
        // Add runs the callback to fill the LoadCar references. Top and the magnet parts sit at y
        // 5, while the Origin marker sits at y 4, one unit lower. After the half-second run, the
        // first test expects Top to be within 0.2 of Origin, so the car pulls the top there on
        // start.
        Car = Add<LoadCar>(car, c =>
        {
            c._Arm01 = Hinged("Arm01", car);
            c._Arm02 = Hinged("Arm02", car);
            c._Top = Hinged("Top", car);
            c._Arm03Up = Part<SpriteRenderer>("Arm03Up", c._Top, 0, 5);
            c._Arm03Down = Obj("Arm03Down", new Vector3(0, 5), c._Top);
            c._Point04 = Part<SpriteRenderer>("Point04", c._Top, 0, 5);
            c._Arm04Up = Part<SpriteRenderer>("Arm04Up", c._Top, 0, 5);
            c._PropPos = Obj("PropPos", new Vector3(0, 5), c._Top).transform;
            c._OriginPos = Obj("Origin", new Vector3(0, 4), car).transform;
            c._Prop = Obj("Props").transform;
            // Part returns the GameObject, so the Animator it added is fetched back with
            // GetComponent.
            c._PlayerAni = Part<Animator>("Player", car).GetComponent<Animator>();
            c._CaterpillarAni = Part<Animator>("Caterpillar", car).GetComponent<Animator>();
            // A single wheel is enough for the drive test, which checks that _Wheels[0] has
            // turned.
            c._Wheels = new[] { Obj("Wheel", Vector3.zero, car) };
            // The drive test relies on this speed: half a second of pressing moves the car 5 × 0.5
            // = 2.5 units.
            c._Speed = 5;
        });
        // The car gets half a second to settle before any test acts; the first test then expects
        // it to be under player control.
        Engine.Run(0.5f);
    }

    /// <summary>
    /// Each hinged part gets a HingeJoint2D from Part plus its own Rigidbody2D. The first test
    /// reads Arm01's joint limits: a max of 60 while reaching and a min of -30 after returning.
    /// </summary>
    static GameObject Hinged(string name, GameObject car)
    {
        GameObject go = Part<HingeJoint2D>(name, car, 0, 5);
        go.AddComponent<Rigidbody2D>();
        return go;
    }

    /// <summary>
    /// Creates a child of parent at (x, y) and adds a T to it. The GameObject is returned, not the
    /// component.
    /// </summary>
    static GameObject Part<T>(string name, GameObject parent, float x = 0, float y = 0) where T : Component
    {
        GameObject go = Obj(name, new Vector3(x, y), parent);
        go.AddComponent<T>();
        return go;
    }

    /// <summary>
    /// Receivers are given these as their trigger. Tests raise contacts on it with Engine.Touch
    /// rather than waiting for real physics.
    /// </summary>
    static GameObject Trigger(GameObject parent, float x, float y)
    {
        GameObject go = Part<BoxCollider2D>("Trigger", parent, x, y);
        go.GetComponent<Collider2D>().isTrigger = true;
        return go;
    }

    /// <summary>A gem lying on the floor (kinematic until the car takes it).</summary>
    static GameObject Gem(float x, GameObject parent = null)
    {
        // The gem is tagged Stone and sits at floor height, y 0. Its PropPutUp component carries
        // the _State that the tests read as Idle or Collect.
        GameObject gem = Body("Gem", "Stone", new Vector3(x, 0), false, true, parent);
        gem.AddComponent<SpriteRenderer>();
        gem.AddComponent<PropPutUp>();
        return gem;
    }

    void Grab(GameObject gem)
    {
        // StepUntil's result is asserted, so a car that never reaches the awaited state fails the
        // test at this point. Grabing is the state in which the car holds a gem and can be sent to
        // a receiver.
        Assert.True(Engine.StepUntil(() => Car._Control == LoadCar.Control.PlayerControl));
        Engine.Tap(gem);
        Assert.True(Engine.StepUntil(() => Car._GrabState == LoadCar.GrabState.Grabing));
    }

    /// <summary>Takes a gem (a new one at x 8) to the receiver tapped; the host lets it fall into the trigger.</summary>
    GameObject Deliver(GameObject tap, GameObject trigger, GameObject gem = null)
    {
        // Without a gem argument, a new one is placed at x 8, which is where the first test finds
        // the car after its second fetch.
        gem = gem ?? Gem(8);
        Engine.Step();
        Grab(gem);
        Engine.Tap(tap);
        // The contact is sent only after _PropDrop is set, so the receiver always sees the gem
        // enter after the car has let go.
        Assert.True(Engine.StepUntil(() => Car._PropDrop));
        Engine.Touch(gem, trigger, Contact.Enter);
        return gem;
    }

    static float Volume(string sound = "engine_loop_high")
    {
        // Single throws unless exactly one AudioSource on the audio manager holds the named clip,
        // so a missing or doubled loop fails the test.
        return App.MgrAudio.GetComponents<AudioSource>().Single(s => s.clip.name == sound).volume;
    }

    [Fact]
    public void J25_LoadCar_FetchesATappedGemAndSwapsItForAnother()
    {
        GameObject first = Gem(10), second = Gem(14);
        BuildCar();
        Assert.Equal(LoadCar.Control.PlayerControl, Car._Control);
        Assert.True(Vector3.Distance(Car._Top.transform.position, Car._OriginPos.position) < 0.2f);

        // Tapping a gem switches the car straight to AutoDriving and plays the touch sound in the
        // same call.
        Engine.Tap(first);
        Assert.Equal(LoadCar.CarState.AutoDriving, Car._CarState);
        Assert.True(Logged("play touch_gem"));
        Engine.Run(0.9f);
        // After 0.9 s the car is near x 4; precision 0 accepts 3.5 to 4.5. Arm01's hinge limit is
        // then opened to 60 for reaching.
        Assert.Equal(4, Car.transform.position.x, 0);
        Assert.Equal(60, Car._Arm01.GetComponent<HingeJoint2D>().limits.max);
        Assert.True(Engine.StepUntil(() => Car._GrabState == LoadCar.GrabState.TakeBack));
        // In TakeBack the gem has been reparented to PropPos, so it rides with the top.
        Assert.Same(Car._PropPos, first.transform.parent);
        Assert.Equal(0.34f, Car._Arm03Up.transform.up.x, 2); // the magnet closed 20 degrees
        // Once the car is back in Grabing, the gem has been carried to within 0.5 of the origin
        // marker and control returns to the player.
        Assert.True(Engine.StepUntil(() => Car._GrabState == LoadCar.GrabState.Grabing));
        Assert.True(Vector3.Distance(first.transform.position, Car._OriginPos.position) < 0.5f);
        Assert.Equal(LoadCar.Control.PlayerControl, Car._Control);
        Assert.Equal(-30, Car._Arm01.GetComponent<HingeJoint2D>().limits.min);

        // Tapping a second gem while holding one makes the car put the first down at once: it
        // moves under _Prop and returns to Idle.
        Engine.Tap(second);
        Assert.Same(Car._Prop, first.transform.parent);
        Assert.Equal(PropPutUp.State.Idle, first.GetComponent<PropPutUp>()._State);
        Engine.Run(0.5f);
        // After 0.5 s the magnet has opened again, so Arm03Up points straight up with up.x 0.
        Assert.Equal(0, Car._Arm03Up.transform.up.x, 2);
        Assert.True(Engine.StepUntil(() => Car._GrabState == LoadCar.GrabState.Grabing && Car._Things == second));
        Assert.Same(Car._PropPos, second.transform.parent);
        // The car finishes next to the second gem, which was fetched from x 14.
        Assert.Equal(8, Car.transform.position.x, 0);
    }

    [Fact]
    public void J25_LoadCar_DrivesToTheFingersSideWithTheEngineRampAndStopsAtTheLeftLimit()
    {
        BuildCar();
        GameObject limit = Body("Limit", "LeftLimit", new Vector3(-3, 0), false, true);
        // Screen point (900, 384) lies to the right, so the car drives right while the press is
        // held.
        Engine.Press(Ground, new Vector2(900, 384));
        Engine.Run(0.5f);
        Assert.Equal(2.5f, Car.transform.position.x, 1);
        // While driving, the engine loop plays at full volume 1.
        Assert.Equal(1, Volume(), 2);
        Assert.Equal("Player_Driving", Car._PlayerAni.Played.Last());
        Assert.NotEqual(0, Car._Wheels[0].transform.eulerAngles.z);
        Engine.Release(Ground, new Vector2(900, 384));
        Engine.Run(0.24f);
        // After release the volume falls at 1 per second: 1 − 0.24 = 0.76. The next 0.5 s would
        // take it to 0.26, yet the test expects 0.5, so the fall stops at that floor.
        Assert.Equal(0.76f, Volume(), 2);
        Engine.Run(0.5f);
        Assert.Equal(0.5f, Volume(), 2);
        // The car stopped where it was released; nothing moves it during the ramp down.
        Assert.Equal(2.5f, Car.transform.position.x, 1);

        // A press on an object tagged Stone, Button or Prop does not drive the car, even though it
        // is held for 0.2 s on the left side.
        foreach (string tag in new[] { "Stone", "Button", "Prop" })
        {
            GameObject over = Obj(tag);
            over.tag = tag;
            Engine.Press(over, new Vector2(100, 384));
            Engine.Run(0.2f);
            Engine.Release(over, new Vector2(100, 384), false);
            Assert.Equal(2.5f, Car.transform.position.x, 1);
        }

        Engine.Press(Ground, new Vector2(100, 384));
        Engine.Run(0.4f);
        // Holding left for 0.4 s moves the car 5 × 0.4 = 2 units, from 2.5 to 0.5.
        Assert.Equal(0.5f, Car.transform.position.x, 1);
        // After the car touches the LeftLimit body, holding left for another 0.4 s leaves x at
        // 0.5.
        Engine.Touch(Car.gameObject, limit, Contact.Enter);
        Engine.Run(0.4f);
        Assert.Equal(0.5f, Car.transform.position.x, 1);
    }

    [Fact]
    public void J25_LoadCar_IgnoresGemTapsWhileBusyAndMoodsOnlyUnderSystemControl()
    {
        GameObject first = Gem(10), other = Gem(14);
        BuildCar();
        // Setting SystemControl directly takes the player's input away; the tap that follows is
        // ignored and the car stays in Stop.
        Car._Control = LoadCar.Control.SystemControl;
        Engine.Tap(first);
        // Over 8.2 s under system control, the player plays at least one mood clip.
        Engine.Run(8.2f);
        Assert.Equal(LoadCar.CarState.Stop, Car._CarState);
        Assert.Contains(Car._PlayerAni.Played, Moods.Contains);

        Car._Control = LoadCar.Control.PlayerControl;
        // The list of played clips is cleared so the next check covers only the 8.2 s under player
        // control, during which no mood plays.
        Car._PlayerAni.Played.Clear();
        Engine.Run(8.2f);
        Assert.DoesNotContain(Car._PlayerAni.Played, Moods.Contains);

        Engine.Tap(first);
        Engine.Run(1.2f);
        // The second tap comes 1.2 s into fetching the first gem. The car still ends up holding
        // the first gem, and the other gem stays Idle.
        Engine.Tap(other);
        Assert.True(Engine.StepUntil(() => Car._GrabState == LoadCar.GrabState.Grabing));
        Assert.Same(first, Car._Things);
        Assert.Equal(PropPutUp.State.Idle, other.GetComponent<PropPutUp>()._State);
    }

    [Fact]
    public void J26_Deliveries_TheTrayRefillsAndTheBeltCarriesTheStoneOffAndDestroysIt()
    {
        BuildCar();
        // The gem is created under Prefabs, and the tray's five stone slots all reference it.
        GameObject stone = Gem(0, Prefabs);
        GameObject feeder = Obj("Feeder", new Vector3(8, 0));
        TransferEvent tray = Add<TransferEvent>(feeder, t =>
        {
            t._LoadCar = Car;
            t._Tray = Part<SpriteRenderer>("Tray", feeder, 8);
            t._Up = Obj("Up", new Vector3(8, 2), t._Tray).transform;
            t._Down = Obj("Down", new Vector3(8, -2), t._Tray).transform;
            t._TrayUp = Obj("TrayUp", Vector3.zero, feeder);
            t._TrayDown = Obj("TrayDown", Vector3.zero, feeder);
            t._InitStonePos_Up = Obj("StonePosUp", Vector3.zero, t._TrayUp).transform;
            t._InitStonePos_Down = Obj("StonePosDown", Vector3.zero, t._TrayDown).transform;
            t._Stones = Enumerable.Repeat(stone, 5).ToArray();
        });
        Engine.SetVisible(tray._Tray, true);
        GameObject belt = Obj("Belt", new Vector3(16, 0)), beltTrigger = Trigger(belt, 16, 1);
        Add<WheelsTransport>(belt, w =>
        {
            w._LoadCar = Car;
            w._Trigger = beltTrigger;
            w._Gear = Obj("Gear", Vector3.zero, belt);
            w._Target = Obj("Drop", new Vector3(16, 2), belt).transform;
            w._TransportAni = belt.AddComponent<Animator>();
        });
        Engine.Step();
        // Tapping the belt while no gem is held leaves the car in Stop.
        Engine.Tap(belt);
        Assert.Equal(LoadCar.CarState.Stop, Car._CarState);
        // The tray places one stone under each stone position. Only the upper one has its collider
        // enabled, so it is the one the car can take.
        GameObject upper = tray._InitStonePos_Up.GetChild(0).gameObject, lower = tray._InitStonePos_Down.GetChild(0).gameObject;
        Assert.True(upper.GetComponent<Collider2D>().enabled);
        Assert.False(lower.GetComponent<Collider2D>().enabled);

        Deliver(belt, beltTrigger, upper);
        Assert.True(Logged("play rotate_down"));
        // When delivered, the stone is reparented to the belt and its collider is switched off so
        // nothing can grab it again.
        Assert.Same(belt.transform, upper.transform.parent);
        Assert.False(upper.GetComponent<Collider2D>().enabled);
        Assert.Equal("Transport_Loop", belt.GetComponent<Animator>().Played.Last());
        float x = upper.transform.localPosition.x;
        Engine.Run(1);
        // In one second the belt carries the stone 3.9 along its local x, and then the belt
        // animator returns to Idle.
        Assert.Equal(x + 3.9f, upper.transform.localPosition.x, 2);
        Assert.Equal("Idle", belt.GetComponent<Animator>().Played.Last());
        float y = upper.transform.position.y;
        Engine.Run(0.5f);
        // At the end of the belt the stone falls more than 0.5 in half a second.
        Assert.True(upper.transform.position.y < y - 0.5f);
        Engine.Run(0.55f);
        // Unity's overloaded == reports a destroyed object as null; the stone is gone 2.05 s after
        // delivery.
        Assert.True(upper == null);

        // The tray has flipped 180 degrees, so TrayUp now sits below TrayDown. The former lower
        // stone is now on top with its collider enabled, while the new stone under the up position
        // starts with its collider disabled.
        Assert.Equal(180, tray._Tray.transform.eulerAngles.z, 0);
        Assert.True(tray._TrayUp.transform.position.y < tray._TrayDown.transform.position.y);
        Assert.Equal(1, tray._InitStonePos_Up.childCount);
        Assert.True(lower.GetComponent<Collider2D>().enabled);
        Assert.False(tray._InitStonePos_Up.GetChild(0).GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void J26_Deliveries_TheTruckKeepsTwoLeavesAfterThreeAndResetsOutOfView()
    {
        BuildCar();
        GameObject truck = Body("Truck", "Untagged", new Vector3(16, 0));
        // Gravity is zeroed so that the truck stays at its start position until it drives.
        truck.rigidbody2D.gravityScale = 0;
        GameObject trigger = Trigger(truck, 16, 1), visible = Part<SpriteRenderer>("View", truck, 16);
        Terminal_Truck t = Add<Terminal_Truck>(truck, c =>
        {
            c._LoadCar = Car;
            c._Trigger = trigger;
            c._StopTrigger = Trigger(truck, 18, 0);
            c._Visible = visible;
            c._Target = Obj("Bed", new Vector3(16, 2), truck).transform;
            c._StegosaurusAni = visible.AddComponent<Animator>();
            c._Wheels = new[] { Body("Wheel", "Untagged", new Vector3(17, -1), false, false, truck) };
            c._Wheels[0].rigidbody2D.gravityScale = 0;
        });
        Engine.SetVisible(visible, true);
        Engine.Run(0.6f);
        Vector3 origin = truck.transform.position;
        // A gem that enters the trigger without being delivered by the car is ignored and stays
        // unparented.
        GameObject loose = Gem(16);
        Engine.Touch(loose, trigger, Contact.Enter);
        Assert.Null(loose.transform.parent);

        GameObject a = Deliver(truck, trigger);
        Assert.Same(truck.transform, a.transform.parent);
        Assert.Equal(PropPutUp.State.Collect, a.GetComponent<PropPutUp>()._State);
        Assert.True(Logged("play gem_incar"));
        float y = a.transform.position.y;
        Engine.Run(0.5f);
        // Each delivered gem sinks 1.5 into the bed over 0.5 s, so after two deliveries the first
        // gem is 3 below where it landed.
        Assert.Equal(y - 1.5f, a.transform.position.y, 2);
        GameObject b = Deliver(truck, trigger);
        Engine.Run(0.5f);
        Assert.Equal(y - 3, a.transform.position.y, 2);
        GameObject c3 = Deliver(truck, trigger);
        Engine.Run(0.9f);
        // The third delivery makes the truck drop its oldest gem and keep the other two. It then
        // leaves: it is no longer kinematic and its wheel spins clockwise, since negative angular
        // velocity in Unity 2D is clockwise.
        Assert.True(a == null);
        Assert.True(b && c3);
        Assert.Equal("Stegosaurus_Driving", t._StegosaurusAni.Played.Last());
        Assert.False(truck.rigidbody2D.isKinematic);
        Assert.True(t._Wheels[0].rigidbody2D.angularVelocity < 0);

        // Once the truck has been moved away and hidden, a single step puts it back at its origin,
        // makes it kinematic again and destroys the gems it kept.
        truck.transform.position += new Vector3(10, 0);
        Engine.SetVisible(visible, false);
        Engine.Step();
        Assert.Equal(origin, truck.transform.position);
        Assert.True(truck.rigidbody2D.isKinematic);
        Assert.True(b == null && c3 == null);
    }

    [Fact]
    public void J26_Deliveries_TheHelicopterFliesTheGemOffComesBackAndFadesItsRotor()
    {
        BuildCar();
        GameObject heli = Obj("Heli", new Vector3(16, 0));
        GameObject plane = Part<SpriteRenderer>("Plane", heli, 16), trigger = Trigger(plane, 16, 1);
        plane.AddComponent<BoxCollider2D>();
        PlaneEvent p = Add<PlaneEvent>(heli, e =>
        {
            e._Plane = plane;
            e._Trigger = trigger;
            e._Target = Obj("Hold", new Vector3(16, 2), plane).transform;
            e._LoadCar = Car;
            e._StegosaurusAni = Part<SpriteRenderer>("Pilot", plane).AddComponent<Animator>();
        });
        Engine.Step();
        Engine.SetVisible(plane, true);
        Engine.Run(1.1f);
        // Becoming visible brings the helicopter loop up to full volume within 1.1 s.
        Assert.Equal(1, Volume("helicopters_loop"));

        GameObject gem = Deliver(plane, trigger);
        // During the flight the plane's own collider is disabled and the gem rides under the
        // trigger.
        Assert.False(plane.GetComponent<Collider2D>().enabled);
        Assert.Same(trigger.transform, gem.transform.parent);
        Engine.Run(2);
        Assert.Equal("Stegosaurus_Driving", p._StegosaurusAni.Played.Last());
        // The plane climbs above local y 5 in 2 s. By 4 s the gem is destroyed and the plane is at
        // local x -15.
        Assert.True(plane.transform.localPosition.y > 5);
        Engine.Run(2);
        Assert.True(gem == null);
        Assert.Equal(-15, plane.transform.localPosition.x, 1);
        Engine.Run(2);
        // By 6 s the plane is back at its local origin with its collider enabled again, so it can
        // take another gem.
        Assert.True(plane.transform.localPosition.magnitude < 0.01f);
        Assert.True(plane.GetComponent<Collider2D>().enabled);
        Assert.Equal("Idle", p._StegosaurusAni.Played.Last());

        GameObject next = Gem(8);
        Engine.Step();
        Grab(next);
        Engine.Tap(plane);
        // Tapping the returned plane while holding a gem sends the car driving, which shows the
        // plane accepts deliveries again.
        Assert.Equal(LoadCar.CarState.AutoDriving, Car._CarState);

        Engine.SetVisible(plane, false);
        Engine.Run(0.5f);
        // After the plane is hidden, the loop is still playing at 0.5 s and stops by 1 s, so the
        // rotor sound fades out rather than cutting off.
        Assert.True(App.MgrAudio.IsPlaying("helicopters_loop"));
        Engine.Run(0.5f);
        Assert.False(App.MgrAudio.IsPlaying("helicopters_loop"));
    }

    [Fact]
    public void J26_Deliveries_TheBoatKeepsOneGemSailsOffAfterThreeAndComesBack()
    {
        BuildCar();
        GameObject sea = Obj("Sea", new Vector3(16, 0));
        GameObject boat = Part<SpriteRenderer>("Boat", sea, 16), trigger = Trigger(boat, 16, 1);
        CollectPropEvent k = Add<CollectPropEvent>(boat, e =>
        {
            e._Target = Obj("Deck", new Vector3(16, 2), boat).transform;
            e._Trigger = trigger;
            e._KuytDragonAni = boat.AddComponent<Animator>();
        });
        Engine.Step();
        Engine.SetVisible(boat, true);
        // Two deliveries are made in a row. After a second only the newest gem is kept on the
        // boat, and the horn has not sounded.
        GameObject a = Deliver(boat, trigger), b = Deliver(boat, trigger);
        Engine.Run(1);
        Assert.True(a == null && b);
        Assert.Same(boat.transform, b.transform.parent);
        Assert.False(Logged("play ship_horn"));

        GameObject c = Deliver(boat, trigger);
        Engine.Run(1);
        // The third delivery replaces the kept gem and makes the boat sound its horn and sail. It
        // moves 5 units left along local x per second.
        Assert.True(b == null && c);
        Assert.True(Logged("play ship_horn"));
        Assert.Equal("KuytDragon_Driving", k._KuytDragonAni.Played.Last());
        float x = boat.transform.localPosition.x;
        Engine.Run(1);
        Assert.Equal(x - 5, boat.transform.localPosition.x, 1);

        Engine.SetVisible(boat, false);
        Engine.Step();
        // One step after the boat goes out of view it faces the other way (scale x -1) and its gem
        // is destroyed. By 1.5 s later it is back at local x 0 and idle.
        Assert.Equal(-1, boat.transform.localScale.x);
        Assert.True(c == null);
        Engine.Run(1.5f);
        Assert.Equal(0, boat.transform.localPosition.x);
        Assert.Equal("Idle", k._KuytDragonAni.Played.Last());
    }
}
