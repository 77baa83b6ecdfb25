/*
 * Drives a HUD text element whose visible label is a child TextMesh named "AssociatedText". It
 * loads localized text from the text manager and builds a click quad around the rendered text.
 * Initialize must run first, because it caches the base scale, sound key, singletons and text mesh
 * that later calls use. UpdateText fetches the string, applies the language font, re-measures the
 * mesh and rebuilds the hit quad, in that order. SetTouched and SetSelected switch colour and
 * scale as the state changes, and SetPosition can add a sine drift whose phases are re-randomized
 * on each Reset.
 */
using UnityEngine;

public class VD_HudText : VD_HudElement {

	protected VD_AudioManager audioManager;

	protected string soundOnPressed;

    
    
	/// <summary>
	/// Entry looked up by UpdateText; when the lookup returns null, "ERROR" is shown instead.
	/// </summary>
	protected VD_Text textToWrite;

	protected TextMesh textMesh;

	protected VD_TextManager textManager;

	public string textID;

    public bool useCustomTextPack;

    public string textPackID;

    public bool doNotLoadText;

    /// <summary>
    /// isTouched and isSelected hold the previous state, so SetTouched and SetSelected can tell
    /// whether the state changed; each method assigns its flag last.
    /// </summary>
    protected bool isTouched;

    protected bool isSelected;

	public Color colorWhenNotActive = new Color(202.0f/255.0f, 202.0f/255.0f, 202.0f/255.0f);

    public Color colorWhenActive = new Color(124.0f/255.0f, 79.0f/255.0f, 160.0f/255.0f);

    public Color colorWhenSelected = Color.white;

    /// <summary>
    /// A factor to increase bounds dimensions for click detection
    /// </summary>
	public float boundsFactor = 2.0f;

    /// <summary>
    /// Extent of the text renderer's world bounds, refreshed after each text change; both the
    /// anchor shift and the click quad size read it.
    /// </summary>
    protected Vector2 meshDimensions;


    public bool activateFloatingEffect = false;

    public float floatingIntensity = 0.5f;

    public float floatingSpeed = 0.5f;

    /// <summary>
    /// Random phase offsets in [0, 100) chosen on Reset, so each element floats on its own rhythm
    /// in x and y.
    /// </summary>
    private float distorsionX;

    private float distorsionY;

	public float scaleWhenSelected = 1.25f;

	public float scalingWhenSelected = 0.1f;

    public TextMesh GetTextMesh() {
        return this.textMesh;
	}

	public override void Initialize() {
		// Captured before anything rescales the element; UpdateSize multiplies this value, so it
		// has to be the unselected scale.
		this.initialScale = this.transform.localScale;
		// The sound key comes from an attached audio component if there is one, otherwise from the
		// GameObject's name.
		VD_AudioComponent audioComponent = this.GetComponent<VD_AudioComponent>();
		if(audioComponent != null) {
			soundOnPressed = audioComponent.clipName;
		} else {
			soundOnPressed = this.name;
		}
		audioManager = VD_AudioManager.Instance;
		this.textManager = VD_TextManager.Instance;
		this.textMesh = this.transform.FindChild("AssociatedText").GetComponent(typeof(TextMesh)) as TextMesh;

        base.Initialize();

        this.meshDimensions = this.CalculateMeshDimensions();

        // The text stays hidden until OnAddedToHudManager enables the renderer.
        textMesh.renderer.enabled = false;
        textMesh.font = this.textManager.GetSelectedLanguageFont();
        textMesh.renderer.material = this.textManager.GetSelectedLanguageFontMaterial();

        this.SetTouched(false);
        textMesh.renderer.material.color = this.colorWhenNotActive;
	}

    protected Vector2 CalculateMeshDimensions() {
        Vector2 dimensions = Vector2.zero;

        // The absolute difference of min and max gives the extent; for example, bounds in x from
        // -1.5 to 0.5 give a width of 2.
        dimensions.x = Mathf.Abs(this.textMesh.renderer.bounds.min.x - this.textMesh.renderer.bounds.max.x);
        dimensions.y = Mathf.Abs(this.textMesh.renderer.bounds.min.y - this.textMesh.renderer.bounds.max.y);

        return dimensions;
    }

    protected virtual void ChangeToCurrentLanguageFont()
    {
        textMesh.font = this.textManager.GetSelectedLanguageFont();
        // Here the material comes from the font itself, unlike the other methods, which ask the
        // text manager for it; the colour is set again because swapping the material replaces it.
        textMesh.renderer.material = textMesh.font.material;
        textMesh.characterSize = this.textManager.GetSelectedLanguageSizeFactor();
        if(isTouched) {
            textMesh.renderer.material.color = colorWhenActive;
        } else {
            textMesh.renderer.material.color = colorWhenNotActive;
        }
    }

