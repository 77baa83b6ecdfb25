/*
 * These tests play levels built by TestLevel. Level gives each one an 8-row floor and a delegate
 * that adds the objects. Play starts the game, registers the level, creates a profile holding the
 * given colour events and loads the level. The Born is moved by touches that WalkUntil puts on the
 * slider, and StepUntil waits frame by frame for a condition. AssertDiesAndRespawns checks how the
 * Born died, that the level was reset and that the Born stands at the current checkpoint again.
 * The object builders assemble each creature or hazard from components and named children before
 * the level starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Checkpoints, death, finishing a level, the creatures and hazards, and the void chase, in
/// levels built by TestLevel: the Born is moved with the slider, colours are painted with the palette and a
/// touch, and each creature or hazard is made as a scene holds it (its logic, body, sprite and named children;
/// the inspector values its code needs, such as the frames of the animations it counts).
/// </summary>
public class HazardTests
{
#region Level
	// The top of the floor that TestLevel.Floor(8) draws: where the Born and the creatures stand.
	static readonly float floorY = TestLevel.TopOfRow(7);

	/// <summary>
	/// TestLevel runs addObjects with itself while building the level, so objects can be placed
	/// relative to its floor.
	/// </summary>
	static TestLevel Level(Action<TestLevel> addObjects)
	{
		TestLevel level = new TestLevel();
		level.Floor(8);
		level.addObjects = addObjects;
		return level;
	}

	/// <summary>Starts the game, makes a profile that owns these colours and loads the level.</summary>
	static void Play(TestLevel level, params GameEvent[] colours)
	{
		// The steps keep this order: the game starts, the level is registered, a profile exists
		// for the colour events to be set on, and only then is the level loaded.
		HostGame.Start();
		level.Register();
		TestLevel.CreateProfile();
		foreach (GameEvent colour in colours) VD_GameWorldManager.Instance.SetGameEventHappened(colour);
		level.LoadFromGame();
	}

	static VD_LogicBorn Born()
	{
		return TestLevel.Born();
	}

	static float BornX()
	{
		return Born().GetBornPhysics().transform.position.x;
	}

	static bool IsDying()
	{
		// Both death states count as dying, so falling out and being killed are both caught.
		return Born().GetCurrentState() == LogicState.Die || Born().GetCurrentState() == LogicState.DieByFalling;
	}

	static bool StepUntil(Func<bool> condition, int maxFrames)
	{
		// Returns whether the condition holds after at most maxFrames steps. It is true with no
		// step at all if the condition already holds.
		for (int i = 0; i < maxFrames && !condition(); i++) Program.Step();
		return condition();
	}

	/// <summary>Holds the slider to one side until the condition holds (at most maxFrames), then lets go.</summary>
	static bool WalkUntil(bool right, Func<bool> condition, int maxFrames)
	{
		// The touch lands at 95% or 5% of the slider's width, at half its height.
		Vector2 point = TestLevel.ScreenPoint("HudSlider", right ? 0.95f : 0.05f, 0.5f);
		for (int i = 0; i < maxFrames && !condition(); i++)
		{
			// The first frame begins the touch and later frames keep it stationary, so the game
			// sees one held press.
			Input.SetTouches(new UnityEngine.Touch(0, point, i == 0 ? TouchPhase.Began : TouchPhase.Stationary));
			Program.Step();
		}
		// One more frame is stepped after the loop. A test that reads state once WalkUntil returns
		// therefore sees the frame after the one in which the condition first held.
		Program.Step();
		return condition();
	}

	/// <summary>The Born dies, the level is reset and the Born stands again at the current checkpoint.</summary>
	static void AssertDiesAndRespawns(Dying wayToDie)
	{
		// Death must come within 600 frames and the reset within 300 after that.
		Assert.True(StepUntil(IsDying, 600), "the Born did not die");
		Assert.Equal(wayToDie, Born().GetWayToDie());
		Assert.True(StepUntil(delegate { return !IsDying(); }, 300), "the level was not reset");
		// xUnit compares to one decimal place here, so the Born must stand at the checkpoint's
		// respawn x.
		Assert.Equal(VD_GameWorldManager.Instance.GetCurrentCheckPoint().GetRespawnPosition().x, BornX(), 1);
		Assert.Empty(Engine.Exceptions);
	}
#endregion

#region Paint
	/// <summary>Opens the palette, takes a colour ball and paints a stroke along the floor of the first screen.</summary>
	static void PaintFloor(string ball, int fromPixel, int toPixel)
	{
		// The palette opens, the chosen colour ball is touched, and then one drag is made along
		// row 7 of the first screen.
		Program.Run("touch HudPalette");
		Program.Run("touch " + ball);
		Camera camera = VD_GameCamera.Instance.camera;
		// Both ends are world points at the given pixel columns, turned into screen points through
		// the game camera for the drag.
		Program.Drag(camera.WorldToScreenPoint(TestLevel.World(0, fromPixel, 7)), camera.WorldToScreenPoint(TestLevel.World(0, toPixel, 7)));
	}

	static int Painted(TestLevel level, TerrainColor color)
	{
		// Only the first terrain, terrains[0], is counted, over every pixel of it.
		int count = 0;
		for (int x = 0; x < TestLevel.PixelsX; x++)
			for (int y = 0; y < TestLevel.PixelsY; y++)
				if (level.terrains[0].GetColor(x, y) == color) count++;
		return count;
	}
#endregion

#region Objects
	static VD_GraphicsSprite.TSpriteAnimation Animation(string name, int frames)
	{
		// Only the name and frame count are set; these are what the logic reads.
		VD_GraphicsSprite.TSpriteAnimation animation = new VD_GraphicsSprite.TSpriteAnimation();
		animation.name = name;
		animation.numFrames = frames;
		return animation;
	}

	/// <summary>A sprite of several atlases with blank art: a 4 x 4 grid, and the animations whose frames the logic counts.</summary>
	static void Sprite(GameObject go, params VD_GraphicsSprite.TSpriteAnimation[] animations)
	{
		// One blank 4×4 texture serves as the atlas, cut into a 4×4 grid.
		VD_GraphicsSpriteWithMultipleAtlas sprite = go.GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.atlases = new Texture[] { new Texture2D(4, 4) };
		sprite.columns = 4;
		sprite.rows = 4;
		sprite.animations = animations;
	}

	static GameObject At(GameObject go, float x, float y)
	{
		go.transform.position = new Vector3(x, y, 0f);
		return go;
	}

	/// <summary>A child at its parent's place.</summary>
	static GameObject Child(TestLevel l, string name, Transform parent, params Type[] components)
	{
		// The local position is zeroed after Add, so the child sits exactly on its parent.
		GameObject go = l.Add(name, parent, components);
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	/// <summary>A creature that walks (VD_LogicCrawlaggar and its kin): body, sprite and a patrol of two nodes.</summary>
	static T Walker<T>(TestLevel l, float x, float nodeA, float nodeB) where T : VD_Logic
	{
		// The root object is named after the logic type and stands on the floor at x.
		GameObject go = At(l.Add(typeof(T).Name, typeof(T)), x, floorY);
		// The body is put on the WalkingEnemy collision layer.
		Child(l, "Body", go.transform, typeof(VD_PhysicsCharacter)).GetComponent<VD_PhysicsCharacter>().collisionLayer = CollisionLayer.WalkingEnemy;
		Sprite(Child(l, "Sprite", go.transform, typeof(VD_GraphicsSpriteWithMultipleAtlas), typeof(MeshRenderer)));
		VD_Patrol patrol = Child(l, "Patrol", go.transform, typeof(VD_Patrol)).GetComponent<VD_Patrol>();
		patrol.Nodes = new List<VD_Node>();
		// The two patrol nodes stand on the floor at nodeA and nodeB, under the patrol object.
		foreach (float nodeX in new float[] { nodeA, nodeB })
		{
			patrol.Nodes.Add(At(l.Add("Node", patrol.transform, typeof(VD_Node)), nodeX, floorY).GetComponent<VD_Node>());
		}
		T logic = go.GetComponent<T>();
		// The creature starts walking its patrol.
		logic.initialState = LogicState.Walk;
		return logic;
	}

	static VD_LogicFillior Fillior(TestLevel l, float x)
	{
		// The Fillior has its own MeshRenderer and sprite, plus a VD_ColorChecker child named
		// FireChecker.
		GameObject go = At(l.Add("Fillior", typeof(VD_LogicFillior), typeof(MeshRenderer)), x, floorY);
		Sprite(go);
		Child(l, "FireChecker", go.transform, typeof(VD_ColorChecker));
		return go.GetComponent<VD_LogicFillior>();
	}

	/// <summary>The flyer a Fillior spawns, as its prefab: it waits Disactivated until the Fillior enables it.</summary>
	static GameObject MandakkarPrefab()
	{
		return Engine.BuildPrefab(delegate
		{
			GameObject go = new GameObject("Mandakkar");
			VD_LogicMandakkar mandakkar = go.AddComponent<VD_LogicMandakkar>();
			mandakkar.initialState = LogicState.Disactivated;
			// The front, back and height chase ranges are all 400.
			mandakkar.chaseRangeFront = mandakkar.chaseRangeBack = mandakkar.chaseVisualHeightRange = 400f;
			go.AddComponent<VD_RandomMove>();
			// The renderer gets a material and the MeshFilter gets a mesh before the prefab is
			// returned.
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
			go.GetComponent<MeshFilter>().sharedMesh = new Mesh();
			go.GetComponent<VD_PhysicsFlyingCharacter>().collisionLayer = CollisionLayer.Mandakkar;
			return go;
		});
	}
#endregion

#region Checkpoints, death and the end of a level
	[Fact]
	public void TheCheckpointTheBornEntersIsWhereItComesBackAfterFallingOutAndThePaintAfterItIsWiped()
	{
		VD_LogicCheckPoint checkPoint = null;
		TestLevel level = Level(delegate(TestLevel l)
		{
			// The checkpoint at x -60 starts NeverActivated, so it becomes the current one only
			// when the Born enters it.
			checkPoint = l.AddCheckPoint("CheckPoint", new Vector3(-60f, floorY, 0f), false);
			checkPoint.initialState = LogicState.NeverActivated;
		});
		// Part of the floor is emptied, which gives the Born a place to fall out of the level.
		level.Fill(0, 90, 0, 110, 7, TestLevel.Empty);
		Play(level, GameEvent.GetBlueColor);

		// The Born has up to 90 frames of walking right to reach the checkpoint; the paint at
		// pixels 60 to 75 is laid after that.
		Assert.True(WalkUntil(true, delegate { return VD_GameWorldManager.Instance.GetCurrentCheckPoint() == checkPoint; }, 90));
		PaintFloor("HudBlue", 60, 75);
		Assert.True(Painted(level, TerrainColor.Blue) > 0);

		WalkUntil(true, IsDying, 200);
		Assert.Equal(LogicState.DieByFalling, Born().GetCurrentState());
		AssertDiesAndRespawns(Dying.Normal);
		Assert.Equal(-60f, BornX(), 1);
		// After the reset the Born is back at -60 and the blue paint laid after the checkpoint is
		// gone.
		Assert.Equal(0, Painted(level, TerrainColor.Blue));
	}

	[Fact]
	public void SpikesKillTheBornUnlessGodModeIsOn()
	{
		// The spikes stand on the floor at x -100, in the Born's way as it walks right.
		Play(Level(delegate(TestLevel l) { At(l.Add("Spikes", typeof(VD_Spikes)), -100f, floorY); }));

		Program.Run("touch HudGodMode");
		Assert.True(VD_GameWorldManager.Instance.IsGodModeActivated());
		// With god mode on, the Born passes the spikes and gets beyond x -40 without dying.
		Assert.True(WalkUntil(true, delegate { return BornX() > -40f; }, 120));
		Assert.False(IsDying());

		Program.Run("touch HudGodMode");
		// The second touch turns god mode off. Walking left back over the spikes then kills the
		// Born.
		WalkUntil(false, IsDying, 120);
		AssertDiesAndRespawns(Dying.Normal);
		// With no checkpoint entered, the current checkpoint is where this level starts the Born,
		// at x -180.
		Assert.Equal(-180f, BornX(), 1);
	}

	[Fact]
	public void TheChangeLevelTriggerSavesTheProgressSetsTheLevelEventsAndLoadsTheNextLevel()
	{
		TestLevel level = Level(delegate(TestLevel l)
		{
			l.changeLevel.gameEventstoAddWhenLevelIsCleared = new GameEvent[] { GameEvent.ClearedLevelWithBlueTutorial };
			l.changeLevel.achievementsToUnlockNormalWhenLevelIsCleared = new Achievements[] { Achievements.YOU_ARE_BORN };
		});
		// The trigger is placed close, at x -60, and the next level takes its name and number from
		// this level's nextLevel fields.
		level.changeLevelAt = new Vector3(-60f, floorY, 0f);
		TestLevel next = new TestLevel();
		next.name = level.nextLevel;
		next.levelNumber = level.nextLevelNumber;
		// With nextLevel null, the second level has no further level of its own.
		next.nextLevel = null;
		next.Floor(8);
		string folder = HostGame.Start();
		level.Register();
		next.Register();
		TestLevel.CreateProfile();
		level.LoadFromGame();
		// The profile records level 101 on load and 102 once the trigger has loaded the next
		// level.
		Assert.Equal(101, VD_ProfileManager.Instance.GetSelectedProfileLevel());

		WalkUntil(true, delegate { return Application.loadedLevelName == next.name; }, 200);
		Program.Settle();
		Assert.Equal(GameState.Playing, VD_MenuManager.Instance.GetGameState());
		Assert.Equal(102, VD_ProfileManager.Instance.GetSelectedProfileLevel());
		Assert.True(VD_GameWorldManager.Instance.EventHappened(GameEvent.ClearedLevelWithBlueTutorial));
		Assert.True(VD_GameWorldManager.Instance.EventHappened(VD_GameWorldManager.Instance.AchievementToEvent(Achievements.YOU_ARE_BORN)));
		Assert.Empty(Engine.Exceptions);

		// A restart on the same data folder shows that the level number and the cleared event were
		// saved to the profile.
		HostGame.Start(folder);
		Assert.Equal(102, VD_ProfileManager.Instance.GetSelectedProfileLevel());
		Assert.True(VD_ProfileManager.Instance.EventHappened(GameEvent.ClearedLevelWithBlueTutorial));
	}
#endregion

#region Creatures
	[Fact]
	public void AFilliorOnRedPaintBurnsAndDies()
	{
		VD_LogicFillior fillior = null;
		TestLevel level = Level(delegate(TestLevel l)
		{
			fillior = Fillior(l, -60f);
			// mandakkarMax is set to 0 here; the test at 505 keeps the default and gets a
			// Mandakkar.
			fillior.mandakkarMax = 0;
		});
		Play(level, GameEvent.GetBlueColor, GameEvent.GetRedColor);

		// Red paint at pixels 40 to 55 lies under the Fillior at x -60.
		PaintFloor("HudRed", 40, 55);
		Assert.True(Painted(level, TerrainColor.Red) > 0);
		// The Fillior ends Disactivated, killed by fire, with its physics disabled, and the Born
		// is not dying.
		Assert.True(StepUntil(delegate { return fillior.GetCurrentState() == LogicState.Disactivated; }, 300));
		Assert.Equal(Dying.Fire, fillior.GetWayToDie());
		Assert.False(fillior.GetComponent<VD_Physics>().IsEnabled());
		Assert.False(IsDying());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheBornWalkingIntoAFilliorsSideIsKilledByIt()
	{
		// The Born meets the Fillior and moves itself back out of it: the Fillior sees the contact on its side too.
		Play(Level(delegate(TestLevel l) { Fillior(l, -100f).mandakkarMax = 0; }));

		WalkUntil(true, IsDying, 120);
		AssertDiesAndRespawns(Dying.Normal);
	}

	[Fact]
	public void AFilliorSpawnsAMandakkarThatChargesAndKillsTheBorn()
	{
		VD_LogicFillior fillior = null;
		Play(Level(delegate(TestLevel l)
		{
			fillior = Fillior(l, -60f);
			fillior.mandakkarPrefab = MandakkarPrefab();
		}));

		UnityEngine.Object[] mandakkars = UnityEngine.Object.FindObjectsOfType(typeof(VD_LogicMandakkar));
		// Exactly one Mandakkar exists right after the level loads.
		Assert.Single(mandakkars);
		VD_LogicMandakkar mandakkar = (VD_LogicMandakkar)mandakkars[0];
		Assert.True(StepUntil(delegate { return mandakkar.GetCurrentState() == LogicState.Attack; }, 200));
		AssertDiesAndRespawns(Dying.Normal);
	}

	[Fact]
	public void AKlimethWipesThePaintInItsWayAndKillsTheBorn()
	{
		VD_LogicKlimeth klimeth = null;
		TestLevel level = Level(delegate(TestLevel l)
		{
			// The Klimeth starts at x 40 and patrols from -300 to 0, so it walks left through the
			// paint toward the Born.
			klimeth = Walker<VD_LogicKlimeth>(l, 40f, -300f, 0f);
			// The sprite is set again, this time with a 12-frame Kill animation.
			Sprite(klimeth.transform.FindChild("Sprite").gameObject, Animation("Kill", 12));
			klimeth.walkSpeed = 60f;
			// Each step wipes paint in a 20×20 square shifted 15 units in x.
			klimeth.removePaintQuadSizeX = 20f;
			klimeth.removePaintQuadSizeY = 20f;
			klimeth.removePaintQuadSizeDisplacement = new Vector3(15f, 0f, 0f);
		});
		Play(level, GameEvent.GetBlueColor);
		PaintFloor("HudBlue", 45, 65);
		int painted = Painted(level, TerrainColor.Blue);

		AssertDiesAndRespawns(Dying.Normal);
		// Some of the blue paint is gone after the Klimeth passes, and the Klimeth itself is not
		// dead.
		Assert.True(Painted(level, TerrainColor.Blue) < painted);
		Assert.NotEqual(LogicState.Die, klimeth.GetCurrentState());
	}

	[Fact]
	public void ACrawlaggarWalkingIntoTheBornKillsIt()
	{
		VD_LogicCrawlaggar crawlaggar = null;
		// The Crawlaggar starts at x -60 and patrols from -300 to 0.
		Play(Level(delegate(TestLevel l) { crawlaggar = Walker<VD_LogicCrawlaggar>(l, -60f, -300f, 0f); }));

		Assert.True(StepUntil(delegate { return crawlaggar.GetCurrentState() == LogicState.Attack; }, 200));
		AssertDiesAndRespawns(Dying.Normal);
	}

	/// <summary>The Custodiss as its scene holds it: the head (its attack trigger), the eye, the arms, the three triggers.</summary>
	static VD_LogicCustodiesHead Custodiss(TestLevel l, float x, float armsHeight)
	{
		// The head stands on the floor at x, and its own trigger is 60×60.
		GameObject go = At(l.Add("Custodiss", typeof(VD_LogicCustodiesHead), typeof(MeshRenderer)), x, floorY);
		Sprite(go);
		go.GetComponent<VD_PhysicsTrigger>().width = 60f;
		go.GetComponent<VD_PhysicsTrigger>().height = 60f;
		foreach (string side in new string[] { "Left", "Right" })
		{
			// Each arm stands 70 units left or right of the head and armsHeight above the floor.
			// Only its "Top" child holds the arm's logic and trigger.
			GameObject arm = At(l.Add("Arm " + side, go.transform), x + (side == "Left" ? -70f : 70f), floorY + armsHeight);
			GameObject top = l.Add("Arm " + side + " Top", arm.transform, typeof(VD_LogicCustodiesArm), typeof(MeshRenderer));
			// Each arm top has a 16-frame AttackStart animation and a 40×60 trigger.
			Sprite(top, Animation("AttackStart", 16));
			top.GetComponent<VD_PhysicsTrigger>().width = 40f;
			top.GetComponent<VD_PhysicsTrigger>().height = 60f;
			top.GetComponent<VD_LogicCustodiesArm>().isRightArm = side == "Right";
		}
		// The eye sits 40 units above the floor at the head's x and moves at 30.
		At(l.Add("Eye", go.transform, typeof(VD_LogicCustodiesEye), typeof(MeshRenderer)), x, floorY + 40f).GetComponent<VD_LogicCustodiesEye>().moveSpeed = 30f;
		foreach (string trigger in new string[] { "AlertTrigger", "AwakeTrigger", "SleepTrigger" })
		{
			// Each of the three Born triggers is 400×100 and starts Disactivated.
			GameObject t = Child(l, trigger, go.transform, typeof(VD_LogicBornTrigger));
			t.GetComponent<VD_PhysicsTrigger>().width = 400f;
			t.GetComponent<VD_PhysicsTrigger>().height = 100f;
			t.GetComponent<VD_LogicBornTrigger>().initialState = LogicState.Disactivated;
		}
		return go.GetComponent<VD_LogicCustodiesHead>();
	}

	[Fact]
	public void TheCustodissEyeFollowsTheBornAndAnArmSmashesIt()
	{
		VD_LogicCustodiesHead head = null;
		// With the arms at floor height, an arm does the smashing.
		Play(Level(delegate(TestLevel l) { head = Custodiss(l, 60f, 0f); }));
		VD_LogicCustodiesEye eye = head.GetComponentInChildren<VD_LogicCustodiesEye>();
		VD_LogicCustodiesArm leftArm = head.transform.FindChild("Arm Left").GetComponentInChildren<VD_LogicCustodiesArm>();

		Assert.True(WalkUntil(true, delegate { return head.GetCurrentState() == LogicState.Alert; }, 60));
		// The eye starts at x 60 and must move left, below 50, toward the Born coming from the
		// left.
		Assert.True(WalkUntil(true, delegate { return eye.transform.position.x < 50f; }, 60));
		WalkUntil(true, delegate { return leftArm.GetCurrentState() == LogicState.AttackStart; }, 150);
		AssertDiesAndRespawns(Dying.Smashed);
	}

	[Fact]
	public void TheCustodissHeadSmashesTheBornThatComesUnderIt()
	{
		VD_LogicCustodiesHead head = null;
		// With the arms 150 units up, the Born reaches the head's own trigger, so the head does
		// the smashing.
		Play(Level(delegate(TestLevel l) { head = Custodiss(l, 0f, 150f); }));

		WalkUntil(true, delegate { return head.GetCurrentState() == LogicState.AttackStart; }, 200);
		AssertDiesAndRespawns(Dying.Smashed);
	}

	[Fact]
	public void TheSkeltogothWokenByItsMouthEatsTheBorn()
	{
		VD_LogicSkeltogoth skeltogoth = null;
		Play(Level(delegate(TestLevel l)
		{
			GameObject go = At(l.Add("Skeltogoth", typeof(VD_LogicSkeltogoth)), -60f, floorY);
			Sprite(Child(l, "Sprite", go.transform, typeof(VD_GraphicsSpriteWithMultipleAtlas), typeof(MeshRenderer)));
			skeltogoth = go.GetComponent<VD_LogicSkeltogoth>();
			// The mouth trigger stands at x -100, left of the Skeltogoth. It calls the
			// Skeltogoth's "Activate" and "Disactivate" functions by name.
			VD_LogicTriggerActFunc mouth = At(l.Add("Mouth", typeof(VD_LogicTriggerActFunc)), -100f, floorY).GetComponent<VD_LogicTriggerActFunc>();
			mouth.reciever = skeltogoth;
			mouth.funcToActivate = "Activate";
			mouth.funcToDisactivate = "Disactivate";
			mouth.initialState = LogicState.Disactivated;
		}));

		WalkUntil(true, delegate { return skeltogoth.GetCurrentState() == LogicState.Attack; }, 120);
		AssertDiesAndRespawns(Dying.Sucked);
		// After the reset the Skeltogoth is back at Idle.
		Assert.Equal(LogicState.Idle, skeltogoth.GetCurrentState());
	}
#endregion

#region Hazards
	[Fact]
	public void AKillingPistonComingDownSmashesTheBorn()
	{
		VD_Piston piston = null;
		Play(Level(delegate(TestLevel l)
		{
			// A piston of a scene: its body and kill trigger placed by their centre, its press stopped by a node on the floor.
			GameObject go = At(l.Add("Piston", l.Add("Pistons").transform, typeof(VD_Piston), typeof(VD_Physics)), -180f, floorY + 80f);
			go.GetComponent<VD_Physics>().width = 40f;
			go.GetComponent<VD_Physics>().height = 40f;
			go.GetComponent<VD_Physics>().centeredQuad = true;
			VD_PhysicsTrigger trigger = Child(l, "KillTrigger", go.transform, typeof(VD_LogicTrigger)).GetComponent<VD_PhysicsTrigger>();
			trigger.width = 40f;
			trigger.height = 40f;
			trigger.centeredQuad = true;
			piston = go.GetComponent<VD_Piston>();
			// The stop node on the floor ends the press, so the body's bottom must reach floorY at
			// 650.
			piston.nodeStop = At(l.Add("NodeStop", typeof(VD_Node)), -180f, floorY).GetComponent<VD_Node>();
			piston.pistonTime = 2f;
			piston.killingPiston = true;
		}));

		Assert.False(IsDying());
		Assert.True(StepUntil(delegate { return piston.GetCurrentState() == LogicState.PushDown; }, 120));
		Assert.True(StepUntil(delegate { return piston.GetCurrentState() != LogicState.PushDown; }, 120));
		Assert.Equal(floorY, piston.GetComponent<VD_Physics>().GetBottomCenterPosition().y, 1);
		AssertDiesAndRespawns(Dying.Smashed);
		// After the reset the piston is back 80 units above the floor.
		Assert.Equal(floorY + 80f, piston.transform.position.y, 1);
	}

	[Fact]
	public void APistonTrapFallsOnTheBornThatStepsOnItsTrigger()
	{
		VD_PistonTrap trap = null;
		Play(Level(delegate(TestLevel l)
		{
			// The trap hangs 50 units above its trigger at x -100, and that trigger is its only
			// one.
			GameObject trigger = At(l.Add("TrapTrigger", typeof(VD_LogicBornTrigger)), -100f, floorY);
			GameObject go = At(l.Add("PistonTrap", typeof(VD_PistonTrap), typeof(VD_Physics)), -100f, floorY + 50f);
			go.GetComponent<VD_Physics>().width = 40f;
			go.GetComponent<VD_Physics>().height = 40f;
			trap = go.GetComponent<VD_PistonTrap>();
			trap.killingPiston = true;
			trap.triggers = new List<VD_LogicTrigger> { trigger.GetComponent<VD_LogicTrigger>() };
		}));

		Assert.Equal(LogicState.Disactivated, trap.GetCurrentState());
		Assert.True(WalkUntil(true, delegate { return trap.GetCurrentState() == LogicState.PushDown; }, 100));
		AssertDiesAndRespawns(Dying.Smashed);
		// After the reset the trap is Disactivated again, as it started.
		Assert.Equal(LogicState.Disactivated, trap.GetCurrentState());
	}

	[Fact]
	public void TheLavaWaveErasesThePaintItCoversAndKillsTheBorn()
	{
		VD_LogicLavaWave lava = null;
		TestLevel level = Level(delegate(TestLevel l)
		{
			// The lava is a 60×20 trigger at x -60, 10 below the floor top. It moves 10 units at
			// speed 20, waits 0.2 s at the low point and 5 s at the high point.
			GameObject go = At(l.Add("Lava", typeof(VD_LogicLavaWave)), -60f, floorY - 10f);
			go.GetComponent<VD_PhysicsTrigger>().width = 60f;
			go.GetComponent<VD_PhysicsTrigger>().height = 20f;
			lava = go.GetComponent<VD_LogicLavaWave>();
			lava.moveDistance = 10f;
			lava.moveSpeed = 20f;
			lava.timeStoppedAtMinY = 0.2f;
			lava.timeStoppedAtMaxY = 5f;
		});
		Play(level, GameEvent.GetBlueColor);
		PaintFloor("HudBlue", 40, 55);
		int painted = Painted(level, TerrainColor.Blue);

		Assert.True(StepUntil(delegate { return lava.GetCurrentState() == LogicState.StoppedAtMaxY; }, 200));
		// By the time the lava has risen and stopped at its high point, some of the blue paint at
		// pixels 40 to 55 is gone.
		Assert.True(Painted(level, TerrainColor.Blue) < painted);
		WalkUntil(true, IsDying, 100);
		AssertDiesAndRespawns(Dying.Normal);
	}

	/// <summary>A box that can be pushed: its logic, its body and its sprite.</summary>
	static VD_LogicBox Box(TestLevel l, float x)
	{
		GameObject go = At(l.Add("Box", typeof(VD_LogicBox)), x, floorY);
		Child(l, "Body", go.transform, typeof(VD_PhysicsMovable));
		VD_GraphicsSprite sprite = Child(l, "Sprite", go.transform, typeof(VD_GraphicsSprite), typeof(MeshRenderer)).GetComponent<VD_GraphicsSprite>();
		sprite.columns = 4;
		sprite.rows = 4;
		// The sprite has a one-frame Idle and a ten-frame Crash animation.
		sprite.animations = new VD_GraphicsSprite.TSpriteAnimation[] { Animation("Idle", 1), Animation("Crash", 10) };
		return go.GetComponent<VD_LogicBox>();
	}

	[Fact]
	public void ABoxOnRedPaintBurnsBreaksAndComesBack()
	{
		VD_LogicBox box = null;
		TestLevel level = Level(delegate(TestLevel l) { box = Box(l, -60f); });
		Play(level, GameEvent.GetBlueColor, GameEvent.GetRedColor);
		VD_PhysicsMovable body = box.GetComponentInChildren<VD_PhysicsMovable>();

		PaintFloor("HudRed", 40, 55);
		// On red paint the box goes to Crash, killed by fire, with its movable body disabled.
		Assert.True(StepUntil(delegate { return box.GetCurrentState() == LogicState.Crash; }, 300));
		Assert.Equal(Dying.Fire, box.GetWayToDie());
		Assert.False(body.IsEnabled());
		// Within 60 more frames the box is back at Idle with its body enabled again.
		Assert.True(StepUntil(delegate { return box.GetCurrentState() == LogicState.Idle; }, 60));
		Assert.True(body.IsEnabled());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void APushedBoxIsBackWhereItWasAtTheCheckpointWhenTheBornDies()
	{
		VD_LogicCheckPoint checkPoint = null;
		VD_LogicBox box = null;
		Play(Level(delegate(TestLevel l)
		{
			// The box at x -140 lies between the Born and the checkpoint at -60, so walking right
			// pushes it. The spikes at 20 wait further on.
			box = Box(l, -140f);
			checkPoint = l.AddCheckPoint("CheckPoint", new Vector3(-60f, floorY, 0f), false);
			checkPoint.initialState = LogicState.NeverActivated;
			At(l.Add("Spikes", typeof(VD_Spikes)), 20f, floorY);
		}));
		Transform body = box.GetComponentInChildren<VD_PhysicsMovable>().transform;

		// Where the box is at the end of the frame in which the Born reaches the checkpoint (WalkUntil steps once more).
		float atCheckPoint = float.NaN;
		Assert.True(WalkUntil(true, delegate
		{
			if (float.IsNaN(atCheckPoint) && VD_GameWorldManager.Instance.GetCurrentCheckPoint() == checkPoint) atCheckPoint = body.position.x;
			return !float.IsNaN(atCheckPoint);
		}, 120));
		// The box has been pushed at least 20 units by the time the checkpoint is reached.
		Assert.True(atCheckPoint > -120f);
		WalkUntil(true, IsDying, 120);
		// The box goes on at least 20 more units before the Born dies, so the reset has a real
		// move to undo.
		Assert.True(body.position.x > atCheckPoint + 20f);
		AssertDiesAndRespawns(Dying.Normal);
		Assert.Equal(atCheckPoint, body.position.x, 1);
		Assert.Equal(floorY, body.position.y, 1);
	}

	[Fact]
	public void ACocoRainShootsOnlyWhenYellowPaintBringsEnergyToItsRecieverAndItsCoconutsKillTheBorn()
	{
		VD_CocoRain cocoRain = null;
		VD_EnergyReciever reciever = null;
		TestLevel level = Level(delegate(TestLevel l)
		{
			// The CocoRain hangs 100 units above the floor at x -180. Its energy reciever at -100
			// and a generator at -40 both sit 2 units below the floor top.
			GameObject go = At(l.Add("CocoRain", typeof(VD_CocoRain), typeof(MeshRenderer)), -180f, floorY + 100f);
			Child(l, "FireChecker", go.transform, typeof(VD_ColorChecker));
			cocoRain = go.GetComponent<VD_CocoRain>();
			reciever = At(l.Add("Reciever", go.transform, typeof(VD_EnergyReciever)), -100f, floorY - 2f).GetComponent<VD_EnergyReciever>();
			At(l.Add("Generator", typeof(VD.System.VD_EnergyGenerator)), -40f, floorY - 2f);
		});
		Play(level, GameEvent.GetBlueColor, GameEvent.GetYellowColor);

		Program.Frames(60);
		// With no paint yet, the CocoRain stays Disconnected for 60 frames and the Born lives.
		Assert.Equal(LogicState.Disconnected, cocoRain.GetCurrentState());
		Assert.False(IsDying());

		// Yellow paint from pixels 30 to 60 must connect the reciever within 60 frames, and then
		// the CocoRain must start spawning.
		PaintFloor("HudYellow", 30, 60);
		Assert.True(StepUntil(reciever.IsConnected, 60));
		Assert.True(StepUntil(delegate { return cocoRain.GetCurrentState() == LogicState.Spawn; }, 100));
		AssertDiesAndRespawns(Dying.Normal);
		// After the reset the reciever is disconnected again.
		Assert.False(reciever.IsConnected());
	}

	[Fact]
	public void AnActivatedDoorBecomesPassableWhenItsOpeningEndsAndSolidAgainWhenClosed()
	{
		VD_AnimatedDoor door = null;
		Play(Level(delegate(TestLevel l)
		{
			GameObject go = At(l.Add("Door", typeof(VD_AnimatedDoor), typeof(Animation), typeof(Collider)), -60f, floorY);
			// The clip "Take 001" is given a length of 3.9 s.
			go.GetComponent<Animation>()["Take 001"].length = 3.9f;
			door = go.GetComponent<VD_AnimatedDoor>();
		}));

		// Nothing in the code sends these messages: the one trigger that sends messages by name, VD_LogicTriggerActFunc,
		// takes only a VD_LogicSkeltogoth as its reciever, so no scene can point it at a door.
		door.SendMessage("HeyActivated");
		Program.Frames(60);
		// Sixty frames in, the door is still opening and still solid; within 120 more frames it
		// becomes a trigger.
		Assert.True(door.animation.isPlaying);
		Assert.False(door.collider.isTrigger);
		Assert.True(StepUntil(delegate { return door.collider.isTrigger; }, 120));

		door.SendMessage("HeyDisactivated");
		// Closing makes the door solid at once, while its animation plays.
		Assert.False(door.collider.isTrigger);
		Assert.True(door.animation.isPlaying);
		Assert.Empty(Engine.Exceptions);
	}
#endregion

#region The void
	/// <summary>A void level of four screens with the floor at the bottom of the screen, as a level has.</summary>
	static void PlayVoidLevel(float respawnX)
	{
		// The level is four screens wide and uses the void camera. Its floor has 6 rows with the
		// Born on top of row 5, and the change-level trigger stands three screen widths to the
		// right.
		TestLevel level = new TestLevel();
		level.screens = 4;
		level.cameraMode = CameraMode.CameraVoid;
		level.Floor(6);
		level.respawn = new Vector3(respawnX, TestLevel.TopOfRow(5), 0f);
		level.changeLevelAt = new Vector3(TestLevel.ScreenWidth * 3f, TestLevel.TopOfRow(5), 0f);
		Play(level);
		Assert.Equal(CameraMode.CameraVoid, VD_GameCamera.Instance.GetCameraMode());
	}

	[Fact]
	public void InAVoidLevelTheVoidChasesTheBornAndKillsItWhenItCatchesIt()
	{
		PlayVoidLevel(-180f);
		VD_LogicVoidSprite voidSprite = (VD_LogicVoidSprite)UnityEngine.Object.FindObjectOfType(typeof(VD_LogicVoidSprite));
		Assert.NotNull(voidSprite);
		// The camera starts at the centre of the first screen (x 0) and runs on with the void until it catches the Born.
		Assert.True(StepUntil(IsDying, 300));
		// Once the Born is dying, the camera has moved past x 20.
		Assert.True(VD_GameCamera.Instance.transform.position.x > 20f);

		AssertDiesAndRespawns(Dying.Normal);
		// The reset brings the camera back below x 10.
		Assert.True(VD_GameCamera.Instance.transform.position.x < 10f);
	}

	[Fact]
	public void TheVoidWallStopsTheBornThatRunsAheadAtTheScreensRightEdge()
	{
		// The Born starts at x 0, the centre of the first screen.
		PlayVoidLevel(0f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(VD_LogicVoidWall)));
		// How far the Born's right side gets past the screen's right edge while it runs right, faster than the camera.
		float ahead = float.MinValue;
		WalkUntil(true, delegate
		{
			// The condition always returns false, so the Born runs right for all 240 frames while
			// the largest overshoot is recorded.
			ahead = Mathf.Max(ahead, Born().GetBornPhysics().GetCenterRightPosition().x - VD_GameCamera.Instance.transform.position.x - TestLevel.ScreenWidth * 0.5f);
			return false;
		}, 240);
		Assert.False(IsDying());
		// The Born's right side must stay between 5 units short of the screen's right edge and
		// half a unit past it.
		Assert.InRange(ahead, -5f, 0.5f);
	}
#endregion
}
