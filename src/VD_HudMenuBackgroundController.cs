/*
 * Turns horizontal drags on a full-screen HUD element into camera pans between a home screen and
 * neighbouring left and right menu screens, and fades the menu backgrounds to match. Reset records
 * the camera's home x and sends the camera back to it; Update then unlocks the listed elements
 * once the camera is within cameraDistanceToUnlockElements of home while heading to centre. While
 * unlocked, ApplyHudElementEffects makes the camera follow the finger, and on release it either
 * commits a move to a neighbour or springs back. When a committed move's transition ends, the
 * camera is jumped to the opposite side and the menu game state is switched. World selectors are
 * laid out and added when this element is added to the HUD, and removed with it.
 */
using UnityEngine;

public class VD_HudMenuBackgroundController : VD_HudElement {

	public bool addSelectorsWhenAdded = true;
	
	/// <summary>
	/// Horizontal gap between neighbouring selectors, in the same units as selectorsXCenter.
	/// </summary>
	public float selectorSeparation = 0.05f;
	
	/// <summary>
	/// Drag length in relative click units, scaled by GetDeviceFactor, that a fast enough release
	/// must exceed to commit a move.
	/// </summary>
	public float minRelativeDisplacementToReachMaxMovement = 0.15f;
	
	/// <summary>
	/// Camera offset per unit of relative drag while the finger is down: a 0.1 drag moves the
	/// camera 24 units.
	/// </summary>
	public float maxCameraMovementWhileActive = 240f;
	/// <summary>
	/// Camera offset from home beyond which a release commits a move whatever the speed.
	/// </summary>
	public float minCameraMovementToChangeWorld = 200f;
	/// <summary>
	/// Distance to a neighbouring screen: the target of MoveToLeft and MoveToRight, and the divisor
	/// for the fade and the return time.
	/// </summary>
	public float maxCameraMovementWhileTransition = 480f;
	public float cameraDistanceToUnlockElements = 100f;
	/// <summary>
	/// Camera offset up to which the non-last backgrounds stay fully opaque.
	/// </summary>
	public float maxCameraMovementToNotFadeOut = 200f;
	
	/// <summary>
	/// Minimum release speed, in relative units per second, for a flick to commit a move.
	/// </summary>
	public float displacementSpeedToActivate = 2f;
	
	public VD_MenuBackground menuBackgroundToControl;
	public bool forceCenterPositionAtStart = true;
	
	/// <summary>
	/// Profile level needed to move this way; zero or less disables the move.
	/// </summary>
	public int levelToMoveLeft = -1;
	public int levelToMoveRight = -1;
	
	public float iPhoneFactor = 1f;
	public float iPadFactor = 0.33f;
	
	public float moveToCenterCameraTime = .6f;
	
	private VD_GameCamera gameCamera;
	
	/// <summary>
	/// If the drag offset changed by less than this since the previous frame and the finger did not
	/// speed up, the speed window restarts.
	/// </summary>
	public float maxDisplacementDistanceToReset = .05f;
	
	public float returnToExploreModeSpeed = 1f;
	
	public float defaultTransitionTime = .3f;
	public float maxTransitionTimeToReturnToCenter = 3f;
	
	public bool centerCameraAtReset = true;
	
	private VD_ScreenManager screenManager;
	private VD_ProfileManager profileManager;
	private VD_GameWorldManager gameWorldManager;
	
	protected VD_MenuManager menuManager;
	public int world;
	
	public HudAlignment selectorsAlignment;
	public float selectorsY;
	public float selectorsXCenter;
	
	public VD_HudWorldSelector[] selectors;
	
	/// <summary>
	/// Click x at press; the camera offset is measured from it for the whole drag.
	/// </summary>
	private float relativeCenter;
	/// <summary>
	/// Start of the current speed-sampling window, paired with initDisplacementTime.
	/// </summary>
	private float centerToCalculateDisplacement;
	private float initDisplacementTime;
	
	private float lastDifferenceFromCenter;
	