    /// <summary>
    /// Moves the anchor point to the centre of the text bounds. With dimensions (2, 1), a LowerLeft
    /// anchor shifts the point by (+1, +0.5) and an UpperRight anchor by (-1, -0.5); MiddleCenter
    /// and unlisted anchors leave it unchanged.
    /// </summary>
    private Vector3 ApplyAnchorDisplacement(Vector3 quadCenter) {
        float xBorder = this.meshDimensions.x * 0.5f;
        float yBorder = this.meshDimensions.y * 0.5f;

        switch(this.textMesh.anchor) {
            case TextAnchor.LowerCenter:
                quadCenter.x = quadCenter.x;
                quadCenter.y += yBorder;
                break;

            case TextAnchor.LowerLeft:
                quadCenter.x += xBorder;
                quadCenter.y += yBorder;
                break;

            case TextAnchor.LowerRight:
                quadCenter.x += -xBorder;
                quadCenter.y += yBorder;
                break;

            case TextAnchor.MiddleCenter:
                quadCenter.x = quadCenter.x;
                quadCenter.y = quadCenter.y;
                break;

            case TextAnchor.MiddleLeft:
                quadCenter.x += xBorder;
                quadCenter.y = quadCenter.y;
                break;

            case TextAnchor.MiddleRight:
                quadCenter.x += -xBorder;
                quadCenter.y = quadCenter.y;
                break;

            case TextAnchor.UpperCenter:
                quadCenter.x = quadCenter.x;
                quadCenter.y += -yBorder;
                break;

            case TextAnchor.UpperLeft:
                quadCenter.x += xBorder;
                quadCenter.y += -yBorder;
                break;

            case TextAnchor.UpperRight:
                quadCenter.x += -xBorder;
                quadCenter.y += -yBorder;
                break;


            default:
                break;
        }

        return quadCenter;

    }

	protected override void SetClickQuad() {
        Vector3 offsetQuadCenter = Vector3.zero;
        // z is the HUD plane plus this element's zOrder; half the HUD size is added to x and y,
        // and CalculateHudQuad then adds the position relative to the HUD camera.
        offsetQuadCenter.z =  this.hudManager.hudZposition + this.zOrder;
        offsetQuadCenter.x += this.hudManager.halfHudSize.x;
        offsetQuadCenter.y += this.hudManager.halfHudSize.y;
        this.quad = CalculateHudQuad(this.meshDimensions, offsetQuadCenter);
	}

    private VD_Quad CalculateHudQuad(Vector2 dimensions, Vector3 quadCenterOffset) {
        Vector3 quadCenter = ApplyAnchorDisplacement(this.transform.position - this.hudManager.GetHudCamera().transform.position + quadCenterOffset);

        // Margins widen the quad and shift its centre by half their size, left and top toward +x
        // and +y, right and bottom toward -x and -y. With dimensions (2, 1), boundsFactor 2 and
        // only clickQuadOffsetLeft 0.2, the quad is 4.2 by 2 and its centre moves +0.1 in x.
        quadCenter.x += this.clickQuadOffsetLeft * 0.5f;
        quadCenter.y += this.clickQuadOffsetTop * 0.5f;

        quadCenter.x -= this.clickQuadOffsetRight * 0.5f;
        quadCenter.y -= this.clickQuadOffsetBottom * 0.5f;

        VD_Quad q = new VD_Quad(quadCenter, dimensions.x * this.boundsFactor + clickQuadOffsetLeft + clickQuadOffsetRight, dimensions.y * this.boundsFactor + clickQuadOffsetBottom + clickQuadOffsetTop);
		return q;
	}

    public virtual void UpdateText() {
        if(!this.doNotLoadText) {
    		// Text is loaded on the scene language pack that's on use, meaning that if we're using the main menu with only one text pack, itll load
    		// the desired on this pack, because level name is "mainMenu"
            if(!this.useCustomTextPack) {
                this.textToWrite = this.textManager.GetText(Application.loadedLevelName, this.textID);
            } else {
                // In case we want to use a custom text pack, we must associate to the variable textPackID a valid ID
                this.textToWrite = this.textManager.GetText(this.textPackID, this.textID);
            }
            // The font is switched before SetText and the bounds are measured after it, so the
            // dimensions reflect both the new text and the new font.
            ChangeToCurrentLanguageFont();
            if(this.textToWrite != null) {
                SetText(this.textToWrite.GetText());
            } else {
                SetText("ERROR");
            }
            this.meshDimensions = this.CalculateMeshDimensions();
            // The quad is rebuilt from the fresh dimensions; otherwise clicks would still use the
            // size of the previous text.
            this.RecalculateHudQuad();
        }
    }

    public override void OnAddedToHudManager(){
        this.textMesh.renderer.enabled = true;
        base.OnAddedToHudManager();

    }

    public override void OnRemovedFromHudManager(){
        this.textMesh.renderer.enabled = false;
        base.OnRemovedFromHudManager();
    }

    public override void Reset() {
        base.Reset();

        // Hud Texts must be updated each time the element is reset, because languages could change in between resets
        if(this.isAddedToHudManager) {
            // Elements not currently in the HUD manager keep their old text through a reset.
            this.UpdateText();
        }

        this.SetTouched(false);
        this.isSelected = false;

        this.distorsionX = Random.value * 100f;
        this.distorsionY = Random.value * 100f;


    }

