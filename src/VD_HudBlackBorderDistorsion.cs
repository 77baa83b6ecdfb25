/*
 * Drives a distortion shader on a black border in normal camera mode and hides the renderer in any
 * other mode. Each frame it works out how far the border band reaches, using the fraction of the
 * full width taken by borders. That reach depends on where the current and previous screens sit
 * (start, middle or end) and, during a camera transition, on its progress. The result is written
 * to the material as minScreenPos, maxScreenPos and their difference. With isReverse the band uses
 * the previous screen's weight and grows up from 0; otherwise it uses the current screen's weight
 * and hangs down from 1.
 */
using UnityEngine;

public class VD_HudBlackBorderDistorsion : VD_HudBlackBorder
{
    public bool isReverse = false;

    // ------------------------------
    // REFERENCES
    // ------------------------------

    VD_GameCamera gameCamera;
    VD_ScreenManager screenManager;

    // ------------------------------
    // PUBLIC PROPERTIES
    // ------------------------------

    public float transitionStart = 0;
    /// <summary>
    /// transitionStart and transitionEnd are fractions of the band between which the effect spans;
    /// 0 and 1 cover all of it.
    /// </summary>
    public float transitionEnd = 1.0f;

    // ------------------------------
    // INITIALIZATION
    // ------------------------------

    public override void Initialize()
    {
        base.Initialize();

        gameCamera = VD_GameCamera.Instance;
        screenManager = VD_ScreenManager.Instance;
    }

    // ------------------------------
    // CALLED EVERY FRAME
    // ------------------------------

    public override void ApplyHudElementEffects()
    {
		base.ApplyHudElementEffects();
		
        if (gameCamera.GetCameraMode() == CameraMode.CameraNormal)
        {
            renderer.enabled = true;

            // Configuration
            VD_ConfigurationManager configurationManager = VD_ConfigurationManager.GetInstance();
            // Share of the full width taken by the borders: 1200 wide with borders and 1000
            // without gives 200 / 1200, about 0.167.
            float lConfigPerc = (configurationManager.GetGamePlusBordersSize().x - configurationManager.GetBasicGameSize().x) / configurationManager.GetGamePlusBordersSize().x;

            // A weight of 1 applies the full border band and 0 none of it. In every handled case
            // the current and last weights add up to 1.
            float lCurrentPercDisplacement = 1;
            float lLastPercDisplacement = 1;

            float lTransitionPerc = gameCamera.GetTransitionPerc();

            // During a transition the weights blend the steady values of the two screens. At a
            // percentage of 0 they match the current screen's steady values, and at 1 the previous
            // screen's. Example: an end screen after a middle one at 0.4 gives current 0.5 * 0.4 =
            // 0.2 and last 0.5 + 0.5 * 0.6 = 0.8.
            if (gameCamera.IsTransitioning())
            {
                switch (screenManager.GetCurrentScreenCenterDisplacement())
                {
                    case ScreenCenterDisplacement.EndScreen:
                        switch (screenManager.GetLastScreenCenterDisplacement())
                        {
                            case ScreenCenterDisplacement.EndScreen:
                                lCurrentPercDisplacement = 0;
                                lLastPercDisplacement    = 1;
                                break;

                            case ScreenCenterDisplacement.None:
                                lCurrentPercDisplacement = (0.5f) * (lTransitionPerc);
                                lLastPercDisplacement    = (0.5f) + (0.5f) * (1f - lTransitionPerc);
                                break;

                            case ScreenCenterDisplacement.StartScreen:
                                lCurrentPercDisplacement = (lTransitionPerc);
                                lLastPercDisplacement    = (1.0f) - (lTransitionPerc);
                                break;
                        }
                        break;

                    case ScreenCenterDisplacement.None:
                        switch (screenManager.GetLastScreenCenterDisplacement())
                        {
                            case ScreenCenterDisplacement.EndScreen:
                                lCurrentPercDisplacement = (0.5f) * (1.0f - lTransitionPerc);
                                lLastPercDisplacement = (0.5f) + (0.5f) * (lTransitionPerc);
                                break;

                            case ScreenCenterDisplacement.None:
                                lCurrentPercDisplacement = 0.5f;
                                lLastPercDisplacement = 0.5f;
                                break;

                            case ScreenCenterDisplacement.StartScreen:
                                lCurrentPercDisplacement = (0.5f) + (0.5f) * (lTransitionPerc);
                                lLastPercDisplacement = (0.5f) * (1f - lTransitionPerc);
                                break;
                        }
                        break;

                    case ScreenCenterDisplacement.StartScreen:
                        switch (screenManager.GetLastScreenCenterDisplacement())
                        {
                            case ScreenCenterDisplacement.EndScreen:
                                lCurrentPercDisplacement = (1.0f) - (lTransitionPerc);
                                lLastPercDisplacement    = (lTransitionPerc);
                                break;

                            case ScreenCenterDisplacement.None:
                                lCurrentPercDisplacement = (0.5f) + (0.5f) * (1.0f - lTransitionPerc);
                                lLastPercDisplacement    = (0.5f) * (lTransitionPerc);
                                break;

                            case ScreenCenterDisplacement.StartScreen:
                                lCurrentPercDisplacement = 1;
                                lLastPercDisplacement    = 0;
                                break;
                        }
                        break;
                }
            }
            else
            {
                // Outside a transition only the current screen counts: end 0/1, middle 0.5/0.5,
                // start 1/0.
                switch (screenManager.GetCurrentScreenCenterDisplacement())
                {
                    case ScreenCenterDisplacement.EndScreen:
                        lCurrentPercDisplacement = 0;
                        lLastPercDisplacement    = 1;
                        break;

                    case ScreenCenterDisplacement.None:
                        lCurrentPercDisplacement = 0.5f;
                        lLastPercDisplacement    = 0.5f;
                        break;

                    case ScreenCenterDisplacement.StartScreen:
                        lCurrentPercDisplacement = 1;
                        lLastPercDisplacement    = 0;
                        break;
                }
            }

            float lMinScreenPos;
            float lMaxScreenPos;

            if (isReverse)
            {
                // Example: border share 0.2, weight 1, start 0 and end 1 give min 0.2 * 0 = 0 and
                // max 0.2 * 1 = 0.2.
                float lPerc = lConfigPerc * lLastPercDisplacement;

                lMinScreenPos = lPerc * (1f - transitionEnd);
                lMaxScreenPos = lPerc * (1f - transitionStart);
            }
            else
            {
                // Example: border share 0.2, weight 0.5, start 0 and end 1 give min 1 - 0.1 = 0.9
                // and max 1.
                lMinScreenPos = 1 - lConfigPerc * lCurrentPercDisplacement * (1 - transitionStart);
                lMaxScreenPos = 1 - lConfigPerc * lCurrentPercDisplacement * (1 - transitionEnd);
            }
            
            renderer.material.SetFloat("minScreenPos", lMinScreenPos);
            renderer.material.SetFloat("maxScreenPos", lMaxScreenPos);
            // The band width is computed here so the shader receives it ready-made.
            renderer.material.SetFloat("difference", lMaxScreenPos - lMinScreenPos);
        }
        else
        {
            renderer.enabled = false;
        }
    }
}
