/*
 * Scrolls two texture layers on this background's material and flickers an additive or subtractive
 * tint on it. Reset picks random per-layer scroll speeds, zeroes the offsets and schedules the
 * first spark; each UpdateState call then advances the offsets before updating the tint. The brush
 * manager's HasPaintedOnMagenta result is read every frame. When it is true, scrolling eases up to
 * magentaSpeedFactor, the speeds stop drifting and the tint follows a sine wave; when it is false,
 * the speeds drift randomly and the tint alternates between the base color and timed sparks.
 * Initialize must run before Reset, because only Initialize fetches the brush manager.
 */
using UnityEngine;

public class VD_MenuBackgroundMagenta : VD_MenuBackground {

	public float moveSpeedVariancePerc = 0.01f;
	public float sparkTime = 0.2f;
	public float nonSparkTime = 1.0f;
	public float sparkTimeVariance = 0.1f;
	public float nonSparkTimeVariance = 0.5f;
	public float randomSparkAmount = 0.05f;
	public float cyclicSparkAmount = 0.05f;
	public float cyclicFadeInTimePerc = 0.2f;
	public float resparkChance = 0.01f;

    public float initSpeed = 0.1f;
    public float maxSpeed = 100.0f;
    public float minSpeed = 0.05f;
    public float magentaSpeedFactor = 3.0f;

	/// <summary>
	/// Applied once in Initialize, replacing the transform's z while keeping x and y.
	/// </summary>
	public float zPosition = -7.0f;

    public float magentaTransitionSpeed = 2.0f;

    public float tiling1 = 6.0f;
    public float tiling2 = 8.0f;

	public Color colorBase = Color.black;
	public Color maxColor = new Color(0.3176f, 0.0f, 0.6666f);

	/// <summary>
	/// Picks whether SetLightingColor adds maxColor to colorBase or subtracts it; any other mode
	/// leaves the material color unchanged there.
	/// </summary>
	public ColorMode maxColorMode;

    private Vector2 currentOffset1;
    private Vector2 currentOffset2;

    private bool sparking = false;

    private float currentMoveSpeed1X;
    private float currentMoveSpeed1Y;
    private float currentMoveSpeed2X;
    private float currentMoveSpeed2Y;

    private float currentTime = 0;

    /// <summary>
    /// The current factor multiplies both layers' scroll steps and eases toward the target by
    /// magentaTransitionSpeed per second.
    /// </summary>
    private float targetMagentaFactor;
    private float currentMagentaFactor;

    private float currentSparkTime;

    private VD_BrushManager brushManager;

    /// <summary>
    /// When set, Reset gives X speeds between 0 and initSpeed, and both Y speeds are held at zero,
    /// including during drift.
    /// </summary>
    public bool restrictMovementToNegX = false;

	public override void Initialize() {
		base.Initialize ();
		brushManager = VD_BrushManager.Instance;
		transform.position = new Vector3(transform.position.x, transform.position.y, zPosition);
	}
		
	public override void Reset () {
		base.Reset ();

        targetMagentaFactor = 1.0f;
        currentMagentaFactor = 1.0f;
        
		sparking = false;
		currentTime = 0;
        // Spark length is sparkTime plus a random share of sparkTimeVariance, e.g. 0.2 + 0.5 * 0.1
        // = 0.25 s with the defaults.
        currentSparkTime = sparkTime + Random.value * sparkTimeVariance;
        

        renderer.material.SetTextureScale("_MainTex", new Vector2(tiling1, tiling1));
        renderer.material.SetTextureScale("_MainTex2", new Vector2(tiling2, tiling2));

        currentOffset1 = Vector2.zero;
        currentOffset2 = Vector2.zero;
        if (!restrictMovementToNegX)
        {
            // Each component is uniform between -initSpeed and +initSpeed, so ±0.1 UV units per
            // second by default.
            currentMoveSpeed1X = (-1.0f + 2.0f * Random.value) * initSpeed ;
            currentMoveSpeed1Y = (-1.0f + 2.0f * Random.value) * initSpeed;
            currentMoveSpeed2X = (-1.0f + 2.0f * Random.value) * initSpeed;
            currentMoveSpeed2Y = (-1.0f + 2.0f * Random.value) * initSpeed;
        }
        else
        {
            currentMoveSpeed1X = 1.0f * Random.value * initSpeed;
            currentMoveSpeed1Y = 0.0f;
            currentMoveSpeed2X = 1.0f * Random.value * initSpeed;
            currentMoveSpeed2Y = 0.0f; 
        }

        // Pushes the zeroed offsets to the material at once, then takes the first step.
        UpdateTextureOffset();
	}


	protected override LogicState UpdateState() {

        UpdateTextureOffset();

        UpdateSparking();
        
        return currentState;
	}

