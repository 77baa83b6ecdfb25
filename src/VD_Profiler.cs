/*
 * Measures wall-clock time spent in named code sections and logs summaries to the console. Callers
 * bracket code with StartSection and EndSection using the same id, which accumulates total time
 * and call count per id, plus a per-frame sum. UpdateProfiler, called once per frame, tracks the
 * largest and smallest deltaTime. On the slowest frame it keeps a snapshot of that frame's
 * per-section sums, then clears the sums. Every numberOfFramesBetweenPrints frames it logs each
 * section's share of elapsed time and of the slowest frame, optionally resetting the counters.
 * Initialize must run before any section call because it creates the dictionaries.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class VD_Profiler : VD_Manager {
    /// <summary>
    /// Set in Awake, so the most recently woken profiler is the one returned.
    /// </summary>
    public static VD_Profiler Instance = null;
	
    public bool activateProfiler = true;
    /// <summary>
    /// Used as a modulus in UpdateProfiler, so it must be nonzero; an int modulus by zero throws.
    /// </summary>
    public int numberOfFramesBetweenPrints = 1000;
    public bool resetTimeEachPrint = false;
	
    public bool profileMaxDeltaTime = true;
	public bool discardMinimals = false;
    /// <summary>
    /// Compared on the 0–100 percentage scale with a strict greater-than, so 0.5 hides sections at
    /// or below half a percent.
    /// </summary>
    public float minPercToPrint = 0.5f;
	public bool showDeltaTimeEachFrame = false;

    /// <summary>
    /// Set by PrintStatus so the update right after a print does not record a new maximum.
    /// </summary>
    bool printedResultsFrame = false;

    float maxDeltaTime;
    float minDeltaTime;
    int frameCount = 0;
    /// <summary>
    /// Running sum of each section's time since the last UpdateProfiler.
    /// </summary>
    Dictionary<string, float> lastFramesMaxDeltaTime;
    /// <summary>
    /// Copy of the per-frame sums taken on the frame with the largest deltaTime.
    /// </summary>
    Dictionary<string, float> profiledAtMaxDeltaTime;
    Dictionary<string, float> profiledTotalTime;
    Dictionary<string, float> profiledTimeEnd;
    Dictionary<string, float> profiledTimeStart;
    Dictionary<string, int> profiledNumberCalls; 
    float elapsedTimeAtLastReset;
	
	void Awake() {
        Instance = this;
	}
	
    public override void Initialize() {
        base.Initialize();
        frameCount = 0;
        elapsedTimeAtLastReset = Time.realtimeSinceStartup;
        profiledTotalTime = new Dictionary<string, float>();
        profiledTimeEnd = new Dictionary<string, float>();
        profiledTimeStart = new Dictionary<string, float>();
        profiledAtMaxDeltaTime = new Dictionary<string, float>();
        lastFramesMaxDeltaTime = new Dictionary<string, float>();
        profiledNumberCalls = new Dictionary<string, int>();
        // Sets the flag directly, overriding the base clear, so UpdateProfiler works without a
        // StartUpdating call.
        canStartUpdating = true;
        printedResultsFrame = false;

        ResetAllCounters();
    }
    public void StartSection(string id) {
        if (activateProfiler) {
            // A second start for the same id before its end replaces the earlier start time.
            profiledTimeStart[id] = Time.realtimeSinceStartup;
        }
    }
	
    /// <summary>
    /// The id must have been started at least once, or reading its start time throws
    /// KeyNotFoundException. The duration is end minus the latest start.
    /// </summary>
    public void EndSection(string id) {
        if (activateProfiler) {
            profiledTimeEnd[id] = Time.realtimeSinceStartup;
            if (profiledTotalTime.ContainsKey(id)) {
                profiledTotalTime[id] += profiledTimeEnd[id] - profiledTimeStart[id];
                profiledNumberCalls[id]++;
            } else {
                profiledTotalTime[id] = profiledTimeEnd[id] - profiledTimeStart[id];
                profiledNumberCalls[id] = 1;
            }
            if (profileMaxDeltaTime) {
                float previous;
                // TryGetValue leaves previous at 0 for an unseen id. For example, two calls of 2
                // ms and 3 ms in one frame sum to 5 ms.
                lastFramesMaxDeltaTime.TryGetValue(id, out previous);
                lastFramesMaxDeltaTime[id] = previous + (profiledTimeEnd[id] - profiledTimeStart[id]);
            }
        }
    }
	
    public void UpdateProfiler() {
        if (!canStartUpdating)
            return;
        if (activateProfiler) {
			if (showDeltaTimeEachFrame)
			{
				Debug.Log("deltaTime: "+Time.deltaTime);
			}
            if (profileMaxDeltaTime) {
                // A slower frame than any seen since the last reset replaces the snapshot with
                // this frame's section sums.
                if (maxDeltaTime < Time.deltaTime && !printedResultsFrame) {
                    profiledAtMaxDeltaTime.Clear();
                    foreach (KeyValuePair<string, float> pair in lastFramesMaxDeltaTime) {
                        profiledAtMaxDeltaTime[pair.Key] = pair.Value;
                    }
                    maxDeltaTime = Time.deltaTime;
					if (showDeltaTimeEachFrame)
					{
						Debug.Log("NEW maxDeltaTime: "+maxDeltaTime);
					}
                }
                printedResultsFrame = false;
                if ( minDeltaTime > Time.deltaTime && !printedResultsFrame) {
                    minDeltaTime = Time.deltaTime;
                } 
                // Zeroes the per-frame sum of every id ever started, ready for the next frame.
                foreach (KeyValuePair<string, float> pair in profiledTimeStart) {
                    lastFramesMaxDeltaTime[pair.Key] = 0.0f;
                }
            }
            frameCount++;
			
            // With the default 1000, output appears at frames 1000, 2000 and so on.
            if (frameCount % numberOfFramesBetweenPrints == 0) {
                PrintStatus();
                if (resetTimeEachPrint) {
                    ResetAllCounters();
                }
            }
        }
    }

    /// <summary>
    /// Zeroes totals and counts only for ids present in profiledTimeStart; those ids stay listed
    /// with zero values. The minimum is seeded at 100 s so any real frame time lowers it.
    /// </summary>
    void ResetAllCounters() {
        elapsedTimeAtLastReset = Time.realtimeSinceStartup;
        foreach (KeyValuePair<string, float> pair in profiledTimeStart) {
            profiledTotalTime[pair.Key] = 0.0f;
            profiledNumberCalls[pair.Key] = 0;
        }
        maxDeltaTime = 0.0f;
        minDeltaTime = 100.0f;
    }
    void PrintStatus() {
        printedResultsFrame = true;
        Debug.Log("---Profiler---framecount: " + frameCount + " elapsedTime: " +
             (Time.realtimeSinceStartup - elapsedTimeAtLastReset) + " --------------------------------------------------");
        foreach (KeyValuePair<string, float> pair in profiledTotalTime) {
            // Share of wall time since the last reset; 0.5 s out of 10 s prints 5.
            float percentageTime = pair.Value / (Time.realtimeSinceStartup - elapsedTimeAtLastReset) * 100.0f;
			if (!discardMinimals)
            	Debug.Log("       " + pair.Key + " - " + percentageTime + " pc  elapsedTime " + 
                      pair.Value + " calls: " + profiledNumberCalls[pair.Key]);
			else 
			{
				if (percentageTime>minPercToPrint)
            		Debug.Log("       " + pair.Key + " - " + percentageTime + " pc  elapsedTime " + 
                      		pair.Value + " calls: " + profiledNumberCalls[pair.Key]);
			}
        }
		Debug.Log("...");
        if (profileMaxDeltaTime) {
            Debug.Log("       " + "***MAXDELTATIME " + maxDeltaTime + " MAXDELTATIME***");
            foreach (KeyValuePair<string, float> pair in profiledAtMaxDeltaTime) {
                // Share of the slowest frame. With maxDeltaTime still 0 this float division yields
                // infinity or NaN instead of throwing.
                float percentageTime = pair.Value / maxDeltaTime * 100.0f;
				if (!discardMinimals)
                	Debug.Log("       " + pair.Key + " - " + percentageTime + " pc  elapsedTime " + pair.Value);
				else if (percentageTime>minPercToPrint)
                	Debug.Log("       " + pair.Key + " - " + percentageTime + " pc  elapsedTime " + pair.Value);
            }
            Debug.Log("       " + "***MAXDELTATIME " + maxDeltaTime + " MAXDELTATIME***");
            Debug.Log("       " + "***MIN " + minDeltaTime + " MIN***");
        }
		// GetTotalMemory(true) forces a collection before measuring, and the byte count is divided
		// by 1024² to give megabytes.
		Debug.Log("Total allocated memory : "+GC.GetTotalMemory(true) / (1024*1024.0f) +" Mb");
      }
}
