/*
 * Fades a textured HUD background in or out in LateUpdate, and moves the alpha only on frames
 * whose delta time is within a waiting threshold. Frames slower than that threshold are counted
 * instead. Once more than mFramesToChangeTime of them pile up, the threshold grows by 0.1 seconds,
 * so a run of long frames delays the fade rather than making it jump. When a fade-out reaches zero
 * the element is marked hidden and disabled. Position and rotation are refreshed every frame
 * either way.
 */
using UnityEngine;

public class VD_HudBackgroundTextureMinigame : VD_HudLoading
{

    public float FadeInVelocity;
    public float FadeOutVelocity;
	
	private float        mCurrentFrames	;
	private float        mTimeToWait		;
	private float        mFramesToChangeTime = 20;

    public override void Initialize()
	{
        base.Initialize();
		mCurrentFrames = 0;
		mTimeToWait    = 0.1f;
    }

    public override void Reset()
    {
        base.Reset();
		mTimeToWait = 0.1f;
    }

    public override void LateUpdate()
    {
        if (skipThisFrame == 0)
        {
			bool lShaking = false;
            if (!hidden && isHiding && currentAlpha.a != 0)
            {
				// A frame longer than mTimeToWait leaves alpha unchanged and only counts toward
				// raising the threshold. For example, 0.15 s against the starting 0.1 s counts as
				// slow.
				if (Time.deltaTime <= mTimeToWait)
				{
					lShaking = true;
					currentAlpha.a -= FadeOutVelocity * Time.deltaTime;
				}
				else
				{
					mCurrentFrames++;
				}
                if (currentAlpha.a <= 0)
                {
					// Finishing a fade resets the slow-frame count and the threshold, so the next
					// fade starts from 0.1 s again.
					mCurrentFrames = 0;
					mTimeToWait    = 0.1f;
                    currentAlpha.a = 0;
                }
                renderer.material.SetColor("_Color", currentAlpha);
            }
            else if (!hidden && !isHiding && currentAlpha.a != 1)
            {
				if (Time.deltaTime <= mTimeToWait)
				{
					lShaking = true;
					currentAlpha.a += FadeInVelocity * Time.deltaTime;
				}
				else
				{
					mCurrentFrames++;
				}
                if (currentAlpha.a >= 1)
                {
					mCurrentFrames = 0;
					mTimeToWait    = 0.1f;
                    currentAlpha.a = 1;
                }
                renderer.material.SetColor("_Color", currentAlpha);
            }
			
            if (isHiding && !hidden && currentAlpha.a == 0)
            {
                hidden = true;
                renderer.enabled = false;

                if (IsEnabled())
                {
                    Disable();
                }
            }
			
			// Example: 21 slow frames exceed the limit of 20, which raises the threshold from 0.1
			// to 0.2 s and restarts the count.
			if (mCurrentFrames > mFramesToChangeTime)
			{
				mTimeToWait+=0.1f;
				mCurrentFrames = 0;
			}
		}
        else
        {
            skipThisFrame--;
        }

        if (isAddedToHudManager)
        {
            SetPosition();
            SetRotation();
            if (screenToAttach != null)
            {
                SetClickQuad();
            }
        }
    }
}
