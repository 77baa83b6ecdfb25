/*
 * Shows one achievement icon at a time on the HUD. SetAchievement swaps in the icon mesh at full
 * opacity, or queues the achievement if an icon is already visible. LateUpdate holds the icon for
 * timeUntilDisappear seconds, then lowers the material alpha to zero, hides the renderer and shows
 * the next queued achievement. Awake sets the static Instance as the shared popup, and Initialize
 * must run before SetAchievement because it fetches the mesh filter, material and queue.
 * SetPosition pins the popup to a corner of the game area around the HUD camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_HudAchievementUnlocked : VD_HudElementTextured
{
    #region singleton
    /// <summary>
    /// Set to the last instance that ran Awake; callers reach the popup through this.
    /// </summary>
    public static VD_HudAchievementUnlocked Instance;
    #endregion


    #region icons

    public Mesh unlocked_CHAPTER_1_NORMAL;
    public Mesh unlocked_CHAPTER_2_NORMAL;
    public Mesh unlocked_CHAPTER_3_NORMAL;
    public Mesh unlocked_CHAPTER_4_NORMAL;
    public Mesh unlocked_CHAPTER_5_NORMAL;
    public Mesh unlocked_CHAPTER_1_VOID;
    public Mesh unlocked_CHAPTER_2_VOID;
    public Mesh unlocked_CHAPTER_3_VOID;
    public Mesh unlocked_CHAPTER_4_VOID;
    public Mesh unlocked_CHAPTER_5_VOID;
    public Mesh unlocked_BEAT_STORY;
    public Mesh unlocked_BEAT_VOID;
    public Mesh unlocked_EASTER_EGG;
    public Mesh unlocked_SECRET_LANGUAGE;
    public Mesh unlocked_MASTER_OF_COLORS; 
    public Mesh unlocked_VOID_IS_HARD;
    public Mesh unlocked_SNAIL_SLAYER;
    public Mesh unlocked_DEATH_BRINGER;
    public Mesh unlocked_REBOUND_KING;
    public Mesh unlocked_AGAINST_THE_CURRENT;
    public Mesh unlocked_CAROM_SHOT;
    public Mesh unlocked_FEED_ME_SEYMOUR;
    public Mesh unlocked_YOU_ARE_BORN;
    public Mesh unlocked_PACIFIST;

    #endregion

    #region behaviour

    /// <summary>
    /// Seconds an icon stays fully opaque before fading starts.
    /// </summary>
    public float timeUntilDisappear = 2.0f;
    /// <summary>
    /// Alpha lost per second while fading; at 0.5 a fade from 1 takes 2 seconds, so with defaults
    /// an icon lasts about 4 seconds.
    /// </summary>
    public float diasappearSpeed = 0.5f;
    private float elapsedTimeSinceAdded = 0.0f;
    private float alpha;

    private MeshFilter mesh;
    private Material mat;
    /// <summary>
    /// First-in, first-out queue of achievements waiting for the current icon to finish.
    /// </summary>
    private List<Achievements> achievmenetAfter;

    #endregion

    private void Awake() 
    {
        Instance = this;
    }

    public override void Initialize()
    {
        base.Initialize();

        mesh = this.GetComponent<MeshFilter>();
        // renderer.material gives this renderer its own material instance, so alpha changes touch
        // only the popup.
        mat = this.renderer.material;
        renderer.enabled = false;
        achievmenetAfter = new List<Achievements>();
    }

    public void SetAchievement(Achievements achievement) 
    {
        // A disabled renderer means no icon is showing, so this one is displayed at once;
        // otherwise it waits in the queue.
        if (!renderer.enabled)
        {
            mesh.sharedMesh = GetAchievementIcon(achievement);
            this.elapsedTimeSinceAdded = 0.0f;
            this.alpha = 1.0f;
            SetAlpha(alpha);
            renderer.enabled = true;
        }
        else 
        {
            achievmenetAfter.Add(achievement);
        }
    }   

    /// <summary>
    /// Writes alpha into the material's _Color and keeps its RGB.
    /// </summary>
    private void SetAlpha(float alpha) 
    {
        Color col = mat.GetColor("_Color");
        col.a = alpha;
        mat.SetColor("_Color", col);
    }

    /// <summary>
    /// Empty, so a reset leaves the current icon and the queue as they are.
    /// </summary>
    public override void Reset()
    {}

    protected override void SetPosition()
    {
        //Add some offset if its placed on the top.
        Vector3 newPosition = transform.position;

        // Starts from the HUD camera position, so Center alignment leaves the popup straight in
        // front of it.
        newPosition = hudManager.GetHudCamera().transform.position;


        switch (alignment)
        {
            case HudAlignment.TopLeft:
                {
                    // Half the game-plus-borders size reaches the edge, half the mesh size pulls
                    // it back inside, and the offset insets it further. E.g. width 20, mesh 4 and
                    // offsetX 1 give x += 2 - 10 + 1 = -7.
                    newPosition.x += meshDimensions.x * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x + positionOffsetX;
                    newPosition.y += -meshDimensions.y * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y - positionOffsetY;
                }
                break;
            case HudAlignment.TopRight:
                {
                    newPosition.x += -meshDimensions.x * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x - positionOffsetX;
                    newPosition.y += -meshDimensions.y * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y - positionOffsetY;
                }
                break;
            case HudAlignment.BottomLeft:
                {
                    newPosition.x += meshDimensions.x * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x + positionOffsetX;
                    newPosition.y += meshDimensions.y * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y + positionOffsetY;
                }
                break;
            case HudAlignment.BottomRight:
                {
                    newPosition.x += -meshDimensions.x * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x - positionOffsetX;
                    newPosition.y += meshDimensions.y * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y + positionOffsetY;
                }
                break;
            case HudAlignment.Center:
                {
                }
                break;

            default:
                {
                }
                break;
        }

        // Update the Z position of the Element to appear on the same plane always.
        newPosition.z = hudManager.hudZposition + zOrder;
        newPosition += relativeElementPosition;
        newPosition = AddAttachToScreenOffset(newPosition);
        transform.position = newPosition;
    }

    /// <summary>
    /// Starts hidden and transparent with the timer at the threshold, so the fade branch stays idle
    /// until an icon is set.
    /// </summary>
    public override void OnAddedToHudManager() 
    {
        base.OnAddedToHudManager();
        renderer.enabled = false;;
        alpha = 0.0f;
        elapsedTimeSinceAdded = timeUntilDisappear;
        SetAlpha(alpha);
    }

    public override void LateUpdate()
    {
        base.LateUpdate();
        
        if (isAddedToHudManager) 
        {
            bool dispose = false;
            // Fades only after the hold time. Frames longer than 0.1 seconds are skipped, so a
            // single hitch cannot drop alpha in one jump.
            if (alpha > 0.0f && elapsedTimeSinceAdded >= timeUntilDisappear && Time.deltaTime < 0.1f)
            {
                alpha -= Time.deltaTime * diasappearSpeed;
                // Overshoot below zero is clamped, and that frame hides the icon and marks it
                // done.
                if (alpha < 0.0f)
                {
                    alpha = 0.0f;
                    renderer.enabled = false;
                    dispose = true;
                }
                SetAlpha(alpha);
                if (dispose) 
                {
                    if (achievmenetAfter.Count > 0) 
                    {
                        // The renderer is disabled at this point, so SetAchievement shows the head
                        // of the queue instead of queuing it again, and RemoveAt(0) then drops
                        // that same entry.
                        SetAchievement(achievmenetAfter[0]);
                        achievmenetAfter.RemoveAt(0);
                    }
                }
            }
            elapsedTimeSinceAdded += Time.deltaTime;
            // Clamped so the counter never grows past the threshold, which is all the fade test
            // needs.
            if (elapsedTimeSinceAdded > timeUntilDisappear) 
            {
                elapsedTimeSinceAdded = timeUntilDisappear;
            }
        }
    }

    /// <summary>
    /// Maps each achievement to its assigned mesh field; any value not listed gives null.
    /// </summary>
    private Mesh GetAchievementIcon(Achievements achievement) 
    {
        switch (achievement) 
        {
            case Achievements.CHAPTER_1_NORMAL:
                {
                    return unlocked_CHAPTER_1_NORMAL;
                }
            case Achievements.CHAPTER_2_NORMAL:
                {
                    return unlocked_CHAPTER_2_NORMAL;
                }
            case Achievements.CHAPTER_3_NORMAL:
                {
                    return unlocked_CHAPTER_3_NORMAL;
                }
            case Achievements.CHAPTER_4_NORMAL:
                {
                    return unlocked_CHAPTER_4_NORMAL;
                }
            case Achievements.CHAPTER_5_NORMAL:
                {
                    return unlocked_CHAPTER_5_NORMAL;
                }
            case Achievements.CHAPTER_1_VOID:
                {
                    return unlocked_CHAPTER_1_VOID;
                }
            case Achievements.CHAPTER_2_VOID:
                {
                    return unlocked_CHAPTER_2_VOID;
                }
            case Achievements.CHAPTER_3_VOID:
                {
                    return unlocked_CHAPTER_3_VOID;
                }
            case Achievements.CHAPTER_4_VOID:
                {
                    return unlocked_CHAPTER_4_VOID;
                }
            case Achievements.CHAPTER_5_VOID:
                {
                    return unlocked_CHAPTER_5_VOID;
                }
            case Achievements.BEAT_STORY:
                {
                    return unlocked_BEAT_STORY;
                }
            case Achievements.BEAT_VOID:
                {
                    return unlocked_BEAT_VOID;
                }
            case Achievements.EASTER_EGG:
                {
                    return unlocked_EASTER_EGG;
                }
            case Achievements.SECRET_LANGUAGE:
                {
                    return unlocked_SECRET_LANGUAGE;
                }
            case Achievements.MASTER_OF_COLORS: {
                    return unlocked_MASTER_OF_COLORS;
                }
            case Achievements.VOID_IS_HARD:
                {
                    return unlocked_VOID_IS_HARD;
                }
            case Achievements.SNAIL_SLAYER:
                {
                    return unlocked_SNAIL_SLAYER;
                }
            case Achievements.DEATH_BRINGER:
                {
                    return unlocked_DEATH_BRINGER;
                }
            case Achievements.REBOUND_KING:
                {
                    return unlocked_REBOUND_KING;
                }
            case Achievements.AGAINST_THE_CURRENT:
                {
                    return unlocked_AGAINST_THE_CURRENT;
                }
            case Achievements.CAROM_SHOT:
                {
                    return unlocked_CAROM_SHOT;
                }
            case Achievements.FEED_ME_SEYMOUR:
                {
                    return unlocked_FEED_ME_SEYMOUR;
                }
            case Achievements.YOU_ARE_BORN:
                {
                    return unlocked_YOU_ARE_BORN;
                }
            case Achievements.PACIFIST:
                {
                    return unlocked_PACIFIST;
                }
            default:
                {
                    return null;
                }
        }
    }
}
