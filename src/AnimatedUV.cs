/*
 * Drives per-frame effects on one material slot of the object's renderer and on its transform,
 * each switched on by its own public flag: UV scrolling, X-axis rocking, spinning about Z, pulsing
 * scale, alpha fade-out and fade-in, alpha flicker, random color drift and a fixed color.
 * Initialize must run first. It caches the material and records the starting scale, rotation, UV
 * offset and timer totals. Until it sets isInitialized, Update and LateUpdate do nothing. Update
 * applies the enabled effects in a fixed order, so the color stages share one working color and
 * SETCOLOR, coming last, wins. LateUpdate and Reset can pin the X position to the game camera.
 */
using UnityEngine;

public class AnimatedUV : VD_GraphicsComponent
{
	//------
	// FIELDS
	//------
	
	//------
	//Fields public:
	//------
	protected Material						animatedMaterial;
	/// <summary>
	/// Index into the renderer's material array; it must be within the array's range or Initialize
	/// throws.
	/// </summary>
	public 	  int							materialIndex = 0;
	/// <summary>
	/// When true the shared material is animated, so every renderer using it changes too; when
	/// false Unity gives this renderer its own material instance.
	/// </summary>
	public 	  bool 							sharedMaterial = false;
	public 	  bool							ignorePause = false;
	public 	  bool 							moveAtCameraSpeed = false;
	
	public 	  bool 							ANIMATINGUV = false;
			  /// <summary>
			  /// Running UV offset, accumulated from the scroll rate every frame and kept roughly
			  /// within -1 to 1 by the wrap steps in Update.
			  /// </summary>
			  Vector2 						uvOffset = Vector2.zero;
			  /// <summary>
			  /// Offset read from _MainTex at Initialize; an axis whose scroll rate is zero is held
			  /// at this value.
			  /// </summary>
			  Vector2 						initUVOffset = Vector2.zero;
	public 	  Vector2 						uvAnimationRate = new Vector2(1.0f, 0.0f);
			  string 						textureName = "_MainTex";
	public 	  bool 						    irregulardisplacementx = false;
	public 	  bool 						    irregulardisplacementy = false;
	public 	  float 						irregularityX;
	public 	  float 						irregularityY;
	
	public 	  bool 							ROTATINGX = false;
	public 	  float 						speedRotX = 1.0f;
	/// <summary>
	/// Bounds of the X rocking in degrees, compared against eulerAngles values, which lie between 0
	/// and 360; Initialize starts the rocking at minAngle.
	/// </summary>
	public 	  float 						minAngle = 135.0f;
	public 	  float 						maxAngle = 45.0f;
			  /// <summary>
			  /// Direction of the X rocking; it flips each time the angle is clamped to a bound.
			  /// </summary>
			  bool 							increasingAngleX = true;

	
	public 	  bool 							ROTATINGZ = false;
	public 	  bool 							up = true;
	/// <summary>
	/// Spin axis, +Z or -Z depending on up when Initialize runs; changing up later has no effect
	/// until Initialize runs again.
	/// </summary>
	protected Vector3 						rotZ;
	public 	  float 						speed = 1.0f;
	
	public 	  bool 							SCALING = false;
	public 	  Vector3 						initialScale;
	/// <summary>
	/// Given as a fraction of the initial X scale; Initialize turns it into an absolute scale when
	/// SCALING is on.
	/// </summary>
	public 	  float 						targetScale = 0.5f;
	public 	  float 						scalingMagnitude = 0.999f;
	public 	  bool 							scalingUp = false;
	
	
	public 	  bool 							breathing = true;
	
			  Color 						proofColor;

	public 	  bool 							ELIMINATEALPHA;
	public 	  float 						timeToFade = 5.0f;
	/// <summary>
	/// Full fade duration, copied at Initialize so the countdown can be restored and used as the
	/// ratio's denominator.
	/// </summary>
	private   float 						timeToFadeTot;
	
	
	public 	  bool 							GIVEALPHA;
	public 	  float 						timeToReach = 5.0f;
	private   float 						timeToReachTot;
	public 	  bool 							SET_DEFAULT_ALPHA = false;
	public 	  float 						defaultAlpha = 0.5f;
	
	public 	  bool 							ALPHAFLASHING;
	public 	  float 						intensity = 0.05f;
	public 	  float 						timeBetweenFlashes = 1.0f;
	private   float 						timeBetweenFlashesInit;
	public 	  float 						maxAlphaSupression = 0.5f;
	public 	  bool 							upAndDown = false;
	private   bool 							upFlash = false;
	
	public 	  bool 							COLORCHANGING = false;
	public 	  bool 							changeR = true;
	public 	  bool 							changeG = true;
	public 	  bool 							changeB = true;
	public 	  Color 						maxC;
	public 	  Color 						minC;
	public 	  bool 							upAndDownColors = false;
	public 	  float 						changingIntensity;

