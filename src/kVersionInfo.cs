using System;

/// <summary>
/// Class to handle version info which can be serialized by the service.
/// </summary>
[Serializable]
public class kVersionInfo : kAsset {
	/// <summary>
	/// Raw version text as the service serializes it; it is not parsed here.
	/// </summary>
	public string text = "";
}
