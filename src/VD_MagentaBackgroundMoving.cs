/*
 * Animates a two-layer backdrop by scrolling the offsets of two textures at their own speeds.
 * While the player has not painted on magenta, the speeds jitter randomly by a small percentage
 * each frame. Once they have, the jitter stops and all scrolling eases up to magentaSpeedFactor
 * times normal, then eases back when painting stops. The four speeds are static, so every instance
 * shares them and any Reset rerolls them for all.
 */
using UnityEngine;

public class VD_MagentaBackgroundMoving : VD_Logic
{
    private Vector2 currentOffset1, currentOffset2;
    private static float currentSparkTime;
    private float currentTime;
    private bool sparking;
    
    private static float    currentMoveSpeed1X, 
                            currentMoveSpeed1Y, 
                            currentMoveSpeed2X, 
                            currentMoveSpeed2Y;

    /// <summary>
    /// Multiplier on every scroll speed. The target is 1 normally and magentaSpeedFactor while
    /// painting on magenta, and the current value eases toward the target.
    /// </summary>
    private float targetMagentaFactor, currentMagentaFactor;
    
    public bool restrictMovementToNegX;
    /// <summary>
    /// moveSpeedVariancePerc scales the per-frame jitter; maxSpeed and minSpeed bound each speed's
    /// magnitude through CorrectSpeed.
    /// </summary>
    public float    moveSpeedVariancePerc = 0.01f,
                    initSpeed = 0.1f,
                    maxSpeed = 100f,
                    minSpeed = 0.05f;
    public float    sparkTime = 0.2f, 
                    nonSparkTime = 1f, 
                    sparkTimeVariance = 0.1f, 
                    nonSparkTimeVariance = 0.5f,
                    randomSparkAmount = 0.05f,
                    cyclicSparkAmount = 0.05f,
                    cyclicFadeInTimePerc = 0.2f,
                    resparkChance = 0.01f;
    
    public float    magentaSpeedFactor = 3f;

    public float    zPosition = -7.0f;
    
    public float    magentaTransitionSpeed = 2.0f;
    public float    tiling1 = 6f, tiling2 = 8f;
    
    public Color    colorBase = Color.black, 
                    maxColor = new Color(81f / 255f, 0f / 255f, 170f / 255f);
    public ColorMode maxColorMode = ColorMode.Add;

    private VD_BrushManager brushManager;

    public override void Initialize()
    {
        base.Initialize();

        brushManager = VD_BrushManager.Instance;
        transform.position = new Vector3(transform.position.x, transform.position.y, zPosition);
    }
    
    public override void Reset()
    {
        base.Reset();
        
        targetMagentaFactor = 1f;
        currentMagentaFactor = 1f;

        sparking = false;
        currentTime = 0f;
        currentSparkTime = sparkTime + Random.value * sparkTimeVariance;
        currentOffset1 = Vector2.zero;
        currentOffset2 = Vector2.zero;

        // Tiling is applied here, not in Initialize, so changed tiling values take effect on the
        // next Reset.
        renderer.material.SetTextureScale("_MainTex", new Vector2(tiling1, tiling1));
        renderer.material.SetTextureScale("_MainTex2", new Vector2(tiling2, tiling2));

        // Unrestricted speeds are uniform in [-initSpeed, initSpeed] on both axes. The restricted
        // mode keeps y at 0 and x in [0, initSpeed].
        if (!restrictMovementToNegX)
        {
            currentMoveSpeed1X = (-1f + 2f * Random.value) * initSpeed;
            currentMoveSpeed1Y = (-1f + 2f * Random.value) * initSpeed;
            currentMoveSpeed2X = (-1f + 2f * Random.value) * initSpeed;
            currentMoveSpeed2Y = (-1f + 2f * Random.value) * initSpeed;
        }
        else
        {
            currentMoveSpeed1X = 1f * Random.value * initSpeed;
            currentMoveSpeed1Y = 0f;
            currentMoveSpeed2X = 1f * Random.value * initSpeed;
            currentMoveSpeed2Y = 0f;
        }
        // The offsets are zero at this point, so the first write leaves both textures unshifted.
        UpdateTextureOffset();
    }
    
    protected override LogicState UpdateState()
    {
        UpdateTextureOffset();
        return currentState;
    }

