using System;
using UnityEngine;

/// <summary>
/// One downloaded file of an offline bundle: its path relative to the server root and its bytes.
/// </summary>
[Serializable]
public class OfflineFileInfo
{
	public string path;
	public byte[] data;

	public OfflineFileInfo(string _path, byte[] _data)
	{
		path = _path;
		data = _data;
	}
}
