/*
 * Button that fades in and out through its own alpha, starting fully transparent and hidden after
 * Reset. Show makes it visible and fades it in at currentApparitionSpeed. That speed switches to
 * apparitionSpeedWhenPressed on press-down and to disapparitionSpeed on release. Hide starts a
 * fade-out at disapparitionSpeed that ends by disabling the element. startAnimation is true only
 * on frames where a press is released while the button is not hiding.
 */
using UnityEngine;

public class VD_HudButtonCheckpoint : VD_HudButton
{
    // ------------------------------
    // PUBLIC PARAMETERS
    // ------------------------------

    public float apparitionSpeed = 1f;
    public float apparitionSpeedWhenPressed = 5f;
    public float disapparitionSpeed = 5f;
    public bool startAnimation = false;

    // ------------------------------
    // PROTECTED PARAMETERS
    // ------------------------------

    private Color currentAlpha;
    protected float currentApparitionSpeed = 0f;
    private bool isHiding = false;

    public override void Initialize()
    {
        base.Initialize();
        currentAlpha = new Color(1, 1, 1, 0);
    }

    public override void Reset()
    {
        base.Reset();

        currentApparitionSpeed = apparitionSpeed;

		ForceHide();
        startAnimation = false;
		Disable();
    }

    // ------------------------------
    // CALLED EVERY FRAME
    // ------------------------------

	public override void ApplyHudElementEffects()
	{
        startAnimation = isElementPressUpAndFingerReleased() && isHiding == false;

        // A hiding button never shows the touched mesh.
        if (isElementActivated() && isHiding == false)
        {
            SetTouched(true);
        }
        else
        {
            SetTouched(false);
        }

		if (isElementPressDown())
        {
            currentApparitionSpeed = apparitionSpeedWhenPressed;
		}
        else if (isElementPressUp())
        {
            currentApparitionSpeed = disapparitionSpeed;
        }
    }

	// ------------------------------
	// METHODS
	// ------------------------------

	public override void Show()
	{
		Enable();
		isHiding = false;
		hidden = false;
		renderer.enabled = true;
	}

	public override void Hide()
	{
		isHiding = true;
	}

	public override void ForceHide()
	{
		hidden = true;
		renderer.enabled = false;
		currentAlpha.a = 0;
		renderer.materials[0].SetColor("_Color", currentAlpha);
	}

    // ------------------------------
    // UPDATING FADE
    // ------------------------------

    public override void LateUpdate()
    {
		if (!hidden)
		{
			if (isHiding)
			{
				if (currentAlpha.a != 0)
				{
					currentAlpha.a -= disapparitionSpeed * Time.deltaTime;
                    
					// Going below zero clamps to 0 and disables the element; the zero check
					// further down then hides the renderer.
					if (currentAlpha.a < 0)
					{
						currentAlpha.a = 0;
						
						Disable();
					}
					
					renderer.materials[0].SetColor("_Color", currentAlpha);
				}
			}
			else
			{
				if (currentAlpha.a != 1)
				{
					currentAlpha.a += currentApparitionSpeed * Time.deltaTime;
                    
					if (currentAlpha.a > 1)
					{
						currentAlpha.a = 1;
					}
					renderer.materials[0].SetColor("_Color", currentAlpha);
				}
			}
		}

		// This check runs after the fade, so a frame that lands on 0 also hides the renderer.
		if (currentAlpha.a == 0)
		{
			hidden = true;
			renderer.enabled = false;
		}

        base.LateUpdate();
    }

    // ------------------------------
    // FADING CONTROL METHODS
    // ------------------------------

    public bool IsOpaque()
    {
        // True only once the fade-in has clamped alpha to exactly 1 and the button is not hidden.
        return (hidden == false && currentAlpha.a == 1);
    }
}
