/*
 * Fades a full-screen background quad in and out. Initialize sizes the quad to the screen, starts
 * it fully transparent, then shows or hides it at once according to defaultShow. Show and Hide
 * only set flags, and each LateUpdate moves alpha by transitionSpeed × deltaTime toward 1 or 0,
 * writing it to the material's "_Color". Once a fade-out reaches 0, the renderer and the element
 * are turned off. Frames longer than mTimeToWait do not advance the fade; after more than 20 of
 * them the limit grows by 0.1 s.
 */
using UnityEngine;

/// <summary>
/// Hud background texture. Class that controls the backgrounds 
/// that are behind most menus of the game. 
/// </summary>


public class VD_HudBackgroundTexture : VD_HudElementTextured{
	
	private VD_ScreenManager screenManager;
	
	/// <summary>
	/// Only the alpha channel of this colour ever changes. RGB stays white.
	/// </summary>
	protected Color currentAlpha;
	protected bool isHiding;
	public bool defaultShow;
	
	//This allows us to skip frames even though we are not in the QuantizedFrame state
	protected int skipThisFrame = 0;
	
	//Use this if you want to ignore the Automatic Rotation - Normally this is not needed
	public bool ignoreAutoRotation = false;
	
	private AnimatedUV animatedUV;
	
	//The transition speed will tell us how fast the screens change
	public float transitionSpeed = 1;
	
	//fixScaleToScreenSize will resize the plane to cover the entire screen size
	public bool	fixScaleToScreenSize	=	true;
	
	//onlyViewportSize allows us to use, instead the full screen, only the area when the game is
	//is shown. - setting false will make the backgrounds cover the entire screen
	public bool onlyViewportSize		=	true;
	
	//Use this if you want, from time to play, change the transition color with the timeScale
	public bool ignoreTimeScale	=	true;
	
	//The time needed to wait for allowing the quad to disappear is a constant time, based
	//In how many frames it's been since the hud element started, so this guarantees that
	//the hud element when finally showed or hidden, it'll do it in a smooth way
	private float mFramesToChangeTime = 20f;
	/// <summary>
	/// mCurrentFrame counts slow frames; fast frames do not reset it, only a completed fade or a
	/// raise of the limit does. mTimeToWait starts at 0.1 s.
	/// </summary>
	private float mCurrentFrame = 0f;
	private float mTimeToWait;
	
	
	// Use this for initialization
	public override void Initialize() {
		
		meshDimensions = CalculateMeshDimensions();
		
		screenManager = VD_ScreenManager.Instance;
		
		base.Initialize();
		
		//Try to get, if exists, and Animated UV attached to this background
		animatedUV = GetComponent<AnimatedUV>();
		if(animatedUV!=null) {
			animatedUV.Initialize();
		}
		
		currentAlpha = new Color(1f,1f,1f,0f);
		
		//Set the transparency
		renderer.material.SetColor("_Color",currentAlpha);
		
		// The quad is centred at half the screen factors and spans their full width and height.
		quad = new VD_Quad(new Vector3(screenManager.screenWidthFactorInPixels/2,
									   screenManager.screenHeightFactorInPixels/2,
									   0),			
		screenManager.screenWidthFactorInPixels,screenManager.screenHeightFactorInPixels);
		
		

		if(defaultShow) {
			ForceShow();
		} else {
			ForceHide();
		}
		
		//Skip frames on awake
		skipThisFrame = 0;
		
		mCurrentFrame = 0f;
		mTimeToWait = 0.1f;
		
	}
	
	public override void Reset() {
		base.Reset();
		
		
		mTimeToWait = 0.1f;
	}
	
	/// <summary>
	/// While skipThisFrame is above zero, LateUpdate counts it down instead of fading, freezing the
	/// alpha for that many frames. base.LateUpdate still runs on those frames.
	/// </summary>
	public void SkipFrames(int numFrames) {
		skipThisFrame = numFrames;
	}
	
	protected override void SetRotation() {
		if(!ignoreAutoRotation) {
			base.SetRotation();
		}
	}
	
