using UnityEngine;

/// <summary>
/// VD_Screen.
/// One camera screen of a level. It sits on a scene object placed at the center of the screen; the
/// level is the row of these objects, which VD_ScreenManager finds and numbers from left to right.
/// A screen is one basic game size (VD_ConfigurationManager.GetBasicGameSize) high and relativeWidth
/// times that width wide.
/// When the view is wider than the basic game size (wide displays without black borders), the camera
/// is centered on the screen (None), or shows the screen's left edge at the view's left edge
/// (StartScreen: the extra view is on the right), or its right edge at the view's right edge
/// (EndScreen: the extra view is on the left).
/// </summary>
public class VD_Screen : MonoBehaviour
{
#region Properties
	// Width of this screen in basic game widths.
	public float relativeWidth = 1.0f;
	// Where the camera sits when the view is wider than a basic game width.
	public ScreenCenterDisplacement centerDisplacement = ScreenCenterDisplacement.None;

	// Position of the screen in the level, from left to right, starting at 0.
	[System.NonSerialized]
	public int id = -1;
	// The screen itself, in world coordinates.
	[System.NonSerialized]
	public VD_Quad quad;
	// The screen plus the extra view that the camera shows around it.
	[System.NonSerialized]
	public VD_Quad quadWithAddedSides;

	private Vector3 cameraCenter;
#endregion

#region Initializers
	/// <summary>
	/// Called by VD_ScreenManager for every screen of a newly loaded level.
	/// </summary>
	public void Initialize(int screenId, float screenWidth, float screenHeight)
	{
		id = screenId;
		quad = new VD_Quad(transform.position, relativeWidth * screenWidth, screenHeight);
		quadWithAddedSides = new VD_Quad();
		UpdateScreen();
	}

	/// <summary>
	/// Recomputes the camera center and the quad with added sides for the current game size.
	/// </summary>
	public void UpdateScreen()
	{
		cameraCenter = CalculateCamPos();

		Vector2 gameSize = VD_ConfigurationManager.GetInstance().GetGameSize();
		float left = Mathf.Min(quad.leftBound, cameraCenter.x - gameSize.x * 0.5f);
		float right = Mathf.Max(quad.rightBound, cameraCenter.x + gameSize.x * 0.5f);
		float bottom = Mathf.Min(quad.bottomBound, cameraCenter.y - gameSize.y * 0.5f);
		float top = Mathf.Max(quad.topBound, cameraCenter.y + gameSize.y * 0.5f);
		quadWithAddedSides.SetQuadParameters(new Vector3((left + right) * 0.5f, (bottom + top) * 0.5f, quad.center.z), right - left, top - bottom);
	}
#endregion

#region Getters
	/// <summary>
	/// Camera position for this screen with the current game size (z is the screen's own).
	/// </summary>
	public Vector3 CalculateCamPos()
	{
		Vector3 camPos = quad.center;
		float halfGameWidth = VD_ConfigurationManager.GetInstance().GetGameSize().x * 0.5f;

		switch (centerDisplacement)
		{
			case ScreenCenterDisplacement.StartScreen:
				camPos.x = quad.leftBound + halfGameWidth;
				break;
			case ScreenCenterDisplacement.EndScreen:
				camPos.x = quad.rightBound - halfGameWidth;
				break;
		}
		return camPos;
	}

	/// <summary>
	/// Camera position for this screen as computed at the last initialization or resolution change.
	/// </summary>
	public Vector3 GetCameraCenter()
	{
		return cameraCenter;
	}
#endregion
}
