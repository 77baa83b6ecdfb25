/*
 * Drives a checkpoint through a state machine: untouched, a flash, a phase that clears paintings
 * outward from the respawn node, a restoring phase, and then rest. UpdateState reads the running
 * phase's Update method to pick the next state, and ChangeState runs the matching Start method
 * once on entry, so each Start always runs before its Update. During removal, RemovePaints hands
 * this checkpoint to the physics manager, and AddRemovingQuad draws a capped number of quads per
 * frame on the local terrain painter. Restoring rebuilds the automatic paintings and fades the
 * frame to the world colour. RespawnBorn later puts the character at the respawn node with the
 * saved form.
 */
using UnityEngine;

public class VD_LogicCheckPoint : VD_LogicBornTrigger {
	
	// Non visible variables
	protected VD_PhysicsManager physicsManager;
	protected VD_HudPalette hudPalette;
	protected VD_LogicBornAura bornAura;
	protected VD_BrushManager brushManager;
	protected Transform respawnNode;
	protected GameObject checkPointInsider;
	protected GameObject checkPointStars;
	protected GameObject checkPointFugunas;
	protected VD_HudManager hudM;
	protected float timeToResetState = 0.3f;
	/// <summary>
	/// Resting scale of the CheckPointFugunas child: Disactivated snaps to it and Restoring moves
	/// back toward it.
	/// </summary>
	public float minFugunasScale;
	/// <summary>
	/// Units per second that UpdateFugunasScale adds to or takes from every scale axis. The flash
	/// and removal phases each set their own value.
	/// </summary>
	private float currentFugunasGrowSpeed;
	private float targetFugunasScale;
	/// <summary>
	/// Drives the size of the removal square during RemoveAllPainting. It starts at
	/// startingRemovingEffectDistance and is always clamped to removingEffectDistance.
	/// </summary>
	private float currentRemovingEffectDistance;
	private Vector3 targetInsiderScale;
	private Vector3 initialInsiderScale;
	/// <summary>
	/// When true, Initialize hides the visuals and starts in Hide, and activation goes straight to
	/// Disactivated without flashing.
	/// </summary>
	public bool startingCheckPoint;
	private float elapsedColorIntervalTime;
	/// <summary>
	/// Frame colour shown now; UpdateCheckPointColor steps it toward targetColor.
	/// </summary>
	private Color currentColor;
	private Color targetColor;
	private VD_GraphicsSprite sprite;
	protected VD_TerrainPainter terrainPainter;
	/// <summary>
	/// Set once AddRemovingQuad paints a quad; from then on UpdateTerrainPainter calls ApplyChanges
	/// every frame.
	/// </summary>
	private bool modifiedRemovingQuads;
	/// <summary>
	/// Quads painted since the last UpdateState began. UpdateState and Reset both zero it.
	/// </summary>
	private int removingQuadsAddedThisFrame;
	
	// Visible variables
	public bool forceRespawnWithTeleport = false;
	/// <summary>
	/// Scale the CheckPointFugunas child grows to during the flash.
	/// </summary>
	public float maxFugunasScale = 800.0f;
	/// <summary>
	/// The removal phase swings the CheckPointFugunas scale between this and
	/// removingPaintingsFugunasScaleMax.
	/// </summary>
	public float removingPaintingsFugunasScaleMin = 20.0f;
	public float removingPaintingsFugunasScaleMax = 40.0f;
	public float fugunassGrowSpeedWhenFlash = 10.0f;
	public float fugunassGrowSpeedWhenRemoving = 2.0f;
	public float minimumFugunasGrowSpeed = 3000.0f;
	/// <summary>
	/// Final half-size of the removal square around the respawn node. Outside screen camera mode it
	/// is also the radius CanPaintQuadWhenRemovingAllPaintings tests against.
	/// </summary>
	public float removingEffectDistance = 1000.0f;
	public float startingRemovingEffectDistance = 200.0f;
	/// <summary>
	/// Per-second growth of currentRemovingEffectDistance. At 5 and 60 fps that is about 0.083 per
	/// frame, so the jumps from removingEffectIncrWhenPaintingsNotFound do most of the widening.
	/// </summary>
	public float removingEffectQuadGrowthSpeed = 5.0f;
	/// <summary>
	/// Step added repeatedly within one frame while a removal pass removes nothing. With the
	/// defaults, going from 200 to 1000 takes at most 32 steps.
	/// </summary>
	public float removingEffectIncrWhenPaintingsNotFound = 25.0f;
	public float insiderGrowSpeed = 20.0f;
	public float timeToMakeHudElementAppear = 2.0f;
	public Color debugSphereColor = Color.blue;
	public float idleInsiderSpeed = 15.0f;
	public float activatedInsiderSpeed = 30.0f;
	public float changeColorSpeed = 1.0f;
	public float changeColorIntervalTime = 1.0f;
	/// <summary>
	/// Weight of the frame colour against white in SetFrameColor. At 0.5, pure red becomes (1, 0.5,
	/// 0.5, 1).
	/// </summary>
	public float colorPerc = 0.5f;
	/// <summary>
	/// Upper bound for the adaptive per-frame quad limit below, which UpdateRemoveAllPainting
	/// raises and lowers by one each frame.
	/// </summary>
	public int maxNumberOfRemovingQuadsAddedPerFrame = 6;
	private int currentNumberOfRemovingQuadsAddedPerFrame = 6;
	public bool startLookingRightAfterReset = true;
	/// <summary>
	/// Extra width for the physics removal square. With distance 200 and brush width 10, its side
	/// is (200+10)*(2+0.7)=567, against 400 for the graphics pass.
	/// </summary>
	public float physicsExtraMarginPerc = 0.7f;
	/// <summary>
	/// Depth that Initialize forces on the CheckPointFugunas child, keeping its x and y.
	/// </summary>
	public float fugunasZ = -9.6f;
	
