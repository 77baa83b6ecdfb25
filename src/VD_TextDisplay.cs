/*
 * Shows a localized text in the world whose alpha fades in and out under a state machine, and
 * plays the text's voice once the fade-in passes a threshold. The state machine is driven by three
 * child triggers or by code. Initialize looks up the managers and children. Each frame,
 * UpdateState decides whether to fade in, fade out slowly, fade out fast or stay locked, and
 * ChangeState starts voice fade-outs on the way out. SetText loads, wraps and restyles the string,
 * and UpdateEffects is the only place currentA reaches the material, which subclasses override.
 * SaveState and Reset keep a voice heard before the last checkpoint from replaying after a reset.
 */
using UnityEngine;

public class VD_TextDisplay : VD_Logic {

    /// <summary>
    /// Alpha lost per second in the slow fade-out; at 0.2 a fully shown text takes 5 seconds to
    /// vanish.
    /// </summary>
    public float hideSpeed = 0.2f;

    /// <summary>
    /// Alpha gained per second while shown; at 0.5 the text goes from 0 to 1 in 2 seconds.
    /// </summary>
    public float showSpeed = 0.5f;

    /// <summary>
    /// At 1.0 a fully shown text vanishes in one second.
    /// </summary>
    public float fastFadeOutSpeed = 1.0f; // Just for BornInsideScreen false case

    public FontColor color;

    /// <summary>
    /// PutReturn counts this many characters on a line before it breaks at the next space.
    /// </summary>
    public int charsUntilReturn = 20;

    public string textID;

    /// <summary>
    /// Alpha the fade-in must pass before the voice starts; with showSpeed 0.5 and 0.4 here, that
    /// is 0.8 seconds after a fade from zero.
    /// </summary>
    public float playSoundAlphaThreshold = 0.4f;

    protected VD_Text text;

    protected string textToWrite;

    /// <summary>
    /// Current opacity, kept in 0..1 by the fade methods and written to the material only through
    /// UpdateEffects.
    /// </summary>
    protected float currentA;

    protected VD_TextManager textManager;

    protected VD_AudioManager audioManager;

    protected VD_ScreenManager screenManager;

    protected VD_GameCamera gameCamera;

    protected TextMesh textMesh;

    protected VD_LogicBornTrigger enableTrigger;

    protected VD_LogicBornTrigger disableTrigger;

    protected VD_LogicBornTrigger showTextTrigger;

    /// <summary>
    /// Material color for the chosen FontColor; UpdateEffects overwrites only its alpha.
    /// </summary>
    protected Color col;

    /// <summary>
    /// Set by ActivateTextEnabler, read only when activateByCode is true, and cleared on Reset.
    /// </summary>
    protected bool activateByCodeEnabler;

    /// <summary>
    /// Set by DisactivateTextEnabler; while true, Idle, Activated and FastFadeOut drop to
    /// CannotBeActivated. Cleared on Reset.
    /// </summary>
    protected bool disactivateByCodeEnabler;

    /// <summary>
    /// When true, the enable trigger is ignored and Idle waits for ActivateTextEnabler instead.
    /// </summary>
    public bool activateByCode;

    /// <summary>
    /// True once the voice has been started; blocks another playback until Reset restores the
    /// checkpoint value.
    /// </summary>
    private bool hasPlayedVoice;

    /// <summary>
    /// Guards against starting the voice twice during one showing; cleared whenever the text starts
    /// fading out.
    /// </summary>
    private bool hasStartedPlayingVoice;

    /// <summary>
    /// Snapshot of hasPlayedVoice taken at SaveState and restored on Reset.
    /// </summary>
    private bool hasVoiceBeenPlayedBeforeCheckpoint;

    protected Material fontMaterialInstance;

