/*
 * Full-screen textured HUD overlay: Initialize computes the mesh, tints the material white at
 * alphaValue and sizes the hit quad to the screen, while SetScale stretches it to screen size.
 */
using UnityEngine;

public class VD_HudPaintings : VD_HudElementTextured {

	private VD_ScreenManager screenManager;
	
	public float alphaValue;
	
	public override void Initialize(){
		meshDimensions = CalculateMeshDimensions();	
		screenManager = VD_ScreenManager.Instance;
		
		
		base.Initialize();
		renderer.material.SetColor("_Color", new Color(1,1,1,alphaValue));
		quad = new VD_Quad(new Vector3(screenManager.screenWidthFactorInPixels/2, screenManager.screenHeightFactorInPixels/2,
		0),screenManager.screenWidthFactorInPixels,screenManager.screenHeightFactorInPixels);
	}
	
	protected override void SetScale ()
	{
		transform.localScale = new Vector3(screenManager.screenWidthFactorInPixels,screenManager.screenHeightFactorInPixels,1);		
	}
}