	/// <summary>
	/// Camera x of the home screen, set in Reset.
	/// </summary>
	private float initialCameraPosition;

	public VD_HudMenuBackgroundController hudMenuBackgroundControllerToShowLeft;
	public VD_HudMenuBackgroundController hudMenuBackgroundControllerToShowRight;
	
	/// <summary>
	/// Where the last move sent the camera; ToLeftLevel and ToRightLevel are acted on once the
	/// camera stops transitioning.
	/// </summary>
	private BackgroundMoveDirection backgroundMoveDirection;
	
	public GameState gameStateToMoveLeft;
	public GameState gameStateToMoveRight;
	
	public VD_Screen screenForCenter;
	
	private float lastDisplacementSpeed;
	
	//menu logic;
	public VD_HudElement[] elementsToNotTouchWhileMoving;
	/// <summary>
	/// Gates drag handling; set only by UpdateBackgroundStuff once the camera is back near home.
	/// </summary>
	private bool hasArrivedToCenterOnce;
	
	/// <summary>
	/// Multiplier for the commit distance: iPadFactor on iPad, iPhoneFactor on iPhone, 1 on other
	/// devices.
	/// </summary>
	private float GetDeviceFactor(){
		if(hudManager.GetDevice() == VD_Device.IPad){
			return iPadFactor;
		}
		else if(hudManager.GetDevice() == VD_Device.IPhone){
			return iPhoneFactor;
		}
		return 1f;
	}
	
	public override void Initialize(){
		screenManager = VD_ScreenManager.Instance;
		profileManager = VD_ProfileManager.Instance;
		gameCamera = VD_GameCamera.Instance;
		menuManager = VD_MenuManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		// The hit quad is one screen in size, built from a point at twice the screen width and
		// half the screen height.
		quad = new VD_Quad(new Vector3(screenManager.screenWidthFactorInPixels*2, 
																	 screenManager.screenHeightFactorInPixels/2,0),
															screenManager.screenWidthFactorInPixels,
														 screenManager.screenHeightFactorInPixels);
		
		base.Initialize();
	}
	
	public override void Reset(){
		base.Reset();
		// Elements stay locked until the camera returns near home.
		SetElementsTouchable(false);
		hasArrivedToCenterOnce = false;
		if(screenForCenter != null){
			// Home is the given screen's quad centre if there is one, otherwise wherever the
			// camera is now.
			initialCameraPosition = screenForCenter.quad.center.x;
		}
		else{
			initialCameraPosition = gameCamera.transform.position.x;
		}
		
		// With forceCenterPositionAtStart the camera jumps home; otherwise it runs the second half
		// of a transition.
		MoveToCenter(forceCenterPositionAtStart, TransitionInfo.SecondHalf, gameCamera.transitionBetweenScreensTimeMenuMode);
		if(menuBackgroundToControl != null){
			// A TV-mode background gets the current Z but stays hidden.
			if(menuBackgroundToControl.isTVModeBackground){
				menuBackgroundToControl.SetLastBackgroundsZ(menuManager.currentBackgroundsZ);
				menuBackgroundToControl.SetInvisible();
				SetAlphaToOne();
			}
			else{
				menuBackgroundToControl.SetLastBackgroundsZ(menuManager.currentBackgroundsZ);
				menuBackgroundToControl.SetVisible();
				SetAlphaToOne();
			}
		}
		
		// Neighbours go to the appearing Z and are hidden; SetAlphas then reveals their last
		// backgrounds on the side the camera is on.
		if(hudMenuBackgroundControllerToShowLeft!=null){
			hudMenuBackgroundControllerToShowLeft.SetLastBackgroundsZ(menuManager.appearingBackgroundsZ);
			hudMenuBackgroundControllerToShowLeft.SetInvisible();
			hudMenuBackgroundControllerToShowLeft.SetAlphaToOne();
		}
		
		if(hudMenuBackgroundControllerToShowRight!=null){
			hudMenuBackgroundControllerToShowRight.SetLastBackgroundsZ(menuManager.appearingBackgroundsZ);
			hudMenuBackgroundControllerToShowRight.SetInvisible();
			hudMenuBackgroundControllerToShowRight.SetAlphaToOne();
		}
		
		SetAlphas();	
	}
	
