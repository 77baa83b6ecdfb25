/*
 * Declares the shared types that the rest of the program builds on: delegates for mapping assets,
 * paths and GUIDs and for loading assets by path and type; small interfaces for sprite meshes,
 * camera users, sprite aggregation and doubly linked list items; an internal audio record; and
 * many enums for game flow, events, input, level settings and per-object logic states. None of the
 * enums gives explicit values, so each member takes its position counted from zero. Inserting,
 * removing or reordering a member renumbers every member after it, which matters wherever these
 * values are stored, sent or compared as integers.
 */
using UnityEngine;


/// <summary>
/// Delegates being used
/// </summary>
public delegate string              GetAssetPathDelegate(Object asset);
/// <summary>
/// Takes one string and returns one string; ISpriteAggregator.Aggregate receives a delegate of this
/// type as its path2Guid argument.
/// </summary>
public delegate string              GUIDFromPathDelegate(string guid);
/// <summary>
/// AssetLoaderDelegate and LoadAssetDelegate have the same signature but are separate delegate
/// types, so an instance of one cannot be passed where the other is expected without wrapping it;
/// Aggregate takes the LoadAssetDelegate form.
/// </summary>
public delegate Object              AssetLoaderDelegate(string path, System.Type type);
public delegate Object              LoadAssetDelegate(string path, System.Type type);






/// <summary>
/// This interface is necessary for all the graphics with sprite functionality
/// </summary>
public interface ISpriteMesh
{
    /// <summary>
    /// The sprite is the only member a caller can assign here; texture, material, vertices and uvs
    /// are exposed read-only.
    /// </summary>
    SpriteRoot sprite { get; set; }
    Texture texture { get; }
    Material material { get; }
    Vector3[] vertices { get; }
    Vector2[] uvs { get; }

    /// <summary>
    /// Apart from UpdateColors, none of these methods takes any data, so an implementation works
    /// from its own state and the assigned sprite.
    /// </summary>
    void Init();
    void UpdateVerts();
    void UpdateUVs();
    void UpdateColors(Color color);
    /// <summary>
    /// Hide takes a flag rather than toggling, and IsHidden reports the current state.
    /// </summary>
    void Hide(bool tf);
    bool IsHidden();
}



/// <summary>
/// This interface is necessary for all the cameras who render the image we want in the texture
/// </summary>
public interface IUseCamera
{
    /// <summary>
    /// The parameterless overload leaves the choice of camera to the implementer, while the other
    /// takes the camera explicitly; RenderCamera can also be read or replaced directly.
    /// </summary>
    void SetCamera();
    void SetCamera(Camera c);
    Camera RenderCamera { get; set; }
}


public interface ISpriteAggregator
{
    /// <summary>
    /// The three delegates are passed in as arguments, so the aggregator receives its lookups from
    /// the caller; the two read-only arrays are the only members through which this interface
    /// exposes anything after the call.
    /// </summary>
    void Aggregate(PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid);
    Texture2D[] SourceTextures { get; }
    CSpriteFrame[] SpriteFrames{get;}
}


//----------------------------------------------
public interface IEZLinkedListItem<T>
{
    /// <summary>
    /// T has no constraint, so nothing forces prev and next to refer to the implementing type; both
    /// are settable so list code can relink items in place.
    /// </summary>
    T prev { get; set; }
    T next { get; set; }
}


/// <summary>
/// Internal, so usable only inside this assembly; as a struct it is copied on assignment, so
/// changing a field of a copy does not change the original.
/// </summary>
internal struct AudioComponentWithGameObject
{
    public GameObject gameObjectWhereFxComesFrom;
    public bool fadeInFx;
    public string fxName;
    public string name;
}


public enum AudioType
{
    Fx,
    Song,
    Voice
}


public enum BornType
{
    Born,
    BabyBorn
}


public enum ColorMode
{
    Add,
    Subtract
}


/// <summary>
/// Enumeration for different ALIGNMENTS, for UI ititialization
/// </summary>
public enum HudAlignment
{
    /// <summary>
    /// The trailing comma after Center is allowed and adds no member; Center has value 4.
    /// </summary>
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    Center,
}


public enum HudMode
{
    TwoFingers,
    OneFingerLeft,
    OneFingerRight,
    Accelerometer,
    AccelerometerWithJump
}


public enum Language
{
    English,
    Spanish,
    French,
    Italian,
    German,
    Catalan,
    Internet,
    Russian,
    Polish,
    Japanese,
    Chinese,
    Korean,
    Galician,
    /// <summary>
    /// Error is the last member, value 13 with the current list.
    /// </summary>
    Error
}


