/*
 * Full-screen loading background with a selectable black, white or red texture, plus a
 * loading-stars sprite and a ball layered over it. Show decides whether sound effects fade out and
 * whether the sprite should appear for this load. Update then fades the sprite and ball in while
 * the background is opaque and the sprite is requested, fades them out otherwise, and force-hides
 * them at zero alpha. The ball's color follows the background choice.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class VD_HudLoading : VD_HudBackgroundTexture 
{
	public static VD_HudLoading Instance;

	public Texture blackTexture;
	public Texture whiteTexture;
	public Texture redTexture;

	private VD_HudLoadingStars loadingSprite;
	private VD_HudLoadingBall loadingBall;

	/// <summary>
	/// Whether the sprite and ball should appear once the background turns opaque.
	/// </summary>
	private bool showLoadingSpriteNextLoad;
	/// <summary>
	/// Alpha shared by the sprite and the ball, kept within [0, 1].
	/// </summary>
	private float currentLoadingBallAlpha;
	public float fadeInLoadingBallSpeed = 1.0f;
	public float fadeOutLoadingBallSpeed = 1.0f;
	private LoadingColor currentLoadingColor;
	private bool firstTime = true;

	private VD_AudioManager audioManager;
	private VD_GameWorldManager gameWorldManager;

	private void Awake()
	{
		Instance = this;
	}
	
	//@Override
	public override void Show ()
	{
		// The parameterless Show stops sound effects, requests the sprite only when the loaded
		// level is named "Menu", and skips the fade-in on the first call.
		Show (true , Application.loadedLevelName == "Menu" , !firstTime);
		firstTime = false;
	}

	public void Show (bool stopAllSoundFx , bool showLoadingSprite)
	{
		Show (stopAllSoundFx, showLoadingSprite , true);
	}

	public void Show (bool stopAllSoundFx , bool showLoadingSprite , bool doFadeIn)
	{
		if(stopAllSoundFx)
		{
			audioManager.FadeOutAllFxSounds();
		}
		showLoadingSpriteNextLoad = showLoadingSprite;
		if(loadingSprite != null && !showLoadingSpriteNextLoad)
		{
			// The sprite and ball are hidden at once when not requested; the loadingSprite null
			// check covers both of them.
			loadingSprite.ForceHide();
			loadingBall.ForceHide();
		}
		base.Show ();
		if(!doFadeIn)
		{
			// Without a fade-in, the ball starts fully opaque.
			currentLoadingBallAlpha = 1.0f;
			Color c = GetBallColor();
		}
		firstTime = false;
	}

	public override void ForceHide ()
	{
		base.ForceHide();
		if(loadingSprite != null)
		{
			loadingSprite.ForceHide();
			loadingBall.ForceHide();
		}
	}

	public override void Initialize ()
	{
		firstTime = true;
		// The sprite and ball instances are fetched before base.Initialize and switched off right
		// after it, so they must already have registered their Instance.
		loadingSprite = VD_HudLoadingStars.Instance;
		loadingBall = VD_HudLoadingBall.Instance;
		audioManager = VD_AudioManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		base.Initialize();
		SetColor(LoadingColor.Black);
		loadingSprite.renderer.enabled = false;
		loadingBall.renderer.enabled = false;
		currentLoadingBallAlpha = 0.0f;
	}

	public virtual void SetColor(LoadingColor color)
	{
		currentLoadingColor = color;
		switch (color) 
		{
		case LoadingColor.Black:
			// The texture is set on the shared material, so every renderer using that material
			// changes.
			renderer.sharedMaterial.mainTexture = blackTexture;
			break;
		case LoadingColor.White:
			renderer.sharedMaterial.mainTexture = whiteTexture;
			break;
		case LoadingColor.Red:
			renderer.sharedMaterial.mainTexture = redTexture;
			break;
		default:
			renderer.sharedMaterial.mainTexture = blackTexture;
			break;
		}
	}

	//@Override
	public override void Update ()
	{
		base.Update ();
		if(loadingSprite != null)
		{
			// Fade in only once the background is fully opaque; at a speed of 1 the ball reaches
			// full alpha in 1 s.
			bool fullyOpaque = IsOpaque() && showLoadingSpriteNextLoad;
			if(fullyOpaque)
			{
				currentLoadingBallAlpha += Time.deltaTime * fadeInLoadingBallSpeed;
				currentLoadingBallAlpha = Mathf.Clamp01(currentLoadingBallAlpha);

				Color ballColor = GetBallColor();
				loadingSprite.SetColor(ballColor);
				loadingBall.SetColor(ballColor);
				loadingSprite.Show();
				loadingBall.Show();
			}
			else if (currentLoadingBallAlpha > 0.0f)
			{
				currentLoadingBallAlpha -= Time.deltaTime * fadeOutLoadingBallSpeed;
				currentLoadingBallAlpha = Mathf.Clamp01(currentLoadingBallAlpha);

				Color ballColor = GetBallColor();
				loadingSprite.SetColor(ballColor);
				loadingBall.SetColor(ballColor);
				loadingSprite.Show();
				loadingBall.Show();
			}
			else
			{
				loadingSprite.ForceHide();
				loadingBall.ForceHide();
			}
		}
	}
	
	private Color GetBallColor()
	{
		Color auxColor;


		// White on the black background, the world asset color on white, and white for red and any
		// other value.
		switch (currentLoadingColor) 
		{
		case LoadingColor.Black:
			auxColor = Color.white;
			break;
		case LoadingColor.White:
			auxColor = gameWorldManager.GetWorldAssetColor();
			break;
		default:
			auxColor = Color.white;
			break;
		}
		return new Color(auxColor.r , auxColor.g , auxColor.b , currentLoadingBallAlpha);
	}
}
