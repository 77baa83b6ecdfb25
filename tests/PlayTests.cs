/*
 * Each test builds a level or a profile, drives the game frame by frame through Program.Step,
 * Program.Frames, Program.Run and the Input setters, and then reads the outcome back from the
 * game's singletons (menu, profile, audio, screen and camera managers) and from the Born's physics
 * body. The helpers look the Born up again on every call, so they keep working after a level
 * restarts or a scene loads. Input given to Input.SetTouches, SetAcceleration or SetKey is set
 * once for each stepped frame. Every test checks Engine.Exceptions for emptiness before or
 * alongside its final asserts, so an exception thrown inside a frame fails the test.
 */
using System;
using UnityEngine;
using Xunit;

// Story play: level select from the start, moving and jumping in a test-built level
// (tests/TestLevel.cs) with the touch, tilt and keyboard controls, the pause menu; then the rules they rest on:
// locked and demo levels, landing, walls, roofs, jump height, the camera going from screen to screen.
public class PlayTests
{
	#region Helpers
	/// <summary>
	/// Looks up the Born through TestLevel on each call, so it sees the body of whichever level is
	/// loaded now.
	/// </summary>
	static VD_PhysicsCharacter Body()
	{
		return TestLevel.Born().GetBornPhysics();
	}

	static GameState State()
	{
		return VD_MenuManager.Instance.GetGameState();
	}

	/// <summary>
	/// Reads the isTouchable flag of the HUD element on the named object; level select buttons use
	/// it to mark reached and locked levels.
	/// </summary>
	static bool IsTouchable(string button)
	{
		return ((VD_HudElement)GameObject.Find(button).GetComponent(typeof(VD_HudElement))).isTouchable;
	}

	// A level with a floor (rows 0..7: its top is at TestLevel.TopOfRow(7)) under every screen.
	static TestLevel FloorLevel()
	{
		TestLevel level = new TestLevel();
		level.Floor(8);
		return level;
	}

	// The highest the Born's feet get in the frames after a touch on HudJump.
	static float JumpPeak(int frames)
	{
		// The peak starts at the current height, so a touch that never lifts the Born gives back
		// its standing height.
		float peak = Body().GetPosition().y;
		Vector2 jump = TestLevel.ScreenPoint("HudJump", 0.5f, 0.5f);
		for (int i = 0; i < frames; i++)
		{
			// Finger 1 begins on the first frame and stays stationary after that, so the button
			// sees one press held for the given number of frames.
			Input.SetTouches(new UnityEngine.Touch(1, jump, i == 0 ? TouchPhase.Began : TouchPhase.Stationary));
			Program.Step();
			peak = Mathf.Max(peak, Body().GetPosition().y);
		}
		// One more step follows the loop, and its height is not counted in the peak.
		Program.Step();
		return peak;
	}

