using UnityEngine;

[RequireComponent (typeof (Camera))]
[RequireComponent (typeof (GUILayer))]
/// <summary>
/// This component syncs the hud camera with the game camera (sets the size and the projection).
/// </summary>
public class VD_HudCamera : MonoBehaviour
{
	private VD_GameCamera gameCamera;
    private Camera c;
	
	public void Initialize()
	{
		gameCamera = VD_GameCamera.Instance;
		c = GetComponent<Camera>();
		c.orthographic = gameCamera.camera.orthographic;
		c.orthographicSize = gameCamera.camera.orthographicSize;
	}
}
