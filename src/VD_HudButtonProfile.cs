/*
 * Draws one save-slot entry on the profile screen: its name, six colour icons for collected
 * colours, and a progress bar. The bar's mesh and material follow the profile level, and its
 * touched variant depends on the touch state. Reset loads the slot and records whether it is empty
 * or corrupted. The other methods read those two flags and the shared delete-profile button's mode
 * to choose what to draw and what a press does. A press loads the profile, starts name entry, or
 * asks for deletion, depending on these flags.
 */
using UnityEngine;

public class VD_HudButtonProfile : VD_HudButtonWithText {
	/// <summary>
	/// Both flags are set only in Reset, so the rest of the class sees the slot as of the last
	/// Reset.
	/// </summary>
	bool emptyProfile = false;
	bool corruptedProfile = false;
	VD_GameWorldManager gameWorldManager;
	VD_MenuManager menuManager;
	VD_ProfileManager profileManager;
	VD_HudButtonDeleteProfile deleteProfileButton;

	/// <summary>
	/// Slot index passed to every profile manager call; it is set from outside, not computed here.
	/// </summary>
	public int profileSlotNumber;

	MeshRenderer blueColorMesh;
	MeshRenderer brownColorMesh;
	MeshRenderer greenColorMesh;
	MeshRenderer yellowColorMesh;
	MeshRenderer redColorMesh;
	MeshRenderer blackColorMesh;
	MeshFilter profileBar;

	/// <summary>
	/// The progress bar switches between these two materials depending on level and touch state;
	/// see ChangeMesh.
	/// </summary>
	public Material MaterialWorlds1;
	public Material MaterialWorlds2;

	public Mesh emptyMesh;
	public Mesh emptyMeshTouched;
	public Mesh world1Mesh;
	public Mesh world1MeshTouched;
	public Mesh world2Mesh;
	public Mesh world2MeshTouched;
	public Mesh world3Mesh;
	public Mesh world3MeshTouched;
	public Mesh world4Mesh;
	public Mesh world4MeshTouched;
	public Mesh world5Mesh;
	public Mesh world5MeshTouched;
	public Mesh gameClearedMesh;
	public Mesh gameClearedMeshTouched;
	public Mesh deleteMesh;

	/// <summary>
	/// Delete mode as seen on the previous frame, used to catch the moment it switches on or off.
	/// </summary>
	bool wasDeleteModeActivated;

	/// <summary>
	/// A valid profile shows its name and one icon per colour event reached. Corrupted and empty
	/// slots show a grey caption and the empty bar.
	/// </summary>
	void UpdateProfileAchievements() {
		if(!emptyProfile && !corruptedProfile) {
			SetText(profileManager.GetProfileName(profileSlotNumber));
			blueColorMesh.enabled = profileManager.EventHappened(profileSlotNumber, GameEvent.GetBlueColor);
			brownColorMesh.enabled = profileManager.EventHappened(profileSlotNumber, GameEvent.GetBrownColor);
			greenColorMesh.enabled = profileManager.EventHappened(profileSlotNumber, GameEvent.GetGreenColor);
			yellowColorMesh.enabled = profileManager.EventHappened(profileSlotNumber, GameEvent.GetYellowColor);
			redColorMesh.enabled = profileManager.EventHappened(profileSlotNumber, GameEvent.GetRedColor);
			// The black icon is driven by the eraser colour event, not by a black one.
			blackColorMesh.enabled = profileManager.EventHappened(profileSlotNumber, GameEvent.GetEraserColor);
			
			ChangeMesh(false);
		}
		else {
			if(corruptedProfile) {
				SetText("ERROR: CORRUPTED FILE");
				profileBar.sharedMesh = emptyMesh;
				textMesh.renderer.material.color = Color.gray;
			}
			else {
				// An empty slot shows its text asset's content, if it has one; otherwise the
				// current text stays.
				if(textToWrite != null)
					SetText(textToWrite.GetText());
				profileBar.sharedMesh = emptyMesh;
				textMesh.renderer.material.color = Color.gray;
			}
		}
	}

