/*
 * Tests for the water surface, floating bodies, launched water items and the buoy, then the crab,
 * ducks, clouds, background, visible range and mascot. Each test builds its objects with the
 * builders of Scene and the local helpers, drives time and input through Engine (Step, Run, Touch,
 * Tap, SetVisible), then checks fields, transforms, the sound log and App.MgrAudio. No state is
 * kept between tests: the base constructor resets the engine and the scene's first objects each
 * time. Water is built with CreateWater already run before its component wakes, as the editor
 * leaves it.
 */
using System;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>J27 water, floating bodies, floating items and buoys; J28 creatures and scenery.</summary>
public class WaterAndCreatures : Scene
{
    /// <summary>A 10 x 4 water whose top is at world y 0, built as the editor's button leaves it:
    /// CreateWater runs before the scene does.</summary>
    static Water MakeWater(Water.Shape shape, int edges, Action<Water> setup = null)
    {
        // The body is 4 high and sits at y -2, so its top is at world y 0; in local terms the
        // surface rests at y 2, which is the 2f the tests compare node heights with.
        GameObject go = Obj("Water", new Vector3(0, -2, 0));
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        // CreateWater runs inside Add's setup, while the object is inactive, so the mesh, triggers
        // and node arrays exist before the component wakes.
        return Add<Water>(go, w =>
        {
            w._Shape = shape; w._Size = new Vector2(10, 4); w._EdgeCount = edges;
            // The caller's setup runs after the defaults and before CreateWater, so it can change
            // the size, node limits or type the water is built with.
            if (setup != null) setup(w);
            w.CreateWater();
        });
    }

    /// <summary>
    /// Cast&lt;Transform&gt; yields only direct children, so this counts the triggers the water
    /// made itself, by name.
    /// </summary>
    static Transform[] Triggers(Water w) { return w.transform.Cast<Transform>().Where(t => t.name == "Trigger").ToArray(); }

    static GameObject Floater(Vector3 pos, float density, bool fix = false)
    {
        GameObject go = Body("Floater", "Untagged", pos);
        // Density and rotation locking are set before FloatingObject wakes, because Add keeps the
        // object inactive until setup has run.
        Add<FloatingObject>(go, f => { f._Density = density; f._FixRotation = fix; });
        return go;
    }

    /// <summary>The object's turn about z, -180 to 180 degrees.</summary>
    static float Tilt(GameObject go) { float z = go.transform.eulerAngles.z; return z > 180 ? z - 360 : z; }

    /// <summary>
    /// The water must carry a BoxCollider2D; a missing one would pass null to Engine.Touch.
    /// </summary>
    static void Touch(GameObject body, Water w, Contact phase)
    {
        Engine.Touch(body.GetComponent<Collider2D>(), w.GetComponent<BoxCollider2D>(), phase);
    }

