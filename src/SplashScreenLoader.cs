/*
 * Shows a loading HUD while the "Menu" scene loads asynchronously. Start finds the ball and stars
 * objects and hides their renderers. The first Update requests the load and reveals them, and from
 * then on each frame spins the ball.
 */
using UnityEngine;

public class SplashScreenLoader : MonoBehaviour
{
	private bool hasStartedLoading;
	private VD_HudLoadingBall hudBall;
	private PackedSprite hudStars;
	
	void Start ()
	{
		hudBall = GameObject.Find("HudLoadingBall").GetComponent<VD_HudLoadingBall>();
		hudStars = GameObject.Find("HudLoadingStars").GetComponent<PackedSprite>();
		Screen.showCursor = false;
		hasStartedLoading = false;
		hudStars.renderer.enabled = false;
		hudBall.renderer.enabled = false;
	}
	
	void Update ()
	{		
		// hasStartedLoading flips to true on the first frame and stays true, so the load is
		// requested only once.
		if (!hasStartedLoading) {
			hasStartedLoading = true;
			Application.LoadLevelAsync("Menu");
			hudStars.PlayAnim("Idle");	
			hudStars.renderer.enabled = true;
			hudBall.renderer.enabled = true;
		}
		
		if (hasStartedLoading) {
			hudBall.UpdateJustRotation();
		}
	}
}