	protected override void SetScale() {
		if(fixScaleToScreenSize){
			if(onlyViewportSize)
				transform.localScale = new Vector3(screenManager.screenWidthFactorInPixels+1,screenManager.screenHeightFactorInPixels+1,1);
			else
				transform.localScale = new Vector3(VD_ConfigurationManager.GetInstance().GetGameSize().x+1,VD_ConfigurationManager.GetInstance().GetGameSize().y+1,1);
		}
	}
	
	public void ForceShow() {
		// Unlike Show, this sets alpha to 1 at once instead of fading.
		Enable();
		hidden = false;
		
		isHiding = false;
		renderer.enabled = true;
		
		
		currentAlpha.a = 1f;
		renderer.material.SetColor("_Color",currentAlpha);
		
	}
	
	public override void Show() {
		Enable();
		
		isHiding = false;
		hidden = false;
		renderer.enabled = true;
	}
	
	public override void Hide() {
		// Only the flag changes; LateUpdate does the actual fade-out.
		isHiding = true;
	}
	
	public override void ForceHide() {
		hidden = true;
		
		//Turn off the renderer
		renderer.enabled = false;
		isHiding = false;
		
		currentAlpha.a = 0f;
		//Set the transparency
		renderer.material.SetColor("_Color",currentAlpha);
		
		Disable();
	}
	
	public override void LateUpdate() {
		if(skipThisFrame == 0){
			bool timeExceeded = false;
			float mTransitionSpeed = transitionSpeed;
			
			// Dividing by timeScale cancels its effect on deltaTime. For example, speed 1 at
			// timeScale 0.5 becomes 2, so the fade takes the same real time. At timeScale 0 the
			// speed is set to 0 and the fade stops.
			if(ignoreTimeScale) {
				if(Time.timeScale != 0)
					mTransitionSpeed /= Time.timeScale;
				else
					mTransitionSpeed = 0;
			}
			
			if( (!hidden && isHiding && currentAlpha.a != 0)) {
				
				//If we haven't exceeded the time limit, do it
				if(Time.deltaTime <= mTimeToWait) {
					timeExceeded = true;
					currentAlpha.a -= mTransitionSpeed * Time.deltaTime;
				} else {
					mCurrentFrame++;
				}
				
				if(currentAlpha.a <= 0f) {
					mCurrentFrame = 0f;
					mTimeToWait = 0.1f;
					
					currentAlpha.a = 0f;
				}
			
				renderer.material.SetColor("_Color",currentAlpha);

			} else if( (!hidden && !isHiding && currentAlpha.a != 1)) {
			
				//If we haven't exceeded the time limit, do it
				if(Time.deltaTime <= mTimeToWait) {
					timeExceeded = true;
					currentAlpha.a += mTransitionSpeed * Time.deltaTime;
				} else {
					mCurrentFrame++;
				}
				
				if(currentAlpha.a >= 1f) {
					mCurrentFrame = 0f;
					mTimeToWait = 0.1f;
					
					currentAlpha.a = 1f;
				}
			
				renderer.material.SetColor("_Color",currentAlpha);
			
			}
			
			// Hiding completes once a fade-out has brought alpha to 0; the element is then
			// marked hidden and disabled.
			if(isHiding && !hidden && currentAlpha.a == 0) {
				hidden=true;
	
				renderer.enabled = false;
				
				if(IsEnabled())
					Disable();
			}
			
			//Increase the time to wait after too many slow frames
			
			if(mCurrentFrame > mFramesToChangeTime) {
				mTimeToWait += 0.1f;
				mCurrentFrame = 0f;
			}
		}else {
			skipThisFrame--;
		}
		
		base.LateUpdate();
	}
	
	public bool IsClear() {
		// A background counts as clear when it is transparent or its renderer is off, even if it
		// is still in the middle of hiding.
		return (currentAlpha.a <=0 || !renderer.enabled);
	}
	
	public bool IsOpaque() {
		return (!hidden && currentAlpha.a >= 1);
	}
	
	public bool IsActive() {
		return (!isHiding && !hidden);
	}
	
	public override void Sync(VD_HudElement hudElementToSyncFrom) {
		base.Sync(hudElementToSyncFrom);
		
		// Only the material colour is copied. currentAlpha keeps its own value and is written back
		// on the next frame a fade step runs.
		renderer.material.SetColor("_Color",hudElementToSyncFrom.renderer.material.GetColor("_Color"));
	}
}
