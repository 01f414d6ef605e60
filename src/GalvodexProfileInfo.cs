/*
 * Holds profile details and login flags; the constructor marks the user logged in and staying
 * logged in.
 */
using System;
using UnityEngine;

[Serializable]
public class GalvodexProfileInfo {
	public string username;
	public string fullname;
	public string email;
	public string country;
	public Texture2D avatar;
	public bool isStayLoggedIn = true;
	public bool isLoggedIn;
	public bool isTheOneLeft;

	public bool isLicenseAccepted;

	public int limitRemaining;
	public string limitResetDate = "";

	public GalvodexProfileInfo(string u, string f, string e, string c) {
		username = u;
		fullname = f;
		email = e;
		country = c;
		isStayLoggedIn = true;
		isLoggedIn = true;
	}

	/// <summary>
	/// Blanks the text fields and both flags but leaves avatar, isTheOneLeft, license and limit
	/// fields unchanged.
	/// </summary>
	public virtual void Clear() {
		username = "";
		fullname = "";
		email = "";
		country = "";
		isStayLoggedIn = false;
		isLoggedIn = false;
	}
}
