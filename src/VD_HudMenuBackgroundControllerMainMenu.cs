/*
 * Main menu variant of the background controller: registers itself as the static Instance on
 * Awake, shows the main-only background on Reset only when the next state is MainMenu, and hides
 * its backgrounds when removed.
 */
using UnityEngine;

public class VD_HudMenuBackgroundControllerMainMenu : VD_HudMenuBackgroundController {

	public static VD_HudMenuBackgroundControllerMainMenu Instance;
	public VD_MenuBackground title;
	
	public VD_MenuBackground menuBackgroundOnlyMain;
	
	public VD_MenuBackground menuBackground;
		
	void Awake () {
		Instance = this;
	}
	
	public override void Reset(){
		base.Reset();
		if(menuManager.GetNextGameState()==GameState.MainMenu){
			menuBackgroundOnlyMain.SetVisible();
		}
		else {
			menuBackgroundOnlyMain.SetInvisible();
		}
		menuBackground.SetVisible();
	}
	
	/// <summary>
	/// Left empty: no per-frame fades, and hasArrivedToCenterOnce never becomes true, so base drag
	/// handling stays off.
	/// </summary>
	protected override void UpdateBackgroundStuff(){
	}
	
	public override void OnRemovedFromHudManager ()
	{
		base.OnRemovedFromHudManager ();
		menuBackgroundOnlyMain.SetInvisible();
		menuBackground.SetInvisible();
	}
	
	public bool IsDoingAnimation(){
		return false;
	}
}