	/// <summary>
	/// Form and camera mode stored through the setters; RespawnBorn reads back only the form.
	/// </summary>
	private BornType bornTypeWhenSaved;
	private CameraMode cameraModeWhenSaved;
	
	/// <summary>
	/// When set, RespawnBorn turns on auto move in autoMoveDirection.
	/// </summary>
	public bool activateAutoMove = false;
	public MoveDirection autoMoveDirection = MoveDirection.Right;
	
	/// <summary>
	/// Makes RespawnBorn put the character in the air and flag its next landing as a crash, even at
	/// a starting checkpoint.
	/// </summary>
	public bool nextLandIsCrash = false;
	
	private VD_Quad screenQuad;
	/// <summary>
	/// Holds the square used by the latest physics removal pass.
	/// </summary>
	private VD_Quad removingAllPaintingsQuadPhysics;
	private VD_Quad removeQuad;
	
	/// <summary>
	/// Counts Restoring updates so that brown-stuff updates, switched off when removal starts, come
	/// back only on the third update.
	/// </summary>
	private int framesSinceStartCheckpointRestoring;
	
	private VD_Profiler profiler;
	
	/// <summary>
	/// Looks children up by name, so renaming CheckPointInsider, CheckPointStars,
	/// CheckPointFugunas, RespawnPosition, RamaBack or RamaFront breaks it. base.Initialize runs
	/// last, after every field the state handlers use has been set.
	/// </summary>
	public override void Initialize() {
		brushManager = VD_BrushManager.Instance;
		physicsManager = VD_PhysicsManager.Instance;
		hudPalette = VD_HudPalette.Instance;
		bornAura = VD_LogicBornAura.Instance;
		profiler = VD_Profiler.Instance;
		
		checkPointInsider = transform.FindChild("CheckPointInsider").gameObject;
		checkPointStars = transform.FindChild("CheckPointStars").gameObject;
		sprite = checkPointStars.GetComponent<VD_GraphicsSprite>();
		checkPointFugunas = transform.FindChild("CheckPointFugunas").gameObject;
		checkPointFugunas.transform.position = new Vector3(checkPointFugunas.transform.position.x, checkPointFugunas.transform.position.y, fugunasZ);
		// Captured before any state changes it; later it is the scale the insider returns to.
		initialInsiderScale = checkPointInsider.transform.localScale;
		respawnNode = transform.FindChild("RespawnPosition");
		checkPointStars.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
		
		// A starting checkpoint is invisible and begins in Hide.
		if(startingCheckPoint) {
			transform.FindChild("CheckPointFugunas").gameObject.active = false;
			transform.FindChild("CheckPointInsider").gameObject.active = false;
			transform.FindChild("CheckPointStars").gameObject.active = false;
			transform.FindChild("RamaBack").gameObject.active = false;
			transform.FindChild("RamaFront").gameObject.active = false;
			initialState = LogicState.Hide;
		}
		
		terrainPainter = GetComponent<VD_TerrainPainter>();
		// The terrain painter gets the brush manager's removing speed and distance; it needs
		// brushManager already cached.
		terrainPainter.InitializeTerrainPainter(brushManager, null, physicsManager, brushManager.removingSpeed, brushManager.removingDistance, false, 0.0f);
		
		screenManager = VD_ScreenManager.Instance;
		// Screen rectangle, with its added sides, that holds the respawn point. It is computed
		// once; in CameraNormal mode it clips removal squares and decides
		// CanPaintQuadWhenRemovingAllPaintings.
		screenQuad = screenManager.CalculateScreenByPosition(respawnNode.transform.position, true).quadWithAddedSides;
		removingAllPaintingsQuadPhysics = new VD_Quad();
		
		base.Initialize();
	}
	
	public void SetBornTypeWhenSaved(BornType bornType) {
		bornTypeWhenSaved = bornType;
	}
	