    public override void OnFocus() {
        base.OnFocus();
        this.SetSelected(true);
    }

    public override void OnUnfocus() {
        base.OnUnfocus();
        this.SetSelected(false);
    }

    /// <summary>
    /// Show, Hide and ForceHide only toggle the text renderer and do not call the base versions.
    /// </summary>
    public override void Show() {
        textMesh.renderer.enabled = true;
    }

    public override void Hide() {
        textMesh.renderer.enabled = false;
    }

    public override void ForceHide() {
        textMesh.renderer.enabled = false;
    }

    /// <summary>
    /// Sets the element's position and performs floating effect if any
    /// </summary>
    protected override void SetPosition() {
        base.SetPosition();
        if(this.activateFloatingEffect) {
            // The offset is added to the position base.SetPosition just wrote, with amplitude
            // floatingIntensity * floatingSpeed on each axis: ±0.25 with the defaults.
            // floatingSpeed scales the amplitude, not the rate, because the sine takes Time.time
            // unscaled.
            this.transform.position = new Vector3(this.transform.position.x + this.floatingIntensity * Mathf.Sin(Time.time + this.distorsionX) * this.floatingSpeed, this.transform.position.y + this.floatingIntensity * Mathf.Sin(Time.time + this.distorsionY) * this.floatingSpeed, this.transform.position.z);
        }
    }

    /// <summary>
    /// Empty overrides: this class does not change rotation here, and it sets scale through
    /// UpdateSize.
    /// </summary>
    protected override void SetRotation() {

    }

    protected override void SetScale() {

    }

	/// <summary>
	/// true gives initialScale * scaleWhenSelected (1.25 by default); false restores initialScale.
	/// </summary>
	private void UpdateSize(bool selectedSize) {
        if(selectedSize) {
		    this.transform.localScale = this.initialScale * scaleWhenSelected;
		}
		else {
			this.transform.localScale = this.initialScale;
		}

	}

	public void SetText(string text) {
		textMesh.text = text;
	}

	public override void ApplyHudElementEffects() {
		// Fed the activation state on each call; the transition checks in SetTouched decide
		// whether anything changes.
		SetTouched(isElementActivated());
		if(isElementPressDown()) {
			PlaySound();
		}
	}

	public virtual void PlaySound(){
		audioManager.PlayFx(soundOnPressed, this.gameObject, true);
	}

    /// <summary>
    /// Transitions compare with the old isTouched. Becoming touched enlarges the text and applies
    /// colorWhenActive. Releasing while selected keeps the size and applies colorWhenSelected.
    /// Releasing while unselected applies colorWhenNotActive and still calls UpdateSize(true).
    /// Staying untouched restores the initial scale and leaves the colour as it is.
    /// </summary>
    public virtual void SetTouched(bool touched) {
        if(touched) {
            if(!this.isTouched) {
                this.textMesh.font = this.textManager.GetSelectedLanguageFont();
                this.textMesh.renderer.material = this.textManager.GetSelectedLanguageFontMaterial();
                this.UpdateSize(true);
                this.textMesh.renderer.material.color = colorWhenActive;
            }
        } else {
            if(this.isTouched && this.isSelected) {
                this.textMesh.font = this.textManager.GetSelectedLanguageFont();
                this.textMesh.renderer.material = this.textManager.GetSelectedLanguageFontMaterial();
                this.UpdateSize(true);
                this.textMesh.renderer.material.color = this.colorWhenSelected;
            } else if(this.isTouched) {
                this.textMesh.font = this.textManager.GetSelectedLanguageFont();
                this.textMesh.renderer.material = this.textManager.GetSelectedLanguageFontMaterial();
                this.UpdateSize(true);
                this.textMesh.renderer.material.color = colorWhenNotActive;
            } else {
			    this.UpdateSize(false);
            }
        }
        this.isTouched = touched;
	}

    /// <summary>
    /// While the element is touched, only isSelected is updated, so a later SetTouched(false) can
    /// apply the selected style. Otherwise, becoming selected enlarges the text with
    /// colorWhenSelected, and becoming unselected restores scale and colorWhenNotActive.
    /// </summary>
    public virtual void SetSelected(bool selected) {
        if(!this.isTouched) {
            if(selected) {
                if(!this.isSelected) {
                    this.textMesh.font = this.textManager.GetSelectedLanguageFont();
                    this.textMesh.renderer.material = this.textManager.GetSelectedLanguageFontMaterial();
                    this.UpdateSize(true);
                    this.textMesh.renderer.material.color = colorWhenSelected;
                }
            } else {
                if(this.isSelected) {
                    this.textMesh.font = this.textManager.GetSelectedLanguageFont();
                    this.textMesh.renderer.material = this.textManager.GetSelectedLanguageFontMaterial();
                    this.UpdateSize(false);
                    this.textMesh.renderer.material.color = colorWhenNotActive;
                }
            }
        }
        this.isSelected = selected;
    }

}