	public override void  OnAddedToHudManager ()
	{
		base.OnAddedToHudManager ();
		int availableWorlds;
		int levelReached = profileManager.GetSelectedProfileLevel();
		// Each 100 profile levels unlocks a world: level 250 gives 2, capped at the selector
		// count.
		availableWorlds = levelReached/100;
		if(availableWorlds>selectors.Length){
			availableWorlds = selectors.Length;
		}
		// All selectors are removed first so that re-adding never duplicates them.
		for(int i = 0;i<selectors.Length;i++){
			hudManager.RemoveHudElement(selectors[i].name);
		}
		int cursor = 0;
		for(int i = 0;i<selectors.Length;i++){
			// Selector i shows only if level (i+1)*100 is reached and its world equals i+1.
			if(levelReached>=((i+1)*100) && selectors[i].world == (i+1)){
				// Centres the row on selectorsXCenter: with 3 worlds, separation 0.05 and centre
				// 0.5 this gives 0.45, 0.5, 0.55; cursor counts only placed selectors.
				float x = selectorsXCenter-(availableWorlds - 1) * selectorSeparation * .5f + selectorSeparation * cursor;
				selectors[i].transform.position = 
							new Vector3(x, 
														selectorsY,
													  selectors[i].transform.position.z);		
				// Already-initialized selectors have their transforms recomputed from the new
				// position.
				if(selectors[i].isInitialized) selectors[i].CalculateTransforms(Vector3.one, selectors[i].transform.position);
				hudManager.AddHudElement(selectors[i].name);
				cursor++;
				selectors[i].SetSelected(world==selectors[i].world);
			}
		}
	}
	
	/// <summary>
	/// Undoes OnAddedToHudManager and Reset: removes selectors, hides all backgrounds and unlocks
	/// the elements.
	/// </summary>
	public override void OnRemovedFromHudManager ()
	{
		base.OnRemovedFromHudManager ();
		for(int i = 0;i<selectors.Length;i++){
			hudManager.RemoveHudElement(selectors[i].name);
		}
		if(menuBackgroundToControl!=null){
			menuBackgroundToControl.SetInvisible();
			SetAlphaToOne();
		}
		
		if(hudMenuBackgroundControllerToShowLeft!=null){
			hudMenuBackgroundControllerToShowLeft.SetInvisible();
			hudMenuBackgroundControllerToShowLeft.SetAlphaToOne();
		}
		
		if(hudMenuBackgroundControllerToShowRight!=null){
			hudMenuBackgroundControllerToShowRight.SetInvisible();
			hudMenuBackgroundControllerToShowRight.SetAlphaToOne();
		}
	
		SetElementsTouchable(true);
	}
	
	/// <summary>
	/// Passing false makes every listed element temporarily untouchable.
	/// </summary>
	private void SetElementsTouchable(bool touchable){
		for(int i = 0;i<elementsToNotTouchWhileMoving.Length;i++){
			elementsToNotTouchWhileMoving[i].SetUntouchableTemporarily(!touchable);
		}
	}

	public override void Show ()
	{
		if(menuBackgroundToControl!=null) menuBackgroundToControl.SetVisible();
		base.Show ();
	}
	
	public override void Hide ()
	{
		if(menuBackgroundToControl!=null) menuBackgroundToControl.SetInvisible();
		base.Hide ();
	}
	
	/// <summary>
	/// Distance from the window start to the current click x over the seconds elapsed, positive
	/// when the finger moved left: start 0.5, now 0.4 after 0.1 s gives +1. A zero interval returns
	/// the bare distance.
	/// </summary>
	private float GetCurrentDisplacementSpeed(){
		float absoluteDisplacement = Mathf.Abs(centerToCalculateDisplacement - relativeClickPosition.x);
		
		float absoluteDisplacementTime = Time.time;
		float displacementTimeInterval = absoluteDisplacementTime - initDisplacementTime;
		float displacementSpeed = 0f;
		if(displacementTimeInterval!=0){
			displacementSpeed = absoluteDisplacement/displacementTimeInterval; 
		}
		else{
			displacementSpeed = absoluteDisplacement;
		}
		
		if(centerToCalculateDisplacement - relativeClickPosition.x<0){
			return -displacementSpeed;
		}
		return displacementSpeed;
	}
	
