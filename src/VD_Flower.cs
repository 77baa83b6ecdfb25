/*
 * A colour flower collected by the Born object. In Idle it loops an ambient sound while its child
 * trigger is active. Once PhysicsTriggerEnter sees Born, it runs a timed sequence that locks
 * input, gives the colour to Born's aura, fades to the loading screen and loads tutorialLevel.
 * UpdateState picks the next step from timers and the loading HUD, while ChangeState applies each
 * step's visual and audio effects before passing the state to the base. Reset marks the flower
 * Taken when the event for its colour has already happened.
 */
using UnityEngine;

public class VD_Flower : VD_Logic 
{
    VD_LogicBornTrigger soundTrigger;
	public TerrainColor flowerColor;
	public Mesh flowerMesh;
	public Mesh takenFlowerMesh;
	public string tutorialLevel;
	
	VD_HudPalette hudPalette;
	VD_InputManager inputManager;
	VD_HudLoading hudLoading;
	VD_AudioManager audioManager;
	float elapsedTimeStep00;
	/// <summary>
	/// Step02 lasts 5 seconds. elapsedTimeStep00 is never assigned, so it stays 0 and Step00 moves
	/// to Step02 on its first update.
	/// </summary>
	float elapsedTimeStep02 = 5.0f;
	
	bool hasBeenActivated;
	bool loadTutorialLevel;
	
	GameObject flowerLight;
    GameObject flowerLightPoints;
    GameObject flowerGlow;

    public float lightPointsMoveSpeed = 0.1f;

	float currentElapsedTime;
	
	public override void Initialize()
	{
		audioManager = VD_AudioManager.Instance;
		hudPalette = VD_HudPalette.Instance;
		inputManager = VD_InputManager.Instance;
		hudLoading = VD_HudLoading.Instance;

        soundTrigger = GetComponentInChildren<VD_LogicBornTrigger>();

        base.Initialize();
        // The children FlowerLight, FlowerGlow and FlowerLightPoints must exist; if FindChild
        // returns null, the .gameObject access throws.
        flowerLight = transform.FindChild("FlowerLight").gameObject;
		AnimatedUV animatedUV;
		animatedUV = GetComponentInChildren<AnimatedUV>();
		animatedUV.SETCOLOR = true;
        flowerGlow = transform.FindChild("FlowerGlow").gameObject;
        AnimatedUV animatedUVv;
		animatedUVv = GetComponentInChildren<AnimatedUV>();
		animatedUVv.SETCOLOR = true;
        flowerLightPoints = transform.FindChild("FlowerLightPoints").gameObject;
	}
	
	public override void Reset()
	{
		audioManager.StopFx("Flower_ambient", gameObject);
		// Chooses the collected-colour event that matches this flower. A match sets the starting
		// state to Taken before base.Reset runs; nothing here sets it back.
		switch(flowerColor)
        {
            case TerrainColor.Blue:
                if (gameWorldManager.EventHappened(GameEvent.GetBlueColor))
                {
                    initialState = LogicState.Taken;
                }
                break;
            case TerrainColor.Red:
                if (gameWorldManager.EventHappened(GameEvent.GetRedColor))
                {
                    initialState = LogicState.Taken;
                }
                break;
            case TerrainColor.Black:
                if (gameWorldManager.EventHappened(GameEvent.GetEraserColor))
                {
                    initialState = LogicState.Taken;
                }
                break;
            case TerrainColor.Brown:
                if (gameWorldManager.EventHappened(GameEvent.GetBrownColor))
                {
                    initialState = LogicState.Taken;
                }
                break;
            case TerrainColor.Green:
                if (gameWorldManager.EventHappened(GameEvent.GetGreenColor))
                {
                    initialState = LogicState.Taken;
                }
                break;
            case TerrainColor.Yellow:
                if (gameWorldManager.EventHappened(GameEvent.GetYellowColor))
                {
                    initialState = LogicState.Taken;
                }
                break;
        }

        base.Reset();

        // Cleared after the base reset so that a touch recorded earlier cannot restart the
        // sequence.
        hasBeenActivated = false;
	}

    protected bool IsBorn(VD_Physics p)
    {
        // Compares instance ids of the touching object and Born's physics object, so only Born
        // itself counts.
        return p.gameObject.GetInstanceID() == gameWorldManager.GetBorn().GetBornPhysics().gameObject.GetInstanceID();
    }