    public override void Initialize()
    {
        // The managers are found by type, so each must exist in the scene when Initialize runs.
        textManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
        audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
        screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
        gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;

        // The children must be named exactly Text, EnableTrigger, DisableTrigger and
        // ShowTextTrigger; if one is missing, FindChild gives null and the GetComponent call
        // throws.
        textMesh = transform.FindChild("Text").GetComponent(typeof(TextMesh)) as TextMesh;
        enableTrigger = transform.FindChild("EnableTrigger").GetComponent<VD_LogicBornTrigger>();
        disableTrigger = transform.FindChild("DisableTrigger").GetComponent<VD_LogicBornTrigger>();
        showTextTrigger = transform.FindChild("ShowTextTrigger").GetComponent<VD_LogicBornTrigger>();

        // Only positions below -9 are moved; texts at -9 or above keep their z.
        if (textMesh.transform.position.z < -9)
        {
            // Store in z -9 to ensure we always see it.
            textMesh.transform.position = new Vector3(textMesh.transform.position.x, textMesh.transform.position.y, -9);
        }

        // Applies the selected language's font, size and color before any text is set.
        ChangeToCurrentLanguageFont();
        hasPlayedVoice = false;
        hasVoiceBeenPlayedBeforeCheckpoint = false;

        base.Initialize();
    }

    public override void SaveState()
    {
        // Records whether the voice was heard, so a Reset back to this checkpoint does not play it
        // again.
        hasVoiceBeenPlayedBeforeCheckpoint = hasPlayedVoice;
    }

    public override void Reset()
    {
        // A voice first heard after the last SaveState will play again, while one heard before it
        // will not.
        hasPlayedVoice = hasVoiceBeenPlayedBeforeCheckpoint;
        hasStartedPlayingVoice = false;
        base.Reset();
        activateByCodeEnabler = false;
        disactivateByCodeEnabler = false;
        // Reloads the string, since the language may have changed, and reapplies the current
        // alpha.
        SetText();
        // Stops any voice left over from before the reset.
        StopTextVoice();
    }

    public void ActivateTextEnabler()
    {
        activateByCodeEnabler = true;
    }

    public void DisactivateTextEnabler()
    {
        disactivateByCodeEnabler = true;
    }

    public override void Unpause()
    {
        base.Unpause();
        SetText(); // When we unpause we might want to set another language...
    }