	public override void ApplyHudElementEffects(){
		// Drags are ignored until the camera has come home.
		if(hasArrivedToCenterOnce){
			// A press starts both the drag origin and the speed window.
			if(isElementPressDown()){
				initDisplacementTime = Time.time;
				relativeCenter = relativeClickPosition.x;
				centerToCalculateDisplacement = relativeClickPosition.x;
				lastDisplacementSpeed = 0;
				lastDifferenceFromCenter = 0;
			}
							
			if(isElementActivated()){
				float currentCenterDifference = relativeCenter - relativeClickPosition.x;
				float currentDisplacementSpeed = GetCurrentDisplacementSpeed();
				// When the finger holds or slows, the speed window restarts here, so release speed
				// reflects only the latest motion.
				if(Mathf.Abs(currentDisplacementSpeed) <= (Mathf.Abs(lastDisplacementSpeed)) && 
					 Mathf.Abs(currentCenterDifference - lastDifferenceFromCenter) < maxDisplacementDistanceToReset){						
					initDisplacementTime = Time.time;
					centerToCalculateDisplacement = relativeClickPosition.x;
				}
				lastDisplacementSpeed = currentDisplacementSpeed;
				lastDifferenceFromCenter = currentCenterDifference;
				
				// The finger moving left gives a positive difference and moves the camera right.
				Vector3 cameraPos = new Vector3(initialCameraPosition + currentCenterDifference * maxCameraMovementWhileActive, 
											gameCamera.transform.position.y,
											gameCamera.transform.position.z);
				// A running transition is retargeted rather than snapped, using the return-time
				// formula.
				if(gameCamera.IsTransitioning()){
					gameCamera.SetTransitionInfo(TransitionInfo.Complete, 
														CalculateTransitionTimeToReturnToCenter());
					gameCamera.SetCameraTransition(cameraPos);
				} 
				else {
					gameCamera.ForceCameraPos(cameraPos);
				}
			}
			
			if(isElementPressUp()){
				// Positive when the finger moved left since the speed window started.
				float displacement = centerToCalculateDisplacement - relativeClickPosition.x;
					float displacementSpeed = GetCurrentDisplacementSpeed();
                // Move left when the camera is more than minCameraMovementToChangeWorld left of
                // home, or on a rightward flick far and fast enough; e.g. on iPad the distance
                // threshold is 0.15*0.33=0.0495. Both need levelToMoveLeft positive and reached.
                if((gameCamera.transform.position.x - initialCameraPosition < -minCameraMovementToChangeWorld ||
					(    -displacement > minRelativeDisplacementToReachMaxMovement * GetDeviceFactor() &&
						 -displacementSpeed > displacementSpeedToActivate &&
						displacement <= 0)
					) && levelToMoveLeft>0 && profileManager.GetSelectedProfileLevel()>=levelToMoveLeft){
						MoveToLeft(false, CalculateLeftAndRightTransitionTime());
				}
				else if(                (gameCamera.transform.position.x - initialCameraPosition > minCameraMovementToChangeWorld ||
						 (displacement > minRelativeDisplacementToReachMaxMovement * GetDeviceFactor() &&
							displacementSpeed > displacementSpeedToActivate && displacement >= 0)
							) && levelToMoveRight>0 && profileManager.GetSelectedProfileLevel()>=levelToMoveRight){
						MoveToRight(false, CalculateLeftAndRightTransitionTime());
				}
				else {
					// Otherwise spring back home and lock the elements until it gets there.
					MoveToCenter(false, TransitionInfo.Complete, CalculateTransitionTimeToReturnToCenter());
					hasArrivedToCenterOnce = false;
					SetElementsTouchable(false);
				}					
			}
		}
		// Once a committed move finishes, the camera is put at the opposite side and the game
		// state changes.
		if(!gameCamera.IsTransitioning() && backgroundMoveDirection == BackgroundMoveDirection.ToRightLevel){
			MoveToLeft(true, 0f);
			menuManager.SetGameState(gameStateToMoveRight);
		}
		else if(!gameCamera.IsTransitioning() && backgroundMoveDirection == BackgroundMoveDirection.ToLeftLevel){
			MoveToRight(true, 0f);
			menuManager.SetGameState(gameStateToMoveLeft);
		}
	}
	