    protected void PhysicsTriggerEnter(VD_Physics col)
    {
        if (IsBorn(col))
        {
            hasBeenActivated = true;
        }
    }

    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            // Idle is the only state that drives the ambient loop, and leaving it stops the loop
            // before Step00.
            case LogicState.Idle:
                UpdateAmbientSound();
                if (hasBeenActivated)
                {
                    audioManager.StopFx("Flower_ambient", GetFxGameObject());
                    return LogicState.Step00;
                }
                break;
            case LogicState.Step00:
                if (currentElapsedTime >= elapsedTimeStep00)
                    return LogicState.Step02;
                currentElapsedTime += Time.deltaTime;
                break;
            // UpdateState never chooses Step01; if it is entered some other way, it passes
            // straight to Step02.
            case LogicState.Step01:
                return LogicState.Step02;
            case LogicState.Step02:
                if (currentElapsedTime >= elapsedTimeStep02)
                    return LogicState.Step03;
                currentElapsedTime += Time.deltaTime;
                break;
            // Waits for the loading overlay shown on entering Step03 to become opaque.
            case LogicState.Step03:
                if (hudLoading.IsOpaque())
                    return LogicState.Step04;
                break;
            case LogicState.Step04:
                break;
            default: break;
        }
        return currentState;
    }

    private void UpdateAmbientSound()
    {
        if (soundTrigger.IsActivated())
        {
            // Called every Idle frame, so the sound follows the trigger both on and off.
            audioManager.PlayFx("Flower_ambient", GetFxGameObject(),false,true);
        }
        else
        {
            audioManager.StopFx("Flower_ambient", GetFxGameObject(), true);
        }
    }

    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Idle:
                GetComponent<MeshFilter>().sharedMesh = flowerMesh;
                flowerLight.renderer.enabled = true;
                flowerGlow.renderer.enabled = true;
                flowerLightPoints.renderer.enabled = true;
                break;
            case LogicState.Taken:
                GetComponent<MeshFilter>().sharedMesh = takenFlowerMesh;
                // The flower's VD_Physics is switched off in the Taken state that Reset picks for
                // colours already collected.
                GetComponent<VD_Physics>().Disable();
                flowerLight.renderer.enabled = false;
                flowerGlow.renderer.enabled = false;
                flowerLightPoints.renderer.enabled = false;
                break;
            case LogicState.Step00:
                // currentElapsedTime is shared by the timed steps, so each one zeroes it on entry;
                // otherwise Step02 would start with time left over from Step00.
                currentElapsedTime = 0.0f;
                GetComponent<MeshFilter>().sharedMesh = takenFlowerMesh;
                flowerGlow.renderer.enabled = false;
                inputManager.DisableControl();
                gameWorldManager.GetBorn().SetGetColorState(true);
                hudPalette.AutoFoldPalette();
                audioManager.FadeOutSong();
                audioManager.PlayFx("Flower_grab", GetFxGameObject(), true);
                audioManager.PlayFx("Flower_grab2", GetFxGameObject(), true);
                gameWorldManager.ActivateRamble(RambleType.Long, false, true, 0.2f);
                gameWorldManager.GetBorn().GetAura().SetColor(flowerColor);
                break;
            case LogicState.Step01:
                break;
            case LogicState.Step02:
                currentElapsedTime = 0.0f;
                break;
            case LogicState.Step03:
                currentElapsedTime = 0.0f;
                hudLoading.SetColor(LoadingColor.White);
                hudLoading.Show(true, true);
                gameWorldManager.FadeOutSong();
                break;
            case LogicState.Step04:
                currentElapsedTime = 0.0f;
                inputManager.EnableControl();
                // Restores the input that Step00 locked before the level load begins.
                gameWorldManager.LoadLevel(tutorialLevel,true);
                break;
            default: break;
        }
        base.ChangeState(newState);
    }

    public override void UpdateLogic()
	{
		base.UpdateLogic();

        UpdateLightPoints();
	}

    private void UpdateLightPoints()
    {
        // Scrolls the light-points texture; at speed 0.1 and 60 fps this adds about 0.00167 per
        // frame, and any offset past 1 wraps back by 1.
        Vector2 offset = flowerLightPoints.renderer.material.GetTextureOffset("_AlphaBlendTex");
        offset.y += lightPointsMoveSpeed * Time.deltaTime;
        if (offset.y > 1.0f)
        {
            offset.y -= 1.0f;
        }
        flowerLightPoints.renderer.material.SetTextureOffset("_AlphaBlendTex", offset);
    }
}
