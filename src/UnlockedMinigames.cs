/// <summary>
/// None is 0, so each HasUnlockedMinigameN member has the value N.
/// </summary>
public enum UnlockedMinigames
{
    None,
    HasUnlockedMinigame1,
    HasUnlockedMinigame2,
    HasUnlockedMinigame3,
    HasUnlockedMinigame4,
    HasUnlockedMinigame5
}