	public BornType GetBornTypeWhenSaved() {
		return bornTypeWhenSaved;
	}
	
	public void SetCameraModeWhenSaved(CameraMode cameraMode) {
		cameraModeWhenSaved = cameraMode;
	}
	
	public CameraMode GetCameraModeWhenSaved() {
		return cameraModeWhenSaved;
	}
	
	/// <summary>
	/// Restores the saved form, then places the character at the respawn x and y with
	/// gameWorldManager.bornZ as depth, facing right or left as startLookingRightAfterReset says.
	/// CalculateCurrentTerrain runs after the placement so it sees the new spot.
	/// </summary>
	public void RespawnBorn() {
		gameWorldManager.SetBornType(bornTypeWhenSaved);
		gameWorldManager.GetBorn().SetInitialPosition(new Vector3(respawnNode.position.x, respawnNode.position.y, gameWorldManager.bornZ));
		if(startLookingRightAfterReset) {
			gameWorldManager.GetBorn().GetBornPhysics().SetNextMovement(MoveDirection.Right, 0.0f);
		} else {
			gameWorldManager.GetBorn().GetBornPhysics().SetNextMovement(MoveDirection.Left, 0.0f);
		}
		// Normal checkpoints, or forced ones, teleport the character in airborne with zero
		// grounding frames. A starting checkpoint does this only when nextLandIsCrash is set.
		if(!startingCheckPoint || forceRespawnWithTeleport) {
			gameWorldManager.GetBorn().DoTeleportAppear(true);
			gameWorldManager.GetBorn().GetBornPhysics().SetOnAir();
			gameWorldManager.GetBorn().GetBornPhysics().SetFramesForGrounding(0);
		} else {
			if(nextLandIsCrash) {
				gameWorldManager.GetBorn().GetBornPhysics().SetOnAir();
				gameWorldManager.GetBorn().GetBornPhysics().SetFramesForGrounding(0);
			}
		}
		gameWorldManager.GetBorn().ResetLastParticlesPosition();
		gameWorldManager.GetBorn().GetBornPhysics().CalculateCurrentTerrain();
		if(activateAutoMove) {
			gameWorldManager.GetBorn().SetAutoMove(true, autoMoveDirection);
		}
		if(nextLandIsCrash) {
			gameWorldManager.GetBorn().NextLandIsCrash();
		}
	}
	
	/// <summary>
	/// The painter's pending quad changes are applied before its paintings are updated.
	/// </summary>
	private void UpdateTerrainPainter() {
		if(modifiedRemovingQuads) {
			terrainPainter.ApplyChanges();
		}
		terrainPainter.UpdatePaintings();
	}
	
	public override void Pause() {
		sprite.Pause();
		base.Pause();
	}
	
	public override void Unpause() {
		sprite.Unpause();
		base.Unpause();
	}
	
	public Vector3 GetRespawnPosition() {
		return respawnNode.position;
	}
	
	/// <summary>
	/// Deletes only this checkpoint's own paintings, then snaps the frame colour instead of fading
	/// it.
	/// </summary>
	public override void Reset() {
		removingQuadsAddedThisFrame = 0;
		elapsedColorIntervalTime = 0.0f;
		terrainPainter.DeletePaintings();
		base.Reset();
		ForceToTargetColor();
	}
	
	/// <summary>
	/// Skips the fade: the current colour jumps to the target and is pushed to the materials at
	/// once.
	/// </summary>
	public void ForceToTargetColor() {
		currentColor = targetColor;
		SetFrameColor(currentColor);
	}
	
	/// <summary>
	/// Sets only the target; the frame changes when UpdateCheckPointColor or ForceToTargetColor
	/// next runs.
	/// </summary>
	public void SetColor(TerrainColor color) {
		targetColor = gameWorldManager.GetAssetColor(color);
	}
	
	/// <summary>
	/// Returns the next state, which differs from currentState only when a phase ends:
	/// NeverActivated goes to Flash, or to Disactivated for a starting checkpoint; Flash goes to
	/// RemoveAllPainting, then Restoring, then Disactivated. Disactivated and Hide simply wait.
	/// </summary>
	protected override LogicState UpdateState() {
		// Zeroed first so that AddRemovingQuad can paint again during this frame's removal pass.
		removingQuadsAddedThisFrame = 0;
		switch(currentState) {
		case LogicState.NeverActivated:
			if(IsActivated()) {
				// Activation makes this the world's current checkpoint.
				gameWorldManager.SetCurrentCheckPoint(this);
				initialState = LogicState.Disactivated;
				if(startingCheckPoint) {
					return LogicState.Disactivated;
				} else {
					return LogicState.Flash;
				}
			}
			break;
		case LogicState.Disactivated:
			break;
		case LogicState.Hide:
			break;
		case LogicState.RemoveAllPainting:
			if(UpdateRemoveAllPainting()) {
				return LogicState.Restoring;
			}
			break;
		case LogicState.Flash:
			if(UpdateFlash()) {
				return LogicState.RemoveAllPainting;
			}
			break;
		case LogicState.Restoring:
			if(UpdateRestoring()) {
				return LogicState.Disactivated;
			}
			break;
		}
		return currentState;
	}
	