public enum CollisionLayer
{
    /// <summary>
    /// Eleven members, WalkingEnemy 0 through Void 10; the semicolon after the closing brace is an
    /// empty declaration and changes nothing.
    /// </summary>
    WalkingEnemy,
    Standard,
    Fillior,
    Mandakkar,
    Born,
    Vaccumore,
    Static,
    ProbeShot,
    Coconut,
    AntenaRay,
    Void,

};


public enum ExtrasUnviewedArtGalleryEvents
{
	/// <summary>
	/// Nine pages of six images give 54 members laid out row by row, so a member's value is page ×
	/// 6 + image: Page2Image03 is 2 × 6 + 3 = 15 and Page8Image05 is 53. The Image05 members are
	/// spelled Unviewed with a lowercase v.
	/// </summary>
	HasUnViewedPage0Image00,
	HasUnViewedPage0Image01,
	HasUnViewedPage0Image02,
	HasUnViewedPage0Image03,
	HasUnViewedPage0Image04,
	HasUnviewedPage0Image05,
	HasUnViewedPage1Image00,
	HasUnViewedPage1Image01,
	HasUnViewedPage1Image02,
	HasUnViewedPage1Image03,
	HasUnViewedPage1Image04,
	HasUnviewedPage1Image05,
	HasUnViewedPage2Image00,
	HasUnViewedPage2Image01,
	HasUnViewedPage2Image02,
	HasUnViewedPage2Image03,
	HasUnViewedPage2Image04,
	HasUnviewedPage2Image05,
	HasUnViewedPage3Image00,
	HasUnViewedPage3Image01,
	HasUnViewedPage3Image02,
	HasUnViewedPage3Image03,
	HasUnViewedPage3Image04,
	HasUnviewedPage3Image05,
	HasUnViewedPage4Image00,
	HasUnViewedPage4Image01,
	HasUnViewedPage4Image02,
	HasUnViewedPage4Image03,
	HasUnViewedPage4Image04,
	HasUnviewedPage4Image05,
	HasUnViewedPage5Image00,
	HasUnViewedPage5Image01,
	HasUnViewedPage5Image02,
	HasUnViewedPage5Image03,
	HasUnViewedPage5Image04,
	HasUnviewedPage5Image05,
	HasUnViewedPage6Image00,
	HasUnViewedPage6Image01,
	HasUnViewedPage6Image02,
	HasUnViewedPage6Image03,
	HasUnViewedPage6Image04,
	HasUnviewedPage6Image05,
	HasUnViewedPage7Image00,
	HasUnViewedPage7Image01,
	HasUnViewedPage7Image02,
	HasUnViewedPage7Image03,
	HasUnViewedPage7Image04,
	HasUnviewedPage7Image05,
	HasUnViewedPage8Image00,
	HasUnViewedPage8Image01,
	HasUnViewedPage8Image02,
	HasUnViewedPage8Image03,
	HasUnViewedPage8Image04,
	HasUnviewedPage8Image05,
}


public enum ExtrasUnviewedMinigameEvents
{
	/// <summary>
	/// Values start at zero, so the number in each name is one more than its value:
	/// HasUnViewedMinigame3 is 2.
	/// </summary>
	HasUnViewedMinigame1,
	HasUnViewedMinigame2,
	HasUnViewedMinigame3,
	HasUnViewedMinigame4,
	HasUnViewedMinigame5,
}


public enum GameEvent
{
	GetBlueColor,
	GetEraserColor,
	GetRedColor,
	GetGreenColor,
	GetYellowColor,
	GetBrownColor,
	
	ClearedLevelWithBabyBornTransform,
	ClearedLevelWithEraserTutorial,
	ClearedLevelWithBlueTutorial,
	ClearedLevelWithGreenTutorial,
	ClearedLevelWithYellowTutorial,
	ClearedLevelWithRedTutorial,
	ClearedLevelWithBrownTutorial,
	GameCleared,
	ClearedAllLevelsInChallengeModeExceptLast,
	GameClearedInChallengeMode,
	UnlockedChallengeMode,
	HasDoneUnlockedChallengeModeCutScene,
	UnlockedInternetLanguage,
	HasDoneUnlockedInternetLanguageCutScene,
	AutoActivateChallengeModeAnimationDone,
	AutoActivateInternetLanguageDone,


	UnlockedNewBackground,
	HasSeenCredits,
	HasDoneEraserTutorial,
	 
	HasShownUnlockedChallengeModeLabel,
	HasShownUnlockedInternetLanguageLabel,
	StartedGame,
	TriedInternetLanguage,
    YouAreBorn,

