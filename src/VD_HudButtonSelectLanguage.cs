/*
 * A single language toggle in the language-selection menu. It swaps between four meshes according
 * to its touched and selected flags. When released, it stores its language in the text manager and
 * moves the menu out of whichever language-selection state is active. Initialize collects every
 * toggle of this type in the scene into a shared array.
 */
using UnityEngine;

public class VD_HudButtonSelectLanguage : VD_HudButton
{
	/// <summary>
	/// The language this toggle applies when released; Internet and Russian get special handling
	/// when the Internet language is still locked.
	/// </summary>
	public Language language;
	
	private VD_MenuManager menuManager;
	protected VD_TextManager textManager;
	protected VD_GameWorldManager gameWorldManager;
	
	/// <summary>
	/// Every VD_HudButtonSelectLanguage found in the scene at Initialize, this one included.
	/// </summary>
	private VD_HudButtonSelectLanguage[] languageToggles;
	
	private GameObject selected;
	
	//Public meshes
	
	public Mesh touchedNotSelected;
	public Mesh touchedSelected;
	public Mesh normalNotSelected;
	public Mesh normalSelected;
	
    private bool mInit = false;
    
	/// <summary>
	/// With no normalNotSelected mesh assigned, the renderer is turned off instead of showing an
	/// empty mesh.
	/// </summary>
	protected override void SetInitialMeshAndDimensions()
	{
		if(normalNotSelected != null)
		{
			meshFilter.sharedMesh = normalNotSelected;
		}else{
			renderer.enabled = false;
		}
	}
	
	public override void Initialize ()
	{
		menuManager = VD_MenuManager.Instance;
		textManager = VD_TextManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		
		//Obtain the language toggles
		
		Object[] toggles =  FindObjectsOfType(typeof(VD_HudButtonSelectLanguage));
		languageToggles = new VD_HudButtonSelectLanguage[toggles.Length];
		
		int n = 0;
		// Copies the found objects one by one, casting each to this type.
		foreach(Object t in toggles)
		{
			languageToggles[n] = (VD_HudButtonSelectLanguage)t;
			n++;
		}
		
		base.Initialize ();
	}

    /// <summary>
    /// Reset this instance.
    /// </summary>
	public override void Reset ()
	{
        base.Reset ();
        // A locked Internet toggle removes itself from the HUD on every reset.
        if(language == Language.Internet && !textManager.HasUnlockedInternetLanguage())
        {
            hudManager.RemoveHudElement(this.name);
        }
        
        mInit = false;
	}

    //Override para inicializar ciertos elementos si es necesario
    public override void OnAddedToHudManager()
    {
        base.OnAddedToHudManager();
        // For the Russian toggle, mRightHudElement is cleared while the Internet language is
        // locked.
        if(language == Language.Russian && !textManager.HasUnlockedInternetLanguage())
        {
            mRightHudElement = null;
        }
    }
    
    public override void OnRemovedFromHudManager()
    {
        base.OnRemovedFromHudManager();
    }
    
	/// <summary>
	/// The mesh changes only on a real transition, and the touched or not-touched variant follows
	/// the current selection. For example, a selected toggle that becomes touched shows
	/// touchedSelected. Size and quad are recomputed only when the new mesh is not null.
	/// </summary>
	public override void SetTouched (bool touched)
	{
		if(touched == true)
		{
			if(isTouched == false)
			{
				if(isSelected)
					meshFilter.sharedMesh = touchedSelected;
				else
					meshFilter.sharedMesh = touchedNotSelected;
				
				if(meshFilter.sharedMesh != null)
				{
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		else if(isTouched == true)
		{
			if(isSelected)
				meshFilter.sharedMesh = normalSelected;
			else
				meshFilter.sharedMesh = normalNotSelected;
			
			if(meshFilter.sharedMesh != null)
			{
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}
		
		// Stored after the mesh choice, because the checks above compare against the previous
		// value.
		isTouched = touched;
	}
	
	/// <summary>
	/// Mirrors SetTouched with the roles swapped: on a selection change, isTouched picks between
	/// the touched and normal variants.
	/// </summary>
	public override void SetSelected (bool aSelected)
	{
		if(aSelected == true)
		{
			if(isSelected == false)
			{
				if(isTouched)
					meshFilter.sharedMesh = touchedSelected;
				else
					meshFilter.sharedMesh = normalSelected;
				
				if(meshFilter.sharedMesh != null)
				{
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		else if(isSelected == true)
		{
			if(isTouched)
				meshFilter.sharedMesh = touchedNotSelected;
			else
				meshFilter.sharedMesh = normalNotSelected;
			
			if(meshFilter.sharedMesh != null)
			{
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}
		
		isSelected = aSelected;
	}
	
	public override void ApplyHudElementEffects()
	{
		//No need to look if hudelement is touch, it is managed from HudElement class
		
		base.ApplyHudElementEffects ();

		// Only fires on press-up with the finger released, so holding a finger on the toggle
		// changes nothing.
		if(isElementPressUpAndFingerReleased() == true)
		{
			//Actualizar
			if(textManager.GetSelectedLanguage() != language)
			{
				textManager.SetSelectedLanguage(language);
			}
			
			// Each language-selection state returns to its own menu: first time to MainMenu, from
			// pause to PauseSettingsMenu, otherwise to SettingsMenu. Any other state is left
			// unchanged.
			if(menuManager.GetGameState() == GameState.SelectLanguageFirstTime)
			{
				menuManager.SetGameState (GameState.MainMenu);
			}else if(menuManager.GetGameState() == GameState.SelectLanguagePause)
			{
				menuManager.SetGameState (GameState.PauseSettingsMenu);
			}
			else if(menuManager.GetGameState() == GameState.SelectLanguage)
			{
				menuManager.SetGameState (GameState.SettingsMenu);
			}
		}
	}
	
	/// <summary>
	/// Sets the mesh directly without touching isTouched, isSelected or the mesh dimensions.
	/// </summary>
	public void SetNormalNotSelected ()
	{
		meshFilter.sharedMesh = normalNotSelected;
	}
}