	private void SetFugunasSpeed(float speed) {
		currentFugunasGrowSpeed = speed;
	}
	
	/// <summary>
	/// Runs once per transition. currentState is assigned last, so the Start methods still see the
	/// old state.
	/// </summary>
	protected override void ChangeState(LogicState newState) {
		switch(newState) {
		case LogicState.NeverActivated:
			SetDisactivatedColor();
			ForceToTargetColor();
			SetCheckPointInsiderSpeed(idleInsiderSpeed);
			SetInsiderScale(initialInsiderScale);
			sprite.SetAnimation("Idle");
			break;
		case LogicState.Disactivated:
			SetCheckPointInsiderSpeed(idleInsiderSpeed);
			sprite.SetAnimation("Idle");
			SetActivatedColor();
			ForceToTargetColor();
			// Disactivated snaps the scales rather than animating them, so it also works straight
			// after Reset or activation.
			SetFugunasScale(minFugunasScale);
			ForceFugunasScale();
			SetInsiderScale(initialInsiderScale);
			ForceInsiderScale();
			break;
		case LogicState.Hide:
			break;
		case LogicState.RemoveAllPainting:
			StartRemoveAllPainting();
			break;
		case LogicState.Flash:
			StartFlash();
			break;
		case LogicState.Restoring:
			StartRestoring();
			break;
		}
		currentState = newState;
	}
	
	private void SetFugunasScale(float scale) {
		targetFugunasScale = scale;
	}
	
	private void SetInsiderScale(Vector3 scale) {
		targetInsiderScale = scale;
	}
	
	private void ForceInsiderScale() {
		checkPointInsider.transform.localScale = targetInsiderScale;
	}
	
	/// <summary>
	/// Moves all three axes of the CheckPointFugunas scale toward the target, comparing only x. It
	/// clamps on overshoot and returns true on arrival. For example, 20 to 40 at speed 2 takes 10
	/// seconds.
	/// </summary>
	private bool UpdateFugunasScale() {
		bool finished = false;
		if(targetFugunasScale < checkPointFugunas.transform.localScale.x) {
			checkPointFugunas.transform.localScale -= Time.deltaTime * currentFugunasGrowSpeed * Vector3.one;
			if(targetFugunasScale >= checkPointFugunas.transform.localScale.x) {
				checkPointFugunas.transform.localScale = Vector3.one * targetFugunasScale;
				finished = true;
			}
		} else if(targetFugunasScale > checkPointFugunas.transform.localScale.x) {
			checkPointFugunas.transform.localScale += Time.deltaTime * currentFugunasGrowSpeed * Vector3.one;
			if(targetFugunasScale <= checkPointFugunas.transform.localScale.x) {
				checkPointFugunas.transform.localScale = Vector3.one * targetFugunasScale;
				finished = true;
			}
		} else {
			finished = true;
		}
		return finished;
	}
	
	private void ForceFugunasScale() {
		checkPointFugunas.transform.localScale = Vector3.one * targetFugunasScale;
	}
	
