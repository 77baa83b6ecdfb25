/*
 * Parallax for a background layer. Each LateUpdate the layer's position is rebuilt from the camera
 * position times a factor picked by the layer's z band, not moved by an increment, so it never
 * drifts. Initialize records the authored position, and SetInitDisplacement then shifts the stored
 * x so the layer sits on its authored spot when the camera is at the screen center reported for
 * that position. Layers below z -6.5 move against the camera and layers from 0.5 up follow it. The
 * band never changes, because z is always rewritten to its starting value.
 */
using UnityEngine;

public class BackgroundMoving: VD_Logic {

    public float MoveOffset = 1f;
    public float Speed;
    public bool debugging;
    /// <summary>
    /// Starting position, with x already shifted by SetInitDisplacement; every position
    /// MoveBackground writes is built from it.
    /// </summary>
    private Vector3 initPos;
    public Vector2 rightBounds, leftBounds;
    public bool yDisplacement;
   
    /// <summary>
    /// When true, LateUpdate returns before the base update as well, so neither this layer nor its
    /// smoke child advances.
    /// </summary>
    private bool noNeedToUpdate;
   
    private VD_ScreenManager screenManager;
    private VD_GameCamera gameCamera;
    private VD_Profiler      profiler;
    
    
    public VD_ParticleSmoke sonLateUpdate;

    public override void Initialize() 
    {
        base.Initialize();
        gameCamera      = VD_GameCamera.Instance;        
        screenManager   = VD_ScreenManager.Instance;
        profiler        = VD_Profiler.Instance;

        noNeedToUpdate = false;
        // Must be captured before SetInitDisplacement, which reads and adjusts it.
        initPos = transform.position;
        SetInitDisplacement();
        
        noNeedToUpdate = false;
    }

    public void SetNoNeedToUpdate(bool noNeed)
    {
        noNeedToUpdate = noNeed;
    }
    

    public override void LateUpdate() 
    {
        if (noNeedToUpdate)
            return;
        
        base.LateUpdate();
        
        if (canUpdate)
        {
            MoveBackground();
            // The smoke is stepped only while the layer itself updates, after the layer has been
            // placed for this frame.
            if (sonLateUpdate != null)
                sonLateUpdate.MoveAllParticles(Time.deltaTime);
        }
    }

