/*
 * Manages a tree of backgrounds. Initialize collects the VD_MenuBackground components on direct
 * children, and most public calls act on this object's renderer before recursing into those
 * children, so a call on the root reaches the whole hierarchy. The alpha setters clamp and record
 * a percentage that LateUpdate writes into the material's alpha each frame. That value is scaled
 * by maxAlpha and, for backgrounds shown in only one mode, by the challenge mode button's alpha.
 * LateUpdate can also resize the object to the current game size and keep it on the camera's x and
 * y.
 */
using UnityEngine;

public class VD_MenuBackground : VD_Logic {

    private VD_MenuBackground[] menuBackgrounds;

    public bool showInChallenge = true;

    public bool showInNormal = true;

    public string colorToSet = "_Color";

    public bool useSharedMaterial = true;

    private VD_GameCamera gameCamera;

    private BackgroundMoving backgroundMoving;

    public bool isLastBackground;

    /// <summary>
    /// relative position regarding set z
    /// </summary>
    public float relativePosWhenSetZ;

    public float maxAlpha = 0.5f;

    private float currentAlphaPerc;

    private VD_HudButtonChallengeMode challengeModeButton;
    
    public bool syncScaleWithScreenSize = false;

    private Vector3 initialLocalScaleUnit;

    public bool isTVModeBackground = false;

	public bool followCamera;

	// Use this for initialization
	public override void Initialize () {
		base.Initialize();
        // Two passes over the children: the first counts matching components to size the array,
        // the second fills it in child order. Children without the component are skipped and their
        // own children are not searched.
        int length = 0;

        for(int i = 0; i < this.transform.childCount; ++i) {
            if(this.transform.GetChild(i).GetComponent<VD_MenuBackground>() != null) {
                length++;
            }
        }

        this.menuBackgrounds = new VD_MenuBackground[length];

        this.backgroundMoving = this.GetComponent<BackgroundMoving>();

        length = 0;

        for(int i = 0; i < this.transform.childCount; ++i) {

            VD_MenuBackground backMenu = this.transform.GetChild(i).GetComponent<VD_MenuBackground>();

            if (backMenu != null)
            {
                this.menuBackgrounds[length] = backMenu;
                length++;
            }
        }

        this.challengeModeButton = VD_HudButtonChallengeMode.Instance;

		this.gameCamera = VD_GameCamera.Instance;

        // Stores scale per unit of the basic game size and leaves z as is; with localScale.x 10
        // and a basic width of 20 this stores 0.5.
        this.initialLocalScaleUnit = new Vector3(this.transform.localScale.x / VD_ConfigurationManager.GetInstance().GetBasicGameSize().x, this.transform.localScale.y / VD_ConfigurationManager.GetInstance().GetBasicGameSize().y, this.transform.localScale.z);
	}

    /// <summary>
    /// The shared material is seen by every renderer using that asset, so alpha changes reach all
    /// of them; renderer.material gives this renderer its own instance.
    /// </summary>
    private Material GetUsedMaterial() {
        if(this.useSharedMaterial) {
            return this.renderer.sharedMaterial;
        } else {
            return this.renderer.material;
        }
    }

    public void PreReset() {
        this.SetInvisible();
    }

    /// <summary>
    /// Only forwards to children; this object changes nothing itself unless a subclass overrides
    /// the method.
    /// </summary>
    public virtual void FadeIn() {
        for(int i = 0; i < this.menuBackgrounds.Length; ++i) {
            this.menuBackgrounds[i].FadeIn();
        }
    }

    public virtual void FadeOut() {
        for(int i = 0; i < this.menuBackgrounds.Length; ++i) {
            this.menuBackgrounds[i].FadeOut();
        }
    }

    /// <summary>
    /// Only backgrounds flagged isLastBackground move, to z plus their own relativePosWhenSetZ; the
    /// rest keep their z but still pass the call on.
    /// </summary>
    public void SetLastBackgroundsZ(float z) {
        if(this.isLastBackground) {
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, z + this.relativePosWhenSetZ);
        }