    /// <summary>
    /// Clamps a speed to [-maxSpeed, maxSpeed], then lifts its magnitude to at least minSpeed while
    /// keeping the sign. With defaults, 150 becomes 100 and -0.02 becomes -0.05. An exact 0 stays
    /// 0, and since the jitter is proportional to the speed, that axis then never moves again.
    /// </summary>
    private float CorrectSpeed(float s)
    {
        s = Mathf.Min(maxSpeed, s);
        s = Mathf.Max(-maxSpeed, s);

        if (Mathf.Abs(s) < minSpeed)
        {
            if (s < 0) s = -minSpeed;
            else if (s > 0) s = minSpeed;
        }

        return s;
    }

    /// <summary>
    /// Each call picks the target factor from the brush state, eases the current factor toward it
    /// and jitters the speeds when not painting. It then writes each offset before advancing it, so
    /// the material always shows the previous step's offset.
    /// </summary>
    private void UpdateTextureOffset()
    {
        if (brushManager.HasPaintedOnMagenta())
        {
            targetMagentaFactor = magentaSpeedFactor;
        }
        else
        {
            targetMagentaFactor = 1f;
        }

        if (currentMagentaFactor != targetMagentaFactor)
        {
            if (currentMagentaFactor < targetMagentaFactor)
            {
                // Moves at magentaTransitionSpeed per second and clamps at the target; with
                // defaults, going from 1 to 3 takes one second.
                currentMagentaFactor += Time.deltaTime*magentaTransitionSpeed;

                if (currentMagentaFactor >= targetMagentaFactor)
                    currentMagentaFactor = targetMagentaFactor;
            }
            else if (currentMagentaFactor > targetMagentaFactor)
            {
                currentMagentaFactor -= Time.deltaTime*magentaTransitionSpeed;

                if (currentMagentaFactor <= targetMagentaFactor)
                    currentMagentaFactor = targetMagentaFactor;
            }
        }

        // Si no pintas en magenta, variamos la velocidad. En el otro caso cogemos una direccion prefijada (de ahí el magentaFactor que se aplica mas abajo)
        if (!brushManager.HasPaintedOnMagenta())
        {
            if (!restrictMovementToNegX)
            {
                // (0.5 - Random.value) lies in [-0.5, 0.5], so each speed changes by at most half
                // of moveSpeedVariancePerc of itself per frame. For example, 0.1 with 0.01 shifts
                // by no more than 0.0005.
                currentMoveSpeed1X = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed1X * moveSpeedVariancePerc + currentMoveSpeed1X);
                currentMoveSpeed1Y = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed1Y * moveSpeedVariancePerc + currentMoveSpeed1Y);
                currentMoveSpeed2X = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed2X * moveSpeedVariancePerc + currentMoveSpeed2X);
                currentMoveSpeed2Y = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed2Y * moveSpeedVariancePerc + currentMoveSpeed2Y);
            }
            else
            {
                currentMoveSpeed1X = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed1X * moveSpeedVariancePerc + currentMoveSpeed1X);
                // In restricted mode the y speeds are forced back to 0 every frame.
                currentMoveSpeed1Y = 0f;
                currentMoveSpeed2X = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed2X * moveSpeedVariancePerc + currentMoveSpeed2X);
                currentMoveSpeed2Y = 0f;
            }
        }
        
        renderer.material.SetTextureOffset("_MainTex", currentOffset1);
       
        // Displacement is deltaTime times speed times the magenta factor. At speed 0.1 and factor
        // 3, one second moves the offset by 0.3 of the texture.
        currentOffset1 = new Vector2(currentOffset1.x + Time.deltaTime * currentMoveSpeed1X * currentMagentaFactor, currentOffset1.y + Time.deltaTime * currentMoveSpeed1Y * currentMagentaFactor);

        if (currentOffset1.x > 1f)
        {
            currentOffset1 = new Vector2(currentOffset1.x - 1f, currentOffset1.y);
        }
        else if (currentOffset1.x < 0f)
        {
            currentOffset1 = new Vector2(currentOffset1.x + 1f, currentOffset1.y);
        }
        if (currentOffset1.y > 1f)
        {
            currentOffset1 = new Vector2(currentOffset1.x, currentOffset1.y - 1f);
        }
        else if (currentOffset1.y < 0f)
        {
            currentOffset1 = new Vector2(currentOffset1.x, currentOffset1.y + 1f);
        }

        renderer.material.SetTextureOffset("_MainTex2", currentOffset2);

        currentOffset2 = new Vector2(currentOffset2.x + Time.deltaTime * currentMoveSpeed2X * currentMagentaFactor, currentOffset2.y + Time.deltaTime * currentMoveSpeed2Y * currentMagentaFactor);

        if (currentOffset2.x > 1f)
        {
            currentOffset2 = new Vector2(currentOffset2.x - 1f, currentOffset2.y);
        }
        else if (currentOffset2.x < 0f)
        {
            currentOffset2 = new Vector2(currentOffset2.x + 1f, currentOffset2.y);
        }
        if (currentOffset2.y > 1f)
        {
            currentOffset2 = new Vector2(currentOffset2.x, currentOffset2.y - 1f);
        }
        else if (currentOffset2.y < 0f)
        {
            currentOffset2 = new Vector2(currentOffset2.x, currentOffset2.y + 1f);
        }
    }

    private void UpdateSparking()
    {
        currentTime += Time.deltaTime;

        float addColorPerc;

        if (!brushManager.HasPaintedOnMagenta())
        {
            if (sparking)
            {
                float t = Mathf.Abs(currentSparkTime - currentTime) / (currentSparkTime);

                // Cyclic in first part of flicker
                if (currentTime < cyclicFadeInTimePerc*currentSparkTime)
                {
                    float x = Mathf.Abs(cyclicFadeInTimePerc*currentSparkTime - currentTime)/
                              (cyclicFadeInTimePerc*currentSparkTime);
                    addColorPerc = x*cyclicSparkAmount + Random.value*randomSparkAmount;
                }
                else
                {
                    addColorPerc = (1f - t)*cyclicSparkAmount + Random.value*randomSparkAmount;
                }

                if (currentSparkTime > 0)
                {
                    addColorPerc *= t;
                }

                SetLightingColor(addColorPerc);

                if (Random.value < resparkChance)
                {
                    sparking = true;
                    currentTime = 0;
                    currentSparkTime = sparkTime + Random.value*sparkTimeVariance;
                }
                else
                {
                    if (currentTime >= currentSparkTime)
                    {
                        sparking = false;
                        currentTime = 0;
                        SetBaseColor();
                    }
                }
            }
            else
            {
                SetBaseColor();
                if (currentTime >= nonSparkTime + Random.value*nonSparkTimeVariance)
                {
                    sparking = true;
                    currentSparkTime = sparkTime + Random.value*sparkTimeVariance;
                    currentTime = 0;
                }
            }
        }
        else
        {
            addColorPerc = Mathf.Sin(Time.time) * cyclicSparkAmount + Random.value * randomSparkAmount;
            SetLightingColor(addColorPerc);
        }
    }

    private void SetBaseColor()
    {
        renderer.material.SetColor("_BackgroundAddColor", new Color(colorBase.r, colorBase.g, colorBase.b, 1f));
    }

    /// <summary>
    /// Offsets colorBase by maxColor scaled by addColorPerc, added or subtracted according to
    /// maxColorMode, with alpha forced to 1; any other mode leaves the colour as it is. Example in
    /// Add mode from black with the default maxColor and 0.5: red about 0.16, green 0, blue about
    /// 0.33.
    /// </summary>
    private void SetLightingColor(float addColorPerc)
    {
        if (maxColorMode == ColorMode.Add)
        {
            renderer.material.SetColor("_BackgroundAddColor", new Color(colorBase.r + maxColor.r*addColorPerc,
                                                               colorBase.g + maxColor.g*addColorPerc,
                                                               colorBase.b + maxColor.b*addColorPerc, 1f));
        }
        else if (maxColorMode == ColorMode.Subtract)
        {
            renderer.material.SetColor("_BackgroundAddColor", new Color(colorBase.r - maxColor.r*addColorPerc,
                                                               colorBase.g - maxColor.g*addColorPerc,
                                                               colorBase.b - maxColor.b*addColorPerc, 1f));
        }
    }
}
