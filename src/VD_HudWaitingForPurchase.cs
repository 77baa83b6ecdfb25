using UnityEngine;

/// <summary>
/// This script will correspond to the waiting for purchase indicator
/// </summary>
public class VD_HudWaitingForPurchase : VD_HudElementTextured {


}