    [Fact]
    public void J27_Water_BuildsItsTriggersAndAFallingBodySplashesAndFloats()
    {
        GameObject spray = Obj("Splash", Vector3.zero, Prefabs);
        spray.AddComponent<ParticleSystem>();
        spray.AddComponent<MeshRenderer>();
        Water water = MakeWater(Water.Shape.Rectangle, 20, w =>
        {
            w._Splash = spray; w._SplashRate = 1; w._Drag = 2;
            w._SplashAudio = AudioClip.Create("splash", 44100, 1, 44100, false, false);
        });
        Engine.SetVisible(water.gameObject, true);
        Transform[] triggers = Triggers(water);
        // One trigger per edge: 20 edges give 20 triggers.
        Assert.Equal(20, triggers.Length);
        Assert.All(triggers, t => Assert.NotNull(t.GetComponent<WaterDetector>()));
        // 21 nodes for 20 edges, each with a bottom and a top vertex, give 42 vertices.
        Assert.Equal(42, water.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        // Half a second of running lets the water start its own update before the ball arrives.
        Engine.Run(0.5f);

        GameObject ball = Floater(new Vector3(0.25f, 0.5f, 0), 0.5f);
        ball.rigidbody2D.velocity = new Vector2(0, -5);
        // Width 10 over 20 edges spaces nodes 0.5 apart from x -5, so trigger 10 covers x 0 to
        // 0.5, where the ball at x 0.25 falls.
        Engine.Touch(ball, triggers[10].gameObject, Contact.Enter);
        Touch(ball, water, Contact.Enter);
        Engine.Step();

        // The segment over x 0..0.5 dips one of its two nodes, 10 or 11, and sprays.
        float[] ys = water._NodeYs;
        int low = Array.IndexOf(ys, ys.Min());
        Assert.InRange(low, 10, 11);
        Assert.True(ys[low] < 1.9f);
        // Vertex low * 2 + 1 is the top vertex of node low, so the mesh must show the same dip as
        // the node array.
        Assert.Equal(ys[low], water.GetComponent<MeshFilter>().sharedMesh.vertices[low * 2 + 1].y);
        Assert.True(Logged("play splash"));
        Assert.Contains(water.transform.Cast<Transform>(), t => t.GetComponent<ParticleSystem>() != null && t.GetComponent<ParticleSystem>().isPlaying);

        // Buoyancy of twice its weight when under, drag: it comes to rest half in, at the top.
        Engine.Run(6);
        Assert.InRange(ball.transform.position.y, -0.1f, 0.1f);
        Assert.InRange(ball.rigidbody2D.velocity.magnitude, 0, 0.1f);

        // Near an end the surface is eased toward rest, not pinned: node 3 keeps half its dip.
        water.Splash(-3.5f, new Vector2(0, -20));
        Engine.Step();
        Assert.True(water._NodeYs[3] < 1.9f);
    }

    [Fact]
    public void J27_Water_EachShapeShapesItsBedAndSurfaceAndARebuildKeepsOneSetOfTriggers()
    {
        // Per shape: bed at the left end, the centre and the right end; surface at the left end and the centre.
        float[][] expected =
        {
            new[] { -2f, -2f, -2f, 2f, 2f },      // Rectangle
            new[] { 2f, -2f, 2f, 2f, 2f },        // BottomEllipse
            new[] { -2f, -1.464f, 2f, 2f, 2f },   // RightHalfBottomEllipse
            new[] { 2f, -1.464f, -2f, 2f, 2f },   // LeftHalfBottomEllipse
            new[] { -2f, -2f, -2f, -2f, 2f },     // TopEllipse
        };
        Water water = MakeWater(Water.Shape.Rectangle, 20);
        for (int s = 0; s < 5; s++)
        {
            // The int is cast to the enum, so row s of expected must follow the declaration order
            // of Water.Shape.
            water._Shape = (Water.Shape)s;
            // Rebuilding on the same object each pass also checks that old triggers are removed
            // and not added to, since the count must stay 20.
            water.CreateWater();
            float[] e = expected[s];
            Assert.Equal(e[0], water._Bottoms[0], 2);
            Assert.Equal(e[1], water._Bottoms[10], 2);
            Assert.Equal(e[2], water._Bottoms[20], 2);
            Assert.Equal(e[3], water._Tops[0], 2);
            Assert.Equal(e[4], water._Tops[10], 2);
            // Vertex 20 is the bottom vertex of node 10, which must match the bed at the centre.
            Assert.Equal(e[1], water.GetComponent<MeshFilter>().sharedMesh.vertices[20].y, 2);
            Assert.Equal(20, Triggers(water).Length);
        }
        // After the loop the shape is TopEllipse, the last row; its collider has one point per
        // node, 21 in all.
        Vector2[] points = water.GetComponent<PolygonCollider2D>().points;
        Assert.Equal(21, points.Length);
        Assert.Equal(2f, points[10].y, 2);
        // The TopEllipse surface keeps its arch while the waves run.
        Engine.Run(1);
        // Heights are rounded to one decimal so small wave motion does not fail the check of the
        // arch: ends at -2, centre at 2.
        Assert.Equal(new[] { -2f, 2f, -2f }, new[] { 0, 10, 20 }.Select(i => (float)Math.Round(water._NodeYs[i], 1)));
        // A water of fewer nodes than the eased ends runs too.
        Water small = MakeWater(Water.Shape.Rectangle, 3);
        Engine.Step();
        Assert.Equal(2f, small._NodeYs[1]);
    }

    [Fact]
    public void J27_Water_IdleWavesNeedTenNodesAWave()
    {
        // Two idle waves on 20 edges give ten per wave; on 15 edges only 7.5, below the ten the
        // test name asks for.
        Action<Water> waves = w => { w._IdleWaveNum = 2; w._IdleWaveForce = 0.05f; w._IdleWavesSpeed = 5; };
        Water calm = MakeWater(Water.Shape.Rectangle, 15, waves);
        Water wavy = MakeWater(Water.Shape.Rectangle, 20, waves);
        Assert.All(calm._NodeYs, y => Assert.Equal(2f, y));
        Assert.Contains(wavy._NodeYs, y => Math.Abs(y - 2) > 0.01f);
        // The array is cloned because the water updates _NodeYs in place, so a kept reference
        // would always equal itself.
        float[] before = (float[])wavy._NodeYs.Clone();
        Engine.Run(1);
        Assert.All(calm._NodeYs, y => Assert.Equal(2f, y));
        Assert.NotEqual(before, wavy._NodeYs);
    }

    [Fact]
    public void J27_Water_SimulatesOnlyTheNodesNearTheCameraAndAnAnimationWaterIgnoresSplashes()
    {
        // Width 20 with 40 edges keeps 0.5 spacing from x -10, so node 10 sits at x -5, outside
        // the ten active nodes round x 0.
        Water water = MakeWater(Water.Shape.Rectangle, 40, w => { w._Size = new Vector2(20, 4); w._MaxActiveNodes = 10; });
        Water show = MakeWater(Water.Shape.Rectangle, 20, w => w._Type = Water.Type.Animation);
        // An Animation water builds no triggers at all.
        Assert.Empty(Triggers(show));
        Engine.Step();

        // Node 10 at x -5 lies outside the ten nodes round the camera at x 0, so it waits.
        water.Splash(-5, new Vector2(0, -20));
        show.Splash(0, new Vector2(0, -20));
        Engine.Step();
        Assert.Equal(2f, water._NodeYs[10]);
        Assert.All(show._NodeYs, y => Assert.Equal(2f, y));
        // Moving the camera to x -5 brings node 10 into the active window, and the splash that
        // waited then shows as a dip below 1.5.
        Camera.transform.position = new Vector3(-5, 0, -10);
        Engine.Step();
        Assert.True(water._NodeYs[10] < 1.5f);
    }

    [Fact]
    public void J27_FloatingObject_FloatsByItsDensityAndFixRotationRightsIt()
    {
        Water water = MakeWater(Water.Shape.Rectangle, 20, w => w._Drag = 2);
        Engine.Step();
        // All four start at y -1, inside the water whose top is at 0 and bed at -4; they differ
        // only in density, rotation locking and start tilt.
        GameObject light = Floater(new Vector3(-4, -1, 0), 0.5f);
        GameObject heavy = Floater(new Vector3(-2, -1, 0), 2);
        GameObject righted = Floater(new Vector3(0, -1, 0), 0.5f, true);
        GameObject tilted = Floater(new Vector3(2, -1, 0), 0.5f);
        righted.transform.rotation = Quaternion.Euler(0, 0, 30);
        tilted.transform.rotation = Quaternion.Euler(0, 0, 30);
        foreach (GameObject f in new[] { light, heavy, righted, tilted }) Touch(f, water, Contact.Enter);
        Engine.Run(4);
        // Density 2 is heavier than the water, so the heavy body sinks below the bed at y -4.
        Assert.True(heavy.transform.position.y < -4);
        Assert.InRange(Tilt(righted), -1, 1);
        // Without FixRotation the tilt of 30 degrees is expected to stay as set.
        Assert.Equal(30, tilted.transform.eulerAngles.z, 1);

        // Out of the water, a light body falls.
        Touch(light, water, Contact.Exit);
        Engine.Run(1);
        Assert.True(light.transform.position.y < -3);
    }

    [Fact]
    public void J27_InitWaterProp_LaunchesThreeWavesOfItemsForTheLoadCar()
    {
        GameObject car = Body("LoadCar", "LoadCar", Vector3.zero);
        // The LoadCar is disabled in setup, before it wakes, so it only serves as the car that the
        // items are given.
        LoadCar loadCar = Add<LoadCar>(car, c => c.enabled = false);
        // Each item is a tagged body with PropPutUp built under the inactive Prefabs, so the
        // templates never act in the scene themselves.
        Func<string, int, GameObject[]> items = (name, n) => Enumerable.Range(0, n).Select(i =>
        {
            GameObject g = Body(name, "Prop", Vector3.zero, parent: Prefabs);
            g.AddComponent<PropPutUp>();
            return g;
        }).ToArray();
        GameObject root = Obj("Items", new Vector3(0, -1, 0));
        Add<InitWaterProp>(root, p => { p._Items01 = items("A", 3); p._Items02 = items("B", 2); p._Items03 = items("C", 3); });
        Engine.Step(2);

        Transform[] first = root.transform.Cast<Transform>().ToArray();
        // The first wave is expected to be the three A items, placed at local x -5, 0 and 5 under
        // the root.
        Assert.Equal(new[] { -5f, 0f, 5f }, first.Select(t => t.localPosition.x));
        Assert.All(first, t =>
        {
            Assert.Equal("A(Clone)", t.name);
            Assert.True(t.rigidbody2D.velocity.y > 10);
            // Colliders start off while the items rise and are expected back on after a second.
            Assert.False(t.collider2D.enabled);
            Assert.Same(loadCar, t.GetComponent<PropPutUp>()._LoadCar);
        });
        Engine.Run(1);
        Assert.All(first, t => Assert.True(t.collider2D.enabled));

        // Two taken away leave one: the next wave comes; after the third, none.
        string[] waves = { "B(Clone)", "C(Clone)", null };
        int[] counts = { 3, 4, 0 };
        for (int w = 0; w < 3; w++)
        {
            Transform[] left = root.transform.Cast<Transform>().ToArray();
            // Waves 0 and 1 each destroy two children, leaving one; wave 2 destroys all that
            // remain.
            for (int i = 0; i < (w < 2 ? 2 : left.Length); i++) UnityEngine.Object.Destroy(left[i].gameObject);
            // Two steps let Destroy take effect before the next wave is counted: 1 + 2 B gives 3,
            // 1 + 3 C gives 4, and nothing follows the third wave.
            Engine.Step(2);
            Assert.Equal(counts[w], root.transform.childCount);
            if (waves[w] != null) Assert.Contains(root.transform.Cast<Transform>(), t => t.name == waves[w]);
        }
    }

    [Fact]
    public void J27_BuoyEvent_BobsWhileVisible()
    {
        GameObject buoy = Obj("Buoy", new Vector3(3, 1, 0));
        buoy.AddComponent<SpriteRenderer>();
        Add<BuoyEvent>(buoy);
        Engine.SetVisible(buoy, true);
        // At about whole cycles the buoy is back at y 1; a second later it is expected at its low
        // point, 0.8.
        Engine.Run(2.02f);
        Assert.Equal(1f, buoy.transform.position.y, 3);
        Engine.Run(1);
        Assert.Equal(0.8f, buoy.transform.position.y, 2);
        Engine.Run(0.98f);
        Engine.SetVisible(buoy, false);
        // While hidden it is expected to rest at y 1, then resume bobbing once visible again.
        Engine.Run(2);
        Assert.Equal(1f, buoy.transform.position.y, 2);
        Engine.SetVisible(buoy, true);
        Engine.Run(1.04f);
        Assert.Equal(0.8f, buoy.transform.position.y, 2);
    }

    // ---- J28 ----

    static CrabEvent MakeCrab(out GameObject crab)
    {
        GameObject cave = Obj("Cave", new Vector3(10, 0, 0));
        cave.AddComponent<BoxCollider2D>().isTrigger = true;
        // The local copy exists because an out parameter cannot be used inside a lambda, and the
        // setup below needs the crab.
        GameObject c = crab = Obj("Crab", new Vector3(10, -0.2f, 0), cave);
        crab.AddComponent<Animator>();
        crab.AddComponent<SpriteRenderer>();
        Engine.SetVisible(crab, true);
        // The crab is a child of the cave at local y -0.2, its rest place, and _Crab is set before
        // CrabEvent wakes.
        return Add<CrabEvent>(cave, e => e._Crab = c);
    }

    [Fact]
    public void J28_Crab_LeavesItsCaveForTheLoadCarWalksAndGoesBackWhenTapped()
    {
        CrabEvent cave = MakeCrab(out GameObject crab);
        Animator ani = crab.GetComponent<Animator>();
        Engine.Step();
        GameObject car = Body("LoadCar", "LoadCar", new Vector3(5, 0, 0));
        Engine.Touch(car, cave.gameObject, Contact.Enter);
        Assert.True(Logged("play mouse_up"));
        Assert.Equal("Crab_Walk", ani.Played.Last());
        Engine.Run(0.2f);
        // After 0.2 seconds the crab is expected to have risen to local y 0.5 out of the cave.
        Assert.Equal(0.5f, crab.transform.localPosition.y, 3);
        Engine.Run(0.5f);
        Assert.True(crab.transform.localPosition.x > 0.5f);
        // The accent loop is expected to play while the crab walks and to stop when it stands.
        Assert.True(App.MgrAudio.IsPlaying("cartoon_accent_loop"));

        // It stands at a point 2 to 7 from the cave, then walks on; a tap near the cave sends it home.
        Assert.True(Engine.StepUntil(() => cave._CrabState == CrabEvent.CrabState.StandIdle && crab.transform.localPosition.x < 3.6f));
        Assert.False(App.MgrAudio.IsPlaying("cartoon_accent_loop"));
        Engine.Tap(crab);
        Assert.True(Logged("play item_click_3"));
        Assert.Equal(CrabEvent.CrabState.Back, cave._CrabState);
        Engine.Run(4);
        Assert.Equal(CrabEvent.CrabState.DownIdle, cave._CrabState);
        Assert.Equal(new Vector3(0, -0.2f, 0), crab.transform.localPosition);
        // The return plays mouse_down exactly once.
        Assert.Single(Engine.Log, e => e == "play mouse_down");
    }

    [Fact]
    public void J28_Crab_GoesBackSilentlyOffScreenAndComesOutOnlyOnceACar()
    {
        CrabEvent cave = MakeCrab(out GameObject crab);
        Engine.Step();
        GameObject car = Body("LoadCar", "LoadCar", new Vector3(5, 0, 0));
        GameObject other = Body("Truck", "Truck", new Vector3(5, 0, 0));
        // Only a body tagged LoadCar brings the crab out; a Truck leaves it in DownIdle.
        Engine.Touch(other, cave.gameObject, Contact.Enter);
        Assert.Equal(CrabEvent.CrabState.DownIdle, cave._CrabState);
        Engine.Touch(car, cave.gameObject, Contact.Enter);
        Engine.Run(1);
        // A second touch while the crab is out must not replay mouse_up.
        Engine.Touch(car, cave.gameObject, Contact.Enter);
        Assert.Single(Engine.Log, e => e == "play mouse_up");

        Engine.SetVisible(crab, false);
        // Going off screen sends it Back at once, and it is expected to be home within a second
        // with neither the down sound nor the loop.
        Assert.Equal(CrabEvent.CrabState.Back, cave._CrabState);
        Engine.Run(1);
        Assert.Equal(CrabEvent.CrabState.DownIdle, cave._CrabState);
        Assert.False(Logged("play mouse_down"));
        Assert.False(App.MgrAudio.IsPlaying("cartoon_accent_loop"));
        Engine.Touch(car, cave.gameObject, Contact.Enter);
        // Back in DownIdle, the next car touch brings it out again, the second mouse_up in the
        // log.
        Assert.Equal(2, Engine.Log.Count(e => e == "play mouse_up"));
    }

    [Fact]
    public void J28_Ducks_SwimTurnAtTheEndsAndQuackWhenTapped()
    {
        GameObject group = Obj("Ducks", new Vector3(-19.5f, 0, 0));
        GameObject duck = Obj("Duck", new Vector3(-19.5f, 0, 0), group);
        duck.AddComponent<OnClickDack>();
        // The ducks list is set before DackEvent wakes; the group starts at x -19.5, where it is
        // expected to turn.
        Add<DackEvent>(group, d => d._Dacks = new[] { duck });
        Engine.Run(0.6f);
        // A negative x scale means the group has turned to swim the other way.
        Assert.Equal(-1, group.transform.localScale.x);
        Engine.Run(2);
        Assert.Equal(-17.9f, group.transform.position.x, 2);

        Engine.Tap(duck);
        // A tap plays one of three quack sounds, so any of them passes.
        Assert.Contains(Engine.Log, e => e == "play duck_1" || e == "play duck_2" || e == "play duck_3");
    }

    [Fact]
    public void J28_Scenery_CloudsDriftAndWrapWhileVisibleBackgroundTurnsRangeShowsItsTarget()
    {
        GameObject cloud = Obj("Cloud", new Vector3(8, 3, 0));
        cloud.AddComponent<SpriteRenderer>();
        Add<CloudEvent>(cloud, c => { c._InitPosX = -10; c._TargetPosX = 10; c._MinSpeed = 4; c._MaxSpeed = 4; });
        GameObject bg = Obj("BG");
        bg.AddComponent<MoveBG>();
        GameObject target = Obj("Island", new Vector3(30, 0, 0));
        GameObject range = Obj("Range", new Vector3(30, 0, 0), target);
        range.AddComponent<SpriteRenderer>();
        range.AddComponent<VisibleRange>();
        Engine.Step();
        // The target stays inactive until its range is seen on screen.
        Assert.False(target.activeSelf);
        // VisibleRange writes a state into the range's own name; the test checks the hidden and
        // visible forms.
        Assert.Equal("( -  - )   Range", range.name);

        Engine.Run(0.5f);
        // Hidden, the cloud must not move.
        Assert.Equal(8f, cloud.transform.position.x, 3);
        Engine.SetVisible(cloud, true);
        Engine.Run(0.6f);
        // At speed 4 the cloud passes its target x 10 and is expected to wrap back near its start
        // x -10.
        Assert.Equal(-9.68f, cloud.transform.position.x, 2);
        Assert.Equal(2.5f * 1.12f, bg.transform.eulerAngles.z, 2);

        Engine.SetVisible(range, true);
        Assert.True(target.activeSelf);
        Assert.Equal("( 0 0 )   Range", range.name);
        Engine.SetVisible(range, false);
        Assert.False(target.activeSelf);
    }

    [Fact]
    public void J28_Mascot_EntersBreathesAndPlaysRandomIdlesWithVoices()
    {
        // Each row gives an idle animation name first, then the voices that may be played with it;
        // a row of one plays none.
        string[][] idles =
        {
            new[] { "huanhu2", "m_aha_1", "m_aha_3" }, new[] { "huxikan1", "en_2", "en_3" }, new[] { "huxikan2", "en_2", "en_3" },
            new[] { "huxizayan" }, new[] { "sikao", "er_1", "er_2" }, new[] { "xiao", "m_aha_2", "m_aha_3" }, new[] { "zhipai" },
        };
        GameObject go = Obj("Mascot");
        SkeletonAnimation ani = go.AddComponent<SkeletonAnimation>();
        go.AddComponent<PlayerRandomAnimation>();
        Engine.Step();
        // The mascot is expected to start with its entrance animation, a jump sound and a looping
        // track.
        Assert.Equal("chuxian", ani.AnimationName);
        Assert.True(Logged("play jump"));
        Assert.True(App.MgrAudio.IsPlaying("playtime_loop_5"));
        Assert.True(Engine.StepUntil(() => ani.AnimationName == "huxi"));
        for (int i = 0; i < 3; i++)
        {
            // Log entries are counted before each idle so that only the voices of that idle are
            // checked.
            int logged = Engine.Log.Count;
            Assert.True(Engine.StepUntil(() => ani.AnimationName != "huxi"));
            string[] idle = idles.Single(a => a[0] == ani.AnimationName);
            string[] voices = Engine.Log.Skip(logged).ToArray();
            if (idle.Length == 1) Assert.Empty(voices);
            else Assert.Contains(Assert.Single(voices).Substring(5), idle.Skip(1));
            Assert.True(Engine.StepUntil(() => ani.AnimationName == "huxi"));
        }
    }
}