	/// <summary>
	/// These pass-throughs do nothing when no background is set.
	/// </summary>
	public void SetLastBackgroundsZ(float z){
		if(menuBackgroundToControl!=null) menuBackgroundToControl.SetLastBackgroundsZ(z);
	}
	
	public void MakeLastBackgroundsVisible(){
		if(menuBackgroundToControl!=null) menuBackgroundToControl.MakeLastBackgroundsVisible();
	}
	
	public void SetAlphaToOne(){
		if(menuBackgroundToControl!=null) menuBackgroundToControl.SetAllAlphaPerc(1f);
	}
	
	public void SetInvisible(){
		if(menuBackgroundToControl!=null) menuBackgroundToControl.SetInvisible();
	}
	
	public override void Update(){
		base.Update();
		
		UpdateBackgroundStuff();
	}
	
	protected virtual void UpdateBackgroundStuff(){
		if(isAddedToHudManager){				
			SetAlphas();
			if(!hasArrivedToCenterOnce){
				// Unlocks only near home and while heading to centre, so a committed move never
				// unlocks.
				hasArrivedToCenterOnce = Mathf.Abs(gameCamera.transform.position.x - initialCameraPosition)<cameraDistanceToUnlockElements && 
										 backgroundMoveDirection == BackgroundMoveDirection.ToCenter;
				if(hasArrivedToCenterOnce){
					SetElementsTouchable(true);							
				}
			}
		}
	}
	
	private void SetAlphas(){
		float displacement = gameCamera.transform.position.x - initialCameraPosition;
		if(menuBackgroundToControl!=null){
			int currentLevel = profileManager.GetSelectedProfileLevel();
			float displacementPercentage;
			if(maxCameraMovementWhileTransition != 0){
				// 0 at home, 1 at a neighbour: an offset of 240 of 480 gives 0.5.
				displacementPercentage = Mathf.Abs(displacement) / maxCameraMovementWhileTransition;
			}
			else {
				displacementPercentage = 0f;
			}
			
			// Fading applies only if the side the camera is on has a neighbour whose level is
			// reached; at offset 0 either side counts.
			if((displacement <= 0 && 
				hudMenuBackgroundControllerToShowLeft!=null && currentLevel >= levelToMoveLeft) ||
				(displacement >= 0 && 
				hudMenuBackgroundControllerToShowRight!=null && currentLevel >= levelToMoveRight)){
				// Last backgrounds run from 1 at home to 0.5 at a neighbour: p=0.5 gives 0.875.
				menuBackgroundToControl.SetLastBackgroundsAlphaPerc(.5f + .5f * (1 - displacementPercentage * displacementPercentage));
				float nonLastBackgroundsAlphaPerc;
				if(maxCameraMovementWhileTransition - maxCameraMovementToNotFadeOut != 0){
					// Opaque up to offset 200, then fading linearly to 0 at 480: offset 340 gives
					// 140/280, so alpha 0.5.
					nonLastBackgroundsAlphaPerc = (Mathf.Max(Mathf.Abs(displacement) - Mathf.Abs(maxCameraMovementToNotFadeOut),0f) / 
													(maxCameraMovementWhileTransition - maxCameraMovementToNotFadeOut));
				}
				else {
					nonLastBackgroundsAlphaPerc = 1f;
				}
				menuBackgroundToControl.SetNonLastBackgroundsAlphaPerc((1 - nonLastBackgroundsAlphaPerc));
			}
			
			if(menuBackgroundToControl.isTVModeBackground){
				menuBackgroundToControl.SetInvisible();
			}
			else {
				menuBackgroundToControl.SetVisible();
			}
		}
		// Reveals the neighbour on the side the camera is on; at offset 0 both are revealed.
		if(displacement <= 0 && hudMenuBackgroundControllerToShowLeft!=null){
			hudMenuBackgroundControllerToShowLeft.MakeLastBackgroundsVisible();
		}
		if(displacement >= 0 && hudMenuBackgroundControllerToShowRight!=null){
			hudMenuBackgroundControllerToShowRight.MakeLastBackgroundsVisible();
		}
	}
	
