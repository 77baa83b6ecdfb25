using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class PaintProbe
{
	readonly ITestOutputHelper log;
	public PaintProbe(ITestOutputHelper log) { this.log = log; }

	void Dump(VD_Terrain t, int x0, int x1, int y0, int y1)
	{
		for (int y = y1; y >= y0; y--)
		{
			string row = "";
			for (int x = x0; x <= x1; x++) row += (int)t.GetColor(x, y);
			log.WriteLine(row);
		}
	}

	static Vector2 ScreenOf(Vector3 world)
	{
		Vector3 p = VD_GameCamera.Instance.camera.WorldToScreenPoint(world);
		return new Vector2(p.x, p.y);
	}

	TestLevel Level(System.Action<TestLevel> draw, params GameEvent[] colours)
	{
		TestLevel level = new TestLevel();
		level.Floor(8);
		if (draw != null) draw(level);
		HostGame.Start();
		level.Register();
		TestLevel.CreateProfile();
		foreach (GameEvent e in colours) VD_GameWorldManager.Instance.SetGameEventHappened(e);
		level.LoadFromGame();
		return level;
	}

	void Choose(string ball)
	{
		Program.Run("touch HudPalette");
		Program.Run("touch " + ball);
	}

	void PaintFloor(int x0, int x1, int y)
	{
		Program.Drag(ScreenOf(TestLevel.World(0, x0, y)), ScreenOf(TestLevel.World(0, x1, y)));
		Program.Frames(2);
	}

	float Slide(int frames)
	{
		VD_LogicBorn born = TestLevel.Born();
		TestLevel.Hold("HudSlider", 0.9f, frames);
		float x = born.GetBornPhysics().GetPosition().x;
		Program.Frames(60);
		log.WriteLine("state " + born.GetCurrentState() + " v " + born.GetBornPhysics().GetVelocity());
		return born.GetBornPhysics().GetPosition().x - x;
	}

	void Stroke(Vector3 from, Vector3 to, int steps)
	{
		Vector2 a = ScreenOf(from), b = ScreenOf(to);
		Input.SetTouches(new UnityEngine.Touch(0, a, TouchPhase.Began));
		Program.Step();
		for (int i = 1; i <= steps; i++)
		{
			Input.SetTouches(new UnityEngine.Touch(0, a + (b - a) * ((float)i / steps), TouchPhase.Moved, (b - a) / steps));
			Program.Step();
		}
		Program.Step();
	}

	static void AddFlower(TestLevel l, Vector3 at, TerrainColor color, string tutorialLevel)
	{
		GameObject flower = l.Add("Flower", typeof(VD_Flower), typeof(VD_PhysicsTrigger), typeof(MeshFilter), typeof(MeshRenderer));
		flower.transform.position = at;
		VD_Flower logic = flower.GetComponent<VD_Flower>();
		logic.flowerColor = color;
		logic.tutorialLevel = tutorialLevel;
		flower.GetComponent<VD_PhysicsTrigger>().width = 30f;
		flower.GetComponent<VD_PhysicsTrigger>().height = 40f;
		l.Add("FlowerLight", flower.transform, typeof(MeshFilter), typeof(MeshRenderer)).transform.localPosition = Vector3.zero;
		l.Add("FlowerGlow", flower.transform, typeof(AnimatedUV), typeof(MeshRenderer)).transform.localPosition = Vector3.zero;
		l.Add("FlowerLightPoints", flower.transform, typeof(MeshFilter), typeof(MeshRenderer)).transform.localPosition = Vector3.zero;
		GameObject sound = l.Add("FlowerSoundTrigger", flower.transform, typeof(VD_LogicBornTrigger));
		sound.transform.localPosition = Vector3.zero;
		sound.GetComponent<VD_PhysicsTrigger>().width = 200f;
		sound.GetComponent<VD_PhysicsTrigger>().height = 100f;
	}

	static void AddTutorial(TestLevel l, Vector3 at, TerrainColor color, GameEvent colorEvent)
	{
		GameObject tutorial = l.Add("TutorialColor", typeof(VD_LogicTutorialColor));
		tutorial.transform.position = at;
		VD_LogicTutorialColor logic = tutorial.GetComponent<VD_LogicTutorialColor>();
		logic.tutorialColor = color;
		logic.tutorialEvent = colorEvent;
		GameObject trigger = l.Add("TutorialTrigger", tutorial.transform, typeof(VD_LogicBornTrigger));
		trigger.transform.localPosition = Vector3.zero;
		trigger.GetComponent<VD_PhysicsTrigger>().width = 200f;
		trigger.GetComponent<VD_PhysicsTrigger>().height = 100f;
		GameObject particles = l.Add("TutorialParticles", tutorial.transform, typeof(VD_TutorialParticles));
		particles.transform.localPosition = Vector3.zero;
		VD_TutorialParticles tp = particles.GetComponent<VD_TutorialParticles>();
		tp.terrainColor = color;
		tp.nodes = new List<VD_Node>();
		for (int n = 0; n < 2; n++)
		{
			GameObject node = l.Add("Node" + n, particles.transform, typeof(VD_Node));
			node.transform.position = at + new Vector3(40f * n, -20f, 0f);
			tp.nodes.Add(node.GetComponent<VD_Node>());
		}
		tp.prefabSpawner = Engine.BuildPrefab(delegate { return l.Add("TutorialCreator", typeof(VD_Creator), typeof(VD_TerrainPainter)); });
		GameObject checker = l.Add("ColorChecker", particles.transform, typeof(VD_ColorChecker));
		checker.transform.position = at + new Vector3(20f, -20f, 0f);
		GameObject arrows = l.Add("TutorialArrows", tutorial.transform, typeof(VD_HudTutorialArrow));
		arrows.GetComponent<VD_HudTutorialArrow>().isTouchable = false;
		l.Add("Arrow0", arrows.transform, typeof(MeshFilter), typeof(MeshRenderer));
	}

	[Fact]
	public void ProbeFlower()
	{
		TestLevel tutorial = new TestLevel();
		tutorial.name = "TestTutorialYellow";
		tutorial.levelNumber = 502;
		tutorial.isTutorialLevel = true;
		tutorial.changeLevelAt = new Vector3(-20f, -100f, 0f);
		tutorial.nextLevel = "TestLevel";
		tutorial.nextLevelNumber = 503;
		tutorial.Floor(8);
		tutorial.addObjects = delegate(TestLevel l) { AddTutorial(l, new Vector3(-150f, -80f, 0f), TerrainColor.Yellow, GameEvent.GetYellowColor); };
		TestLevel level = new TestLevel();
		level.levelNumber = 501;
		level.Floor(8);
		level.addObjects = delegate(TestLevel l) { AddFlower(l, new Vector3(-100f, -85f, 0f), TerrainColor.Yellow, "TestTutorialYellow"); };
		HostGame.Start();
		level.Register();
		tutorial.Register();
		TestLevel.CreateProfile();
		foreach (GameEvent e in new GameEvent[] { GameEvent.GetBlueColor, GameEvent.ClearedLevelWithBlueTutorial, GameEvent.GetGreenColor, GameEvent.ClearedLevelWithGreenTutorial, GameEvent.GetBrownColor, GameEvent.ClearedLevelWithBrownTutorial, GameEvent.GetRedColor, GameEvent.ClearedLevelWithRedTutorial })
			VD_GameWorldManager.Instance.SetGameEventHappened(e);
		level.LoadFromGame();
		foreach (System.Exception e in Engine.Exceptions) log.WriteLine(e.ToString());
		VD_Flower flower = Object.FindObjectOfType(typeof(VD_Flower)) as VD_Flower;
		log.WriteLine("flower " + flower.GetCurrentState());
		TestLevel.Hold("HudSlider", 0.9f, 30);
		log.WriteLine("flower " + flower.GetCurrentState() + " born " + TestLevel.Born().GetBornPhysics().GetPosition());
		int frames = 0;
		for (; frames < 400 && Application.loadedLevelName != "TestTutorialYellow"; frames++) Program.Step();
		log.WriteLine("scene " + Application.loadedLevelName + " after " + frames);
		Program.Settle();
		VD_LogicTutorialColor tc = Object.FindObjectOfType(typeof(VD_LogicTutorialColor)) as VD_LogicTutorialColor;
		for (int i = 0; i < 60; i++) { Program.Step(); }
		log.WriteLine("tut " + tc.GetCurrentState() + " yellow " + VD_GameWorldManager.Instance.EventHappened(GameEvent.GetYellowColor) + " master " + VD_GameWorldManager.Instance.EventHappened(GameEvent.UnlockAchievement_MASTER_OF_COLORS));
		Program.Run("touch HudPalette");
		log.WriteLine("tut " + tc.GetCurrentState());
		log.WriteLine(Program.Describe(false));
		{
			VD_HudElement touched = null;
			Vector2 pt = TestLevel.ScreenPoint("HudYellow", 0.5f, 0.5f);
			bool would = VD_HudManager.Instance.CheckIfItWouldClick(pt.x, pt.y, 0, ref touched);
			log.WriteLine("yellow point " + pt + " would " + would + " " + (touched != null ? touched.name : "none"));
			foreach (string n in new string[] { "HudFocusPointDarkness", "HudLight", "HudSpark", "HudYellow", "HudTerrainPainter", "HudPalette" })
			{
				VD_HudElement h = VD_HudManager.Instance.GetHudElement(n);
				log.WriteLine(n + " prio " + h.priority + " touchable " + h.isTouchable + " canControl " + h.CanControl() + " enabled " + h.IsEnabled() + " pos " + h.transform.position + " scale " + h.transform.localScale);
			}
		}
		Program.Run("touch HudYellow");
		for (int i = 0; i < 60; i++) { Program.Step(); }
		log.WriteLine("tut " + tc.GetCurrentState() + " brush " + VD_BrushManager.Instance.GetSelectedBrushTerrainColor());
		Stroke(new Vector3(-150f, -110f, 0f), new Vector3(-100f, -110f, 0f), 10);
		Dump(tutorial.terrains[0], 0, 60, 0, 10);
		for (int i = 0; i < 60; i++) { Program.Step(); }
		log.WriteLine("tut " + tc.GetCurrentState());
		TestLevel.Hold("HudSlider", 0.9f, 60);
		log.WriteLine("born " + TestLevel.Born().GetBornPhysics().GetPosition() + " scene " + Application.loadedLevelName);
		for (frames = 0; frames < 400 && Application.loadedLevelName == "TestTutorialYellow"; frames++) Program.Step();
		Program.Settle();
		log.WriteLine("scene " + Application.loadedLevelName + " after " + frames + " master " + VD_GameWorldManager.Instance.EventHappened(GameEvent.UnlockAchievement_MASTER_OF_COLORS) + " cleared " + VD_GameWorldManager.Instance.EventHappened(GameEvent.ClearedLevelWithYellowTutorial));
		log.WriteLine(Program.Describe(false));
		foreach (System.Exception e in Engine.Exceptions) log.WriteLine(e.ToString());
	}

	[Fact]
	public void ProbeYellow()
	{
		VD_EnergyReciever reciever = null;
		VD.System.VD_EnergyGenerator gen = null;
		TestLevel level = Level(delegate(TestLevel lv) { lv.addObjects = delegate(TestLevel l)
		{
			GameObject g = l.Add("Generator", typeof(VD.System.VD_EnergyGenerator));
			g.transform.position = TestLevel.World(0, 30, 6);
			gen = g.GetComponent<VD.System.VD_EnergyGenerator>();
			GameObject r = l.Add("Reciever", typeof(VD_EnergyReciever));
			r.transform.position = TestLevel.World(0, 100, 6);
			reciever = r.GetComponent<VD_EnergyReciever>();
		}; }, GameEvent.GetBlueColor, GameEvent.GetYellowColor);
		foreach (System.Exception e in Engine.Exceptions) log.WriteLine(e.ToString());
		Choose("HudYellow");
		log.WriteLine("brush " + VD_BrushManager.Instance.GetSelectedBrushTerrainColor() + " connected " + reciever.IsConnected());
		Stroke(TestLevel.World(0, 20, 6), TestLevel.World(0, 110, 6), 30);
		Program.Frames(30);
		Dump(level.terrains[0], 15, 115, 0, 10);
		log.WriteLine("connected " + reciever.IsConnected());
		log.WriteLine("gen " + (gen == null) + " " + (object.ReferenceEquals(gen, null)) + " found gens " + Object.FindObjectsOfType(typeof(VD.System.VD_EnergyGenerator)).Length + " recs " + Object.FindObjectsOfType(typeof(VD_EnergyReciever)).Length + " terrains " + Object.FindObjectsOfType(typeof(VD_Terrain)).Length + " level terrain alive " + (level.terrains[0] != null));
		foreach (string f in new string[] { "generatorId", "recievers", "hasToRefresh", "isSearching", "pendingRecievers" })
		{
			object v = typeof(VD.System.VD_EnergyGenerator).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gen);
			log.WriteLine(f + " = " + v + (v is System.Collections.ICollection ? " count " + ((System.Collections.ICollection)v).Count : ""));
		}
		log.WriteLine("gen state " + gen.GetCurrentState() + " terrain " + gen.GetEnergyConnectionTerrain() + " px " + gen.GetEnergyConnectionPixel() + " rec px " + reciever.GetEnergyConnectionPixel() + " rec terrain " + reciever.GetEnergyConnectionTerrain());
		PathfindingTerrain pf = (PathfindingTerrain)typeof(VD.System.VD_EnergyGenerator).GetField("pathfinding", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gen);
		log.WriteLine("open " + pf.openList.Count + " closed " + pf.closedList.Count + " finish " + pf.closedFinishList.Count);
		Choose("HudBlue");
		Stroke(TestLevel.World(0, 65, 6), TestLevel.World(0, 66, 6), 2);
		Program.Frames(30);
		Dump(level.terrains[0], 15, 115, 0, 10);
		log.WriteLine("connected after cut " + reciever.IsConnected());
		Choose("HudYellow");
		Stroke(TestLevel.World(0, 55, 6), TestLevel.World(0, 80, 6), 10);
		Program.Frames(30);
		Dump(level.terrains[0], 15, 115, 0, 10);
		log.WriteLine("connected after mend " + reciever.IsConnected() + " brush " + VD_BrushManager.Instance.GetSelectedBrushTerrainColor());
		foreach (string f in new string[] { "generatorId", "recievers", "hasToRefresh", "isSearching", "pendingRecievers" })
		{
			object v = typeof(VD.System.VD_EnergyGenerator).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gen);
			log.WriteLine(f + " = " + v + (v is System.Collections.ICollection ? " count " + ((System.Collections.ICollection)v).Count : ""));
		}
		foreach (System.Exception e in Engine.Exceptions) log.WriteLine(e.ToString());
	}

	[Fact]
	public void ProbeBlue()
	{
		TestLevel level = Level(null, GameEvent.GetBlueColor);
		log.WriteLine("born at " + TestLevel.Born().GetBornPhysics().GetPosition());
		float black = Slide(20);
		log.WriteLine("black slide " + black);
		PaintFloor(2, 125, 6);
		Dump(level.terrains[0], 0, 127, 5, 8);
		float blue = Slide(20);
		log.WriteLine("blue slide " + blue);
		foreach (System.Exception e in Engine.Exceptions) log.WriteLine(e.ToString());
	}

	[Fact]
	public void ProbeGreen()
	{
		TestLevel level = Level(null, GameEvent.GetGreenColor);
		Choose("HudGreen");
		PaintFloor(2, 125, 6);
		VD_LogicBorn born = TestLevel.Born();
		Input.SetTouches(new UnityEngine.Touch(1, TestLevel.ScreenPoint("HudJump", 0.5f, 0.5f), TouchPhase.Began));
		for (int i = 0; i < 90; i++) { Program.Step(); if (i % 5 == 0) log.WriteLine(i + " " + born.GetBornPhysics().GetPosition().y + " " + born.GetCurrentState()); }
		foreach (System.Exception e in Engine.Exceptions) log.WriteLine(e.ToString());
	}

	[Fact]
	public void ProbeBrown()
	{
		TestLevel level = Level(delegate(TestLevel l) { l.Fill(0, 60, 8, 70, 60, TestLevel.Solid); }, GameEvent.GetBrownColor);
		Choose("HudBrown");
		Program.Drag(ScreenOf(TestLevel.World(0, 61, 10)), ScreenOf(TestLevel.World(0, 61, 40)));
		Program.Frames(2);
		Dump(level.terrains[0], 50, 75, 5, 45);
		VD_LogicBorn born = TestLevel.Born();
		TestLevel.Hold("HudSlider", 0.9f, 60);
		log.WriteLine("pos " + born.GetBornPhysics().GetPosition() + " " + born.GetCurrentState() + " stuck right " + born.GetBornPhysics().isStickedToRight);
		Program.Frames(30);
		log.WriteLine("pos " + born.GetBornPhysics().GetPosition() + " " + born.GetCurrentState() + " stuck right " + born.GetBornPhysics().isStickedToRight);
		foreach (System.Exception e in Engine.Exceptions) log.WriteLine(e.ToString());
	}

	[Fact]
	public void ProbeRed()
	{
		TestLevel level = Level(null, GameEvent.GetRedColor);
		Choose("HudRed");
		log.WriteLine("brush " + VD_BrushManager.Instance.GetSelectedBrushTerrainColor());
		PaintFloor(2, 125, 6);
		Dump(level.terrains[0], 0, 127, 5, 8);
		VD_LogicBorn born = TestLevel.Born();
		for (int i = 0; i < 200; i++) { Program.Step(); if (i % 20 == 0) log.WriteLine(i + " " + born.GetCurrentState()); }
		foreach (System.Exception e in Engine.Exceptions) log.WriteLine(e.ToString());
	}

	[Fact]
	public void ProbeBackground()
	{
		TestLevel level = new TestLevel();
		level.Floor(8);
		level.addObjects = delegate(TestLevel l)
		{
			GameObject bg = l.Add("BlueBackground", typeof(VD_LogicBackgorund), typeof(MeshRenderer), typeof(VD_TerrainPainter));
			bg.transform.position = new Vector3(0f, 60f, 0f);
			bg.GetComponent<VD_LogicBackgorund>().color = TerrainColor.Blue;
			l.Add("RemovePaintNode", bg.transform, typeof(VD_Node)).transform.localPosition = Vector3.zero;
		};
		HostGame.Start();
		level.Register();
		TestLevel.CreateProfile();
		VD_GameWorldManager.Instance.SetGameEventHappened(GameEvent.GetBlueColor);
		VD_GameWorldManager.Instance.SetGameEventHappened(GameEvent.GetGreenColor);
		level.LoadFromGame();
		foreach (System.Exception e in Engine.Exceptions) log.WriteLine(e.ToString());
		VD_Terrain t = level.terrains[0];
		VD_LogicBackgorund b = Object.FindObjectOfType(typeof(VD_LogicBackgorund)) as VD_LogicBackgorund;
		log.WriteLine("bg state " + b.GetCurrentState());
		Program.Drag(ScreenOf(TestLevel.World(0, 40, 6)), ScreenOf(TestLevel.World(0, 60, 6)));
		Program.Frames(1);
		log.WriteLine("bg state " + b.GetCurrentState() + " magenta " + VD_BrushManager.Instance.HasPaintedOnMagenta());
		Dump(t, 36, 70, 0, 9);
		log.WriteLine("remaining " + VD_BrushManager.Instance.remainingPainting);
		Program.Run("touch HudPalette");
		Program.Run("touch HudGreen");
		Program.Drag(ScreenOf(TestLevel.World(0, 40, 6)), ScreenOf(TestLevel.World(0, 60, 6)));
		Program.Frames(30);
		log.WriteLine("bg state " + b.GetCurrentState());
		Dump(t, 36, 70, 0, 9);
		foreach (System.Exception e in Engine.Exceptions) log.WriteLine(e.ToString());
	}

	[Fact]
	public void Probe()
	{
		TestLevel level = new TestLevel();
		level.Floor(8);
		level.Fill(0, 70, 0, 79, 7, TestLevel.Unpaintable);
		level.Fill(0, 90, 8, 99, 15, TestLevel.PaintOnly);
		HostGame.Start();
		level.Register();
		TestLevel.CreateProfile();
		VD_GameWorldManager.Instance.SetGameEventHappened(GameEvent.GetBlueColor);
		level.LoadFromGame();
		VD_Terrain t = level.terrains[0];
		Program.Drag(ScreenOf(TestLevel.World(0, 40, 6)), ScreenOf(TestLevel.World(0, 110, 10)));
		Program.Frames(3);
		Dump(t, 36, 115, 0, 18);
		log.WriteLine("remaining " + VD_BrushManager.Instance.remainingPainting + " bar top " + VD_HudColorBarCounter.Instance.GetComponent<MeshFilter>().sharedMesh.vertices[2]);
		Program.Run("touch HudPaletteFastAccess");
		log.WriteLine("brush " + VD_BrushManager.Instance.GetSelectedBrushTerrainColor());
		Program.Drag(ScreenOf(TestLevel.World(0, 40, 6)), ScreenOf(TestLevel.World(0, 60, 6)));
		Program.Frames(3);
		Dump(t, 36, 115, 0, 18);
		log.WriteLine("remaining " + VD_BrushManager.Instance.remainingPainting);
		Program.Run("touch HudPalette");
		Program.Run("touch HudPaletteResetLevel");
		log.WriteLine(Program.Describe(false));
		Program.Run("touch ConfirmResetLevelYes");
		log.WriteLine(Program.Describe(false));
		Program.Settle();
		Dump(t, 36, 115, 0, 18);
		log.WriteLine("remaining " + VD_BrushManager.Instance.remainingPainting+ " brush " + VD_BrushManager.Instance.GetSelectedBrushTerrainColor());
		foreach (System.Exception e in Engine.Exceptions) log.WriteLine(e.ToString());
	}
}
