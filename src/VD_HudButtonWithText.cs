/*
 * Button with a child TextMesh named AssociatedText that shows a localized string looked up by
 * textID. The string comes from the current level's pack or, if useCustomTextPack is set, from
 * textPackID. The text renderer is turned on and off with the button on show, hide and HUD add or
 * remove, and it follows the button's z offset and rotation. Its colour switches between textColor
 * and colorWhenActive as the touch state changes. Each time the button joins the HUD, the text and
 * the current language's font and size are applied again.
 */
using UnityEngine;

public class VD_HudButtonWithText : VD_HudButton
{
    // ------------------------------
    // PUBLIC PARAMETERS
    // ------------------------------

    public string  textID;
    public float   textZ     = 0.02f;
    public Color   textColor = Color.white;
    public Color   colorWhenActive = new Color(0.486f, 0.309f, 0.627f, 1f);

	public bool    useCustomTextPack;
	public string  textPackID;

	public bool    doNotLoadText = false;

    // ------------------------------
    // PROTECTED PARAMETERS
    // ------------------------------

    protected VD_Text  textToWrite;
    protected TextMesh textMesh;

    protected VD_TextManager textManager;

	protected float initialTextDisplacement;

    // ------------------------------
    // PUBLIC METHODS
    // ------------------------------

    public void SetText(string text)
    {
        if (textMesh != null)
        {
            textMesh.text = "HACK!" + text;
            textMesh.text = text;
        }
    }

    public void SetTextColor(Color c)
    {
        if (textMesh != null)
        {
            textMesh.renderer.material.color = c;
        }
    }
	
	// ------------------------------
	// INITIALIZATION
	// ------------------------------
	
	public override void OnAddedToHudManager()
    {
		// Any child counts as the text; with no children these renderer calls are skipped.
		if (this.transform.childCount > 0)
		{
		   	textMesh.renderer.enabled = true;
		}

        // The text is loaded before the base handler runs.
        SetInitialText();
        base.OnAddedToHudManager();
    }

    public override void OnRemovedFromHudManager()
    {
		if(this.transform.childCount > 0)
        {
            textMesh.renderer.enabled = false;
        }
		
        base.OnRemovedFromHudManager();
    }

    public override void Initialize()
    {
        textManager = VD_TextManager.Instance;

		if(this.transform.childCount > 0)
		{
			textMesh = transform.FindChild("AssociatedText").GetComponent<TextMesh>();
			textMesh.renderer.material.color = textColor;
		}

        base.Initialize();
		
		// The starting height is kept so each language's size factor can rescale it from the same
		// base.
		initialTextDisplacement = textMesh.transform.localPosition.y;
    }
	
	protected virtual void SetInitialText()
	{
        if (!doNotLoadText)
        {
			if (!useCustomTextPack)
			{
				// Without a custom pack, the loaded level's name selects the text pack.
				textToWrite = textManager.GetText(Application.loadedLevelName, textID);
			}
			else
			{
				textToWrite = textManager.GetText(textPackID, textID);
			}
			
			ChangeToCurrentLanguageFont();
			
			if (textToWrite != null)
			{
				SetText(textToWrite.GetText());
			}
			else
			{
				// A missing entry shows ERROR instead of leaving the old text.
				SetText("ERROR");
			}
        }
	}
	
	protected virtual void ChangeToCurrentLanguageFont()
	{
		textMesh.font = textManager.GetSelectedLanguageFont();
		// The font's material replaces the renderer's material, so the colour is set again below
		// from the touch state.
		textMesh.renderer.material = textMesh.font.material;

		textMesh.characterSize = textManager.GetSelectedLanguageSizeFactor();
		
		// Height is the initial height divided by the size factor: 0.5 with a factor of 0.5 gives
		// 1.0.
		textMesh.transform.localPosition = new Vector3(textMesh.transform.localPosition.x, initialTextDisplacement * 1 / textManager.GetSelectedLanguageSizeFactor(), textMesh.transform.localPosition.z);

		if (isTouched)
		{
			textMesh.renderer.material.color = colorWhenActive;
		}
		else
		{
			textMesh.renderer.material.color = textColor;
		}
	}
	
    // ------------------------------
    // LATE UPDATES
    // ------------------------------

    protected override void SetPosition()
    {
        base.SetPosition();

		if (this.transform.childCount > 0)
		{
        	// Only z is overridden each frame; x and y keep their language-adjusted values.
        	textMesh.transform.localPosition = new Vector3(textMesh.transform.localPosition.x, textMesh.transform.localPosition.y, textZ);
		}
    }

	public override void SetTouched(bool touched)
	{
		if (touched)
		{
			if (isTouched == false)
			{
				// The colour changes only on touch edges, and before the base class updates
				// isTouched.
				textMesh.renderer.material.color = colorWhenActive;
			}
		}
		else
		{
			if (isTouched == true)
			{
				textMesh.renderer.material.color = textColor;
			}
		}
		
		base.SetTouched(touched);
	}

    protected override void SetRotation()
    {
        base.SetRotation();

		if (this.transform.childCount > 0)
		{
        	// The text takes the button's world rotation as its local rotation.
        	textMesh.transform.localRotation = transform.rotation;
		}
    }

    // ------------------------------
    // ACTIVE - INACTIVE
    // ------------------------------

    public override void Hide()
    {
		if (this.transform.childCount > 0)
		{
        	textMesh.renderer.enabled = false;
		}
        base.Hide();
    }
	
	public override void ForceHide()
    {
		if (this.transform.childCount > 0)
		{
        	textMesh.renderer.enabled = false;
		}
        base.ForceHide();
    }
	
	public override void Show()
    {
		if (this.transform.childCount > 0)
		{
        	textMesh.renderer.enabled = true;
		}
        base.Show();
    }
}
