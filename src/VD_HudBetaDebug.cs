/*
 * Shows a debug text with the level name, screen number, resolution, sampled and averaged frame
 * rate, average frame time and allocated memory. Update derives per-frame values from
 * Time.deltaTime and keeps running means that restart when the current screen number changes or
 * ResetCounterFPS is called. It then rebuilds the text every frame through UpdateTextDebug.
 */
using UnityEngine;

public class VD_HudBetaDebug : VD_HudText
{
	
	public static VD_HudBetaDebug Instance;
	
	// ------------------------------
	// REFERENCES
	// ------------------------------

	VD_GameWorldManager gameWorldManager;

	// ------------------------------
	// PROTECTED PROPERTIES
	// ------------------------------
	
	float mTimerFPS;
	float mFrames;

	float mFramesAvg;
	float mMsAvg;
	long  mCounter;

	int mLastScreenNumber;

	// ------------------------------
	// INITIALIZATION
	// ------------------------------	
	
	new void Awake()//not void Initialize() because this object is not inmediatly initialized after instantiating it
	{
		Instance = this;
	}
	
	public override void Initialize()
    {
		if (!isInitialized)
		{
			base.Initialize();
			
	        gameWorldManager = VD_GameWorldManager.Instance;
		}
    }
	
	public override void Reset()
    {
        base.Reset();
		
		mTimerFPS = 2.0f;
		mFrames   = 0.0f;

		mFramesAvg = 0;
		mMsAvg     = 0;
		mCounter   = 0;

		SetText(string.Empty);

		// -1 makes the first Update treat the screen as changed and restart the averages.
		mLastScreenNumber = -1;
	}

    public override void Update()
    {
        if (!isInitialized)
        {
            return;
        }

        base.Update();
		
		float lDeltaTime = Time.deltaTime;
		int lCurrentScreenNumber = gameWorldManager.GetCurrentScreenNumber();
		if (lCurrentScreenNumber != mLastScreenNumber)
		{
			mCounter   = 0;
			mFramesAvg = 0;
		}

		// Rounded frame rate from this frame alone; a delta of 0.02 s gives 50.
		int lFPS = Mathf.RoundToInt(1 / lDeltaTime);

		mCounter++;
		// Incremental mean. With an average of 50 after 4 frames and a new value of 60, the fifth
		// frame gives 50 + (60 - 50) / 5 = 52.
		mFramesAvg = mFramesAvg + ((float)(lFPS - mFramesAvg) / (float)mCounter);
		mMsAvg     = mMsAvg + (((float)(lDeltaTime * 1000.0f) - mMsAvg) / (float)mCounter);

		mTimerFPS += lDeltaTime;
		// The shown FPS value is resampled at most every 0.1 seconds. Reset starts the timer at 2,
		// so the first frame samples at once.
		if (mTimerFPS >= 0.1f)
		{
			mTimerFPS = 0.0f;
			mFrames = lFPS;
		}

		UpdateTextDebug();

		mLastScreenNumber = lCurrentScreenNumber;
    }

	public void ResetCounterFPS()
	{
		mCounter   = 0;
		mFramesAvg = 0;
	}

	private void UpdateTextDebug()
	{
		if (isAddedToHudManager && gameWorldManager != null)
		{
			SetText(	Application.loadedLevelName + " - Screen " + gameWorldManager.GetCurrentScreenNumber() +
						" - (" + Screen.width + "x" + Screen.height + ")" +
						"\nFPS: " + mFrames.ToString("00.0") +
						" - Avg: " + mFramesAvg.ToString("00.0") +
						" - Avg ms  : " + mMsAvg.ToString("000.000") +
						" - RAM: " + (Profiler.GetTotalAllocatedMemory()/1024.0F/1024.0F).ToString("00.00") + " mb");
		}
	}
}
