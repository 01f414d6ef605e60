using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The files of a project downloaded for offline use.
/// </summary>
[Serializable]
public class OfflineBundle
{
	public List<OfflineFileInfo> files = new List<OfflineFileInfo>();
}
