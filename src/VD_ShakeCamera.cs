/*
 * Shakes the game camera when a body that the world manager reports as born enters this trigger,
 * and stops and restores it when that body leaves. ShakeCamera runs the ShakeDaCam coroutine,
 * restarting it from the saved position if one is already running; with mOnlyOneTrigger set it
 * acts only once until Reset. The coroutine saves the camera position, waits, offsets x and y
 * along a sine with shrinking amplitude for mDurationSeconds, then restores the saved position.
 */
using UnityEngine;
using System.Collections;

public class VD_ShakeCamera : VD_GraphicsComponent
{
    private VD_GameCamera gameCamera;
    private VD_GameWorldManager gameWorldManager;
    private Vector3 mOriginalCameraPosition;

    public float mWaitSecondsBeforeShakes;
    public float mDurationSeconds;
    public float mShakeIntensityX;
    public float mShakeIntensityY;
    public bool mOnlyOneTrigger;
    /// <summary>
    /// Cleared only by Reset, so with mOnlyOneTrigger a shake happens once per reset.
    /// </summary>
    private bool mHasTriggered;
    public float mVelocity;
    private bool mShaking;
    
    public float mShakeCiclesX = 4f;
    public float mShakeCiclesY = 4f;

    public override void Initialize()
    {
        base.Initialize();
        gameCamera = VD_GameCamera.Instance;
        gameWorldManager = VD_GameWorldManager.Instance;
    }

    public override void Reset()
    {
        base.Reset();
        mHasTriggered = false;
        mShaking = false;
    }

    public void ShakeCamera()
    {
	    if (mOnlyOneTrigger)
	    {
		    if (!mHasTriggered)
		    {
			    mHasTriggered = true;
			    if (!mShaking)
			    {
				    mShaking = true;
				    // Started by name so the later StopCoroutine calls by name can stop it.
				    StartCoroutine("ShakeDaCam");
			    }
			    else
			    {
				    StopCoroutine("ShakeDaCam");
				    // Restoring first means the restarted coroutine saves the unshaken position.
				    gameCamera.transform.position = mOriginalCameraPosition;
				    StartCoroutine("ShakeDaCam");
			    }
		    }
	    }
	    else
	    {
		    if (!mShaking)
		    {
			    mShaking = true;
			    StartCoroutine("ShakeDaCam");
		    }
		    else
		    {
			    StopCoroutine("ShakeDaCam");
			    gameCamera.transform.position = mOriginalCameraPosition;
			    StartCoroutine("ShakeDaCam");
		    }
	    }
    }

    IEnumerator ShakeDaCam()
    {
        mOriginalCameraPosition = gameCamera.transform.position;

        yield return new WaitForSeconds(mWaitSecondsBeforeShakes);

        float lTime = 0f;
        
        float lTimeCicleX = 0;
        float lTimeCicleY = 0;
        
        int currentCicleX = 0;
        int currentCicleY = 0;
        // Time is summed from frame deltas, so the last frame can run slightly past
        // mDurationSeconds before the loop ends.
        while(lTime < mDurationSeconds)
		{
            lTime += Time.deltaTime;

            lTimeCicleX += Time.deltaTime;
            lTimeCicleY += Time.deltaTime;
            
            float newX;
            if (mShakeCiclesX != 0 && mShakeIntensityX != 0)
            {
                // With duration 2, four cycles and intensity 1, the sine argument runs from −4 to
                // 4 radians and the amplitude is 1, then 0.75, 0.5 and 0.25 as each 0.5 s cycle
                // passes.
                newX = mOriginalCameraPosition.x + Mathf.Sin((2*(lTime/mDurationSeconds)-1)*mShakeCiclesX) * ((mShakeIntensityX*(mShakeCiclesX-currentCicleX))/mShakeCiclesX);
                
                
                if(lTimeCicleX > mDurationSeconds/mShakeCiclesX)
                {
                    currentCicleX++;
                    lTimeCicleX = 0;
                }
            }
            else
            {
                // A zero cycle count or intensity leaves this axis where it is and also avoids
                // dividing by mShakeCiclesX.
                newX = gameCamera.transform.position.x;
            }
            
            float newY;
            if (mShakeCiclesY != 0 && mShakeIntensityY != 0)
            {
                newY = mOriginalCameraPosition.y + Mathf.Sin((2*(lTime/mDurationSeconds)-1)*mShakeCiclesY) * ((mShakeIntensityY*(mShakeCiclesY-currentCicleY))/mShakeCiclesY);
                
                if(lTimeCicleY > mDurationSeconds/mShakeCiclesY)
                {
                    currentCicleY++;
                    lTimeCicleY = 0;
                }
            }
            else
            {
                newY = gameCamera.transform.position.y;
            }

            gameCamera.transform.position = new Vector3(
                                                        newX,
                                                        newY,
                                                        gameCamera.transform.position.z
                                                        );

			yield return null;
		}

        gameCamera.transform.position = mOriginalCameraPosition;
        mShaking = false;
        
        yield return null;
    }

    protected void PhysicsTriggerEnter(VD_Physics aCol)
    {
        if (gameWorldManager.IsBorn(aCol))
        {
            ShakeCamera();
        }
    }

    protected void PhysicsTriggerStay(VD_Physics aCol)
    {
        
    }

    protected void PhysicsTriggerExit(VD_Physics aCol)
    {
        if (gameWorldManager.IsBorn(aCol))
        {
            if (mShaking)
            {
                StopCoroutine("ShakeDaCam");
                mShaking = false;
                // During a camera transition the saved position is not written back, so the
                // transition's position is kept.
                if (!gameCamera.isTransitioning)
                {
                    gameCamera.transform.position = mOriginalCameraPosition;
                }
            }
        }
    }

    private struct CoroutineStruct
    {
        public float mSeconds;
        public float mIntensity;

        public CoroutineStruct(float aSeconds, float aIntensity)
        {
            mSeconds = aSeconds;
            mIntensity = aIntensity;
        }
    }
}
