/*
 * Resets the login form and the search field, and holds the Inspector-wired references for the
 * login, register, profile and sandwich-menu widgets. Start caches the GalvoDexFreeViewManager and
 * GalvoDexAppController found on the same GameObject; no other method here reads them.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GalvoDexAndroidClear : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	GalvoDexFreeViewManager manager;
	GalvoDexAppController appController;

	// login && register panel
    public InputField loginUsername;
	public InputField loginPassword;
	public GameObject errorPanel;
	public Text errorPanelText;
	public Image loginEye;

	public InputField registerUsername;
	public InputField registerEmail;
	public InputField registerPassword;
	public InputField registerPasswordConfirm;
	public InputField registerCountry;
	public GameObject registerErrorPanel;
	public Text registerErrorText;
	public Image registerPasswordEye;
	public Image registerPasswordConfirmEye;

	// search panel
	public InputField searchField;

	//profile panel
	public Text profileData;
	public Text profileName;
	public Text profileUsername;
	public Text profileEmail;
	public Text profileCountry;
	public Text profilePremiumStatus;
	public Text profilePremiumDate;
	public GameObject profilePremiumButton;

	//sandwich menu
	public Text sandwichLogin;
	public GameObject sandwichRegister;
	public GameObject sandwichPremium;

	/// <summary>
	/// Zero-length array handed out by GetDate, so callers get an empty array rather than null.
	/// </summary>
	string[] dateRet = new string[0];

    
	public virtual void Start () {
		manager = gameObject.GetComponent<GalvoDexFreeViewManager>();
		appController = gameObject.GetComponent<GalvoDexAppController>();
	}
	
	public virtual void Update () {}

	/// <summary>
	/// If the password was switched to plain text, it is masked again and the eye icon goes back to
	/// grey (183,183,183, the same as app.grey) before the fields are wiped. The error text is
	/// cleared and its panel hidden.
	/// </summary>
	public virtual void ClearLogin() {
		if (loginPassword.inputType == InputField.InputType.Standard) {
				loginEye.color = new Color (183f / 255f, 183f / 255f, 183f / 255f, 1f);
				loginPassword.inputType = InputField.InputType.Password;
		}
        loginUsername.text= "";
		loginPassword.text = "";
		errorPanelText.text = "";
		errorPanel.SetActive(false);
	}

	public virtual void ClearRegister() {
		return;
	}

	public virtual void ClearSearch() {
		searchField.text = "";
	}

	public virtual string[] GetDate() {
		return dateRet;
	}
}
