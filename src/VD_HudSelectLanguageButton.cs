/*
 * A settings button that shows a flag for the selected language and opens the language selection
 * screen. When added, it adds a separate LanguageFlag HUD element and gives it the mesh for the
 * current language. When removed, it removes that element again, so the flag lives exactly as long
 * as the button. On release it opens the main-menu or the pause version of the selection screen,
 * depending on the game state.
 */
using UnityEngine;

public class VD_HudSelectLanguageButton : VD_HudMenuButtonWithText
{
    public Mesh englishFlag;
    public Mesh catalanFlag;
    public Mesh chineseFlag;
    public Mesh frenchFlag;
    public Mesh germanFlag;
    public Mesh internetFlag;
    public Mesh italianFlag;
    public Mesh japaneseFlag;
    public Mesh koreanFlag;
    public Mesh polishFlag;
    public Mesh russianFlag;
    public Mesh spanishFlag;
    public Mesh galicianFlag;
    
    public VD_HudSelectLanguageButton():base(){}
	
    public override void Initialize()
	{
		base.Initialize();
	}

    public override void OnAddedToHudManager()
    {
        base.OnAddedToHudManager();

        // The flag element must be added before the mesh lookup below.
        hudManager.AddHudElement("LanguageFlag");

        Mesh mesh=null;
        switch (textManager.GetSelectedLanguage())
        {
            case Language.English:  mesh = englishFlag; break;
            case Language.Catalan:  mesh = catalanFlag; break;
            case Language.Chinese:  mesh = chineseFlag; break;
            case Language.Galician:  mesh = galicianFlag; break;
            case Language.French:   mesh = frenchFlag; break;
            case Language.German:   mesh = germanFlag; break;
            case Language.Internet: mesh = internetFlag; break;
            case Language.Italian:  mesh = italianFlag; break;
            case Language.Japanese: mesh = japaneseFlag; break;
            case Language.Korean:   mesh = koreanFlag; break;
            case Language.Polish:   mesh = polishFlag; break;
            case Language.Russian:  mesh = russianFlag; break;
            case Language.Spanish:  mesh = spanishFlag; break;
            // A language without a case here leaves mesh null, which clears the flag's mesh.
            default: break;
        }

        hudManager.GetHudElement("LanguageFlag").GetComponent<MeshFilter>().sharedMesh = mesh;
    }

    public override void OnRemovedFromHudManager()
    {
        base.OnRemovedFromHudManager();
        hudManager.RemoveHudElement("LanguageFlag");
    }

	/// <summary>
	/// The base update is not called, so gameStateWhenPressed is not used. Sound plays on press
	/// down and the screen changes on release.
	/// </summary>
	public override void ApplyHudElementEffects()
	{
		
		SetTouched( isElementActivated() );
		
		if( isElementPressDown() )
        {
			PlaySound();
		}
				
		if( isElementPressUpAndFingerReleased() )
		{
            // Menu mode opens SelectLanguage; any other state opens SelectLanguagePause.
            if (menuManager.IsMenuMode(menuManager.GetGameState()))
            {
               menuManager.SetGameState(GameState.SelectLanguage);
            }
            else
            {
                menuManager.SetGameState(GameState.SelectLanguagePause);
            }

		}
	}
}
