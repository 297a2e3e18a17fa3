/*
 * Drives the borehole and drill car controls through scripted presses, contacts and timed steps,
 * then checks positions, animations, particles, sounds and spawned clones. Each test first builds
 * its scene with Borehole or Car. Both call Scenery and fill the control's fields through the
 * small builders below, setting Ground, Button, Drill, Prop, Top, Bit, B and C for the tests and
 * for Depth, BX and X to read. Contacts are raised by hand with Engine.Touch, so a zone that is
 * meant to stay entered must be reported again on every step, which Stay does. Speeds are checked
 * as distance over elapsed time, for example 2.5 units in 0.5 s for 5 units per second.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J21 to J24: the borehole (drill, antiques) and the drill car (soil, rock, gems).</summary>
public class Drilling : Scene
{
	/// <summary>
	/// Touch points passed to Engine.Press and Release; the tests expect Right to steer the car or
	/// borehole toward +x and Left toward -x.
	/// </summary>
	static readonly Vector2 Right = new Vector2(1000, 384), Left = new Vector2(24, 384);
	/// <summary>
	/// Any one of these counts as a cheer when a prop or gem is taken.
	/// </summary>
	static readonly string[] Happy = { "Player_Happy02", "Player_aou", "Player_Happy" };
	GameObject Ground, Button, Drill, Prop, Top, Bit;
	BoreholeControl B;
	DrillCarControl C;

	/// <summary>
	/// Builds a tagged object with a box collider, a trigger by default; only Ground and the car
	/// bodies pass false to get solid colliders.
	/// </summary>
	static GameObject Col(string name, string tag, Vector3 at, GameObject parent = null, bool trigger = true)
	{
		GameObject go = Obj(name, at, parent);
		go.tag = tag;
		go.AddComponent<BoxCollider2D>().isTrigger = trigger;
		return go;
	}

	static GameObject Sprite(string name, Vector3 at, GameObject parent) { GameObject go = Obj(name, at, parent); go.AddComponent<SpriteRenderer>(); return go; }
	/// <summary>
	/// Templates live under Prefabs, so copies made from them are named like "Road(Clone)", which
	/// is what Count looks for.
	/// </summary>
	GameObject Prefab(string name) { return Sprite(name, Vector3.zero, Prefabs); }
	static Animator Ani(GameObject parent) { return Sprite("Player", parent.transform.position, parent).AddComponent<Animator>(); }

	static ParticleSystem Ps(GameObject parent) { return Obj("PS", Vector3.zero, parent).AddComponent<ParticleSystem>(); }
	/// <summary>
	/// Single throws if no AudioSource, or more than one, has a clip with this name, so each
	/// looping clip checked must exist exactly once.
	/// </summary>
	static float Volume(string name) { return Object.FindObjectsOfType<AudioSource>().Single(a => a.clip.name == name).volume; }
	/// <summary>
	/// Counts only active objects with this exact name, so destroyed or deactivated clones drop out
	/// of the count.
	/// </summary>
	static int Count(string name) { return Object.FindObjectsOfType<Transform>().Count(t => t.name == name); }
	/// <summary>
	/// Presses and releases at the same point, with the given time run in between.
	/// </summary>
	static void Hold(GameObject over, Vector2 at, float seconds) { Engine.Press(over, at); Engine.Run(seconds); Engine.Release(over, at); }

	void Scenery()
	{
		// Solid ground five units down.
		Ground = Col("Ground", "Untagged", new Vector3(0, -5, 0), null, false);
		(Button = Obj("Button")).tag = "Button";
	}

	// The borehole: a base tagged DrillCar, a body, the drill (tagged Bit) with its splash trigger.
	void Borehole()
	{
		Scenery();
		GameObject root = Obj("Borehole"), down = Col("Down", "DrillCar", Vector3.zero, root, false);
		GameObject body = Obj("Body", new Vector3(0, 2, 0), down);
		// Zero gravity keeps the body from falling on its own, so the drill's height is set only
		// by the control.
		body.AddComponent<Rigidbody2D>().gravityScale = 0;
		Drill = Col("Drill", "Bit", new Vector3(0, 3, 0), body);
		Drill.AddComponent<Animator>();
		Prop = Obj("Prop", new Vector3(0, 6, 0), body);
		B = Add<BoreholeControl>(root, b =>
		{
			// Five springs stacked downward from y 2 in 0.2 steps: 2, 1.8, 1.6, 1.4, 1.2.
			b._Springs = Enumerable.Range(0, 5).Select(i => Obj("Spring", new Vector3(0, 2 - i * 0.2f, 0), body)).ToArray();
			b._BoreholeDown = down; b._BoreholeBody = body; b._Drill = Drill; b._Prop = Prop; b._DownButton = Button;
			b._RoadBit = Obj("RoadBit", Vector3.zero, Drill);
			b._FirstRoad = Prefab("FirstRoad"); b._Road = Prefab("Road"); b._Splashed = Prefab("Splashed");
			b._Rod = Obj("Rod", new Vector3(0, 3, 0), body);
			b._PS = Ps(Drill); b._FirePS = Ps(Drill);
			b._SplashedTrigger = Col("Splash", "Untagged", new Vector3(0, 2, 0), Drill);
			b._PlayerAni = Ani(body);
			b._RoadParent = Obj("Roads").transform;
		});
		// One step is run before any test input.
		Engine.Step();
	}

	/// <summary>
	/// Grows as the drill's local y falls below 1: local y -1 gives depth 2, and local y 1 gives
	/// depth 0, the resting height the tests expect.
	/// </summary>
	float Depth { get { return 1 - Drill.transform.localPosition.y; } }
	float BX { get { return B._BoreholeDown.transform.position.x; } }

	[Fact]
	public void J21_Borehole_DrivesDrillsLaysTunnelStopsAtTheFloorAndLifts()
	{
		Borehole();
		Engine.Press(Ground, Right);
		Engine.Run(0.5f);
		Assert.Equal("Player_Driving", B._PlayerAni.Played.Last());
		Engine.Release(Ground, Right);
		Engine.Step();
		// Half a second of driving moves the base 2.5 units, i.e. 5 units per second.
		Assert.Equal(2.5f, BX, 1);

		Engine.Press(Button, Right);
		Engine.Run(0.5f);
		// Half a second with the button held gives depth 2, a descent of 4 units per second, with
		// the rod scaled to 1.5.
		Assert.Equal(2f, Depth, 2);
		Assert.Equal(1.5f, B._Rod.transform.localScale.y, 2);
		Engine.Touch(Drill, Col("Top", "TopTrigger", Vector3.zero), Contact.Enter);
		Engine.Touch(B._SplashedTrigger, Col("Soil", "Untagged", Vector3.zero), Contact.Enter);
		// The product is 1 only when exactly one splash and exactly one road piece exist right
		// after the contact.
		Assert.Equal(1, Count("Splashed(Clone)") * Count("Road(Clone)"));
		Engine.Run(0.5f);
		Assert.True(B._PS.enableEmission);
		Assert.InRange(Count("Road(Clone)"), 3, 5);

		Engine.Touch(Drill, Col("Floor", "Floor", Vector3.zero), Contact.Enter);
		Engine.Run(0.2f);
		// Hitting the floor drives depth on to 4 within 0.2 s, starting sparks and the rock loop.
		Assert.Equal(4f, Depth, 2);
		Assert.True(B._FirePS.enableEmission);
		Assert.True(App.MgrAudio.IsPlaying("digger_loop_rock"));

		Engine.Release(Button, Right);
		Engine.Run(0.3f);
		// The drill rises at 8 units per second: 4 - 0.3 × 8 = 1.6 after 0.3 s, and the landing
		// sound must not have played yet.
		Assert.Equal(4f - 0.3f * 8, Depth, 1);
		Assert.False(Logged("play car_falldown_hit"));
		Engine.Run(0.2f);
		// After 0.5 s in total, 0.5 × 8 = 4, so the drill is back at depth 0, the landing sound is
		// logged and the body is pushed upward.
		Assert.Equal(0f, Depth, 3);
		Assert.True(Logged("play car_falldown_hit"));
		Assert.True(B._BoreholeBody.rigidbody2D.velocity.y > 0);
	}

	/// <summary>
	/// Runs one second, then checks the camera's z and the button's scale, where scale 0 means
	/// hidden and 1 means shown.
	/// </summary>
	void CameraAndButton(float z, float scale)
	{
		Engine.Run(1f);
		Assert.Equal(z, Camera.transform.position.z, 3);
		Assert.Equal(Vector3.one * scale, Button.transform.localScale);
	}

	[Fact]
	public void J21_Borehole_FinishAreaHidesTheButtonAndPullsTheCameraBack()
	{
		Borehole();
		// At x 53.5 the base is in the area where the camera pulls back and the button hides, even
		// with no finish trigger present.
		B._BoreholeDown.transform.localPosition = new Vector3(53.5f, 0, 0);
		Camera.transform.position = new Vector3(53.5f, 0, -10);
		Hold(Ground, Right, 0.2f);
		CameraAndButton(-14, 0);
		Assert.True(Logged("play menu_down"));
		Hold(Button, Right, 0.2f);
		// The hidden button must not start drilling.
		Assert.Equal(0f, Depth, 3);
		Hold(Ground, Left, 0.6f);
		CameraAndButton(-10, 1);
		Assert.True(Logged("play menu_up"));

		GameObject finish = Col("Finish", "Untagged", Vector3.zero);
		Add<FinishTriggerEvent>(finish, f => f._Button = Button);
		Engine.Touch(B._BoreholeDown, finish, Contact.Enter);
		CameraAndButton(-14, 0);
		// Inside the finish trigger drilling is also switched off; leaving it turns drilling back
		// on.
		Assert.False(B._isDrill);
		Engine.Touch(B._BoreholeDown, finish, Contact.Exit);
		CameraAndButton(-10, 1);
		Assert.True(B._isDrill);
	}

	[Fact]
	public void J21_Borehole_PutPropKeepsTwoPropsAndCheersThenIdles()
	{
		Borehole();
		GameObject[] props = Enumerable.Range(0, 3).Select(i => Obj("Gem", Prop.transform.position, Prop)).ToArray();
		B.PutProp(props[0]);
		Assert.Contains(B._PlayerAni.Played.Last(), Happy);
		Engine.Run(0.6f);
		B.PutProp(props[1]);
		Engine.Run(0.6f);
		// After two props the older one sits at local y -2 and the newer at -1.
		Assert.Equal(-2f, props[0].transform.localPosition.y, 3);
		Assert.Equal(-1f, props[1].transform.localPosition.y, 3);
		B.PutProp(props[2]);
		Engine.Step();
		// The third prop removes the oldest, so at most two stay in the holder; a destroyed object
		// compares as false.
		Assert.False(props[0]);
		Assert.True(props[1]);
		Engine.Run(1f);
		Assert.Equal("Player_Idle", B._PlayerAni.Played.Last());
	}

	[Fact]
	public void J21_Borehole_LockLeftRestStateLiftsFromDrillingAndStopsDriving()
	{
		Borehole();
		Engine.Press(Button, Right);
		Engine.Run(0.26f);
		// Locking 0.26 s into drilling lifts the drill to depth 0 within 0.2 s.
		B.LockLeftRestState();
		Engine.Run(0.2f);
		Assert.Equal(0f, Depth, 3);
		Engine.Release(Button, Right);
		// The stop sound must be logged exactly once, even after the button is released later.
		Assert.Single(Engine.Log, e => e == "play digger_over");

		Engine.Press(Ground, Right);
		Engine.Run(0.52f);
		Assert.Equal(1f, Volume("engine_loop_high"), 3);
		B.LockLeftRestState();
		float x = BX;
		Engine.Run(0.52f);
		// Once locked, the base no longer moves although the finger stays down, the driver idles,
		// and the engine loop falls back from 1 to 0.5.
		Assert.Equal(x, BX);
		Assert.Equal("Player_Idle", B._PlayerAni.Played.Last());
		Assert.Equal(0.5f, Volume("engine_loop_high"), 3);
	}

	[Fact]
	public void J21_Borehole_TouchRulesLeftLimitAndIdleMoods()
	{
		Borehole();
		GameObject ui = Obj("Menu");
		ui.tag = "UI";
		// Presses on an object tagged UI must not move the base.
		Hold(ui, Right, 0.2f);
		Assert.Equal(0f, BX);

		Engine.Press(Ground, Left);
		Engine.Run(0.2f);
		Engine.Touch(B._BoreholeDown, Col("Limit", "LeftLimit", Vector3.zero, null, false), Contact.Enter);
		Engine.Run(0.2f);
		Engine.Release(Ground, Left);
		// 0.2 s at 5 units per second gives -1; the left limit then holds the base there for the
		// second 0.2 s.
		Assert.Equal(-1f, BX, 3);

		string[] moods = { "Player_Sneezing", "Player_Yawning", "Player_BlinkEye", "Player_Happy02", "Player_aou" };
		// Over 8.1 s of idling at least one mood animation must play.
		Engine.Run(8.1f);
		Assert.Contains(B._PlayerAni.Played, moods.Contains);
		// Under system control the moods stop and ground presses no longer move the base.
		B._ControlMode = BoreholeControl.ControlMode.SystemControl;
		B._PlayerAni.Played.Clear();
		Engine.Press(Ground, Right);
		Engine.Run(8.1f);
		Assert.DoesNotContain(B._PlayerAni.Played, moods.Contains);
		Assert.Equal(-1f, BX, 3);
	}

	[Fact]
	public void J21_DestoryRoad_RemovesPiecesOutOfViewBelowTheDrill()
	{
		Borehole();
		GameObject[] pieces = { Sprite("Below", new Vector3(0, -5, 0), null), Sprite("Above", new Vector3(0, 10, 0), null) };
		foreach (GameObject piece in pieces) Add<DestoryRoad>(piece, d => d._Drill = Drill.transform);
		Engine.Step();
		// Each piece becomes visible and then invisible; only the one below the drill is removed,
		// and the one above stays.
		foreach (GameObject piece in pieces) { Engine.SetVisible(piece, true); Engine.SetVisible(piece, false); }
		Engine.Step();
		Assert.False(pieces[0]);
		Assert.True(pieces[1]);
	}

	// An antique or gem slot: star (animator, sprite), trigger, visibility marker, one item prefab.
	T Slot<T>(Vector3 at, out GameObject visible, System.Action<T, GameObject, GameObject[]> setup) where T : Component
	{
		// An out parameter cannot be captured by a lambda, so the marker is also kept in the local
		// v for the setup callback.
		GameObject slot = Col("Slot", "Untagged", at), v = visible = Sprite("Visible", at, slot), item = Prefab("Item");
		slot.AddComponent<SpriteRenderer>();
		slot.AddComponent<Animator>();
		return Add<T>(slot, t => setup(t, v, new[] { item }));
	}

	[Fact]
	public void J22_Antique_TheBitTakesItOnceItRisesArcsIntoTheHolderAndANewOneComes()
	{
		Borehole();
		GameObject visible;
		InitAntique slot = Slot<InitAntique>(new Vector3(3, -6, 0), out visible, (a, v, items) => { a._Visible = v; a._BoreholeControl = B; a._Antiques = items; });
		Engine.Step();
		Transform antique = slot.transform.Find("Item(Clone)");
		// The second enter must not take the antique again; only one pickup sound is allowed.
		Engine.Touch(Drill, slot.gameObject, Contact.Enter);
		Engine.Touch(Drill, slot.gameObject, Contact.Enter);
		Assert.Single(Engine.Log, e => e == "play gem_incar");
		Engine.Run(0.1f);
		// After 0.1 s the antique is already 2 units above the slot's y of -6.
		Assert.Equal(-4f, antique.position.y, 3);
		Engine.Run(1.5f);
		Assert.Same(Prop.transform, antique.parent);
		Assert.Contains(B._PlayerAni.Played.Last(), Happy);

		Engine.Press(Button, Right);
		Engine.Run(2.6f);
		Engine.SetVisible(visible, true);
		// While drilling goes on, showing the slot gives no new antique.
		Assert.Null(slot.transform.Find("Item(Clone)"));
		Engine.Release(Button, Right);
		Engine.Run(1.5f);
		Engine.SetVisible(visible, false);
		Engine.SetVisible(visible, true);
		// After the drill has risen, hiding the slot and showing it again creates a new antique.
		Assert.NotNull(slot.transform.Find("Item(Clone)"));
	}

	// The drill car tagged DrillCar: top trigger, bit, driver, holder; not started yet.
	void Car()
	{
		Scenery();
		GameObject car = Col("DrillCar", "DrillCar", Vector3.zero, null, false);
		car.AddComponent<Rigidbody2D>();
		Top = Col("Top", "TopTrigger", new Vector3(1, 0, 0), car);
		Bit = Col("Bit", "Bit", new Vector3(1.5f, 0, 0), car);
		Prop = Obj("Prop", new Vector3(0, 1, 0), car);
		C = Add<DrillCarControl>(car, c =>
		{
			c._Road = Prefab("Road"); c._Collapse = Prefab("Collapse"); c._RoadBit = Prefab("RoadBit");
			c._LocalRoad = Obj("LocalRoad", Vector3.zero, car);
			c._LocalRoadBit = Obj("LocalRoadBit", Vector3.zero, car);
			c._SplashedPar01 = Ps(car); c._SplashedPar02 = Ps(car);
			c._SplashedPar01.enableEmission = c._SplashedPar02.enableEmission = false;
			// The road bit's transform is the top trigger, and the drill animator sits on the bit.
			c._Prop = Prop; c._RoadBitTr = Top.transform; c._DrillAnis = Bit.AddComponent<Animator>(); c._PlayerAni = Ani(car);
			c._Smoke = Obj("Smoke", Vector3.zero, car); c._Wheels = new[] { Obj("Wheel", Vector3.zero, car) };
			c._RoadParent = Obj("Roads").transform;
		});
	}

	GameObject Zone<T>() where T : Component
	{
		GameObject zone = Col(typeof(T).Name, "Untagged", Vector3.zero);
		// Sets the public field _DrillCarControl by reflection; GetField returns null, and
		// SetValue then throws, for a type without that field.
		Add<T>(zone, z => typeof(T).GetField("_DrillCarControl").SetValue(z, C));
		return zone;
	}

	// Steps while the colliders stay inside the zone, reported each step.
	static void Stay(GameObject zone, float seconds, params GameObject[] inside)
	{
		// The step count is rounded from seconds over the fixed step; with a 0.02 s step, 0.02 s
		// is one step and 1 s is 50 steps.
		for (int i = 0; i < Mathf.RoundToInt(seconds / Time.fixedDeltaTime); i++)
		{
			foreach (GameObject go in inside) Engine.Touch(go, zone, Contact.Stay);
			Engine.Step();
		}
	}

	float X { get { return C.transform.position.x; } }

	[Fact]
	public void J23_DrillCar_DigsThroughSoilLeavingTunnelsThatCollapseAndPopsOut()
	{
		Car();
		GameObject soil = Zone<DropEvent>();
		// One step inside the soil with the finger up, so the car is in soil before driving
		// starts.
		Stay(soil, 0.02f, C.gameObject);
		Engine.Press(Ground, Right);
		Stay(soil, 1f, C.gameObject, Top);
		// About 4 units in one second of digging, with no sinking while in soil.
		Assert.Equal(4f, X, 1);
		Assert.Equal(0f, C.transform.position.y, 3);
		Assert.True(C._LocalRoad.activeSelf && C._SplashedPar01.enableEmission);
		Assert.True(App.MgrAudio.IsPlaying("digger_loop"));
		Assert.InRange(Count("Road(Clone)"), 3, 4);
		Assert.Equal(0, Count("Collapse(Clone)"));
		Stay(soil, 2f, C.gameObject, Top);
		// After two more seconds older tunnel pieces have begun to collapse while new road pieces
		// keep being laid.
		Assert.InRange(Count("Collapse(Clone)"), 1, 2);
		Assert.InRange(Count("Road(Clone)"), 9, 10);

		int roads = Count("Road(Clone)");
		Engine.Touch(C.gameObject, soil, Contact.Exit);
		Engine.Touch(Top, soil, Contact.Exit);
		// Leaving the soil lays exactly one more road piece, hides the local tunnel and plays the
		// "aou" cheer.
		Assert.Equal(roads + 1, Count("Road(Clone)"));
		Assert.False(C._LocalRoad.activeSelf);
		Assert.Equal("Player_aou", C._PlayerAni.Played.Last());
		Engine.Release(Ground, Right);
		float x = X;
		Engine.Run(0.3f);
		// After release the car coasts at 6 units per second for 0.3 s, then stops by 0.5 s and
		// falls below y -0.1.
		Assert.Equal(x + 0.3f * 6, X, 1);
		Engine.Run(0.2f);
		x = X;
		Engine.Run(0.2f);
		Assert.Equal(x, X);
		Assert.True(C.transform.position.y < -0.1f);
	}

	[Fact]
	public void J23_DrillCar_LeavingSoilWithTheFingerDownKeepsDriving()
	{
		Car();
		GameObject soil = Zone<DropEvent>();
		Stay(soil, 0.02f, C.gameObject);
		Engine.Press(Ground, Right);
		Stay(soil, 0.2f, C.gameObject);
		Engine.Touch(C.gameObject, soil, Contact.Exit);
		Engine.Run(0.5f);
		float x = X;
		Engine.Run(0.5f);
		// With the finger still down outside soil, the car covers 3 units in 0.5 s (6 per second)
		// with gravity scale 2.
		Assert.Equal(x + 3f, X, 2);
		Assert.Equal(2f, C.rigidbody2D.gravityScale);
		Engine.Run(0.1f);
		Assert.Equal("Player_Driving", C._PlayerAni.Played.Last());
	}

	[Fact]
	public void J23_DrillCar_SteersByScreenHalfOrByItsOwnSideWhenLeftOfTheCamera()
	{
		Car();
		Engine.Step();
		Hold(Button, Right, 0.2f);
		// A press on the button must not steer the car.
		Assert.Equal(0f, X);
		Vector2 leftHalf = new Vector2(300, 384);
		Hold(Ground, leftHalf, 0.5f);
		// A left-half press moves the car 1 unit left in 0.5 s.
		Assert.Equal(-1f, X, 3);
		Camera.transform.position = new Vector3(5, 0, -10);
		Hold(Ground, leftHalf, 0.5f);
		// With the camera moved to x 5 the car is left of the view, so the same press steers by
		// the car's own side and brings it back to 0.
		Assert.Equal(0f, X, 3);
	}

	[Fact]
	public void J23_DrillCar_TiltsTowardTheFingerInSoilWithinThirtyDegrees()
	{
		Car();
		GameObject soil = Zone<DropEvent>();
		Stay(soil, 0.02f, C.gameObject);
		foreach (Vector2 p in new[] { new Vector2(1000, 0), new Vector2(1000, 300), new Vector2(24, 0) })
		{
			Engine.Press(Ground, p);
			Stay(soil, 0.1f, C.gameObject);
			Engine.Release(Ground, p);
			float z = C.transform.eulerAngles.z;
			// eulerAngles.z lies in 0 to 360, so values above 180 are shifted down: 330 becomes
			// -30.
			z = z > 180 ? z - 360 : z;
			// Presses near the left edge tilt to +30, high right presses to -30, and lower right
			// presses to between -15 and -5; 30 degrees is the bound on both sides.
			if (p.x < 100) Assert.Equal(30f, z, 3);
			else if (p.y < 100) Assert.Equal(-30f, z, 3);
			else Assert.InRange(z, -15f, -5f);
		}
	}

	[Fact]
	public void J23_DrillCar_RockSlowsItAndWeightlessZoneStopsTheDust()
	{
		Car();
		Engine.Step();
		GameObject rock = Zone<StoneOp>(), zone = Zone<WeightlessnessState>();
		Engine.Press(Ground, Right);
		Engine.Run(1.1f);
		Assert.True(App.MgrAudio.IsPlaying("digger_loop"));
		float x = X;
		Stay(rock, 0.5f, Top);
		// In rock the top trigger advances only 1.5 units in 0.5 s, 3 per second, with the rock
		// dust and rock loop instead of the soil loop.
		Assert.Equal(x + 1.5f, X, 2);
		Assert.True(C._SplashedPar02.enableEmission);
		Assert.False(App.MgrAudio.IsPlaying("digger_loop"));
		Assert.True(App.MgrAudio.IsPlaying("digger_loop_rock"));
		Engine.Touch(Top, rock, Contact.Exit);
		// Leaving the rock switches the dust and sound back straight away, with no step run in
		// between.
		Assert.False(C._SplashedPar02.enableEmission);
		Assert.False(App.MgrAudio.IsPlaying("digger_loop_rock"));
		Assert.True(App.MgrAudio.IsPlaying("digger_loop"));

		C._SplashedPar01.enableEmission = C._SplashedPar02.enableEmission = true;
		C.rigidbody2D.gravityScale = 2;
		Stay(zone, 0.02f, Top);
		Assert.False(C._SplashedPar01.enableEmission || C._SplashedPar02.enableEmission);
		// A single step in the weightless zone clears both dust systems and sets gravity scale 2
		// back to 1.
		Assert.Equal(1f, C.rigidbody2D.gravityScale);
	}

	[Fact]
	public void J23_DrillCar_EngineVolumeRampsAndHardHitsSound()
	{
		Car();
		Engine.Step();
		Engine.Press(Ground, Right);
		Engine.Run(0.26f);
		// The engine loop ramps from 0.5 to about 0.75 in 0.26 s and reaches 1 by 0.52 s, then
		// falls back to 0.5 after release.
		Assert.Equal(0.75f, Volume("engine_loop_high"), 1);
		Engine.Run(0.26f);
		Assert.Equal(1f, Volume("engine_loop_high"), 3);
		Engine.Release(Ground, Right);
		Engine.Run(0.52f);
		Assert.Equal(0.5f, Volume("engine_loop_high"), 3);

		Engine.Touch(C.gameObject, Ground, Contact.Enter, new Vector2(0, 2));
		Assert.False(Logged("play car_falldown_hit"));
		Engine.Touch(C.gameObject, Ground, Contact.Enter, new Vector2(0, 4));
		// A hit given as (0, 2) is silent, while (0, 4) plays the landing sound, so the threshold
		// lies between the two.
		Assert.True(Logged("play car_falldown_hit"));
	}

	[Fact]
	public void J24_Gem_AppearsWhenVisibleTheBitStopsTheCarAndItArcsIntoTheHolder()
	{
		Car();
		GameObject soil = Zone<DropEvent>(), visible;
		InitGem slot = Slot<InitGem>(new Vector3(3, 0, 0), out visible, (g, v, items) => { g._Visible = v; g._Gmes = items; });
		Stay(soil, 0.02f, C.gameObject);
		// The gem is not created until its marker becomes visible.
		Assert.Null(slot.transform.Find("Item(Clone)"));
		Engine.SetVisible(visible, true);
		Transform gem = slot.transform.Find("Item(Clone)");

		Engine.Press(Ground, Right);
		Stay(soil, 0.2f, C.gameObject);
		Engine.Touch(Bit, slot.gameObject, Contact.Enter);
		Assert.True(Logged("play gem_incar"));
		Assert.Contains(C._PlayerAni.Played.Last(), Happy);
		float x = X;
		Engine.Release(Ground, Right);
		// Pressing again after the pickup must not move the car: it stays put for 0.9 s while the
		// gem arcs.
		Engine.Press(Ground, Right);
		Stay(soil, 0.9f, C.gameObject);
		Assert.Equal(x, X);
		Assert.NotSame(Prop.transform, gem.parent);
		Stay(soil, 0.1f, C.gameObject);
		// The gem reaches the holder between 0.9 s and 1.0 s after the pickup.
		Assert.Same(Prop.transform, gem.parent);
		Engine.Release(Ground, Right);
		Hold(Ground, Right, 0.2f);
		// After the arc, 0.2 s of driving moves the car more than 0.3 units again.
		Assert.True(X > x + 0.3f);
	}
}
