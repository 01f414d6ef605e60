using UnityEngine;

/// <summary>
/// Opens bundles that the e-book app shares with the player through an iOS app group: an
/// iosappgroup:// url names a path in the group's shared folder, given as a file:// url. The
/// shared folder is the player's persistent data folder here.
/// </summary>
[System.Serializable]
public class TelriLiaIosGroupManager : MonoBehaviour
{
	public const string PROTOCOL_IOS_APP_GROUP = "iosappgroup://";

	[HideInInspector]
	public string additionalProperties;

	public virtual string GetGroupContainerPath()
	{
		return Application.persistentDataPath;
	}

	public virtual string GetURL(string url)
	{
		return url.Replace(PROTOCOL_IOS_APP_GROUP, "file://" + GetGroupContainerPath().TrimEnd('/') + "/");
	}
}