	/// <summary>
	/// With centerCameraAtReset false the camera stays put, but the direction still becomes
	/// ToCenter so UpdateBackgroundStuff can unlock.
	/// </summary>
	public void MoveToCenter(bool force, TransitionInfo transitionInfo, float transitionTime){
		if(centerCameraAtReset){
			Vector3 cameraPos = new Vector3(initialCameraPosition, gameCamera.transform.position.y,gameCamera.transform.position.z);
			if(!force){
				gameCamera.SetTransitionInfo(transitionInfo, transitionTime);
				gameCamera.SetCameraTransition(cameraPos);
			} 
			else { 
				gameCamera.ForceCameraPos(cameraPos);
			}
		}
		backgroundMoveDirection = BackgroundMoveDirection.ToCenter;		
		// Touchability follows hasArrivedToCenterOnce.
		SetElementsTouchable(hasArrivedToCenterOnce);
	}
	
	/// <summary>
	/// Targets one full transition distance left of home, as the first half of a transition.
	/// </summary>
	public void MoveToLeft(bool force, float transitionTime){
		Vector3 cameraPos = new Vector3(initialCameraPosition - maxCameraMovementWhileTransition, 
										gameCamera.transform.position.y,
										gameCamera.transform.position.z);
		if(!force){
			gameCamera.SetTransitionInfo(TransitionInfo.FirstHalf, transitionTime);
			gameCamera.SetCameraTransition(cameraPos);
		} 
		else {  
			gameCamera.ForceCameraPos(cameraPos);
		}
		backgroundMoveDirection = BackgroundMoveDirection.ToLeftLevel;
		SetElementsTouchable(false);
		// Elements stay locked until the next return home.
		hasArrivedToCenterOnce = false;
	}
	
	public void MoveToRight(bool force, float transitionTime){
		Vector3 cameraPos = new Vector3(initialCameraPosition + maxCameraMovementWhileTransition, 
										gameCamera.transform.position.y,
										gameCamera.transform.position.z);
		if(!force){
			gameCamera.SetTransitionInfo(TransitionInfo.FirstHalf, transitionTime);
			gameCamera.SetCameraTransition(cameraPos);
		} 
		else {  
			gameCamera.ForceCameraPos(cameraPos);
		}
		backgroundMoveDirection = BackgroundMoveDirection.ToRightLevel;
		SetElementsTouchable(false);
		hasArrivedToCenterOnce = false;
	}
	
	/// <summary>
	/// (1 - p²) times the maximum, p being the offset over maxCameraMovementWhileTransition: p=0.5
	/// gives 0.75*3 = 2.25 s; at home it is the full 3 s.
	/// </summary>
	public float CalculateTransitionTimeToReturnToCenter(){
		float prop = (Mathf.Abs(gameCamera.transform.position.x - initialCameraPosition)/
			maxCameraMovementWhileTransition);
		prop = 1 - prop*prop;
		return prop*maxTransitionTimeToReturnToCenter;
	}
	
	private float CalculateLeftAndRightTransitionTime(){
		return defaultTransitionTime;
	}
	
	public BackgroundMoveDirection GetBackgroundMoveDirection(){
		return backgroundMoveDirection;
	}
}