	public 	  bool 							SETCOLOR;
	public 	  Color 						colorToSet;
	public 	  bool 							setColorOnlyFirstFrame = false;
	
	private   VD_GameCamera					gameCamera;
	
	public    bool 							SET_INITIAL_ALPHA = false;
	public 	  float 						initialAlpha = 0.5f;

	public 	  bool 							resetRotation = true;
	
			  Quaternion 					initialRotation;
	
	public float 							minFrameRateToUpdate = 0.1f;
				
				
	private VD_Profiler						profiler;
	
	
	//------
	// PUBLIC METHODS
	//------
	
	public override void Initialize()
	{
		gameCamera = VD_GameCamera.Instance;
		profiler = VD_Profiler.Instance;
		
		base.Initialize();
		
		if(up)
			rotZ = new Vector3(0,0,1.0f);
		else
			rotZ = new Vector3(0,0,-1.0f);
		
		initialScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
		// Example: an initial X scale of 2 and a targetScale of 0.5 give an absolute lower bound
		// of 1, and Update then pulses between 1 and 2*2-1 = 3.
		if(SCALING)
			targetScale = initialScale.x * targetScale;
		
		// Totals are captured before any countdown runs, so the ratios and resets in Update use
		// the configured durations.
		timeToFadeTot = timeToFade;
		timeToReachTot = timeToReach;
		timeBetweenFlashesInit = timeBetweenFlashes;
		
		isInitialized = true;
		
		// Renderer.materials returns per-renderer instances, so edits stay on this object; edits
		// to sharedMaterials reach every user of that material.
		if (sharedMaterial)
			animatedMaterial = renderer.sharedMaterials[materialIndex];
		else animatedMaterial = renderer.materials[materialIndex];
		
		if(ROTATINGX) {
			increasingAngleX = true;
			// Rocking starts at minAngle, keeping the current Y and Z angles.
			transform.rotation = Quaternion.Euler(new Vector3(minAngle, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
		}

		if(SET_DEFAULT_ALPHA)
		{
			proofColor = animatedMaterial.GetColor("_Color");
			animatedMaterial.SetColor("_Color", new Color(proofColor.r, proofColor.g, proofColor.b, defaultAlpha));
		}
		
        // Applied after SET_DEFAULT_ALPHA, so when both flags are set the material starts with
        // initialAlpha.
        if(SET_INITIAL_ALPHA)
		{
			proofColor = animatedMaterial.GetColor("_Color");
			animatedMaterial.SetColor("_Color", new Color(proofColor.r, proofColor.g, proofColor.b, initialAlpha));
		}
		
		if(ANIMATINGUV)
			initUVOffset = animatedMaterial.GetTextureOffset("_MainTex");
			
		// Stored after the ROTATINGX snap, so Reset returns to the minAngle pose when rocking is
		// on.
		initialRotation = transform.rotation;
	} //end initialize
	
	
	public override void Reset()
	{
		base.Reset();
		
		if (resetRotation) transform.rotation = initialRotation;
		
		if (gameCamera == null) gameCamera = VD_GameCamera.Instance;
		// Aligns X with the camera at once; LateUpdate keeps it aligned afterwards.
		if (moveAtCameraSpeed) transform.position = new Vector3(gameCamera.transform.position.x, transform.position.y, transform.position.z);

	}
	
	
	public void LateUpdate()
	{
		// Nothing runs before Initialize, or while paused unless ignorePause is set.
		if((!ignorePause && IsPaused()) || !isInitialized)
			return;
		
		// Only X follows the camera while Y and Z stay put, and the alignment is skipped during
		// the first three frames of the application.
		if (Time.frameCount > 3 && moveAtCameraSpeed) transform.position = new Vector3(gameCamera.transform.position.x, transform.position.y, transform.position.z);
	}


	// set alpha
	public void SetAlpha (float val) {
	    // Does nothing when no material is cached yet or its shader lacks _Color; only the alpha
	    // changes.
	    if (animatedMaterial != null &&
			animatedMaterial.HasProperty("_Color")) {
	    proofColor = animatedMaterial.GetColor("_Color");
	    proofColor.a = val;
	    animatedMaterial.SetColor("_Color", proofColor);
		}

	}

	public void Update()
	{
		if((!ignorePause && IsPaused()) || !isInitialized)
			return;

		// Working color for the color stages below; it starts from the material color only when
		// one of them is enabled, and is white otherwise.
		Color newColor = Color.white;
		if(ELIMINATEALPHA || GIVEALPHA || ALPHAFLASHING || COLORCHANGING || SETCOLOR)
		{
			newColor = animatedMaterial.GetColor("_Color");
			animatedMaterial.SetColor("_Color", newColor);
		}
		
		if(ANIMATINGUV)
		{
			// Scrolling subtracts rate times frame time, so a positive rate moves the offset
			// negative; for example, a rate of (1,0) at 0.02 s per frame lowers x by 0.02.
			if (!irregulardisplacementy && !irregulardisplacementx) {
				uvOffset -= uvAnimationRate*Time.deltaTime * 1;
						
			}
			else if (irregulardisplacementx)
			{
				// The full rate vector applies only when realtimeSinceStartup is an exact multiple
				// of 2; otherwise x moves by irregularityX and y by its normal rate.
				if (Time.realtimeSinceStartup % 2 == 0)
					uvOffset -= uvAnimationRate*Time.deltaTime * 1;
				else
				{
					uvOffset.x -= irregularityX*Time.deltaTime;
					uvOffset.y -= uvAnimationRate.y*Time.deltaTime * 1;
				}
			}
			else //if irregularityY
			{
				// Mirrors the branch above, with irregularityY replacing the y rate.
				if (Time.realtimeSinceStartup % 2 == 0)
					uvOffset -= uvAnimationRate*Time.deltaTime * 1;
				else
				{
					uvOffset.x -= uvAnimationRate.x*Time.deltaTime * 1;
					uvOffset.y -= irregularityY*Time.deltaTime;
				}
			}
			
			
			// The offset keeps accumulating while the renderer is disabled, but it is written to
			// the material only while the renderer is enabled; axes with a zero rate are pinned to
			// their starting offset first.
			if (renderer.enabled) {
				if (uvAnimationRate.x == 0) uvOffset = new Vector2(initUVOffset.x, uvOffset.y);
				if (uvAnimationRate.y == 0) uvOffset = new Vector2(uvOffset.x, initUVOffset.y);
				animatedMaterial.SetTextureOffset(textureName, uvOffset);
			}
			
			// Shifting by whole units leaves a tiling texture looking the same; the extra step of
			// 50 handles large values, so -60.5 becomes -59.5 and then -9.5.
			if(uvOffset.x <= -1f) {
				uvOffset.x = uvOffset.x + 1f;
				if(uvOffset.x < -50f) {
					uvOffset.x = uvOffset.x + 50f;
				}
			}
			
			if(uvOffset.y <= -1f) {
				uvOffset.y = uvOffset.y + 1f;
				if(uvOffset.y < -50f) {
					uvOffset.y = uvOffset.y + 50f;
				}
			}
			
			if(uvOffset.x >= 1f) {
				uvOffset.x = uvOffset.x - 1f;
				if(uvOffset.x > 50f) {
					uvOffset.x = uvOffset.x - 50f;
				}
			}
			
			if(uvOffset.y >= 1f) {
				uvOffset.y = uvOffset.y - 1f;
				if(uvOffset.y > 50f) {
					uvOffset.y = uvOffset.y - 50f;
				}
			}
		}
		
		if(ROTATINGX)
		{
			if(increasingAngleX)
			{
				// Once the angle read back from eulerAngles falls outside minAngle and maxAngle,
				// it is clamped to maxAngle and the direction reverses.
				transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x + speedRotX*Time.deltaTime, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
				if(transform.rotation.eulerAngles.x > maxAngle || transform.rotation.eulerAngles.x < minAngle)
				{
					transform.rotation = Quaternion.Euler(new Vector3(maxAngle, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
					increasingAngleX = false;
				}
			}
			else
			{
				// In the decreasing direction, leaving the range clamps the angle to minAngle and
				// turns the motion around again.
				transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x - speedRotX*Time.deltaTime, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
				if(transform.rotation.eulerAngles.x < minAngle || transform.rotation.eulerAngles.x > maxAngle)
				{
					transform.rotation = Quaternion.Euler(new Vector3(minAngle, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
					increasingAngleX = true;
				}
					
			}


		}
		
		if(ROTATINGZ)
		{
			// Rotate takes degrees in local space, so speed is degrees per second about rotZ.
			transform.Rotate(rotZ * Time.deltaTime * (speed));
		}
		
		if(SCALING)
		{
			if(scalingUp)
			{
				// Each frame the scale grows by a factor of 1 + dt*scalingMagnitude/5, about 1.004
				// at dt 0.02 and magnitude 0.999; only X is checked against the bound, and the
				// clamp sets all three axes equally.
				transform.localScale = transform.localScale + transform.localScale * Time.deltaTime * (scalingMagnitude) / 5;
				if(transform.localScale.x >= initialScale.x*2 - targetScale)
				{
					scalingUp = false;
					transform.localScale = new Vector3(initialScale.x*2 - targetScale, initialScale.x*2 - targetScale, initialScale.x*2 - targetScale);
				}
			}
			else if(!scalingUp)
			{
				// Shrinks by the same factor until X reaches targetScale, then snaps to it and
				// turns around.
				transform.localScale = transform.localScale - transform.localScale * Time.deltaTime * (scalingMagnitude) / 5;
				if(transform.localScale.x <= targetScale)
				{
					scalingUp = true;
					transform.localScale = new Vector3(targetScale, targetScale, targetScale);
				}
			}
		}
		
		if(ELIMINATEALPHA)
		{
			if(timeToFade > 0)
			{
				newColor = animatedMaterial.GetColor("_Color");
				timeToFade -= Time.deltaTime;
				// Alpha is the remaining fraction of the fade; 2 s into a 5 s fade gives 3/5 =
				// 0.6. Once the countdown passes zero, nothing more is written.
				newColor.a = timeToFade / timeToFadeTot;
				animatedMaterial.SetColor("_Color", newColor);
			}
		}
		
		// Turning the flag off after a finished fade restores the countdown, so switching it on
		// again repeats the fade.
		if(!ELIMINATEALPHA)
		{
			if(timeToFade < 0)
				timeToFade = timeToFadeTot;
		}
		
		if(GIVEALPHA)
		{
			if(timeToReach > 0)
			{
				newColor = animatedMaterial.GetColor("_Color");
				timeToReach -= Time.deltaTime;
				// Alpha is the elapsed fraction; 2 s into a 5 s fade-in gives 0.4.
				newColor.a = (timeToReachTot - timeToReach) / (timeToReachTot);
				animatedMaterial.SetColor("_Color", newColor);
			}
			else
			{
				// The fade-in happens once: when the countdown ends the flag clears and the timer
				// is restored.
				GIVEALPHA = false;
				timeToReach = timeToReachTot;		
			}
		}
		
		if(!GIVEALPHA)
		{
			if(timeToReach < 0)
				timeToReach = timeToReachTot;
		}
		
		if(SET_DEFAULT_ALPHA)
		{
			newColor = animatedMaterial.GetColor("_Color");
			// Runs every frame, so while it is set it overrides any alpha the fade stages wrote
			// earlier in the same frame.
			animatedMaterial.SetColor("_Color", new Color(newColor.r, newColor.g, newColor.b, defaultAlpha));
		}

		if(ALPHAFLASHING)
		{
			
			newColor = animatedMaterial.GetColor("_Color");
			// Alpha changes only when this countdown expires, and the countdown then restarts from
			// the configured interval.
			timeBetweenFlashes -= Time.deltaTime;
			if(timeBetweenFlashes <= 0)
			{
				
				if(!upAndDown)
				{
					// Random jitter of up to plus or minus intensity, clamped between
					// maxAlphaSupression and 1.
					newColor.a += Random.Range (-intensity,intensity);
					
					if(newColor.a < maxAlphaSupression) newColor.a = maxAlphaSupression;
					if(newColor.a > 1f) newColor.a = 1f;
				}
				else
				{
					// Ping-pong mode steps by intensity on each flash; at 0.05 per step it takes
					// 10 flashes to go from 0.5 to 1 before heading back down.
					if(upFlash)
					{
						newColor.a += intensity;
						if(newColor.a > 1f)
						{
							newColor.a = 1f;
							upFlash = false;
						}
					}
					else
					{
						newColor.a -= intensity;
						if(newColor.a < maxAlphaSupression)
						{
							newColor.a = maxAlphaSupression;
							upFlash = true;
						}
					}
				}
				
				animatedMaterial.SetColor("_Color", newColor);
				
				timeBetweenFlashes = timeBetweenFlashesInit;
			}
		}
		
		// Adds independent random drift to each selected channel and clamps it between minC and
		// maxC; the working color already carries any flicker from this frame, and with
		// upAndDownColors set it is written back unchanged.
		if(COLORCHANGING)
		{
			if(!upAndDownColors)
			{
				if(changeR)
				{
					newColor.r += Random.Range (-changingIntensity,changingIntensity);
					if(newColor.r > maxC.r) newColor.r = maxC.r;
					if(newColor.r < minC.r) newColor.r = minC.r;
				}
				if(changeG)
				{
					newColor.g += Random.Range (-changingIntensity,changingIntensity);
					if(newColor.g > maxC.g) newColor.g = maxC.g;
					if(newColor.g < minC.g) newColor.g = minC.g;
				}
				if(changeB)
				{
					newColor.b += Random.Range (-changingIntensity,changingIntensity);
					if(newColor.b > maxC.b) newColor.b = maxC.b;
					if(newColor.b < minC.b) newColor.b = minC.b;
				}
			}
			
			animatedMaterial.SetColor("_Color", newColor);

		}

		// As the last stage, colorToSet replaces every color change above; setColorOnlyFirstFrame
		// makes it a single write.
		if(SETCOLOR) {
			animatedMaterial.SetColor("_Color", colorToSet);
			if (setColorOnlyFirstFrame)  SETCOLOR = false;
		}
		
	} //end update
} //end script
