using UnityEngine;

public class VD_HudButtonSelectLanguageWithNewContent : VD_HudButtonSelectLanguage 
{
	/// <summary>
	/// The new content gameobject.
	/// </summary>
	//  The sprite that display a "new content" gameobject.
	private GameObject mNewContent;

	/// <summary>
    /// Initialize this instance.
    /// </summary>
	public override void Initialize ()
	{
		base.Initialize ();
		mNewContent = transform.FindChild("NewContent").gameObject;
	}

	//Override para inicializar ciertos elementos si es necesario
    public override void OnAddedToHudManager()
    {
        base.OnAddedToHudManager();
		//Internet language
		if(!textManager.HasUnlockedInternetLanguage())
		{
			mNewContent.renderer.enabled = false;	
		}
		//Check the event that has happened here
		else if(!gameWorldManager.EventHappened(GameEvent.TriedInternetLanguage))
		{
			mNewContent.renderer.enabled = true;	
		}else{
			mNewContent.renderer.enabled = false;	
		}
    }

    public override void OnRemovedFromHudManager()
    {
        base.OnRemovedFromHudManager();
        mNewContent.renderer.enabled = false;
        if(gameWorldManager.EventHappened(GameEvent.TriedInternetLanguage))
        {
            gameWorldManager.RemoveUnviewedSettingsHappened(SettingsUnviewedElements.HasViewedInternetLanguage);
        }
    }

	/// <summary>
	/// Applies the hud element effects.
	/// </summary>
	//  This method is called in DoSpecialEffects and implements concrete effects on the element.
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		if(gameWorldManager.EventHappened(GameEvent.TriedInternetLanguage))
		{
			gameWorldManager.RemoveUnviewedSettingsHappened(SettingsUnviewedElements.HasViewedInternetLanguage);
			mNewContent.renderer.enabled = false;
		}
	}
}
