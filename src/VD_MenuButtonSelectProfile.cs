/*
 * A touchable profile button shows the current profile's name, shrunk to fit maxXSize, and on a
 * completed press switches the menu to gameStateWhenPressed. Each Reset hides the button and makes
 * it untouchable when every profile is empty or corrupted, or memory is full. Otherwise it shows
 * the name and switches off the six color icons. Initialize caches the managers and icon
 * renderers, so it must precede the other calls.
 */
using UnityEngine;

/// <summary>
/// Menu button that selects the profile.
/// This is also used for the profiles displaying the local profiles in the story menu.
/// </summary>
public class VD_MenuButtonSelectProfile : VD_HudButtonWithText {

	public GameState gameStateWhenPressed;

    public float maxXSize = 275.0f;

	protected VD_MenuManager menuManager;
	
	/// <summary>
	/// Recomputed on each Reset from the profile manager's state.
	/// </summary>
	private bool emptyProfile;
	private VD_ProfileManager profileManager;
	private VD_HudButtonDeleteProfile deleteProfileButton;
	
	private MeshRenderer blueColorMesh;
	private MeshRenderer brownColorMesh;
	private MeshRenderer greenColorMesh;
	private MeshRenderer yellowColorMesh;
	private MeshRenderer redColorMesh;
	private MeshRenderer blackColorMesh;

	private Vector3 initialTextScale;
	
	public override void Initialize() {
		menuManager = VD_MenuManager.Instance;
		base.Initialize ();

		// Captured once so that every resize starts from the original scale instead of compounding
		// earlier shrinks.
		initialTextScale = textMesh.transform.localScale;

		profileManager = VD_ProfileManager.Instance;
		
		// Each named child must exist, because GetComponent is called directly on the lookup
		// result.
		blueColorMesh = transform.FindChild("IconColorBlue").GetComponent<MeshRenderer>();
		brownColorMesh = transform.FindChild("IconColorBrown").GetComponent<MeshRenderer>();
		greenColorMesh = transform.FindChild("IconColorGreen").GetComponent<MeshRenderer>();
		yellowColorMesh = transform.FindChild("IconColorYellow").GetComponent<MeshRenderer>();
		redColorMesh = transform.FindChild("IconColorRed").GetComponent<MeshRenderer>();
		blackColorMesh = transform.FindChild("IconColorBlack").GetComponent<MeshRenderer>();
		
		HideProfileAchievements();
	}

	public override void Reset() {
		base.Reset ();
        
        UpdateProfileAchievements();
		
		SetTouched(false);
	}

	public override void OnRemovedFromHudManager() {
		base.OnRemovedFromHudManager();
		
		HideProfileAchievements();
	}

	private void SetProfileName() {
        ChangeToCurrentLanguageFont();

        // The scale is restored before measuring so the bounds reflect the unshrunk text.
        textMesh.transform.localScale = new Vector3(initialTextScale.x, initialTextScale.y, initialTextScale.z);

		SetText(profileManager.GetCurrentProfileName());

        // Width is taken from world-space renderer bounds; e.g. 550 against maxXSize 275 gives a
        // factor of 0.5, applied to x and y while z keeps its original scale.
        float textSize = Mathf.Abs(textMesh.renderer.bounds.min.x - (textMesh.renderer.bounds.max.x));

        float scaleFactor = 1.0f;

        if (textSize > maxXSize)
        {
            scaleFactor *= maxXSize / textSize;
        }

        textMesh.transform.localScale = new Vector3(initialTextScale.x * scaleFactor, initialTextScale.y * scaleFactor, initialTextScale.z);
	}

	public override void OnAddedToHudManager() {
		base.OnAddedToHudManager();

		SetProfileName();
	}

	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();

		//First we check if the button has been pressed
		if (isElementPressUpAndFingerReleased()) {

			//Then we exit the main menu and go to the last selected page (either story menu or challenge menu)
			menuManager.SetGameState(gameStateWhenPressed);
		}
	}
	
	private void UpdateProfileAchievements()
	{
		// Full memory is handled exactly like having no usable profile.
		emptyProfile = profileManager.AllProfilesAreEmptyOrCorrupted() || profileManager.IsMemoryFull();
		
		if (!emptyProfile) {
			renderer.enabled = true;
			isTouchable = true;
			
			SetProfileName();

			blueColorMesh.enabled = false;
			brownColorMesh.enabled = false;
			greenColorMesh.enabled = false;
			yellowColorMesh.enabled = false;
			redColorMesh.enabled = false;
			blackColorMesh.enabled = false;
				
			ChangeToCurrentLanguageFont();
		}
		else {
			renderer.enabled = false;
			
			HideProfileAchievements();
			
			isTouchable = false;
		}
	}
	
	private void HideProfileAchievements() {		
		blueColorMesh.enabled = false;
		brownColorMesh.enabled = false;
		greenColorMesh.enabled = false;
		yellowColorMesh.enabled = false;
		redColorMesh.enabled = false;
		blackColorMesh.enabled = false;
		
		// The label is also cleared, so after Initialize or removal the button shows no name until
		// SetProfileName runs.
		SetText(string.Empty);
	}

	public override void Sync(VD_HudElement hudElementToSyncFrom) {
		base.Sync (hudElementToSyncFrom);

		// Text meshes are cloned only when this button has children; the source element must then
		// have an "AssociatedText" child with a TextMesh.
		if (transform.childCount > 0) {
			textManager.CloneTextMeshes(hudElementToSyncFrom.transform.FindChild("AssociatedText").GetComponent<TextMesh>(), ref textMesh);
		}
	}
}