        for(int i = 0; i < this.menuBackgrounds.Length; ++i) {
            this.menuBackgrounds[i].SetLastBackgroundsZ(z);
        }
    }

    private void SetAlphaToThisBackground(float perc) {
        perc = Mathf.Clamp01(perc);
        // LateUpdate multiplies this stored percentage into the alpha; the colour's rgb channels
        // are kept.
        this.currentAlphaPerc = perc;
        if(this.GetUsedMaterial().HasProperty(this.colorToSet)) {
            Color color = this.GetUsedMaterial().GetColor(this.colorToSet);
            this.GetUsedMaterial().SetColor(this.colorToSet, new Color(color.r, color.g, color.b, perc));
        }
    }

    public void SetAllAlphaPerc(float perc) {
        // Objects without a renderer act only as grouping nodes and just pass the value down.
        if(this.renderer != null) {
            this.SetAlphaToThisBackground(perc);
        }
        for(int i = 0; i < this.menuBackgrounds.Length; ++i) {
            this.menuBackgrounds[i].SetAllAlphaPerc(perc);
        }
    }

    public void SetLastBackgroundsAlphaPerc(float perc) {
        perc = Mathf.Clamp01(perc);
        if(this.renderer != null) {
            if(this.isLastBackground) {
                this.SetAlphaToThisBackground(perc);
            }
        }
        for(int i = 0; i < this.menuBackgrounds.Length; ++i) {
            this.menuBackgrounds[i].SetLastBackgroundsAlphaPerc(perc);
        }
    }

    public void SetNonLastBackgroundsAlphaPerc(float perc) {
        perc = Mathf.Clamp01(perc);
        if(this.renderer != null) {
            if(!this.isLastBackground) {
                this.SetAlphaToThisBackground(perc);
            }
        }
        for(int i = 0; i < this.menuBackgrounds.Length; ++i) {
            this.menuBackgrounds[i].SetNonLastBackgroundsAlphaPerc(perc);
        }
    }

    /// <summary>
    /// Enables the renderers of flagged backgrounds only; this method never disables any.
    /// </summary>
    public void MakeLastBackgroundsVisible() {
        if(this.renderer != null) {
            if(this.isLastBackground) {
                this.renderer.enabled = CheckIfHasToShowInCurrentMode();
            }
        }
        for(int i = 0; i < this.menuBackgrounds.Length; ++i) {
            this.menuBackgrounds[i].MakeLastBackgroundsVisible();
        }
    }

    public virtual void SetVisible() {
        if(this.renderer != null) {
            this.renderer.enabled = CheckIfHasToShowInCurrentMode();
        }
        // Visibility also switches BackgroundMoving's no-update flag: false when shown, true when
        // hidden.
        if(this.backgroundMoving != null) {
            this.backgroundMoving.SetNoNeedToUpdate(false);
        }
        for(int i = 0; i < this.menuBackgrounds.Length; ++i) {
            this.menuBackgrounds[i].SetVisible();
        }
    }

    public virtual void SetInvisible() {
        if(this.backgroundMoving != null) {
            this.backgroundMoving.SetNoNeedToUpdate(true);
        }
        if(this.renderer != null) {
            this.renderer.enabled = false;
        }
        for(int i = 0; i < this.menuBackgrounds.Length; ++i) {
            this.menuBackgrounds[i].SetInvisible();
        }
    }

    public bool IsVisible() {
        return (this.renderer != null && this.renderer.enabled == true);
    }

    public bool IsFading() {
        return false;
    }

    public override void LateUpdate() {
        base.LateUpdate();
        // TV mode backgrounds keep the alpha from the setters. With currentAlphaPerc 1, a
        // challenge alpha of 0.3 and maxAlpha 0.5, a challenge-only background gets 0.15 and a
        // normal-only one 0.35. Without the button, both use currentAlphaPerc * maxAlpha, and
        // backgrounds shown in both modes or in neither are left unchanged.
        if(!this.isTVModeBackground) {
            if(this.challengeModeButton!= null) {
                if(this.showInChallenge && !this.showInNormal) {
                    if(this.renderer != null) {
                        if(this.GetUsedMaterial() != null) {
                            Color color = this.GetUsedMaterial().GetColor(this.colorToSet);
                            this.GetUsedMaterial().SetColor(this.colorToSet, new Color(color.r, color.g, color.b, this.currentAlphaPerc * this.challengeModeButton.GetCurrentChallengeModeAlpha() * this.maxAlpha));
                        }
                    }
                } else if(!this.showInChallenge && this.showInNormal) {
                    if(this.renderer != null) {
                        if(this.GetUsedMaterial() != null) {
                            Color color = this.GetUsedMaterial().GetColor(this.colorToSet);
                            this.GetUsedMaterial().SetColor(this.colorToSet, new Color(color.r, color.g, color.b, this.currentAlphaPerc * (1f - this.challengeModeButton.GetCurrentChallengeModeAlpha()) * this.maxAlpha));
                        }
                    }
                }
            } else {
                if(this.showInChallenge && !this.showInNormal) {
                    if(this.renderer != null) {
                        if(this.GetUsedMaterial() != null) {
                            Color color = this.GetUsedMaterial().GetColor(this.colorToSet);
                            this.GetUsedMaterial().SetColor(this.colorToSet, new Color(color.r, color.g, color.b, this.currentAlphaPerc * this.maxAlpha));
                        }
                    }
                } else if(!this.showInChallenge && this.showInNormal) {
                    if(this.renderer != null) {
                        if(this.GetUsedMaterial() != null) {
                            Color color = this.GetUsedMaterial().GetColor(this.colorToSet);
                            this.GetUsedMaterial().SetColor(this.colorToSet, new Color(color.r, color.g, color.b, this.currentAlphaPerc * this.maxAlpha));
                        }
                    }
                }
            }
        }

        // Sync scale with screen size
        if(this.syncScaleWithScreenSize) {
            // Keeps the same share of the screen: a stored 0.5 times a game width of 30 gives a
            // scale of 15.
            this.transform.localScale = new Vector3(this.initialLocalScaleUnit.x * VD_ConfigurationManager.GetInstance().GetGameSize().x, this.initialLocalScaleUnit.y * VD_ConfigurationManager.GetInstance().GetGameSize().y, this.transform.localScale.z);
        }
		
		if(this.followCamera) {
			// Copies the camera's x and y and keeps this object's own z.
			this.transform.position = new Vector3(this.gameCamera.transform.position.x, this.gameCamera.transform.position.y, this.transform.position.z);
		}
    }

    /// <summary>
    /// Returns true in every case, so SetVisible and MakeLastBackgroundsVisible always enable the
    /// renderer.
    /// </summary>
    private bool CheckIfHasToShowInCurrentMode() {
        return true;
    }
}
