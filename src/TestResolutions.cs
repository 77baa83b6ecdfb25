/*
 * Debug overlay that saves the starting screen size as native. Two buttons step a scale factor
 * between 0.1 and 1.0, and a third applies the scaled size as a fullscreen resolution, then resets
 * the FPS counter on a VD_HudBetaDebug in the scene.
 */
using UnityEngine;

public class TestResolutions : MonoBehaviour 
{
	/// <summary>
	/// Set only in Start, so each later SetResolution scales from the starting size and does not
	/// build on the last one.
	/// </summary>
	private Vector2 mNative;
	private float mCurrentNativeMultiplier;

	void Start()
	{
		mNative = new Vector2(Screen.width, Screen.height);

		mCurrentNativeMultiplier = 1.0f;
	}

	void OnGUI () 
	{
		GUIStyle gS = new GUIStyle(GUI.skin.button);
		// Font size scales with screen width against a 1920 reference: at 1280 wide, 24 *
		// 1280/1920 = 16.
		gS.fontSize = Mathf.RoundToInt(24.0f * ((float)Screen.width / 1920.0f));

		GUIStyle gS1 = new GUIStyle(GUI.skin.button);
		gS1.fontSize = Mathf.RoundToInt(16.0f * ((float)Screen.width / 1920.0f));
		
		if( GUI.Button(new Rect((Screen.width * 0.525f), (Screen.height * 0.05f), (Screen.width * 0.075f), (Screen.height * 0.075f)), "-", gS ) ) 	
		{
			mCurrentNativeMultiplier -= 0.1f;
			if(mCurrentNativeMultiplier < 0.1f)
			{
				mCurrentNativeMultiplier = 0.1f;
			}
		}
			

		if( GUI.Button(new Rect((Screen.width * 0.725f), (Screen.height * 0.05f), (Screen.width * 0.075f), (Screen.height * 0.075f)), "+", gS ) ) 	
		{
			mCurrentNativeMultiplier += 0.1f;
			if(mCurrentNativeMultiplier >= 1.0f)
			{
				mCurrentNativeMultiplier = 1.0f;
			}
		}
		
		// From 1.0, one press of "-" gives 0.9, so a 1920x1080 native shows 1728x972. The int
		// casts in SetResolution drop any fraction.
		if( GUI.Button(new Rect((Screen.width * 0.600f), (Screen.height * 0.025f), (Screen.width * 0.100f), (Screen.height * 0.100f)), "Set to : " + (mNative.x * mCurrentNativeMultiplier) + "x" + (mNative.y * mCurrentNativeMultiplier), gS ) ) 	
		{
			Screen.SetResolution( (int)(mNative.x * mCurrentNativeMultiplier) , (int)(mNative.y * mCurrentNativeMultiplier), true );
			
			FindObjectOfType <VD_HudBetaDebug>().ResetCounterFPS();
		}
		if( GUI.Button(new Rect((Screen.width * 0.300f), (Screen.height * 0.025f), (Screen.width * 0.100f), (Screen.height * 0.100f)), "Set to : NATIVE", gS ) ) 	
		{
			Screen.SetResolution( (int)mNative.x , (int)mNative.y, true );
			mCurrentNativeMultiplier = 1.0f;
			
			FindObjectOfType <VD_HudBetaDebug>().ResetCounterFPS();
		}
	}
}
