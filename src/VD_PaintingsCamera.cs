using UnityEngine;

[RequireComponent (typeof (Camera))]
/// <summary>
/// This component syncs the background camera with the game camera (sets the aspect, size and the projection).
/// </summary>
public class VD_PaintingsCamera : MonoBehaviour
{
    public static VD_PaintingsCamera Instance;
	private VD_GameCamera gameCamera;
    private Camera paintingsCamera;

    private void Awake()
    {
        VD_PaintingsCamera.Instance = this;
    }

    public void Initialize()
	{
		gameCamera = VD_GameCamera.Instance;
		paintingsCamera = GetComponent<Camera>();
        UpdateResolution();
	}

    public void UpdateResolution()
    {
        if (gameCamera == null)
        {
            gameCamera = VD_GameCamera.Instance;
            paintingsCamera = GetComponent<Camera>();
        }

        paintingsCamera.aspect = gameCamera.camera.aspect;
        paintingsCamera.orthographic = gameCamera.camera.orthographic;
        paintingsCamera.orthographicSize = gameCamera.camera.orthographicSize;
    }
}