    /// <summary>
    /// Returns the next state. In Idle, Activated and FastFadeOut the disable checks come first, so
    /// they win over the show trigger; in Disactivated the Born-on-screen test is made before them.
    /// </summary>
    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            case LogicState.Idle:
                if (disableTrigger.IsActivated() || disactivateByCodeEnabler)
                {
                    return LogicState.CannotBeActivated;
                }
                else
                {
                    if (!activateByCode)
                    {
                        // An enable trigger whose object is inactive counts as already passed, so
                        // the text becomes ready at once.
                        if (!enableTrigger.gameObject.active || enableTrigger.IsActivated())
                        {
                            return LogicState.Disactivated;
                        }
                    }
                    // With activateByCode, the only way out of Idle besides disabling is
                    // ActivateTextEnabler, and it leads straight to Activated rather than
                    // Disactivated.
                    if (activateByCode && activateByCodeEnabler)
                    {
                        return LogicState.Activated;
                    }
                }
                break;
            case LogicState.CannotBeActivated:
                // Locked state: the text fades to zero, fast if Born's screen is off camera, and
                // UpdateState returns no other state from here.
                if (currentA > 0)
                {
                    if (!BornInsideScreen())
                    {
                        OnUpdateFastFadeOut();
                    }
                    else
                    {
                        OnUpdateDisactivated();
                    }
                }
                break;
            case LogicState.Activated:
                if (disableTrigger.IsActivated() || disactivateByCodeEnabler)
                {
                    return LogicState.CannotBeActivated;
                }
                else
                {
                    // The alpha keeps rising only while the show trigger is active; once it is
                    // not, a fade-out starts.
                    if (showTextTrigger.IsActivated())
                    {
                        OnUpdateActivated();
                    }
                    else
                    {
                        if (!BornInsideScreen())
                        {
                            return LogicState.FastFadeOut;
                        }
                        else
                        {
                            return LogicState.Disactivated;
                        }
                    }
                }
                break;
            case LogicState.Disactivated:
                // We always disactivate fading out fast if Born is not inside the screen
                if (!BornInsideScreen())
                {
                    return LogicState.FastFadeOut;
                }
                else
                {
                    if (disableTrigger.IsActivated() || disactivateByCodeEnabler)
                    {
                        return LogicState.CannotBeActivated;
                    }
                    else
                    {
                        if (showTextTrigger.IsActivated())
                        {
                            return LogicState.Activated;
                        }
                        else
                        {
                            OnUpdateDisactivated();
                        }
                    }
                }
                break;
            case LogicState.FastFadeOut:
                if (disableTrigger.IsActivated() || disactivateByCodeEnabler)
                {
                    return LogicState.CannotBeActivated;
                }
                else
                {
                    if (showTextTrigger.IsActivated())
                    {
                        return LogicState.Activated;
                    }
                    else
                    {
                        OnUpdateFastFadeOut();
                    }
                }
                break;
            default:
                Debug.Log("ERROR " + name + " State not recognized!");
                break;
        }

        return currentState;
    }

    protected bool BornInsideScreen()
    {
        // True in CameraVoid mode, or when the camera position lies inside the quad of the screen
        // that contains Born's position; false selects the fast fade.
        return (gameCamera.GetCameraMode() == CameraMode.CameraVoid || screenManager.CalculateScreenByPosition(gameWorldManager.GetBornPosition(), true).quad.IsPointInsideQuad(gameCamera.transform.position));
    }

    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Idle:
                // Entering Idle snaps the alpha to zero with no fade.
                Hide();
                break;
            case LogicState.CannotBeActivated:
                break;
            case LogicState.Activated:
                break;
            case LogicState.Disactivated:
                // Clearing this lets the voice start again on the next showing if it has not yet
                // been marked as played.
                hasStartedPlayingVoice = false;
                FadeOutTextVoice();
                break;
            case LogicState.FastFadeOut:
                hasStartedPlayingVoice = false;
                FadeOutTextVoice();
                break;
            default:
                Debug.Log("ERROR " + name + " State not recognized!");
                break;
        }

        base.ChangeState(newState);
    }

    private void PlayTextVoice()
    {
        // Does nothing when the text was not found or has no voice; the stop and fade-out helpers
        // below behave the same way.
        if (text != null)
        {
            VD_AudioComponent voice = text.GetVoice();
            if (voice != null)
            {
                audioManager.PlayVoice(voice.clipName, voice.gameObject);
            }
        }
    }

    private void StopTextVoice()
    {
        if (text != null)
        {
            VD_AudioComponent voice = text.GetVoice();
            if (voice != null)
            {
                audioManager.StopVoice(voice.clipName, voice.gameObject, true);
            }
        }
    }

    private void FadeOutTextVoice()
    {
        if (text != null)
        {
            VD_AudioComponent voice = text.GetVoice();
            if (voice != null)
            {
                audioManager.FadeOutWhenAnotherVoiceIsPlayed(voice.clipName, voice.gameObject);
            }
        }
    }

    public virtual string SetText()
    {
        text = textManager.GetText(Application.loadedLevelName, textID); // First we try with the default language
        if (text != null)
        {
            textToWrite = text.GetText();
        }
        else
        {
            // A missing entry shows the literal ERROR and leaves text null, so no voice is played.
            textToWrite = "ERROR";
        }
        // Line breaks are added before the mesh is filled, so the wrapped string is what gets
        // drawn and returned.
        PutReturn();
        ChangeToCurrentLanguageFont();

        // HACK!! We put a HACK! before the text to ensure that letters are well aligned between chars from Font and TextMeshFont
        textMesh.text = "HACK!" + textToWrite;
        textMesh.text = textToWrite;
        // ChangeToCurrentLanguageFont reset the material color, so the current alpha is applied
        // again.
        UpdateEffects();

        return textToWrite;
    }

    protected virtual void UpdateFontMaterial()
    {
        // Uses the font's own material; VD_TextDisplayWithEffects replaces this with a custom
        // material.
        if (fontMaterialInstance != null)
        {
            Destroy(fontMaterialInstance);
        }
        textMesh.renderer.material = textMesh.font.material;
        fontMaterialInstance = textMesh.renderer.material;
    }

    protected virtual void ChangeToCurrentLanguageFont()
    {
        textMesh.font = textManager.GetSelectedLanguageFont();
        UpdateFontMaterial();
        textMesh.characterSize = textManager.GetSelectedLanguageSizeFactor();
        switch (color)
        {
            case FontColor.Black:
                // The alpha set here is replaced by currentA in UpdateEffects.
                textMesh.renderer.material.color = new Color(0.2f, 0.2f, 0.2f, 0);
                break;
            case FontColor.White:
                textMesh.renderer.material.color = Color.white;
                break;
            case FontColor.Green:
                textMesh.renderer.material.color = Color.green;
                break;
            case FontColor.Red:
                textMesh.renderer.material.color = Color.red;
                break;
            case FontColor.Blue:
                textMesh.renderer.material.color = Color.blue;
                break;
            default:
                textMesh.renderer.material.color = Color.white;
                break;
        }
        col = textMesh.renderer.material.color;
    }

    /// <summary>
    /// Walks the string counting characters since the last break; once the count reaches
    /// charsUntilReturn, it inserts a newline after the next space and restarts the count. With a
    /// limit of 3, "aaaa bb" gets its break right after the space at index 4, because no break is
    /// made inside a word. Text without spaces is never broken.
    /// </summary>
    private void PutReturn()
    {
        int actualChar = 0;
        int i = 0;
        while (i < textToWrite.Length)
        {
            if (actualChar >= charsUntilReturn)
            {
                if (textToWrite[i].Equals(' '))
                {
                    textToWrite = textToWrite.Insert(i + 1, "\n");
                    i++;
                    actualChar = 0;
                }
                else
                {
                    actualChar = textToWrite[i] == '\n' ? 0 : actualChar + 1;
                    i++;
                }
            }
            else
            {
                actualChar = textToWrite[i] == '\n' ? 0 : actualChar + 1;
                i++;
            }
        }
    }

    protected virtual void UpdateEffects()
    {
        // The single place where currentA reaches the shader's _Color; every fade step ends by
        // calling this.
        col.a = currentA;
        textMesh.renderer.material.SetColor("_Color", col);
    }

    public void Hide()
    {
        currentA = 0;
        UpdateEffects();
    }

    public void OnUpdateFastFadeOut()
    {
        // Clamped at zero, so CannotBeActivated can test currentA > 0 to know whether a fade is
        // still running.
        currentA -= Time.deltaTime * fastFadeOutSpeed;
        if (currentA < 0)
        {
            currentA = 0;
        }
        UpdateEffects();
    }

    public void OnUpdateDisactivated()
    {
        currentA -= Time.deltaTime * hideSpeed;
        if (currentA < 0)
        {
            currentA = 0;
        }
        UpdateEffects();
    }

    public void OnUpdateActivated()
    {
        // The alpha is clamped to 1 only after the threshold tests below, within the same frame
        // step.
        currentA += Time.deltaTime * showSpeed;
        // This test runs before the one below, so the audio manager is warned in the same frame
        // the voice starts.
        if (!hasPlayedVoice && currentA > playSoundAlphaThreshold)
        {
            audioManager.AboutToPlayAVoice(); // This way we fade out the music if it's necessary;
        }
        if (currentA > playSoundAlphaThreshold && !hasPlayedVoice)
        {
            // Sometimes voices are discarded because the threshold is passed in the same frame more than once, so we cannot blindly stablish it as played
            // We give a warranty that the sound will be played.
            if (!hasStartedPlayingVoice)
            {
                PlayTextVoice();
                hasStartedPlayingVoice = true;
            }
            else
            {
                // In this branch, the voice counts as played once the audio manager reports it
                // playing or queued; otherwise it is requested again on the next frame.
                VD_AudioComponent voice = text != null ? text.GetVoice() : null;
                hasPlayedVoice = voice == null || audioManager.IsVoicePlaying(voice.clipName, voice.gameObject)
                        || audioManager.IsVoiceInQueue(voice.clipName, voice.gameObject);
                hasStartedPlayingVoice = hasPlayedVoice;
            }

        }
        if (currentA > 1)
        {
            currentA = 1;
        }
        UpdateEffects();
    }

    private Color GetTriggerTextColor(Color triggerTextColor, Color baseColor)
    {
        return 0.7f * baseColor + 0.3f * triggerTextColor;
    }
}