	// Achievements
	UnlockAchievement_CHAPTER_1_NORMAL,
	UnlockAchievement_CHAPTER_2_NORMAL,
	UnlockAchievement_CHAPTER_3_NORMAL,
	UnlockAchievement_CHAPTER_4_NORMAL,
	UnlockAchievement_CHAPTER_5_NORMAL,
	UnlockAchievement_CHAPTER_1_VOID,
	UnlockAchievement_CHAPTER_2_VOID,
	UnlockAchievement_CHAPTER_3_VOID,
	UnlockAchievement_CHAPTER_4_VOID,
	UnlockAchievement_CHAPTER_5_VOID,
	UnlockAchievement_BEAT_STORY,
	UnlockAchievement_BEAT_VOID,
	UnlockAchievement_EASTER_EGG,
	UnlockAchievement_SECRET_LANGUAGE,
	UnlockAchievement_MASTER_OF_COLORS,
	UnlockAchievement_VOID_IS_HARD,
	UnlockAchievement_SNAIL_SLAYER,
	UnlockAchievement_DEATH_BRINGER,
	UnlockAchievement_REBOUND_KING,
	UnlockAchievement_AGAINST_THE_CURRENT,
	UnlockAchievement_CAROM_SHOT,
	UnlockAchievement_FEED_ME_SEYMOUR,
	UnlockAchievement_YOU_ARE_BORN,
	UnlockAchievement_PACIFIST,
    
    Error							
}

public enum GameState 
{    
    // General
	NotInitialized,
	LoadingPlayMode,
	LoadingMenuMode,
	Playing,
	PauseMainMenu,
	MainMenu,
	SettingsMenu,
	/// <summary>
	/// SelectLevelMenuWorld01 is value 7 but World02 to World05 are 17 to 20, so the other world
	/// menus cannot be reached by adding an offset to World01.
	/// </summary>
	SelectLevelMenuWorld01,
	SelectProfileMenu,
	Quit,
	KeyboardInputProfileName,
	KeyboardInputProfileNameFirstTime,
	DeleteProfile,
	DeleteProfileConfirmation,
	CutSceneStoryTelling,
	LoadingCutSceneStoryTelling,
	ExtrasMenu,
	SelectLevelMenuWorld02,
	SelectLevelMenuWorld03,
	SelectLevelMenuWorld04,
	SelectLevelMenuWorld05,
	PauseSettingsMenu,
	PauseConfirmBackToMainMenu,
	PauseConfirmResetLevel,
	SelectControlsFirstTime,
	SelectLanguageFirstTime,
	PauseHudPaletteConfirmResetLevel,
	PurchaseFullMenu,
	PurchaseWaiting,
	AddsScreen,
	LoadingNextLevel,
	VoidTransitionInside,
	VoidTransitionOutside,
	Minigame,
	MinigameFinish,

	ConfirmMinigameBackToMainMenu,
	ConfirmMinigameResetLevel,
	MinigamePause,
	ConfirmPauseMinigameBackToMainMenu,
	ConfirmPauseMinigameResetLevel,
	PauseMinigameSettingsMenu,
	ArtGallery,
	QualityOptions,
	PauseQualityOptions,
	EndDemoScreen,
	Achievements,
	SelectLanguage,
	SelectLanguagePause,
	PauseDisconnectedPad,
	SelectLevelDefault
};

/// <summary>
/// This Enum defines in which direction the bkg is moving
/// </summary>
public enum BackgroundMoveDirection
{
    ToLeftLevel,
    ToRightLevel,
    ToCenter
};

public enum CameraMode
{
    CameraNormal,
    CameraVoid,
    ZoomIn,
    ZoomOut,
    CameraMenu
};

public enum ChangeLevelType
{
	AdvanceRight,
	Fall,
	Teleport
}

public enum ControlModes
{
	Gamepad,
	WiiClassic,
	WiiRemote,
	WiiPro
};

public enum DarknessType
{
    FullDarkness,
    Translucid

};

public enum Direction
{
    Floor,
    Roof,
    Left,
    Right
}


public enum Dying
{
    Normal,
    Explode,
    Smashed,
    Sucked,
    Box,
    FireCocorain,
    Void,
    Fire
}


public enum LevelFlags
{
    Normal,
    AfterTutorial,
    Challenge
};


public enum LevelTemperature
{
	Normal,
	Hot,
	Cold,
	VeryCold
};

public enum LoadingColor
{
	Black,
	White,
	Red
};

