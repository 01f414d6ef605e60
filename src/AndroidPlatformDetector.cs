using UnityEngine;

/// <summary>
/// Tells the platforms that the Android build runs on apart: a Chromebook runs Android apps under
/// Chrome OS, and its device model names it.
/// </summary>
public static class AndroidPlatformDetector
{
	public static bool IsChromeOS()
	{
		return Application.platform == RuntimePlatform.Android && SystemInfo.deviceModel.ToLower().Contains("chromebook");
	}
}
