/*
 * Holds login credentials and subscription state for one user, starting as user "guest" in the
 * authenticating state. The two-string constructor stores username and password URL-escaped and
 * the GetOriginal methods unescape them, so code reading the fields directly sees escaped text.
 */
using System;
using UnityEngine;
using LitJson;

[Serializable]
public class GalvodexLoginInfo {
	public JsonData		loginJSON;
	public string username = "guest";
	public string password;
	public SubscriptionType subscriptionType = SubscriptionType.authenticating;
	public SubscriptionMethod subscriptionMethod;
	public string loginToken;

	public DateTime subscriptionExpirationDate;
	public string subscriptionExpirationDateText = "";
	public bool isLicenseAccepted;

	public virtual string GetOriginalUsername()
	{
		return WWW.UnEscapeURL (username);
	}

	public virtual string GetOriginalPassword()
	{
		return WWW.UnEscapeURL (password);
	}


	public GalvodexLoginInfo() {
		username = "guest";
		subscriptionType = SubscriptionType.authenticating;
	}

	public GalvodexLoginInfo(string u, string p) {
		// For example "a@b" is stored as "a%40b", and GetOriginalUsername returns "a@b".
		username = WWW.EscapeURL(u);
		password = WWW.EscapeURL(p);
		subscriptionType = SubscriptionType.authenticating;
	}

	/// <summary>
	/// loginJSON is shared with the source, and subscriptionMethod is not copied, so it keeps the
	/// enum's default value.
	/// </summary>
	public GalvodexLoginInfo(GalvodexLoginInfo m) {
		loginJSON = m.loginJSON;
		username = m.username;
		password = m.password;
		subscriptionType = m.subscriptionType;
		loginToken = m.loginToken;

		isLicenseAccepted = m.isLicenseAccepted;
		subscriptionExpirationDate = m.subscriptionExpirationDate;
		subscriptionExpirationDateText = m.subscriptionExpirationDateText;
	}

	/// <summary>
	/// Leaves loginJSON, license acceptance and the expiration date unchanged.
	/// </summary>
	public virtual void Clear() {
		username = "guest";
		password = "";
		subscriptionType = SubscriptionType.authenticating;
		subscriptionMethod = SubscriptionMethod.none;
		subscriptionExpirationDateText = "";
        loginToken = "";
	}

	public virtual bool IsAuthenticating() {
		if (subscriptionType == SubscriptionType.authenticating)
			return true;
		else
			return false;
	}

	public virtual bool IsFreeUser() {
		if (subscriptionType == SubscriptionType.freeUser)
			return true;
		else
			return false;
	}

	public virtual bool IsPremiumUser() {
		if (subscriptionType == SubscriptionType.premiumUser)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Matches are exact and case-sensitive; both yearly spellings give yearly, and any other
	/// string, including null, gives none.
	/// </summary>
	public virtual SubscriptionMethod DeterminateSubscriptionMethod(string method) {
		SubscriptionMethod sM = SubscriptionMethod.none;
		if (method == "yearly_license" || method == "yearly_licece") {
			sM = SubscriptionMethod.yearly;
		}
		else if (method == "monthly_subscription") {
			sM = SubscriptionMethod.monthly;
		}
		return sM;
	}


}