public enum LogicState
{
    Idle,
    Walk,
    Die,
    DieByFalling,
    JumpRising,
    Fall,
    Landing,
    PushLoop,
    SlideLoop,
    LearnColor,
    TurningAround,
    Chase,
    Attack,
    Patrolling,
    LosingTargetScream,
    Roaring,
    Activated,
    ActivatedButCantActivateAgain,
    NeverActivated,
    Disactivated,
    Crash,
    Spawn,
    PerformingAnimation,
    RemoveAllPainting,
    Flash,
    Restoring,
    RemoveAllPaintingFirstTime,
    FlashFirstTime,
    RestoringFirstTime,
    Bouncing,
    Roar,
    Blocked,
    Unblocked,
    Sleep,
    Wake,
    JumpStart,
    StickedStart,
    JumpTop,
    IdleBorder,
    PushStart,
    PushEnd,
    Turn,
    IceWalkLoop,
    IceStopLoop,
    IceStopEnd,
    SlideStop,
    IceWalkEnd,
    WalkStart,
    WalkEnd,
    /// <summary>
    /// Step00 to Step10 are consecutive, but Step11 to Step15 and Step16 to Step45 sit in later
    /// blocks, so stepping by adding to Step00 only stays in order up to Step10.
    /// </summary>
    Step00,
    Step01,
    Step02,
    Step03,
    Step04,
    Step05,
    Step06,
    Step07,
    Step08,
    Step09,
    Step10,
    StoryTellingMode,
    Show,
    Hide,
    JustRebornDisactivated,
    JustRebornActivated,
    Taken,
    StickedLoop,
    WalkToChase,
    LosingTargetToWalk,
    DieMorphed,
    DieUnmorphed,
    IceChase,
    StickedStartMorphed,
    StickedStartUnmorphed,
    StickedLoopMorphed,
    StickedLoopUnmorphed,
    CrashUnmorphed,
    CrashMorphed,
    SlideLoopUnmorphed,
    SlideLoopMorphed,
    FallUnmorphed,
    FallMorphed,
    LandingUnmorphed,
    LandingMorphed,
    BouncingMorphed,
    BouncingUnmorphed,
    ScreamAfterAttack,
    LosingTarget,
    TurnToChase,
    CannotBeActivated,
    IceWalkStart,
    IdleAfterBorder,
    PushUp,
    PushDown,
    Step11,
    Step12,
    Step13,
    Step14,
    Step15,
    StoppedAtMaxY,
    StoppedAtMinY,
    Skid,
    InitializeProbe,
    DoingProbeShot,
    ResultsCalculated,
    CalculatingResults,
    Disconnected,
    RemovePaintings,
    RemovePaintingsToIdle,
    SleepStart,
    SleepInhale,
    SleepExhale,
    Stunt,
    AttackStart,
    AttackEnd,
    Alert,
    ReturningToCenter,
    Center,
    RemovePaintingsEnd,
    IdleToRemovePaintings,
    IdleAlternate,
    IdleToAlert,
    AlertToIdle,
    RecuperationFromAttack,
    ReachedPosition,
    StartFlashing,
    Flashing,
    StopFlashing,
    Painting,
    FadeIn,
    WaitingToFadeOut,
    FadeOut,
    Moving,
    IdleAlternate2,
    VoidStart,
    VoidStartToChase,
    VoidEatScreen,
    TeleportAppearStart,
    TeleportAppear,
    TeleportDisappear,
    DoTransform,
    TransformDone,
    IdleBlink,
    IdleCold,
    IdleHot,
    Sneeze,
    IdleToHot,
    HotToIdle,
    DoTransformStart,
    IdleAfterLosingTarget,
    PerformingAnimationStart,
    PerformingAnimationEnd,
    PerformingAnimationWalk,
    VoidEatScreenEnded,
    Step16,
    Step17,
    Step18,
    Step19,
    Step20,
    Step21,
    Step22,
    Step23,
    Step24,
    Step25,
    Step26,
    Step27,
    Step28,
    Step29,
    Step30,
    Step31,
    Step32,
    Step33,
    Step34,
    Step35,
    Step36,
    Step37,
    Step38,
    Step39,
    Step40,
    Step41,
    Step42,
    Step43,
    Step44,
    Step45,
    Look,
    InitIdle,
    PaintStart,
    ClickStart,
    EraseStart,
    EraseLoop,
    IdleStart,
    EraseEnd,
    PaintLoop,
    NoPaintLeftStart,
    NoPaintLeftLoop, 
    NoPaintLeftEnd,
    PaintEnd,
    FastFadeOut
}

public enum MoveDirection
{
    /// <summary>
    /// MoveDirection and Orientation both give Left 0 and Right 1, so an integer cast between them
    /// keeps those two; Stop, value 2, has no Orientation counterpart.
    /// </summary>
    Left,
    Right,
    Stop
}

public enum Orientation
{
    Left,
    Right
}
