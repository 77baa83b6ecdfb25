/*
 * A HUD menu button that shows a child marker called NewContent when something behind it has not
 * been viewed yet, and that can block itself for the minigame case. OnAddedToHudManager checks the
 * world manager for the chosen ButtonType and sets three things: whether the marker renders,
 * whether the button is blocked, and whether it is touchable. SetTouched and SetSelected then
 * either pass through to the base class or, while blocked, hide the button once. Initialize must
 * run before the other methods, because it caches the world manager and the marker object they
 * use.
 */
using UnityEngine;

public class VD_HudMenuButtonWithNewContent : VD_HudMenuButton 
{
    public enum ButtonType 
    {
        MINIGAME,
        SETTINGS
    }

    private GameObject mNewContent;
    private VD_GameWorldManager mWorldManager;
    public ButtonType Button;
    private VD_TextManager mTextManager;
    /// <summary>
    /// When true, touch and selection are swallowed instead of reaching the base class. Only
    /// OnAddedToHudManager sets it.
    /// </summary>
    private bool mBlocked = false;
    /// <summary>
    /// One-shot latch, so ForceHide runs once per blocked period. It is cleared when the button
    /// becomes blocked and set when it is unblocked, so an unblocked button never hides.
    /// </summary>
    private bool mHasBlocked = false;
    protected float initialTextDisplacement;
    
    public VD_HudMenuButtonWithNewContent():base(){}
    
    public override void Initialize()
    {
        
        base.Initialize();
        
        mWorldManager = VD_GameWorldManager.Instance;
        // The prefab needs a direct child named NewContent, or reading .gameObject here throws.
        mNewContent = this.transform.FindChild("NewContent").gameObject;
        mTextManager = VD_TextManager.Instance;
        
    }
    
    public override void SetTouched(bool touched)
    {
        // While blocked, the first touch or selection hides the button instead of highlighting it.
        // Later calls do nothing until OnAddedToHudManager runs again.
        if (mBlocked)
        {
            if (!mHasBlocked)
            {
                mHasBlocked = true;
                SetBlocked();
            }
        }
        else
        {
            base.SetTouched(touched);
        }
    }
    
    public override void SetSelected(bool selected)
    {
        
        if (mBlocked)
        {
            if (!mHasBlocked)
            {
                mHasBlocked = true;
                SetBlocked();
            }
        }
        else
        {
            base.SetSelected(selected);
        }
        
    }
    
    private void SetBlocked()
    {   
        ForceHide();
    }

    public override void OnAddedToHudManager()
    {
        base.OnAddedToHudManager();
        switch(Button)
        {
        case ButtonType.MINIGAME:
        {
            // The button is usable only with at least one unlocked minigame outside demo mode. For
            // example, 3 unlocked and 0 unviewed gives a usable button with the marker hidden.
            if (mWorldManager.GetUnlockedMinigameCount() > 0 && !mWorldManager.isDemo)
            {
                if (mWorldManager.GetUnviewedMinigameCount() > 0)
                {
                    mNewContent.renderer.enabled = true;
                }
                else
                {
                    mNewContent.renderer.enabled = false;
                }
					
                mBlocked = false;
                // Setting the latch to true keeps SetTouched and SetSelected from hiding a usable
                // button.
                mHasBlocked = true;
                this.isTouchable = true;
            }
            else
            {
                // Blocked state: the button is not touchable, the marker is off, and the next
                // touch or selection hides the button once.
                mBlocked = true;
                mHasBlocked = false;
                this.isTouchable = false;
                
                mNewContent.renderer.enabled = false;
            }
        }
            break;
        case ButtonType.SETTINGS:
        {
            // && binds tighter than ||. So the marker shows when the internet language is unlocked
            // but not yet tried, or when old songs are unlocked and the HasViewedOldSongs check
            // returns true. The settings button is never blocked.
            if (mWorldManager.EventHappened(GameEvent.UnlockedInternetLanguage) && !mWorldManager.EventHappened(GameEvent.TriedInternetLanguage) ||
                mWorldManager.GetUnlockedOldSongs() && mWorldManager.UnviewedSettingsHappened(SettingsUnviewedElements.HasViewedOldSongs))
            {
                mNewContent.renderer.enabled = true;
            }
            else
            {
                        
                mNewContent.renderer.enabled = false;
            }
                    
            mBlocked = false;
            mHasBlocked = true;
            this.isTouchable = true;
        }
            break;
        }
    }

    public override void OnRemovedFromHudManager()
    {
        base.OnRemovedFromHudManager();
        // The marker is switched off so it does not stay visible after the button leaves the HUD.
        mNewContent.renderer.enabled = false;
    }
	
}
