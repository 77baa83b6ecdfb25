/*
 * A text-only art-gallery button that loads a level and shows a "new content" marker. When
 * entering the HUD, it checks whether any gallery item is unlocked outside the demo. If none is,
 * the button becomes untouchable and its text is drawn in BlockedColor. The marker is placed by
 * per-language offsets and shown only while unviewed gallery items remain.
 */
using UnityEngine;

public class VD_HudMenuButtonOnlyTextLoadArtGalleryWithNewContent : VD_HudMenuButtonOnlyTextLoadLevel
{
	//The sprite that display a "new content" gameobject.
	private GameObject mNewContent;

	//Managers
	private VD_GameWorldManager mWorldManager;
	private VD_TextManager mTextManager;

	//Mode --- if returns false SetSelected (true) - NOTHING
    private bool mBlocked;
	/// <summary>
	/// mBlocked says the button is locked. mHasBlocked records that the blocked styling was already
	/// applied, so SetTouched or SetSelected apply it just once.
	/// </summary>
	private bool mHasBlocked;

	/// <summary>
	/// Horizontal marker offset for each language, chosen by GetNewContentDisplacement.
	/// </summary>
	public float newContentDisplacementEnglish;
	public float newContentDisplacementSpanish;
	public float newContentDisplacementCatalan;
	public float newContentDisplacementItalian;
	public float newContentDisplacementFrench;
	public float newContentDisplacementGerman;
	public float newContentDisplacementRussian;
	public float newContentDisplacementInternet;
	public float newContentDisplacementKorean;
	public float newContentDisplacementChinese;
	public float newContentDisplacementJapanese;
	public float newContentDisplacementPolish;
	public float newContentDisplacementGalician = -57;
	public Color BlockedColor = new Color(0.22f,0.22f,0.22f,1f);
    
	/// <summary>
    /// Initialize this instance.
    /// </summary>
	public override void Initialize ()
	{
		base.Initialize ();
		mWorldManager = VD_GameWorldManager.Instance;
		mTextManager = VD_TextManager.Instance;
		mNewContent = transform.FindChild("NewContent").gameObject;
	}

	/// <summary>
	/// Vertical marker offset: 0 for the languages listed, 3 for every other one.
	/// </summary>
	private float GetNewContentDisplacementY ()
	{
		switch(mTextManager.GetSelectedLanguage())
		{
		case Language.Polish: return 0;
		case Language.Japanese: return 0;
		case Language.Korean: return 0;
		case Language.Russian: return 0;
		default: return 3f;
		}
	}

	/// <summary>
	/// Any language without a case falls back to the English offset.
	/// </summary>
	private float GetNewContentDisplacement ()
	{
		switch(mTextManager.GetSelectedLanguage())
		{
		case Language.Catalan: return newContentDisplacementCatalan;
		case Language.English: return newContentDisplacementEnglish;
		case Language.French: return newContentDisplacementFrench;
		case Language.German: return newContentDisplacementGerman;
		case Language.Internet: return newContentDisplacementInternet;
		case Language.Italian: return newContentDisplacementItalian;
		case Language.Russian: return newContentDisplacementRussian;
		case Language.Spanish: return newContentDisplacementSpanish;
		case Language.Polish: return newContentDisplacementPolish;
		case Language.Korean: return newContentDisplacementKorean;
		case Language.Japanese: return newContentDisplacementJapanese;
		case Language.Chinese: return newContentDisplacementChinese;
		case Language.Galician: return newContentDisplacementGalician;
		default: return newContentDisplacementEnglish;
		}
	}
	
	//Override touch and selected, because is only-text element we only set touched/not touched etc for text mesh
	//It would be pretty much the same anyway
	public override void SetTouched (bool touched)
	{
		// While blocked, touch input is swallowed. The first call only applies the blocked font
		// and colour.
		if(mBlocked)
		{
			if(!mHasBlocked)
			{
				mHasBlocked = true;
				SetBlockedText();
			}
		}else
		{
			base.SetTouched(touched);
		}
	}
	
	public override void SetSelected (bool selected)
	{
		if(mBlocked)
		{
			if(!mHasBlocked)
			{
				mHasBlocked = true;
				SetBlockedText ();
			}
		}else
		{
			base.SetSelected(selected);
		}
	}

	/// <summary>
	/// Updates the text.
	/// </summary>
	//  This method will be called in OnAddedToHudManager if needed.
	//  If there is any text in the game and dynamic changes of translation
	//  are allowed, this method must be overrided and customized.
	public override void UpdateText()
	{
		// The blocked path reloads the text by hand: from the current scene's pack, or from
		// textPackID when useCustomTextPack is set. It then applies the current language's font
		// and size, tints the text BlockedColor, and writes "ERROR" when no text is found. The
		// mesh size is recomputed afterwards, because the new text changes it.
		if(mBlocked)
		{
			if(!doNotLoadText)
			{
				if(!useCustomTextPack)
				{
					textToWrite = textManager.GetText (Application.loadedLevelName, textID);
				}
				else
				{
					textToWrite = textManager.GetText (textPackID, textID);
				}

				textMesh.font = textManager.GetSelectedLanguageFont();
				textMesh.renderer.material = textMesh.font.material;
				textMesh.characterSize = textManager.GetSelectedLanguageSizeFactor();
				textMesh.renderer.material.color = BlockedColor;
				
				if(textToWrite != null)
				{
					SetText(textToWrite.GetText ());
				}else
				{
					SetText(("ERROR"));
				}
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}else
		{
			base.UpdateText();
		}
	}

	/// <summary>
	/// Uses the text manager's font material here, while UpdateText uses the font's own material.
	/// </summary>
	private void SetBlockedText ()
	{
		textMesh.font = textManager.GetSelectedLanguageFont();
		textMesh.renderer.material = textManager.GetSelectedLanguageFontMaterial();
		textMesh.renderer.material.color = BlockedColor;
	}

	//Register the necessary data on the HudManager.
	public override void OnAddedToHudManager()
	{
        base.OnAddedToHudManager();
		
		//Check if has to be visible...
		
		if(mWorldManager.GetUnlockedArtGalleryCount() > 0 && !mWorldManager.isDemo)
		{
			mNewContent.transform.localPosition = new Vector3(GetNewContentDisplacement(),GetNewContentDisplacementY(),mNewContent.transform.localPosition.z);
			
			if(mWorldManager.GetUnviewedArtGalleryCount() > 0)
			{
				mNewContent.renderer.enabled = true;
			}
			else
			{
				mNewContent.renderer.enabled = false;
			}
			
			mBlocked = false;
			mHasBlocked = true;
			isTouchable = true;
		}else
		{
			// Locked path: mHasBlocked is cleared, so the next touch or select call reapplies the
			// blocked styling.
			mHasBlocked = false;
			mBlocked = true;
			isTouchable = false;
			mNewContent.transform.localPosition = new Vector3(GetNewContentDisplacement(),GetNewContentDisplacementY(),mNewContent.transform.localPosition.z);
			mNewContent.renderer.enabled = false;
		}
	}
    
    public override void OnRemovedFromHudManager()
    {
        base.OnRemovedFromHudManager();
        mNewContent.renderer.enabled = false;
    }
}