    /// <summary>
    /// Clamps to ±maxSpeed, then pushes any nonzero magnitude below minSpeed out to ±minSpeed,
    /// keeping its sign; e.g. 0.01 becomes 0.05 and -200 becomes -100. An exact zero stays zero.
    /// </summary>
    private float CorrectSpeed(float s)
    {
        s = Mathf.Min(maxSpeed, s);
        s = Mathf.Max(-maxSpeed, s);

        if (Mathf.Abs(s) < minSpeed)
        {
            if (s < 0)
            {
                s = -minSpeed;
            }
            else if (s > 0)
            {
                s = minSpeed;
            }
        }

        return s;
    }


    private void UpdateTextureOffset()
    {
        if (brushManager.HasPaintedOnMagenta())
        {
            targetMagentaFactor = magentaSpeedFactor;
        }
        else
        {
            targetMagentaFactor = 1.0f;
        }

        // Moves the factor linearly with no overshoot; with the defaults, going from 1 to 3 takes
        // 2 / 2 = 1 second.
        if (currentMagentaFactor != targetMagentaFactor)
        {
            if (currentMagentaFactor < targetMagentaFactor)
            {
                currentMagentaFactor += Time.deltaTime * magentaTransitionSpeed;
                if (currentMagentaFactor >= targetMagentaFactor)
                {
                    currentMagentaFactor = targetMagentaFactor;
                }
            }
            else if (currentMagentaFactor > targetMagentaFactor)
            {
                currentMagentaFactor -= Time.deltaTime * magentaTransitionSpeed;
                if (currentMagentaFactor <= targetMagentaFactor)
                {
                    currentMagentaFactor = targetMagentaFactor;
                }
            }
        }
        

        // Drift multiplies each speed by 1 + (0.5 - r) * moveSpeedVariancePerc, a change of at
        // most ±0.5% by default. The sign never flips, so a layer keeps its direction until the
        // next Reset.
        if (!brushManager.HasPaintedOnMagenta())
        {
            if (!restrictMovementToNegX)
            {
                currentMoveSpeed1X = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed1X * moveSpeedVariancePerc + currentMoveSpeed1X);
                currentMoveSpeed1Y = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed1Y * moveSpeedVariancePerc + currentMoveSpeed1Y);

                currentMoveSpeed2X = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed2X * moveSpeedVariancePerc + currentMoveSpeed2X);
                currentMoveSpeed2Y = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed2Y * moveSpeedVariancePerc + currentMoveSpeed2Y);
            }
            else
            {
                currentMoveSpeed1X = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed1X * moveSpeedVariancePerc + currentMoveSpeed1X);
                currentMoveSpeed1Y = 0.0f;

                currentMoveSpeed2X = CorrectSpeed((0.5f - Random.value) * currentMoveSpeed2X * moveSpeedVariancePerc + currentMoveSpeed2X);
                currentMoveSpeed2Y = 0.0f;
            }
        }

        //Background layer 1
        renderer.material.SetTextureOffset("_MainTex", currentOffset1);
        // The material has already received the offset from before this step, so the rendered
        // offset lags the stored one by one frame. A step is deltaTime * speed * magenta factor.
        currentOffset1 = new Vector2(currentOffset1.x + (Time.deltaTime * currentMoveSpeed1X * currentMagentaFactor), currentOffset1.y + (Time.deltaTime * currentMoveSpeed1Y * currentMagentaFactor));
        // Wraps by a single unit per axis, e.g. x = 1.02 becomes 0.02 and -0.03 becomes 0.97.
        if (currentOffset1.x > 1.0f)
        {
            currentOffset1 = new Vector2(currentOffset1.x - 1.0f, currentOffset1.y);
        }
        else if (currentOffset1.x < 0.0f)
        {
            currentOffset1 = new Vector2(currentOffset1.x + 1.0f, currentOffset1.y);
        }

        if (currentOffset1.y > 1.0f)
        {
            currentOffset1 = new Vector2(currentOffset1.x, currentOffset1.y - 1.0f);
        }
        else if (currentOffset1.y < 0.0f)
        {
            currentOffset1 = new Vector2(currentOffset1.x, currentOffset1.y + 1.0f);
        }

		//Background layer 2
		renderer.material.SetTextureOffset("_MainTex2", currentOffset2);
		// Layer 2 repeats the layer 1 steps on _MainTex2 with its own offset and speeds.
		currentOffset2 = new Vector2(currentOffset2.x + (Time.deltaTime * currentMoveSpeed2X * currentMagentaFactor), currentOffset2.y + (Time.deltaTime * currentMoveSpeed2Y * currentMagentaFactor));
        if (currentOffset2.x > 1.0f)
        {
            currentOffset2 = new Vector2(currentOffset2.x - 1.0f, currentOffset2.y);
        }
        else if (currentOffset2.x < 0.0f)
        {
            currentOffset2 = new Vector2(currentOffset2.x + 1.0f, currentOffset2.y);
        }

        if (currentOffset2.y > 1.0f)
        {
            currentOffset2 = new Vector2(currentOffset2.x, currentOffset2.y - 1.0f);
        }
        else if (currentOffset2.y < 0.0f)
        {
            currentOffset2 = new Vector2(currentOffset2.x, currentOffset2.y + 1.0f);
        }
    }

    private void UpdateSparking()
    {
        
        // Measures time spent in the current phase, spark or rest; every phase switch sets it back
        // to zero.
        currentTime += Time.deltaTime;
        
        if (!brushManager.HasPaintedOnMagenta())
        {
            if (sparking)
            {
                // Fraction of the spark still left: 1 at its start, 0 at its end.
                float pctBrightSpeed = Mathf.Abs(currentSparkTime - currentTime) / currentSparkTime;

                float newBrightness;

                // During the first cyclicFadeInTimePerc of the spark, the cyclic part starts at
                // cyclicSparkAmount and falls to zero. With a 0.25 s spark the window is 0.05 s,
                // and at t = 0.025 it is 0.5 * 0.05 = 0.025. After that it rises as (1 - remaining
                // fraction) * cyclicSparkAmount.
                if (currentTime < cyclicFadeInTimePerc * currentSparkTime)
                {
                    float pctBrightFadeIn = Mathf.Abs(cyclicFadeInTimePerc * currentSparkTime - currentTime) / (cyclicFadeInTimePerc * currentSparkTime);
                    newBrightness = (pctBrightFadeIn * cyclicSparkAmount) + (Random.value * randomSparkAmount);
                }
                else
                {
                    newBrightness = ((1.0f - pctBrightSpeed) * cyclicSparkAmount) + (Random.value * randomSparkAmount);
                }

                // Scaling by the remaining fraction dims the spark toward zero as it ends; it is
                // skipped when the spark length is not positive.
                if (currentSparkTime > 0)
                {
                    newBrightness *= pctBrightSpeed;
                }
                
                SetLightingColor(newBrightness);

                // Each frame of a spark has a resparkChance (1% by default) to restart with a new
                // length instead of running to its end.
                if (Random.value < resparkChance)
                {
                    sparking = true;
                    currentTime = 0;
                    currentSparkTime = sparkTime + Random.value * sparkTimeVariance;
                }
                else if (currentTime >= currentSparkTime)
                {
                    sparking = false;
                    currentTime = 0;
                    SetBaseColor();
                }
            }
            else
            {
                SetBaseColor();

                // The rest threshold is re-rolled every frame, so a rest lasts at least
                // nonSparkTime and ends on the first frame its time passes that frame's random
                // threshold.
                if (currentTime >= nonSparkTime + Random.value * nonSparkTimeVariance)
                {
                    sparking = true;
                    currentSparkTime = sparkTime + Random.value * sparkTimeVariance;
                    currentTime = 0;
                }
            }
        }
        else
        {
            // The sine swings between ±cyclicSparkAmount, so the value can go negative, moving the
            // color the other way from colorBase.
            float newBrightness = Mathf.Sin(Time.time) * cyclicSparkAmount + (Random.value * randomSparkAmount);
            SetLightingColor(newBrightness);
        }
    }

	/// <summary>
	/// Restores the untinted base color with its alpha forced to 1.
	/// </summary>
	private void SetBaseColor() {
		renderer.material.SetColor ("_BackgroundAddColor", new Color (colorBase.r, colorBase.g, colorBase.b, 1.0f));
	}

	/// <summary>
	/// addColorPerc scales maxColor per channel; e.g. 0.05 adds 0.05 * 0.6666 ≈ 0.033 to blue on
	/// the default black base in Add mode. Alpha is always 1.
	/// </summary>
	private void SetLightingColor(float addColorPerc) {
		if (maxColorMode == ColorMode.Add) {
			renderer.material.SetColor ("_BackgroundAddColor", new Color (colorBase.r + (maxColor.r * addColorPerc), colorBase.g + (maxColor.g * addColorPerc), colorBase.b + (maxColor.b * addColorPerc), 1.0f));
		}
		else if (maxColorMode == ColorMode.Subtract) {
			renderer.material.SetColor ("_BackgroundAddColor", new Color (colorBase.r - (maxColor.r * addColorPerc), colorBase.g - (maxColor.g * addColorPerc), colorBase.b - (maxColor.b * addColorPerc), 1.0f));
		}		
	}
}
