/*
 * Fades a tutorial overlay in and out by writing alpha into its material's _Color. FadeIn waits
 * activationDelay seconds in Activated, raises alpha at fadeSpeed per second, holds in Idle for
 * idleTime seconds, then fades out to Disactivated at alpha 0. ForceFadeIn jumps straight to Idle
 * at full alpha, and FadeOut starts from the current alpha. currentIdleTime is shared by Activated
 * and Idle and is zeroed on entering either.
 */
using UnityEngine;

public class VD_LogicTutorialCrawlaggar : VD_Logic
{
    public float fadeSpeed = 1.0f;
    public float idleTime = 4.0f;
    public float activationDelay = 3.0f;

    private float currentAlpha;
    private float currentIdleTime;

    public override void Initialize()
    {
        base.Initialize();
    }

    public void FadeOut()
    {
        ChangeState(LogicState.FadeOut);
    }

    public void FadeIn()
    {
        ChangeState(LogicState.Activated);
    }

    public void ForceFadeIn()
    {
        ChangeState(LogicState.Idle);
    }

    public void SetAlpha(float alpha)
    {
        renderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, alpha));
    }

    //METODOS DEL LOGIC
    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            case LogicState.FadeIn:
                // Alpha starts from whatever is left, 0 after Disactivated, so with fadeSpeed 1 it
                // reaches full in just over one second.
                currentAlpha += Time.deltaTime * fadeSpeed;
                SetAlpha(currentAlpha);

                // Overshoot is clamped to 1 and written again before Idle, so the material never
                // keeps a value above 1.
                if (currentAlpha > 1.0f)
                {
                    currentAlpha = 1.0f;
                    SetAlpha(currentAlpha);
                    return LogicState.Idle;
                }
                break;
            case LogicState.FadeOut:
                currentAlpha -= Time.deltaTime * fadeSpeed;
                SetAlpha(currentAlpha);

                if (currentAlpha < 0.0f)
                {
                    currentAlpha = 0.0f;
                    SetAlpha(currentAlpha);
                    return LogicState.Disactivated;
                }
                break;

            case LogicState.Idle:
                currentIdleTime += Time.deltaTime;
                // With the defaults the overlay stays fully visible for 4 s after fading in, then
                // fades out.
                if (currentIdleTime > idleTime)
                {
                    return LogicState.FadeOut;
                }
                break;

            case LogicState.Activated:
                currentIdleTime += Time.deltaTime;
                if (currentIdleTime > activationDelay)
                {
                    return LogicState.FadeIn;
                }
                break;

            case LogicState.Disactivated:
                break;
            default:
                break;
        }
        return currentState;
    }

    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.FadeIn:
                break;

            case LogicState.FadeOut:
                break;

            case LogicState.Activated:
                currentIdleTime = 0.0f;
                break;

            case LogicState.Idle:
                currentAlpha = 1.0f;
                currentIdleTime = 0.0f;
                SetAlpha(currentAlpha);

                break;
            case LogicState.Disactivated:
                currentAlpha = 0.0f;
                SetAlpha(currentAlpha);
                break;
            default:
                break;
        }

        base.ChangeState(newState);
    }
}
