/*
 * Moves a scenery piece in one of two modes. Without YMovement it slides left at Speed, and once
 * it passes a left border derived from the game size it jumps back to its respawn point at a
 * random height. With YMovement it bobs between YMin and YMax, pausing two seconds at each end
 * through a coroutine that clears and then sets mReactivado.
 */
using System.Collections;
using UnityEngine;

public class BackgroundTranslateAndReappear : VD_Logic
{
    public float xMinDisplacementMargin = -10f;
    public float Speed;

    private float mInitialSpeed;

    protected float ScreenBorderLeft;
    
    public bool YMovement;
    public float YMax;
    public float YMin;
    
    private bool mSubiendo;
    private bool mReactivado;
    
    /// <summary>
    /// Only set in the horizontal mode; the vertical mode never reads it.
    /// </summary>
    private Vector3 mRespawnPos;
    
    public override void Initialize()
    {
        base.Initialize();
        
        mInitialSpeed = Speed;
        
        if (YMovement)
        {
            var pos = transform.position;
            pos.y = (YMax + YMin)/2f;
            transform.position = pos;
            
            mSubiendo = true;
            mReactivado = true;
        }
        else
        {
            mRespawnPos = transform.position;
        }
    }
    
    public override void Reset()
    {
        base.Reset();        
        
        if (!YMovement)
        {
            var pos = mRespawnPos;
            // Adds a random offset in [-10, 70] to the respawn height. The x is picked between the
            // respawn x and ScreenBorderLeft, which holds the value from the last LateUpdate and
            // is 0 before the first one.
            pos.y += Random.value * 80 - 10;
            pos.x = mRespawnPos.x + (ScreenBorderLeft - mRespawnPos.x) * Random.value;
            transform.position = pos;
        }
        else
        {
            transform.position = new Vector3(transform.position.x, YMin + (YMax - YMin) * Random.value, transform.position.z);
        }
    }
    
    public override void LateUpdate()
    {
        base.LateUpdate();

        // With the default margin of -10 and a game width of 200, the border is -200 + 10 = -190.
        ScreenBorderLeft = -VD_ConfigurationManager.GetInstance().GetGameSize().x - xMinDisplacementMargin;

        if (!YMovement)
        {
            if (transform.position.x < ScreenBorderLeft)
            {
                var pos = mRespawnPos;
                pos.y += Random.value * 80f - 10f;
                transform.position = pos;
            }
            else 
            {
                var pos = transform.position;
                pos.x -= Speed * Time.deltaTime;
                transform.position = pos;    
            }
        }
        else if (mReactivado) // entonces YMovement
        {
            if (mSubiendo)
            {
                var pos = transform.position;
                pos.y += Speed * Time.deltaTime;
                transform.position = pos;
                if (transform.position.y > YMax)
                {
                    mSubiendo = false;
                    Speed = mInitialSpeed;

                    // Movement stops at each turning point, because mReactivado stays false until
                    // the coroutine resumes two seconds later.
                    StartCoroutine(ReactivateYMovement());
                }
            }
            else // no subiendo
            {
                var pos = transform.position;
                pos.y -= Speed * Time.deltaTime;
                transform.position = pos;
                if (transform.position.y < YMin)
                {
                    mSubiendo = true;
                    Speed = mInitialSpeed;
                    
                    StartCoroutine(ReactivateYMovement());
                }
            }
        }
    }
    
    private IEnumerator ReactivateYMovement()
    {
        mReactivado = false;
        yield return new WaitForSeconds(2f);
        mReactivado = true;
    }
}