	/// <summary>
	/// Picks the progress bar mesh, its material and the text colour, and uses the touched mesh
	/// variant when aTouched is true.
	/// </summary>
	void ChangeMesh(bool aTouched) {
		if(emptyProfile) {
			this.profileBar.renderer.material = MaterialWorlds1;
			profileBar.sharedMesh = emptyMesh;
			// An empty slot is drawn white only while a profile name is being typed; otherwise it
			// stays grey.
			if(menuManager.GetGameState() == GameState.KeyboardInputProfileName ||
			   menuManager.GetGameState() == GameState.KeyboardInputProfileNameFirstTime) {
				textMesh.renderer.material.color = Color.white;
			}
			else {
				textMesh.renderer.material.color = Color.gray;
			}
		}
		else {
			int level = profileManager.GetProfileLevel(profileSlotNumber);

			// Each band ends on its upper bound. For example, level 450 fails the 600 and 500
			// tests and passes 400, so it gets world4Mesh with MaterialWorlds2. Level 500 also
			// lands in that band, and level 600 or higher counts as cleared.
			if(level >= 600) {
				this.profileBar.renderer.material = MaterialWorlds2;
				if(aTouched)
					profileBar.sharedMesh = gameClearedMeshTouched;
				else profileBar.sharedMesh = gameClearedMesh;
				textMesh.renderer.material.color = Color.black;
			}
			else if(level > 500) {
				// Only in this band does touching change the material: untouched uses
				// MaterialWorlds1, touched uses MaterialWorlds2.
				if(aTouched) {
					this.profileBar.renderer.material = MaterialWorlds2;
					profileBar.sharedMesh = world5MeshTouched;
				}
				else {
					this.profileBar.renderer.material = MaterialWorlds1;
					profileBar.sharedMesh = world5Mesh;
				}
				textMesh.renderer.material.color = Color.black;
			}
			else if(level > 400) {
				this.profileBar.renderer.material = MaterialWorlds2;
				if(aTouched)
					profileBar.sharedMesh = world4MeshTouched;
				else profileBar.sharedMesh = world4Mesh;
				textMesh.renderer.material.color = Color.black;
			}
			else if(level > 300) {
				this.profileBar.renderer.material = MaterialWorlds2;
				if(aTouched)
					profileBar.sharedMesh = world3MeshTouched;
				else profileBar.sharedMesh = world3Mesh;
				textMesh.renderer.material.color = Color.black;
			}
			else if(level > 200) {
				this.profileBar.renderer.material = MaterialWorlds1;
				if(aTouched)
					profileBar.sharedMesh = world2MeshTouched;
				else profileBar.sharedMesh = world2Mesh;
				textMesh.renderer.material.color = Color.black;
			}
			else if(level > 100) {
				this.profileBar.renderer.material = MaterialWorlds1;
				if(aTouched)
					profileBar.sharedMesh = world1MeshTouched;
				else profileBar.sharedMesh = world1Mesh;
				textMesh.renderer.material.color = Color.black;
			}
			else {
				// Level 100 or lower, including 0, shows the empty bar with white text.
				this.profileBar.renderer.material = MaterialWorlds1;
				if(aTouched)
					profileBar.sharedMesh = emptyMeshTouched;
				else profileBar.sharedMesh = emptyMesh;
				textMesh.renderer.material.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Hides every icon and the bar renderer; Reset turns the bar back on but leaves the icons to
	/// UpdateProfileAchievements.
	/// </summary>
	void HideProfileAchievements() {
		blueColorMesh.enabled = false;
		brownColorMesh.enabled = false;
		greenColorMesh.enabled = false;
		yellowColorMesh.enabled = false;
		redColorMesh.enabled = false;
		blackColorMesh.enabled = false;

		profileBar.renderer.enabled = false;
	}
	
	public override void Initialize() {
		menuManager = VD_MenuManager.Instance;
		profileManager = VD_ProfileManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		deleteProfileButton = VD_HudButtonDeleteProfile.Instance;
		// Starts the delete-mode edge detection from the current mode, so a mode that is already
		// active does not count as a switch.
		wasDeleteModeActivated = deleteProfileButton.IsDeleteModeActivated();

		// Each of these child objects must exist under this transform, or the GetComponent call
		// fails during Initialize.
		blueColorMesh = transform.FindChild("IconColorBlue").GetComponent<MeshRenderer>();
		brownColorMesh = transform.FindChild("IconColorBrown").GetComponent<MeshRenderer>();
		greenColorMesh = transform.FindChild("IconColorGreen").GetComponent<MeshRenderer>();
		yellowColorMesh = transform.FindChild("IconColorYellow").GetComponent<MeshRenderer>();
		redColorMesh = transform.FindChild("IconColorRed").GetComponent<MeshRenderer>();
		blackColorMesh = transform.FindChild("IconColorBlack").GetComponent<MeshRenderer>();
		profileBar = transform.FindChild("ProfileBar").GetComponent<MeshFilter>();

		base.Initialize();
		// Runs after base.Initialize, so the icons and bar stay hidden whatever the base set up.
		HideProfileAchievements();
	}

	public override void Reset() {
		base.Reset();
		profileBar.renderer.enabled = true;
		// The slot is reloaded before the empty and corrupted checks, so those flags describe the
		// freshly read data.
		profileManager.LoadProfile(profileSlotNumber, false);
		emptyProfile = profileManager.IsProfileEmpty(profileSlotNumber);
		corruptedProfile = profileManager.IsProfileCorrupted(profileSlotNumber);

		UpdateProfileAchievements();

		// Puts the highlight mesh into its untouched or selected state right after the content is
		// redrawn.
		SetTouched(false);
    }

	public override void OnRemovedFromHudManager() {
		base.OnRemovedFromHudManager();
		HideProfileAchievements();
	}

	/// <summary>
	/// Shows the highlight only on the change from untouched to touched. Outside delete mode the
	/// highlight is the touched mesh. In delete mode it is deleteMesh, for slots that can be
	/// deleted.
	/// </summary>
	public override void SetTouched(bool touched) {
		if(touched) {
			if(!isTouched) {
				if(!deleteProfileButton.IsDeleteModeActivated()) {
					ChangeMesh(true);
					GetComponent<MeshFilter>().sharedMesh = touchedMesh;
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
					renderer.enabled = true;

				}
				else if(!emptyProfile || corruptedProfile) {
					ChangeMesh(true);
					GetComponent<MeshFilter>().sharedMesh = deleteMesh;
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
					renderer.enabled = true;
				}
				else {
					ChangeMesh(false);
					renderer.enabled = false;
				}
			}
		}
		else {
			// On release a selected slot keeps its highlight, but only outside delete mode.
			if(isSelected) {
				if(!deleteProfileButton.IsDeleteModeActivated()) {
					ChangeMesh(false);
					GetComponent<MeshFilter>().sharedMesh = touchedMesh;
					renderer.enabled = true;
				}
			}
			else {
				ChangeMesh(false);
				renderer.enabled = false;
			}
		}
		
		isTouched = touched;
	}

	/// <summary>
	/// Selection changes nothing visible while the slot is touched, but isSelected is still
	/// recorded so a later release can use it.
	/// </summary>
	public override void SetSelected(bool selected) {
		if(!isTouched) {
			if(selected) {
				if(!isSelected) {
					if(!deleteProfileButton.IsDeleteModeActivated()) {
						ChangeMesh(false);
						GetComponent<MeshFilter>().sharedMesh = touchedMesh;
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
						renderer.enabled = true;
					}
					else if(!emptyProfile || corruptedProfile) {
						ChangeMesh(false);
						GetComponent<MeshFilter>().sharedMesh = deleteMesh;
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
						renderer.enabled = true;
					}
					else  {
						renderer.enabled = false;
					}
				}
			}
			else {
				if(isSelected) {
					renderer.enabled = false;
				}
			}
		}
		
		isSelected = selected;
	}

	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();

		// During first-time name entry every slot press just opens the keyboard.
		if(menuManager.GetGameState() != GameState.KeyboardInputProfileNameFirstTime) {
			if(isElementPressUpAndFingerReleased()) {
				
				if(!deleteProfileButton.IsDeleteModeActivated()) {
					// A valid slot becomes the selected profile and returns to the main menu. An
					// empty slot starts name entry for this slot. A corrupted slot does nothing
					// outside delete mode.
					if(!corruptedProfile && !emptyProfile) {
						//Load profile
						profileManager.LoadProfile(profileSlotNumber, true);
						profileManager.SetSelectedProfile(profileSlotNumber, true);
						menuManager.SetGameState(GameState.MainMenu);
					}
					else if(!corruptedProfile) {
						menuManager.SetCurrentInputProfileSlot(profileSlotNumber);
						menuManager.SetGameState(GameState.KeyboardInputProfileName);
					}
				}
				else if(!emptyProfile || corruptedProfile) {
					menuManager.SetProfileSlotToDelete(profileSlotNumber);
					menuManager.SetGameState(GameState.DeleteProfileConfirmation);
				}
			}

			CheckEmptyProfileDeleteModeStuff();
		}
		else {
			if(isElementPressUpAndFingerReleased()) {
				menuManager.ShowKeyboard();
			}
		}
	}

	/// <summary>
	/// On the frame delete mode turns on, a plain empty slot stops taking touches, and it takes
	/// them again on the frame the mode turns off. Corrupted slots stay touchable throughout.
	/// </summary>
	void CheckEmptyProfileDeleteModeStuff() {
		if(!wasDeleteModeActivated && 
		   deleteProfileButton.IsDeleteModeActivated() && 
		   (emptyProfile && !corruptedProfile))
			isTouchable = false;
		else if(wasDeleteModeActivated && 
		   !deleteProfileButton.IsDeleteModeActivated() && 
		        emptyProfile)
			isTouchable = true;
		wasDeleteModeActivated = deleteProfileButton.IsDeleteModeActivated();
	}
}
