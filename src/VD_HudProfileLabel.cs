/*
 * Text label showing the current profile name, refreshed when added to the HUD manager and on
 * UpdateText unless doNotLoadText is set. Touch and selection switch its color between the active,
 * selected and not-active colors, reapplying the selected language's font and material each time
 * before coloring.
 */
using UnityEngine;


public class VD_HudProfileLabel : VD_HudText
{ 
	protected VD_ProfileManager mProfileManager;
	
    public override void Initialize()
    {
		// The profile manager is cached before base.Initialize runs.
		mProfileManager = VD_ProfileManager.Instance;
		base.Initialize();
		ChangeToCurrentLanguageFont();
    }

    public override void OnAddedToHudManager()
    {
		base.OnAddedToHudManager();
		SetText(mProfileManager.GetCurrentProfileName());
		meshDimensions = CalculateMeshDimensions();
        RecalculateHudQuad();
    }
	
	public override void UpdateText()
	{		
		if(!doNotLoadText)
		{
			SetText(mProfileManager.GetCurrentProfileName());
			meshDimensions = CalculateMeshDimensions();
	        RecalculateHudQuad();
		}
	}

    public override void SetTouched(bool touched)
    {
        // Becoming touched applies the active color once. When the touch ends, the selected color
        // wins over the not-active one, and nothing changes if the label was neither touched nor
        // selected.
        if (touched)
        {
			if(!isTouched)
			{
            	textMesh.font = textManager.GetSelectedLanguageFont();
				textMesh.renderer.material = textManager.GetSelectedLanguageFontMaterial();
            	textMesh.renderer.material.color = colorWhenActive;
			}
        }
        else if (isSelected)
        {
			textMesh.font = textManager.GetSelectedLanguageFont();
			textMesh.renderer.material = textManager.GetSelectedLanguageFontMaterial();
            textMesh.renderer.material.color = colorWhenSelected;
        }
        else if (isTouched)
        {
			textMesh.font = textManager.GetSelectedLanguageFont();
			textMesh.renderer.material = textManager.GetSelectedLanguageFontMaterial();
            textMesh.renderer.material.color = colorWhenNotActive;
        }

        isTouched = touched;
    }

    public override void SetSelected(bool selected)
    {
        // While touched, selection changes only update isSelected; the selected color is applied
        // when the touch ends.
        if (!isTouched)
        {
            if (selected)
            {
				if(!isSelected)
				{
	                textMesh.font = textManager.GetSelectedLanguageFont();
					textMesh.renderer.material = textManager.GetSelectedLanguageFontMaterial();
	                textMesh.renderer.material.color = colorWhenSelected;
				}
            }
            else if (isSelected)
            {
		        textMesh.font = textManager.GetSelectedLanguageFont();
				textMesh.renderer.material = textManager.GetSelectedLanguageFontMaterial();
                textMesh.renderer.material.color = colorWhenNotActive;
            }
        }

        isSelected = selected;
    }	
}
