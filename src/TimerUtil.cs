/*
 * Times labelled spans of real time using one static dictionary of start times shared by all
 * callers. Start sets or resets a key, Check reads the elapsed time and keeps the key, and End
 * reads it and then drops the key. Unknown keys give 0.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class TimerUtil {

	static Dictionary<string, float> timers = new Dictionary<string, float>();

	public static void Start(string timedID) {
		if (timers.ContainsKey(timedID)) {
			timers[timedID] = Time.realtimeSinceStartup;
		} else {
			timers.Add(timedID, Time.realtimeSinceStartup);
		}
	}

    /// <summary>
    /// startTime is on the realtimeSinceStartup clock, so passing realtimeSinceStartup minus 2
    /// makes Check return about 2 at once.
    /// </summary>
    public static void Start(string timedID, float startTime)
    {
        if (timers.ContainsKey(timedID))
        {
            timers[timedID] = startTime;
        }
        else
        {
            timers.Add(timedID, startTime);
        }
    }

    public static float Check(string timedID) {
		if (timers.ContainsKey(timedID)) {
			return Time.realtimeSinceStartup - timers[timedID];
		}

		return 0f;
	}

	public static float End(string timedID) {
		if (timers.ContainsKey(timedID)) {
			float elapsed = Time.realtimeSinceStartup - timers[timedID];
			// After removal, a second End or Check for this key returns 0.
			timers.Remove(timedID);
			return elapsed;
		}

		return 0f;
	}

}