    /// <summary>
    /// Example: z = 3 (factor 0.7), camera x = 100 and initPos.x = -20 give x = 70 - 20 = 50. A z
    /// that falls in no band, such as -5 or exactly -8.5, leaves the transform unchanged.
    /// </summary>
    private void MoveBackground()
    {
        if (transform.position.z > -10 && transform.position.z < -8.5f)
        {
            // In the two front bands the layer moves opposite to the camera, in y too with
            // yDisplacement.
            if (!yDisplacement)
                transform.position = new Vector3(-gameCamera.transform.position.x * 0.9f + initPos.x, initPos.y, initPos.z);
            else
                transform.position = new Vector3(-gameCamera.transform.position.x * 0.9f + initPos.x, -gameCamera.transform.position.y * 0.9f + initPos.y, initPos.z);
        }
        else if (transform.position.z > -8.5f && transform.position.z < -6.5f)
        {
            if (!yDisplacement)
                transform.position = new Vector3(-gameCamera.transform.position.x * 0.5f + initPos.x, initPos.y, initPos.z);
            else
                transform.position = new Vector3(-gameCamera.transform.position.x * 0.5f + initPos.x, -gameCamera.transform.position.y * 0.5f + initPos.y, initPos.z);
        }
        else if (transform.position.z > -0.5f && transform.position.z < 0.5f)
        {
            // The band around z 0 stays at its start position, matching a modifier of 0.
            transform.position = new Vector3(initPos.x, initPos.y, initPos.z);
        }
        else if (transform.position.z >= 0.5f && transform.position.z < 1.5f)
        {
            if (!yDisplacement)
                transform.position = new Vector3(gameCamera.transform.position.x * 0.3f + initPos.x, initPos.y, initPos.z);
            else
                transform.position = new Vector3(gameCamera.transform.position.x * 0.3f + initPos.x, gameCamera.transform.position.y * 0.3f + initPos.y, initPos.z);
        }
        else if (transform.position.z >= 1.5f && transform.position.z < 2.5f)
        {
            if (!yDisplacement)
                transform.position = new Vector3(gameCamera.transform.position.x * 0.5f + initPos.x, initPos.y, initPos.z);
            else
                transform.position = new Vector3(gameCamera.transform.position.x * 0.5f + initPos.x, gameCamera.transform.position.y * 0.5f + initPos.y, initPos.z);
        }
        else if (transform.position.z >= 2.5f && transform.position.z < 3.5f)
        {
            if (!yDisplacement)
                transform.position = new Vector3(gameCamera.transform.position.x * 0.7f + initPos.x, initPos.y, initPos.z);
            else
                transform.position = new Vector3(gameCamera.transform.position.x * 0.7f + initPos.x, gameCamera.transform.position.y * 0.7f + initPos.y, initPos.z);
        }
        else if (transform.position.z >= 3.5f && transform.position.z < 4.5f)
        {
            if (!yDisplacement)
                transform.position = new Vector3(gameCamera.transform.position.x * 0.8f + initPos.x, initPos.y, initPos.z);
            else
                transform.position = new Vector3(gameCamera.transform.position.x * 0.8f + initPos.x, gameCamera.transform.position.y * 0.8f + initPos.y, initPos.z);
        }
        else if (transform.position.z >= 4.5f && transform.position.z < 5.5f)
        {
            if (!yDisplacement)
                transform.position = new Vector3(gameCamera.transform.position.x * 0.9f + initPos.x, initPos.y, initPos.z);
            else
                transform.position = new Vector3(gameCamera.transform.position.x * 0.9f + initPos.x, gameCamera.transform.position.y * 0.9f + initPos.y, initPos.z);
        }
        else if (transform.position.z >= 5.5f)
        {
            if (!yDisplacement)
                transform.position = new Vector3(gameCamera.transform.position.x + initPos.x, initPos.y, initPos.z);
            else
                transform.position = new Vector3(gameCamera.transform.position.x + initPos.x, gameCamera.transform.position.y + initPos.y, initPos.z);
        }
    }

    /// <summary>
    /// Pre-shifts initPos.x so MoveBackground gives back the authored x when the camera x equals
    /// cameraCenter. Front layers subtract camera x, so they add center times factor here, and the
    /// rest subtract it. Example: z = 2 (factor 0.5), authored x 40 and center 100 give initPos.x =
    /// -10, so a camera at 100 places the layer at 50 - 10 = 40.
    /// </summary>
    private void SetInitDisplacement()
    {
        float     cameraCenter = screenManager.CalculateScreenByPosition(initPos, true).GetCameraCenter().x;
            
        // Below -5 covers both front bands; the range from -6.5 to -5 gets factor 0 and is not
        // shifted.
        if (transform.position.z < -5f)
            initPos.x += cameraCenter * GetModifier();
        else
            initPos.x -= cameraCenter * GetModifier();
    }

    /// <summary>
    /// Parallax factor for the current z band, or 0 for any z outside the listed bands.
    /// </summary>
    private float GetModifier()
    {

        if (transform.position.z > -10 && transform.position.z < -8.5f)
        {
            return 0.9f;
        }
        else if (transform.position.z > -8.5f && transform.position.z < -6.5f)
        {
            return 0.5f;
        }
        else if (transform.position.z > -0.5f && transform.position.z < 0.5f)
        {
            return 0f;
        }
        else if (transform.position.z >= 0.5f && transform.position.z < 1.5f)
        {
            return 0.3f;
        }
        else if (transform.position.z >= 1.5f && transform.position.z < 2.5f)
        {
            return 0.5f;
        }
        else if (transform.position.z >= 2.5f && transform.position.z < 3.5f)
        {
            return 0.7f;
        }
        else if (transform.position.z >= 3.5f && transform.position.z < 4.5f)
        {
            return 0.8f;
        }
        else if (transform.position.z >= 4.5f && transform.position.z < 5.5f)
        {
            return 0.9f;
        }
        else if (transform.position.z >= 5.5f)
        {
            return 1f;
        }
        return 0;
    }
}