	/// <summary>
	/// Steps only the x scale of the insider at insiderGrowSpeed. The Y and Z versions repeat this
	/// per axis, so each axis arrives on its own.
	/// </summary>
	private bool UpdateInsiderScaleX() {
		bool finished = false;
		if(targetInsiderScale.x < checkPointInsider.transform.localScale.x) {
			checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x - Time.deltaTime * insiderGrowSpeed, checkPointInsider.transform.localScale.y, checkPointInsider.transform.localScale.z);
			if(targetInsiderScale.x >= checkPointInsider.transform.localScale.x) {
				checkPointInsider.transform.localScale = new Vector3(targetInsiderScale.x, checkPointInsider.transform.localScale.y, checkPointInsider.transform.localScale.z);
				finished = true;
			}
		} else if(targetInsiderScale.x > checkPointInsider.transform.localScale.x) {
			checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x + Time.deltaTime * insiderGrowSpeed, checkPointInsider.transform.localScale.y, checkPointInsider.transform.localScale.z);
			if(targetInsiderScale.x <= checkPointInsider.transform.localScale.x) {
				checkPointInsider.transform.localScale = new Vector3(targetInsiderScale.x, checkPointInsider.transform.localScale.y, checkPointInsider.transform.localScale.z);
				finished = true;
			}
		} else {
			finished = true;
		}
		return finished;
	}
	
	private bool UpdateInsiderScaleY() {
		bool finished = false;
		if(targetInsiderScale.y < checkPointInsider.transform.localScale.y) {
			checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x, checkPointInsider.transform.localScale.y - Time.deltaTime * insiderGrowSpeed, checkPointInsider.transform.localScale.z);
			if(targetInsiderScale.y >= checkPointInsider.transform.localScale.y) {
				checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x, targetInsiderScale.y, checkPointInsider.transform.localScale.z);
				finished = true;
			}
		} else if(targetInsiderScale.y > checkPointInsider.transform.localScale.y) {
			checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x, checkPointInsider.transform.localScale.y + Time.deltaTime * insiderGrowSpeed, checkPointInsider.transform.localScale.z);
			if(targetInsiderScale.y <= checkPointInsider.transform.localScale.y) {
				checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x, targetInsiderScale.y, checkPointInsider.transform.localScale.z);
				finished = true;
			}
		} else {
			finished = true;
		}
		return finished;
	}
	
	private bool UpdateInsiderScaleZ() {
		bool finished = false;
		if(targetInsiderScale.z < checkPointInsider.transform.localScale.z) {
			checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x, checkPointInsider.transform.localScale.y, checkPointInsider.transform.localScale.z - Time.deltaTime * insiderGrowSpeed);
			if(targetInsiderScale.z >= checkPointInsider.transform.localScale.z) {
				checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x, checkPointInsider.transform.localScale.y, targetInsiderScale.z);
				finished = true;
			}
		} else if(targetInsiderScale.z > checkPointInsider.transform.localScale.z) {
			checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x, checkPointInsider.transform.localScale.y, checkPointInsider.transform.localScale.z + Time.deltaTime * insiderGrowSpeed);
			if(targetInsiderScale.z <= checkPointInsider.transform.localScale.z) {
				checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x, checkPointInsider.transform.localScale.y, targetInsiderScale.z);
				finished = true;
			}
		} else {
			finished = true;
		}
		return finished;
	}
	
	/// <summary>
	/// All three axis updates run before they are combined; a short-circuit &amp;&amp; would stop y
	/// and z from moving while x is still travelling.
	/// </summary>
	private bool UpdateInsiderScale() {
		bool x = UpdateInsiderScaleX();
		bool y = UpdateInsiderScaleY();
		bool z = UpdateInsiderScaleZ();
		return x && y && z;
	}
	
	/// <summary>
	/// The insider's AnimatedUV speed is its idle or activated scroll rate.
	/// </summary>
	private void SetCheckPointInsiderSpeed(float speed) {
		checkPointInsider.GetComponent<AnimatedUV>().speed = speed;
	}
	
	/// <summary>
	/// The base handling always runs. Only up to currentNumberOfRemovingQuadsAddedPerFrame quads
	/// per frame are drawn, at depth -5.6 and tied to respawnNode; further calls that frame are not
	/// drawn.
	/// </summary>
	public override void AddRemovingQuad(Vector2 position, TerrainColor removingQuadColor) {
		base.AddRemovingQuad(position, removingQuadColor);
		
		if(removingQuadsAddedThisFrame < currentNumberOfRemovingQuadsAddedPerFrame) {
			removingQuadsAddedThisFrame++;
			modifiedRemovingQuads = true;
			terrainPainter.PaintRemovingQuad(removingQuadColor, false, new Vector3(position.x, position.y, -5.6f), respawnNode);
		}
	}
	
	/// <summary>
	/// Removes, from graphics and physics, every painting outside a square of side
	/// 2*removingEffectDistance centred on the respawn point. It runs once when removal starts, so
	/// only paintings the outward sweep will reach remain.
	/// </summary>
	private bool RemovePaintsOutsideRemoveRadium() {
		removeQuad.SetQuadParameters(new Vector3(GetRespawnPosition().x, GetRespawnPosition().y, 0.0f), removingEffectDistance * 2.0f, removingEffectDistance * 2.0f);
		if(gameWorldManager.GetCameraMode() == CameraMode.CameraNormal) {
			// In screen camera mode each bound is clipped to the screen quad. The quad is then
			// rebuilt from the clipped bounds: for example, left -300 and right 500 give centre x
			// 100 and width 800.
			if(removeQuad.topBound > screenQuad.topBound) {
				removeQuad.topBound = screenQuad.topBound;
			}
			if(removeQuad.bottomBound < screenQuad.bottomBound) {
				removeQuad.bottomBound = screenQuad.bottomBound;
			}
			if(removeQuad.rightBound > screenQuad.rightBound) {
				removeQuad.rightBound = screenQuad.rightBound;
			}
			if(removeQuad.leftBound < screenQuad.leftBound) {
				removeQuad.leftBound = screenQuad.leftBound;
			}
			removeQuad = new VD_Quad(new Vector3((removeQuad.rightBound + removeQuad.leftBound) * 0.5f, (removeQuad.bottomBound + removeQuad.topBound) * 0.5f, 0.0f), Mathf.Abs(removeQuad.rightBound - removeQuad.leftBound), Mathf.Abs(removeQuad.topBound - removeQuad.bottomBound));
		}
		bool result = physicsManager.RemovePaintingsOutsideQuad(RemovePaintingsMode.GraphicsAndPhysics, removeQuad, true, true, -1.0f, null, false);
		return result;
	}
	
	/// <summary>
	/// True when any painting lies within quadSize of the respawn point.
	/// </summary>
	private bool HasPaintingsToRemove(float quadSize) {
		bool result = physicsManager.HasPaintingInsideRadium(GetRespawnPosition(), quadSize);
		return result;
	}
	
	/// <summary>
	/// In CameraVoid a graphics pass doubles its side, while a physics pass never does. For
	/// example, side 400 becomes 800, and 400 is passed as the half-size argument. Screen mode
	/// clips the square as above.
	/// </summary>
	private bool RemovePaints(RemovePaintingsMode removePaintMode, float quadSize) {
		if(gameWorldManager.GetCameraMode() == CameraMode.CameraVoid && removePaintMode != RemovePaintingsMode.Physics){
			quadSize *= 2.0f;
		}
		removeQuad.SetQuadParameters(new Vector3(GetRespawnPosition().x, GetRespawnPosition().y, 0.0f), quadSize, quadSize);
		if(gameWorldManager.GetCameraMode() == CameraMode.CameraNormal) {
			if(removeQuad.topBound > screenQuad.topBound) {
				removeQuad.topBound = screenQuad.topBound;
			}
			if(removeQuad.bottomBound < screenQuad.bottomBound) {
				removeQuad.bottomBound = screenQuad.bottomBound;
			}
			if(removeQuad.rightBound > screenQuad.rightBound) {
				removeQuad.rightBound = screenQuad.rightBound;
			}
			if(removeQuad.leftBound < screenQuad.leftBound) {
				removeQuad.leftBound = screenQuad.leftBound;
			}
			removeQuad.SetQuadParameters(new Vector3((removeQuad.rightBound + removeQuad.leftBound) * 0.5f, (removeQuad.bottomBound + removeQuad.topBound) * 0.5f, 0.0f), Mathf.Abs(removeQuad.rightBound - removeQuad.leftBound), Mathf.Abs(removeQuad.topBound - removeQuad.bottomBound));
		}
		bool result = physicsManager.RemovePaintingsInsideQuad(removePaintMode, removeQuad, true, false, quadSize * 0.5f, this, false);
		
		if(removePaintMode == RemovePaintingsMode.Physics) {
			removingAllPaintingsQuadPhysics = removeQuad;
		}
		return result;
	}
	
	/// <summary>
	/// Runs one frame of clearing. The insider shrinks, the distance grows, and a graphics pass of
	/// side 2*distance removes nearby paintings. If it removes nothing, the distance keeps jumping
	/// within this same frame until something goes or the maximum is reached. A wider physics pass
	/// follows each successful graphics pass. Done when the local painter is empty, the distance is
	/// at maximum, the insider is scaled and the Hide animation has ended.
	/// </summary>
	private bool UpdateRemoveAllPainting() {
		bool finishedRemoving = terrainPainter.IsEmpty() && currentRemovingEffectDistance >= removingEffectDistance;
		bool finishedScalingInsider = UpdateInsiderScale();
		bool finishedAnimation = sprite.IsAnimationDone();

		currentRemovingEffectDistance += Time.deltaTime * removingEffectQuadGrowthSpeed;
		if(currentRemovingEffectDistance > removingEffectDistance) {
			currentRemovingEffectDistance = removingEffectDistance;
		}

		// removed starts true when nothing is left within the full distance; the distance then
		// jumps straight to its maximum.
		bool removed = !HasPaintingsToRemove(removingEffectDistance);
		
		if(!removed) {
			removed = RemovePaints(RemovePaintingsMode.Graphics, currentRemovingEffectDistance * 2.0f);
			// Widens the square within this frame so that a gap with no paintings does not stall
			// the sweep.
			while(!removed && currentRemovingEffectDistance < removingEffectDistance) {
				currentRemovingEffectDistance += removingEffectIncrWhenPaintingsNotFound;
				if(currentRemovingEffectDistance > removingEffectDistance) {
					currentRemovingEffectDistance = removingEffectDistance;
				}
				removed = RemovePaints(RemovePaintingsMode.Graphics, currentRemovingEffectDistance * 2.0f);
			}
			
			if(removed) {
				// Physics removal follows graphics removal with the brush width added and a wider
				// factor, so colliders are removed beyond the visible edge.
				RemovePaints(RemovePaintingsMode.Physics, (currentRemovingEffectDistance + brushManager.brushWidth) * (2.0f + physicsExtraMarginPerc));
			}
		} else {
			currentRemovingEffectDistance = removingEffectDistance;
		}
		
		// If this frame filled the cap, the next frame's cap drops by one, down to 1; otherwise it
		// rises by one, up to the maximum. For example, with a cap of 6 a full frame gives 5, and
		// a frame with 2 quads brings it back to 6.
		if(removingQuadsAddedThisFrame == currentNumberOfRemovingQuadsAddedPerFrame) {
			currentNumberOfRemovingQuadsAddedPerFrame--;
			if(currentNumberOfRemovingQuadsAddedPerFrame < 1) {
				currentNumberOfRemovingQuadsAddedPerFrame = 1;
			}
		} else {
			currentNumberOfRemovingQuadsAddedPerFrame++;
			if(currentNumberOfRemovingQuadsAddedPerFrame > maxNumberOfRemovingQuadsAddedPerFrame) {
				currentNumberOfRemovingQuadsAddedPerFrame = maxNumberOfRemovingQuadsAddedPerFrame;
			}
		}
		gameWorldManager.UpdateCheckPointEffect();
		UpdateTerrainPainter();
		// The scale swings between the removal min and max. The first leg, from the flash's
		// maxFugunasScale down to the min, still uses the flash speed, because the speed changes
		// only on arrival: at 10 per second, 800 to 20 takes 78 seconds.
		if(UpdateFugunasScale()) {
			SetFugunasSpeed(fugunassGrowSpeedWhenRemoving);
			if(targetFugunasScale == removingPaintingsFugunasScaleMax) {
				SetFugunasScale(removingPaintingsFugunasScaleMin);
			} else {
				SetFugunasScale(removingPaintingsFugunasScaleMax);
			}
		}
		finishedRemoving = terrainPainter.IsEmpty() && currentRemovingEffectDistance >= removingEffectDistance;
		return finishedRemoving && finishedScalingInsider && finishedAnimation;
	}
	
	/// <summary>
	/// Switches brown-stuff updates off until UpdateRestoring turns them back on. It starts the
	/// world effect under this instance ID, which StartRestoring also uses to end it, and resets
	/// the distance and quad cap before the first UpdateRemoveAllPainting.
	/// </summary>
	public void StartRemoveAllPainting() {
		physicsManager.SetCanUpdateBrownStuff(false);
		gameWorldManager.StartCheckPointEffect(GetInstanceID(), this);
		sprite.SetAnimation("Hide", true, false);
		SetInsiderScale(new Vector3(0.0f, 0.0f, initialInsiderScale.z));
		SetFugunasScale(removingPaintingsFugunasScaleMin);
		currentRemovingEffectDistance = startingRemovingEffectDistance;
		currentNumberOfRemovingQuadsAddedPerFrame = maxNumberOfRemovingQuadsAddedPerFrame;
		RemovePaintsOutsideRemoveRadium();
	}
	
	/// <summary>
	/// In screen camera mode any overlap with the screen quad allows painting. Otherwise all four
	/// corners must lie strictly closer than removingEffectDistance to the respawn node, so a
	/// corner exactly on the radius fails.
	/// </summary>
	public bool CanPaintQuadWhenRemovingAllPaintings(VD_Quad paintQuad) {
		if(gameWorldManager.GetCameraMode() == CameraMode.CameraNormal) {
			return screenQuad.Overlaps(paintQuad);
		} else {
			return (Vector3.Distance(paintQuad.topLeft, respawnNode.transform.position) < removingEffectDistance
				&& Vector3.Distance(paintQuad.topRight, respawnNode.transform.position) < removingEffectDistance
				&& Vector3.Distance(paintQuad.bottomLeft, respawnNode.transform.position) < removingEffectDistance
				&& Vector3.Distance(paintQuad.bottomRight, respawnNode.transform.position) < removingEffectDistance);
		}
	}
	
	/// <summary>
	/// Plays the effect and sets the CheckPointFugunas child to grow toward its maximum;
	/// UpdateFlash reports when it gets there.
	/// </summary>
	private void StartFlash() {
		SetFugunasSpeed(fugunassGrowSpeedWhenFlash);
		gameWorldManager.PlayFx("Checkpoint", GetFxGameObject());
		SetFugunasScale(maxFugunasScale);
		SetCheckPointInsiderSpeed(activatedInsiderSpeed);
	}
	
	private bool UpdateFlash() {
		return UpdateFugunasScale();
	}
	
	/// <summary>
	/// Deletes all painting objects before repainting the automatic ones, ends the world effect
	/// under the same instance ID, and sets every visual target back to rest.
	/// </summary>
	private void StartRestoring() {
		SetActivatedColor();
		physicsManager.DeleteAllPaintingObjects(false);
		physicsManager.RepaintAllAutoPaints();
		gameWorldManager.EndCheckPointEffect(GetInstanceID());
		SetFugunasScale(minFugunasScale);
		sprite.SetAnimation("Hide", true, true);
		SetCheckPointInsiderSpeed(idleInsiderSpeed);
		SetInsiderScale(initialInsiderScale);
		framesSinceStartCheckpointRestoring = 0;
	}
	
	/// <summary>
	/// The animation counts as done once it has ended or is already Idle, and Idle is set only
	/// once. Returns true when the animation, insider, CheckPointFugunas child and colour have all
	/// reached their targets.
	/// </summary>
	private bool UpdateRestoring() {
		bool finished = sprite.IsAnimationDone() || sprite.GetCurrentAnimation().CompareTo("Idle") == 0;
		if(finished && sprite.GetCurrentAnimation().CompareTo("Idle") != 0) {
			sprite.SetAnimation("Idle");
		}
		bool finishedScalingInsider = UpdateInsiderScale();
		bool finishedFugunas = UpdateFugunasScale();
		UpdateCheckPointColor();
		// Exact equality works because UpdateCheckPointColor clamps each channel onto its target.
		bool finishedColor = targetColor == currentColor;
		if(framesSinceStartCheckpointRestoring > 1) {
			physicsManager.SetCanUpdateBrownStuff(true);
		} else {
			framesSinceStartCheckpointRestoring++;
		}
		return finished && finishedScalingInsider && finishedFugunas && finishedColor;
	}
	
	/// <summary>
	/// White marks a checkpoint that has never been activated.
	/// </summary>
	private void SetDisactivatedColor() {
		targetColor = Color.white;
	}
	
	private void SetActivatedColor() {
		targetColor = gameWorldManager.GetAssetColor(gameWorldManager.GetWorldColor());
	}
	
	/// <summary>
	/// Moves each channel toward the target by changeColorSpeed*deltaTime, clamping on overshoot;
	/// for example, red from 1 to 0.2 at speed 1 takes 0.8 seconds. The materials are updated only
	/// when the colour actually changed.
	/// </summary>
	private void UpdateCheckPointColor() {
		elapsedColorIntervalTime += Time.deltaTime;
		Color lastColor = currentColor;
		if(currentColor.r > targetColor.r) {
			currentColor = new Color(currentColor.r - Time.deltaTime * changeColorSpeed, currentColor.g, currentColor.b, currentColor.a);
			if(currentColor.r < targetColor.r) {
				currentColor.r = targetColor.r;
			}
		} else if(currentColor.r < targetColor.r) {
			currentColor = new Color(currentColor.r + Time.deltaTime * changeColorSpeed, currentColor.g, currentColor.b, currentColor.a);
			if(currentColor.r > targetColor.r) {
				currentColor.r = targetColor.r;
			}
		}
		if(currentColor.g > targetColor.g) {
			currentColor = new Color(currentColor.r, currentColor.g - Time.deltaTime * changeColorSpeed, currentColor.b, currentColor.a);
			if(currentColor.g < targetColor.g) {
				currentColor.g = targetColor.g;
			}
		} else if(currentColor.g < targetColor.g) {
			currentColor = new Color(currentColor.r, currentColor.g + Time.deltaTime * changeColorSpeed, currentColor.b, currentColor.a);
			if(currentColor.g > targetColor.g) {
				currentColor.g = targetColor.g;
			}
		}
		if(currentColor.b > targetColor.b) {
			currentColor = new Color(currentColor.r, currentColor.g, currentColor.b - Time.deltaTime * changeColorSpeed, currentColor.a);
			if(currentColor.b < targetColor.b) {
				currentColor.b = targetColor.b;
			}
		} else if(currentColor.b < targetColor.b) {
			currentColor = new Color(currentColor.r, currentColor.g, currentColor.b + Time.deltaTime * changeColorSpeed, currentColor.a);
			if(currentColor.b > targetColor.b) {
				currentColor.b = targetColor.b;
			}
		}
		if(currentColor.a > targetColor.a) {
			currentColor = new Color(currentColor.r, currentColor.g, currentColor.b, currentColor.a - Time.deltaTime * changeColorSpeed);
			if(currentColor.a < targetColor.a) {
				currentColor.a = targetColor.a;
			}
		} else if(currentColor.a < targetColor.a) {
			currentColor = new Color(currentColor.r, currentColor.g, currentColor.b, currentColor.a + Time.deltaTime * changeColorSpeed);
			if(currentColor.a > targetColor.a) {
				currentColor.a = targetColor.a;
			}
		}
		
		if(currentColor != lastColor) {
			SetFrameColor(currentColor);
		}
	}
	
	/// <summary>
	/// Only the first material of the insider and of the stars is tinted, with the colour blended
	/// toward white by colorPerc.
	/// </summary>
	private void SetFrameColor(Color color) {
		checkPointInsider.renderer.materials[0].SetColor("_Color", color * colorPerc + Color.white * (1.0f - colorPerc));
		checkPointStars.renderer.materials[0].SetColor("_Color", color * colorPerc + Color.white * (1.0f - colorPerc));
	}
}