	static void Tilt(Vector3 acceleration, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Input.SetAcceleration(acceleration);
			Program.Step();
		}
	}

	static void StepUntilPaletteRests()
	{
		// The 300-step cap ends the wait even if the palette never gets back to Idle, so a stuck
		// animation makes the colour asserts fail instead of hanging the test.
		for (int i = 0; i < 300 && VD_HudPalette.Instance.GetPaletteState() != PaletteState.Idle; i++) Program.Step();
	}
	#endregion

	#region Jobs
	/// <summary>
	/// The game is started once to get a folder, a profile at level 203 is written into it, and the
	/// game is started again on that folder so this start reads the profile.
	/// </summary>
	[Fact]
	public void ContinueOpensTheWorldPageOfTheProfileLevelAndALevelButtonLoadsTheLevel()
	{
		string folder = HostGame.Start();
		TestLevel.CreateProfile(203);
		HostGame.Start(folder);
		TestLevel level = FloorLevel();
		level.name = "World02-Level02";
		level.levelNumber = 202;
		level.Register();

		Program.Run("touch PlayGameButton");

		Assert.Equal("SelectLevel", Application.loadedLevelName);
		Assert.Equal(GameState.SelectLevelMenuWorld02, State());
		// Level select names no song of its own, so the menu's song plays on.
		Assert.Equal("Menu", VD_AudioManager.Instance.GetSongName());
		// With profile level 203, the World02 buttons up to Level03 take touches; Level04, Level07
		// and LevelVoid do not.
		foreach (string reached in new string[] { "World02-Level01", "World02-Level02", "World02-Level03" }) Assert.True(IsTouchable(reached), reached);
		foreach (string locked in new string[] { "World02-Level04", "World02-Level07", "World02-LevelVoid" }) Assert.False(IsTouchable(locked), locked);

		Program.Run("touch World02-Level02");
		TestLevel.StepUntilStanding(300);

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("World02-Level02", Application.loadedLevelName);
		Assert.Equal(GameState.Playing, State());
		Assert.True(TestLevel.IsStanding());
		// Playing 202 records it as the last level played, while the profile level stays at 203,
		// so playing an earlier level does not lower it.
		Assert.Equal(202, VD_ProfileManager.Instance.GetSelectedProfileLastLevelPlayed());
		Assert.Equal(203, VD_ProfileManager.Instance.GetSelectedProfileLevel());
	}

	[Fact]
	public void TheSliderWalksTheBornBothWaysAndTheJumpButtonJumpsIt()
	{
		FloorLevel().Start();
		float start = Body().GetPosition().x;

		// 0.8 holds the slider right of its middle and 0.2 left of it; the left hold lasts twice
		// as long so the Born ends up well back past where the right walk took it.
		TestLevel.Hold("HudSlider", 0.8f, 15);
		float right = Body().GetPosition().x;
		Assert.Equal(LogicState.Walk, TestLevel.Born().GetCurrentState());
		TestLevel.Hold("HudSlider", 0.2f, 30);
		float left = Body().GetPosition().x;
		float peak = JumpPeak(10);
		Program.Frames(30);
		// A jump touched while falling, just before the landing, is made on landing.
		JumpPeak(1);
		float fall = Body().GetPosition().y;
		// Waits for at most 200 steps until the Born is moving down and less than 25 units above
		// the floor top, so that the next touch lands in the air just before landing.
		for (int i = 0; i < 200 && !(Body().GetPosition().y < fall && Body().GetPosition().y < TestLevel.TopOfRow(7) + 25f); i++)
		{
			fall = Body().GetPosition().y;
			Program.Step();
		}
		JumpPeak(1);
		float again = Body().GetPosition().y;
		// A height above floor + 30 after the landing shows that the touch made in the air turned
		// into a jump.
		for (int i = 0; i < 30; i++)
		{
			Program.Step();
			again = Mathf.Max(again, Body().GetPosition().y);
		}

		Assert.Empty(Engine.Exceptions);
		Assert.True(right > start + 20f, "right " + right);
		Assert.True(left < right - 20f, "left " + left);
		Assert.True(peak > TestLevel.TopOfRow(7) + 30f, "peak " + peak);
		Assert.True(again > TestLevel.TopOfRow(7) + 30f, "again " + again);
		Program.Frames(30);
		Assert.True(TestLevel.IsStanding());
	}

	[Fact]
	public void TiltingWalksTheBornAndAJoltJumpsItWithTheAccelerometerControls()
	{
		TestLevel level = FloorLevel();
		level.controls = "AccelerometerWithJump";
		level.Start();
		// With accelerometer controls the slider is not shown at all.
		Assert.False(Program.ShownElements().Exists(e => e.name == "HudSlider"));
		float start = Body().GetPosition().x;

		// Held in landscape (orientation Left): tilted to the right is x > 0, the screen faces the player (y < 0).
		Tilt(new Vector3(0.5f, -0.5f, 0f), 15);
		float right = Body().GetPosition().x;
		// The opposite tilt is held for twice as many frames, so the Born walks back past the
		// point reached on the right.
		Tilt(new Vector3(-0.5f, -0.5f, 0f), 30);
		float left = Body().GetPosition().x;
		// A flat tilt for 20 frames brings the Born to rest before the controls change.
		Tilt(new Vector3(0f, -0.5f, 0f), 20);

		level.controls = "Accelerometer";
		// The level is started again with the plain Accelerometer controls, and the jolt below is
		// then expected to lift the Born.
		level.Start();
		float floor = Body().GetPosition().y;
		Tilt(new Vector3(0f, -0.5f, 0f), 2);
		// A single frame with z at -0.8 is the jolt, and the next 5 frames keep it so the rise can
		// be measured.
		Tilt(new Vector3(0f, -0.5f, -0.8f), 1);
		Tilt(new Vector3(0f, -0.5f, -0.8f), 5);

		Assert.Empty(Engine.Exceptions);
		Assert.True(right > start + 20f, "right " + right);
		Assert.True(left < right - 20f, "left " + left);
		Assert.True(Body().GetPosition().y > floor + 20f, "jolt " + Body().GetPosition().y);
	}

	[Fact]
	public void TypedKeysWalkJumpPickColoursAndPauseInALoadedLevel()
	{
		TestLevel level = FloorLevel();
		level.profileLevel = 203;
		level.Start();
		float start = Body().GetPosition().x;

		Program.Run("key D");
		float right = Body().GetPosition().x;
		Program.Run("key LeftArrow");
		Program.Run("key LeftArrow");
		float left = Body().GetPosition().x;
		// Space is held through SetKey instead of Program.Run so the key stays down for all 8
		// frames of the jump.
		Input.SetKey(KeyCode.Space, true);
		Program.Frames(8);
		float jumped = Body().GetPosition().y;
		Input.SetKey(KeyCode.Space, false);
		Program.Frames(30);
		// Each colour key starts a palette animation, so the selected brush is read only after the
		// palette is back to Idle: Alpha2 gives Green, and E gives the eraser, Black.
		Program.Run("key Alpha2");
		StepUntilPaletteRests();
		TerrainColor second = VD_BrushManager.Instance.GetSelectedBrushTerrainColor();
		Program.Run("key E");
		StepUntilPaletteRests();
		TerrainColor eraser = VD_BrushManager.Instance.GetSelectedBrushTerrainColor();
		Program.Run("key Escape");

		Assert.Empty(Engine.Exceptions);
		Assert.True(right > start, "right " + right);
		Assert.True(left < right, "left " + left);
		Assert.True(jumped > TestLevel.TopOfRow(7) + 20f, "jumped " + jumped);
		Assert.Equal(TerrainColor.Green, second);
		Assert.Equal(TerrainColor.Black, eraser);
		Assert.Equal(GameState.PauseMainMenu, State());
	}

	[Fact]
	public void ThePauseMenuFreezesTheLevelResumesRestartsOpensSettingsAndGoesBackToLevelSelect()
	{
		TestLevel level = FloorLevel();
		level.Start();
		// The spawn position is taken before walking, so after the reset the x must come back to
		// it, compared to one decimal place.
		Vector3 respawn = Body().GetPosition();
		TestLevel.Hold("HudSlider", 0.8f, 15);

		Program.Run("touch HudPause");
		Vector3 paused = Body().GetPosition();
		Program.Frames(20);
		Assert.Equal(GameState.PauseMainMenu, State());
		Assert.True(VD_GameWorldManager.Instance.IsPaused());
		// The same position after 20 frames shows that the pause stopped the physics and not only
		// the input.
		Assert.Equal(paused, Body().GetPosition());
		Program.Run("touch HudPauseSettingsMenu");
		Assert.Equal(GameState.PauseSettingsMenu, State());
		Assert.True(VD_HudManager.Instance.HasHudElement("SettingsHudSlidingBarMusic"));
		// The settings page is left for the pause main menu first, because resume is a button on
		// that page.
		Program.Run("touch PauseSettingsBackToPauseMainMenu");
		Program.Run("touch HudPauseResumeGame");
		Assert.Equal(GameState.Playing, State());
		Assert.False(VD_GameWorldManager.Instance.IsPaused());

		Program.Run("touch HudPause");
		Program.Run("touch HudPauseResetLevel");
		Assert.Equal(GameState.PauseConfirmResetLevel, State());
		Program.Run("touch ConfirmResetLevelYes");
		Assert.Equal(GameState.Playing, State());
		Assert.Equal(respawn.x, Body().GetPosition().x, 1);

		Program.Run("touch HudPause");
		Program.Run("touch HudPauseBackToMainMenu");
		Assert.Equal(GameState.PauseConfirmBackToMainMenu, State());
		Program.Run("touch ConfirmBackToMainMenuYes");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("SelectLevel", Application.loadedLevelName);
		Assert.Equal(GameState.SelectLevelMenuWorld01, State());
	}
	#endregion

	#region Level select rules
	[Fact]
	public void ALockedLevelIgnoresTouchesAndAnUnregisteredLevelLoadsAnEmptyScene()
	{
		string folder = HostGame.Start();
		// Profile level 102 reaches World01-Level02 only, so Level03 stays locked.
		TestLevel.CreateProfile(102);
		HostGame.Start(folder);
		Program.Run("touch PlayGameButton");

		// The touch on the locked button leaves the game in the level select scene and state.
		Program.Run("touch World01-Level03");
		Assert.Equal("SelectLevel", Application.loadedLevelName);
		Assert.Equal(GameState.SelectLevelMenuWorld01, State());
		Program.Run("touch World01-Level02");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("World01-Level02", Application.loadedLevelName);
		// World01-Level02 is never registered, so its scene loads with no VD_LevelLoader in it.
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(VD_LevelLoader)));
	}

	[Fact]
	public void ADemoBuildOpensOnlyTheDemoLevels()
	{
		string folder = HostGame.Start();
		TestLevel.CreateProfile(105);
		// The variable is set only around the start and the first menu touch, and the finally
		// block clears it so later tests do not run as a demo build, even if the start throws.
		Environment.SetEnvironmentVariable("VD_DEMO_BUILD", "1");
		try
		{
			HostGame.Start(folder);
			Program.Run("touch PlayGameButton");
		}
		finally
		{
			Environment.SetEnvironmentVariable("VD_DEMO_BUILD", null);
		}

		Assert.Equal(GameState.SelectLevelMenuWorld01, State());
		// Level01 and Level03 open as demo levels, while Level04 and Level05, both reached by
		// profile 105, stay locked.
		foreach (string demo in new string[] { "World01-Level01", "World01-Level03" }) Assert.True(IsTouchable(demo), demo);
		foreach (string reached in new string[] { "World01-Level04", "World01-Level05" }) Assert.False(IsTouchable(reached), reached);
	}
	#endregion

	#region Pause rules
	[Fact]
	public void BackToTheMenuFromALevelBeforeTheFirstWorldLoadsTheMainMenu()
	{
		TestLevel level = FloorLevel();
		// Level numbers here are world × 100 + level (202 is World02-Level02), so 5 comes before
		// World01.
		level.levelNumber = 5;
		level.Start();

		Program.Run("touch HudPause");
		Program.Run("touch HudPauseBackToMainMenu");
		Program.Run("touch ConfirmBackToMainMenuYes");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(GameState.MainMenu, State());
	}

	[Fact]
	public void TheBackKeyPausesBacksOutOfThePauseSettingsAndResumes()
	{
		FloorLevel().Start();

		Program.Run("key Escape");
		Assert.Equal(GameState.PauseMainMenu, State());
		Program.Run("touch HudPauseSettingsMenu");
		Program.Run("key Escape");
		Assert.Equal(GameState.PauseMainMenu, State());
		Program.Run("key Escape");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(GameState.Playing, State());
		Assert.False(VD_GameWorldManager.Instance.IsPaused());

		// A touch with a finger id past the five kept, as a sixth finger gives, pauses too.
		Input.SetTouches(new UnityEngine.Touch(7, TestLevel.ScreenPoint("HudPause", 0.5f, 0.5f), TouchPhase.Began));
		Program.Step();
		Program.Step();
		Program.Settle();
		Assert.Empty(Engine.Exceptions);
		Assert.Equal(GameState.PauseMainMenu, State());
	}

	[Fact]
	public void GoingToTheBackgroundPausesTheLevel()
	{
		FloorLevel().Start();

		// A pause and unpause of the engine stand for the app going to the background and coming
		// back.
		Engine.Pause(true);
		Engine.Pause(false);
		Program.Settle();

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(GameState.PauseMainMenu, State());
	}
	#endregion

	#region Movement rules
	[Fact]
	public void TheBornFallsFasterAndFasterLandsOnTheFloorAndWalksFromBlackOntoMagenta()
	{
		TestLevel level = new TestLevel();
		// Columns 0..63 of the floor are Solid and columns 64..127 are Unpaintable, both over rows
		// 0..7, and the Born spawns 40 rows up over the Solid part.
		level.Fill(0, 0, 0, 63, 7, TestLevel.Solid);
		level.Fill(0, 64, 0, 127, 7, TestLevel.Unpaintable);
		level.respawn = TestLevel.World(0, 40, 40);
		level.Start(false);

		float lastDrop = 0f;
		float firstDrop = -1f;
		// The fall in each step must not shrink by more than 0.001, except on steps touching the
		// floor, and the last fall must be more than twice the first, which shows the Born
		// speeding up.
		for (int i = 0; i < 120 && !TestLevel.IsStanding(); i++)
		{
			float before = Body().GetPosition().y;
			Program.Step();
			float drop = before - Body().GetPosition().y;
			if (drop > 0f && firstDrop < 0f) firstDrop = drop;
			if (Body().collisionInfo.Floor.collisionWithTerrain.hasCollided) continue;
			Assert.True(drop >= lastDrop - 0.001f, "drop " + drop + " after " + lastDrop);
			lastDrop = drop;
		}
		Assert.True(TestLevel.IsStanding());
		Assert.True(lastDrop > firstDrop * 2f, firstDrop + " then " + lastDrop);
		Assert.Equal(TestLevel.TopOfRow(7), Body().GetPosition().y, 2);

		// 45 frames to the right take the Born past column 70, into the Unpaintable part, where it
		// must still stand at the floor top.
		TestLevel.Hold("HudSlider", 0.8f, 45);
		Program.Frames(10);

		Assert.Empty(Engine.Exceptions);
		Assert.True(Body().GetPosition().x > TestLevel.World(0, 70, 0).x, "x " + Body().GetPosition().x);
		Assert.True(TestLevel.IsStanding());
		Assert.Equal(TestLevel.TopOfRow(7), Body().GetPosition().y, 2);
	}

	[Fact]
	public void BlackAndMagentaWallsStopTheWalk()
	{
		TestLevel level = FloorLevel();
		// A Solid wall over columns 70..75 and an Unpaintable one over columns 10..15, both from
		// row 8 up to 40, with the Born spawned between them at column 40.
		level.Fill(0, 70, 8, 75, 40, TestLevel.Solid);
		level.Fill(0, 10, 8, 15, 40, TestLevel.Unpaintable);
		level.respawn = TestLevel.World(0, 40, 8);
		level.Start();
		float halfWidth = Body().GetWidth() * 0.5f;

		TestLevel.Hold("HudSlider", 0.8f, 60);
		// The wall's left face is column 70's centre minus half a pixel, and it must meet the
		// Born's right side, its x plus half its width.
		float blackWall = TestLevel.World(0, 70, 0).x - TestLevel.PixelWidth * 0.5f;
		Assert.Equal(blackWall, Body().GetPosition().x + halfWidth, 1);
		TestLevel.Hold("HudSlider", 0.2f, 90);
		// The right face of column 15 is where the Born's left side has to stop.
		float magentaWall = TestLevel.World(0, 15, 0).x + TestLevel.PixelWidth * 0.5f;

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(magentaWall, Body().GetPosition().x - halfWidth, 1);
		Assert.True(TestLevel.IsStanding());
	}

	[Fact]
	public void AJumpRisesToTheHeightOfItsTuningAndARoofCutsItShort()
	{
		TestLevel level = FloorLevel();
		// A roof over columns 0..40 and rows 20..24; spawning at column 70 lets the first jump run
		// free.
		level.Fill(0, 0, 20, 40, 24, TestLevel.Solid);
		level.respawn = TestLevel.World(0, 70, 8);
		level.Start();
		float floor = Body().GetPosition().y;
		// The jump starts at maxVelocityDefault.y and loses gravity * maxVelocityDefault.y each second.
		float tuned = Body().maxVelocityDefault.y / (2f * VD_PhysicsManager.Instance.gravity);

		// Worked example of the tuned height: a start speed of 400 with gravity 2 gives 400 / (2 ×
		// 2) = 100, and the free jump must come within one pixel height of it.
		float free = JumpPeak(30) - floor;
		Program.Frames(30);
		// Walking left for 40 frames puts the Born under the roof, which is checked as an x left
		// of column 35.
		TestLevel.Hold("HudSlider", 0.2f, 40);
		Program.Frames(20);
		Assert.True(Body().GetPosition().x < TestLevel.World(0, 35, 0).x, "under the roof " + Body().GetPosition().x);
		float cut = JumpPeak(30) - floor;
		Program.Frames(30);

		Assert.Empty(Engine.Exceptions);
		Assert.True(Math.Abs(tuned - free) < TestLevel.PixelHeight, tuned + " " + free);
		// The roof's lowest row is 20, so its underside is the top of row 19, and the head (floor
		// + rise + height) must not pass it.
		float roof = TestLevel.TopOfRow(19);
		Assert.True(floor + cut + Body().GetHeight() <= roof + 0.01f, "head " + (floor + cut + Body().GetHeight()) + " roof " + roof);
		Assert.True(cut > 5f, "cut " + cut);
		Assert.True(TestLevel.IsStanding());
	}

	[Fact]
	public void TheBornThatLandsOverALedgesEdgeWithRightHeldWalksOnAlongTheLedge()
	{
		TestLevel level = new TestLevel();
		// Floor rows 0..5, and a ledge from column 60 over rows 6..10; the Born spawns 2 units
		// left of the ledge edge and 10 units above its top.
		level.Floor(6);
		level.Fill(0, 60, 6, 127, 10, TestLevel.Solid);
		float edge = TestLevel.World(0, 60, 0).x - TestLevel.PixelWidth * 0.5f;
		level.respawn = new Vector3(edge - 2f, TestLevel.TopOfRow(10) + 10f, 0f);
		level.Start(false);

		TestLevel.Hold("HudSlider", 0.8f, 30);

		Assert.Empty(Engine.Exceptions);
		Assert.True(Body().GetPosition().x > edge + 40f, "x " + Body().GetPosition().x);
		Assert.Equal(TestLevel.TopOfRow(10), Body().GetPosition().y, 2);
	}

	[Fact]
	public void TheBornSlidesDownASlopeSteeperThanTheTerrainAngleLimit()
	{
		TestLevel level = FloorLevel();
		// Down to the right, 4 rows a column: the terrain reads it at 63 degrees.
		for (int x = 30; x < 60; x++) level.Fill(0, x, 8, x, 8 + (60 - x) * 4, TestLevel.Solid);
		// Column 50 is filled up to row 8 + (60 − 50) × 4 = 48, so the spawn is 5 units above the
		// slope there.
		level.respawn = new Vector3(TestLevel.World(0, 50, 0).x, TestLevel.TopOfRow(8 + 40) + 5f, 0f);
		level.Start(false);

		Program.Frames(40);

		Assert.Empty(Engine.Exceptions);
		Assert.True(Body().GetPosition().x > TestLevel.World(0, 60, 0).x, "x " + Body().GetPosition().x);
		Assert.Equal(TestLevel.TopOfRow(7), Body().GetPosition().y, 2);
	}

	[Fact]
	public void TheCameraFollowsTheBornIntoTheNextScreenAndBack()
	{
		TestLevel level = FloorLevel();
		// The spawn at x 200 is on screen 0, so the camera starts at x 0.
		level.respawn = new Vector3(200f, -100f, 0f);
		BackgroundMoving front = null;
		level.addObjects = delegate(TestLevel l)
		{
			front = l.Add("FrontLayer", typeof(BackgroundMoving)).GetComponent<BackgroundMoving>();
			front.transform.position = new Vector3(0f, 30f, -9f);
			front.yDisplacement = true;
		};
		level.Start();
		Assert.Equal(0, VD_ScreenManager.Instance.GetCurrentScreenNumber());
		Assert.Equal(0f, VD_GameCamera.Instance.transform.position.x);

		TestLevel.Hold("HudSlider", 0.8f, 30);
		Program.Frames(30);
		// Once the Born is past half a screen width, screen 1 is current and the camera sits one
		// ScreenWidth to the right.
		Assert.True(Body().GetPosition().x > TestLevel.ScreenWidth * 0.5f);
		Assert.Equal(1, VD_ScreenManager.Instance.GetCurrentScreenNumber());
		Assert.Equal(TestLevel.ScreenWidth, VD_GameCamera.Instance.transform.position.x, 1);
		// A front layer moves against the camera, from its own place.
		Assert.Equal(30f - 0.9f * VD_GameCamera.Instance.transform.position.y, front.transform.position.y, 1);

		// Walking left for 40 frames, 10 more than the walk right, brings the Born back onto
		// screen 0.
		TestLevel.Hold("HudSlider", 0.2f, 40);
		Program.Frames(30);

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(0, VD_ScreenManager.Instance.GetCurrentScreenNumber());
		Assert.Equal(0f, VD_GameCamera.Instance.transform.position.x, 1);
	}
	#endregion
}
