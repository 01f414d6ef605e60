using UnityEngine;

/// <summary>
/// One account's saved settings in the app, kept by ValdatroPrefs and written out through
/// DataManager. favorites and played are space separated lists of ids.
/// </summary>
[System.Serializable]
public class UserData {
	public string username = "";
	public string password = "";
	public bool stayLoggedIn = true;
	public string serverId = "";
	public string language = "";
	public bool isSaveEnergy = false;
	/// <summary>
	/// 501 stands for the default cache size.
	/// </summary>
	public int cacheSize = 501;
	public string favorites = "";
	public string played = "";
	public RateStatus rateStatus = RateStatus.askToRate;

	public UserData() {
	}

	public UserData(string _username, string _password, bool _stayLoggedIn, string _serverId, string _language) {
		username = _username;
		password = _password;
		stayLoggedIn = _stayLoggedIn;
		serverId = _serverId;
		language = _language;
	}

	/// <summary>
	/// The name lowercased, so records are matched whatever casing the user typed.
	/// </summary>
	public virtual string GetUsername() {
		return (username ?? "").ToLower();
	}

	/// <summary>
	/// A record that belongs to no one (no username).
	/// </summary>
	public virtual bool IsNull() {
		return string.IsNullOrEmpty(username);
	}
}
