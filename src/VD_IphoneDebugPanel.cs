using UnityEngine;

/// <summary>
/// VD_IphoneDebugPanel.
/// Debug panel for the iPhone builds. The loaders and the HUD debug panel only keep a field of this
/// type; nothing is done with it.
/// </summary>
public class VD_IphoneDebugPanel : MonoBehaviour
{
}
