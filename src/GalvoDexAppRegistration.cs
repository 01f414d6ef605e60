/*
 * Drives a mobile sign-up flow: an age gate, a parent panel and a registration form, with a
 * country picker and optional newsletter and profiling opt-ins. Register reads the four input
 * fields and checks them with ValidateRegister. On failure it shows one error and focuses that
 * field; on success it sends the data as a query string to the register API and, if the response
 * holds loginname, logs the user in. Start finds the error texts that every error path shares, so
 * it must run before the other methods, and RegisterWrapper uses registrationInProgress to keep
 * one Register coroutine running at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;

[Serializable]
public class GalvoDexAppRegistration : MonoBehaviour
{
	[HideInInspector] public string additionalProperties;

	public GameObject agePanel;
	public GameObject registrationPanel;
	public GameObject parentPanel;
	public GameObject notificationPanel;
	/// <summary>
	/// Chooses how a failed response is shown: when true, the field errors in the JSON are shown;
	/// when false, a generic failure message with the online hint is shown.
	/// </summary>
	public bool usingGalvoDexAPIResponse = false;

	bool over16;
	bool newsletter = false;
	bool profiling = false;

	/// <summary>
	/// Both texts are looked up in Start; every method that shows or clears errors dereferences
	/// them.
	/// </summary>
	Text errorText = null;
	Text errorOnlineText;
	/// <summary>
	/// One-shot switch for StartsWithBigLetter; DoRegistrationBack, RegistrationFailure and
	/// ClearRegister set it back to true so the next edit is capitalised again.
	/// </summary>
	bool nameToBigLetter = true;
	GUIStyle style;
	/// <summary>
	/// True until the first RegistrationPanelController call, which sets up the country picker
	/// once.
	/// </summary>
	bool getCountrylistFromApi = true;

	// Use this for initialization
	public virtual void Start()
	{
		errorText = m3DStatic.FindObject(gameObject, "register_error").GetComponent<Text>();
		errorOnlineText = m3DStatic.FindObject(gameObject, "register_online").GetComponent<Text>();
		style = m3DStatic.GetDefaultStyle(errorText);

	}

	/// <summary>
	/// Toggles the opt-in flag named by s; any other string is ignored. Register adds
	/// newsletter=true or profiling=true to the request only while the matching flag is set.
	/// </summary>
	public virtual void Checkbox(string s)
	{
		if (s == "newsletter")
		{
			newsletter = !newsletter;

		}
		else if (s == "profiling")
		{
			profiling = !profiling;
		}

	}

	/// <summary>
	/// Closes the login view, shows the age gate and then fills in the country field through the
	/// country component.
	/// </summary>
	public virtual void InitRegister()
	{

		app.login.CloseLogin();
		RegistrationPanelController("AgePanel");
		app.country.SetRegisterPanelCountry();

	}

	public virtual void RegistrationBack()
	{
		DoRegistrationBack();

	}

	/// <summary>
	/// Resets the age answer and the capitalisation switch before going back one step in the panel
	/// history.
	/// </summary>
	public virtual void DoRegistrationBack()
	{

		over16 = false;
		nameToBigLetter = true;

		app.panels.PanelHistory(true);
	}

	public virtual void AgePanelBack()
	{
		app.panels.PanelHistory(true);
	}

	public virtual void ParentPanelBack()
	{
		RegistrationPanelController("AgePanel");
	}

	/// <summary>
	/// The first call sets up the country picker and requests the location with false; later calls
	/// request it with true. A hidden registration panel is moved to x = 10000, off screen, and a
	/// shown one is moved back to x = 0 before it is activated. Any string other than the three
	/// panel names only triggers the location request.
	/// </summary>
	public virtual void RegistrationPanelController(string s)
	{
		if(getCountrylistFromApi)
        {
			getCountrylistFromApi = false;
			gameObject.GetComponent<GalvoDexAppCountry>().SetupCountryPicker();
			StartCoroutine(FindObjectOfType<GalvoDexAppLocationServices>().GetLocation(false));
		}
        else
        {
			StartCoroutine(FindObjectOfType<GalvoDexAppLocationServices>().GetLocation(true));
		}
		


		if (s == "AgePanel")
		{
			agePanel.SetActive(true);
			parentPanel.SetActive(false);
			tempPos = registrationPanel.transform.localPosition;
			tempPos.x = 10000f;
			registrationPanel.transform.localPosition = tempPos;
			registrationPanel.SetActive(false);
		}
		else if (s == "Registration")
		{
			agePanel.SetActive(false);
			parentPanel.SetActive(false);
			tempPos = registrationPanel.transform.localPosition;
			tempPos.x = 0;
			registrationPanel.transform.localPosition = tempPos;
			registrationPanel.SetActive(true);

			// The form's NativeEditBox components are enabled only here, once the form is visible.
			ActivateRegistrationInputFields();

		}
		else if (s == "ParentPanel")
		{
			agePanel.SetActive(false);
			parentPanel.SetActive(true);
			tempPos = registrationPanel.transform.localPosition;
			tempPos.x = 10000f;
			registrationPanel.transform.localPosition = tempPos;
			registrationPanel.SetActive(false);
		}
	}

	public virtual void Over16Button()
	{
		over16 = true;
		RegistrationPanelController("Registration");
	}

	/// <summary>
	/// Android and Chinese Android builds open the account-creation page by POST in the web view,
	/// iOS builds show a warning dialog whose single button goes back, and other player modes do
	/// nothing.
	/// </summary>
	public virtual void Under16()
	{
		if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Android || RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Android_Chinese)
		{
			app.webview.OpenURLWithPost("/User/createAccount");
		}
		else if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Ios)
		{
			DialogBoxButton[] buttons = new DialogBoxButton[0];
			buttons = buttons.Concat(new[] { new DialogBoxButton("sandwich_go_back", "Dialog Back", ButtonValue.negative) }).ToArray();
			GalvoDexAppDialog.CreateDialog("RegistrationUnder16", "warning", "registration_prepanel_under_16", DialogStyle.mozaik, buttons, false);
		}
	}

	/// <summary>
	/// Taps that arrive while a Register coroutine is running are ignored; Register clears the flag
	/// at its end.
	/// </summary>
	public virtual void RegisterWrapper()
    {
		if (!registrationInProgress)
        {
			registrationInProgress = true;
			StartCoroutine(Register());
		}
    }

	/// <summary>
	/// Disables the Button on the online error text so the hint can't be tapped while a request is
	/// pending; RegistrationFailure enables it again.
	/// </summary>
	public virtual IEnumerator Register()
	{
		var errorControlObj = errorOnlineText.GetComponent<Button>();
		errorControlObj.enabled = false;
		if(errorText.transform.gameObject.activeInHierarchy)
        {
			errorText.transform.gameObject.SetActive(false);
			errorOnlineText.transform.gameObject.SetActive(false);
			errorText.transform.parent.gameObject.SetActive(true);
        }
		
		var email = m3DStatic.FindObject(gameObject, "REmail").GetComponent<InputField>().text;
		var password = m3DStatic.FindObject(gameObject, "RPassword").GetComponent<InputField>().text;
		var confirmPassword = m3DStatic.FindObject(gameObject, "RConfirmPassword").GetComponent<InputField>().text;
		var name = m3DStatic.FindObject(gameObject, "RName").GetComponent<InputField>().text;
		// An empty array means every local check passed; otherwise it holds error keys, several of
		// which can be present at once.
		string[] validation = ValidateRegister(email, password, confirmPassword, name);
		string error = "";
		if (validation.Length == 0)
		{
			m3DStatic.FindObject(gameObject, "REmail").GetComponent<InputField>().text = "";
			m3DStatic.FindObject(gameObject, "RPassword").GetComponent<InputField>().text = "";
			m3DStatic.FindObject(gameObject, "RConfirmPassword").GetComponent<InputField>().text = "";
			m3DStatic.FindObject(gameObject, "RName").GetComponent<InputField>().text = "";
			
			m3DStatic.FindObject(gameObject, "REmail").GetComponent<NativeEditBox>().text = "";
			m3DStatic.FindObject(gameObject, "RPassword").GetComponent<NativeEditBox>().text = "";
			m3DStatic.FindObject(gameObject, "RConfirmPassword").GetComponent<NativeEditBox>().text = "";
			m3DStatic.FindObject(gameObject, "RName").GetComponent<NativeEditBox>().text = "";

			notificationPanel.GetComponent<Image>().color = new Color32(181, 181, 181, 255);

			if (errorText.transform.gameObject.activeInHierarchy)
			{
				errorText.transform.gameObject.SetActive(false);
				errorOnlineText.transform.gameObject.SetActive(false);
				errorText.transform.parent.gameObject.SetActive(true);
			}
			
			
			var countryPickerField = m3DStatic.FindObject(gameObject, "RCountryInput");
			// The country code is looked up from the text shown in the picker field, not from a
			// separate stored value.
			var countryCode = gameObject.GetComponent<GalvoDexAppCountry>().GetCountryCode(countryPickerField.GetComponent<Text>().text);

			var tempArray = email.Split('@');
			var userName = "User " + tempArray[0];
			var currentData = "";
			// Each user value is URL-escaped; reg_site and the country id are added as they are.
			currentData = "?reg_email=" + WWW.EscapeURL(email) +
						  "&reg_name=" + WWW.EscapeURL(name) +
						  "&reg_password=" + WWW.EscapeURL(password) +
						  "&reg_password_conf=" + WWW.EscapeURL(password) +
						  "&reg_site=3" +
						  "&reg_country_id=" + countryCode;
			if (newsletter)
				currentData += "&newsletter=true";

			if (profiling)
				currentData += "&profiling=true";

			// The language id is lower-cased into the path, and the query string is appended after
			// it.
			var apiUrl = app.server.CreateUrl(false, true) + "/" + app.manager.languageId.ToLower() + "/Mobile/api/register" + currentData;
			// Only the part before '?' is logged, so the query string with the email and password
			// stays out of the log.
			RenderSharp.Debug.Log(apiUrl.Split('?')[0]);
			// Any space left in the URL after escaping is turned into '+'.
			if (apiUrl.Contains(" "))
			{
				apiUrl = apiUrl.Replace(" ", "+");
			}
			var downloader = RenderPlayer.downloadManager.CreateDownload(apiUrl, false, DownloadMethod.WebRequest);
			RenderSharp.Debug.Log("Regisztráció API hívás: " + apiUrl.Split('?')[0]);



			// Waits for the request to finish; everything below runs in a later frame.
			yield return StartCoroutine(downloader.WaitForDownload());





			// A transport error or an empty body counts as a failure without parsing any JSON.
			if (string.IsNullOrEmpty(downloader.error) && !kUtils.StringEmpty(downloader.text))
			{
				var iResult = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(downloader.text));

				if (usingGalvoDexAPIResponse)
				{
					// Each failed field overwrites error, so when several are invalid the message
					// of the last one in the order email, name, country, password is shown.
					if (!bool.Parse(kJson.JsonGetData(iResult, "success").ToString()))
					{
						bool emailValid = Convert.ToBoolean(kJson.JsonGetData(iResult, "email.valid").ToString());
						bool nameValid = Convert.ToBoolean(kJson.JsonGetData(iResult, "name.valid").ToString());
						bool countryCodeValid = Convert.ToBoolean(kJson.JsonGetData(iResult, "country.valid").ToString());
						bool passwordValid = Convert.ToBoolean(kJson.JsonGetData(iResult, "password.valid").ToString());

						error = "";
						if (!emailValid)
						{
							error = kJson.JsonGetData(iResult, "email.error").ToString();
						}
						if (!nameValid)
						{
							error = kJson.JsonGetData(iResult, "name.error").ToString();
						}
						if (!countryCodeValid)
						{
							error = kJson.JsonGetData(iResult, "country.error").ToString();
						}
						if (!passwordValid)
						{
							error = kJson.JsonGetData(iResult, "password.error").ToString();
						}
						UnityEngine.Debug.Log(error);
						ShowErrorFromApi(error);
					}
				}
					

				// The presence of loginname is what counts as a successful registration, whichever
				// response mode is set.
				if (kJson.JsonContainsKey(iResult, "loginname"))
				{
					// Restores the web view choice saved by CheckWebView before the automatic
					// login runs.
					app.webviewController.webviewAfterLogin = webviewAfterRegistration;
					StartCoroutine(LoginAfterRegistration(email, password));
					ClearRegister();
				}
				else
				{
					if (!usingGalvoDexAPIResponse)
					{
						RegistrationFailure();
					}
                    else
                    {
						ShowErrorFromApi(error);
					}
				}

			}
			else
			{
				RegistrationFailure();
			}

			downloader = null;
			
		}
		else
		{
			// The local validation failed, so the registration button is re-enabled before the
			// error is shown.
			gameObject.BroadcastMessage("ActivateRegistrationButtonCallback");
			var emailObj = m3DStatic.FindObject(gameObject, "REmail");
			var passwordObj = m3DStatic.FindObject(gameObject, "RPassword");
			var confirmPasswordObj = m3DStatic.FindObject(gameObject, "RConfirmPassword");
			var nameObj = m3DStatic.FindObject(gameObject, "RName");

			// Only the first matching key in this order is shown, so a missing name hides an email
			// error. Example: an empty name and a seven-character password give NeccessaryName,
			// NeccessaryFullName, InvalidName and Password, and only the name error appears.
			if (m3DStatic.ArrayContains(validation, "NeccessaryName"))
			{
				ShowError("register_neccesary");
				nameObj.GetComponent<NativeEditBox>().SetFocus(true);
			}
			else if (m3DStatic.ArrayContains(validation, "NeccessaryFullName"))
			{
				ShowError("registration_form_error_fullname");
				nameObj.GetComponent<NativeEditBox>().SetFocus(true);
			}
			else if (m3DStatic.ArrayContains(validation, "NecessaryEmail"))
			{
				ShowError("register_neccesary");
				emailObj.GetComponent<NativeEditBox>().SetFocus(true);
			}
			else if (m3DStatic.ArrayContains(validation, "InvalidEmail"))
			{
				ShowError("feedback_error_email_format");
				emailObj.GetComponent<NativeEditBox>().SetFocus(true);
			}
			else if (m3DStatic.ArrayContains(validation, "NecessaryPassword"))
			{
				ShowError("register_neccesary");
				passwordObj.GetComponent<NativeEditBox>().SetFocus(true);
			}
			else if (m3DStatic.ArrayContains(validation, "Password"))
			{
				// An empty id leaves the online text as it was and shows only the generic failure
				// line.
				ShowError("");
				passwordObj.GetComponent<NativeEditBox>().SetFocus(true);
			}
			else if (m3DStatic.ArrayContains(validation, "PasswordDoesntMatch"))
			{
				ShowError("register_password_confirm_doesnt_match");
				confirmPasswordObj.GetComponent<NativeEditBox>().SetFocus(true);
			}
			else if (m3DStatic.ArrayContains(validation, "ConfirmPassword"))
			{
				ShowError("");
				confirmPasswordObj.GetComponent<NativeEditBox>().SetFocus(true);
			}
			else if (m3DStatic.ArrayContains(validation, "InvalidName"))
			{
				ShowError("register_username_invalid");
				nameObj.GetComponent<NativeEditBox>().SetFocus(true);
			}
            else if(errorText.transform.gameObject.activeInHierarchy)
            {
				errorText.transform.parent.gameObject.SetActive(false);
			}
		}

		// The notification panel turns red when the password is too short or missing, and goes
		// back to grey otherwise, including after a request was sent.
		if (m3DStatic.ArrayContains(validation, "Password"))
		{
			notificationPanel.GetComponent<Image>().color = new Color32(195, 0, 1, 255);
		}
		else
		{
			notificationPanel.GetComponent<Image>().color = new Color32(181, 181, 181, 255);
		}

		registrationInProgress = false;


	}

	/// <summary>
	/// Always shows the generic register_failure text; the online text is replaced only when an id
	/// is given.
	/// </summary>
	public virtual void ShowError(string id)
	{
		if (id != "")
		{
			errorOnlineText.text = app.language.GetLanguageItem(id, errorOnlineText);
			errorOnlineText.gameObject.SetActive(true);
		}

		errorText.transform.parent.gameObject.SetActive(true);
		errorText.text = app.language.GetLanguageItem("register_failure", errorText);
		errorText.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows the server's message as it is, without a language lookup, under the generic failure
	/// text.
	/// </summary>
	public void ShowErrorFromApi(string error)
    {
		gameObject.BroadcastMessage("ActivateRegistrationButtonCallback");
		
		errorText.transform.parent.gameObject.SetActive(true);
		errorText.text = app.language.GetLanguageItem("register_failure", errorText);
		errorText.gameObject.SetActive(true);
		errorOnlineText.transform.parent.gameObject.SetActive(true);

		errorOnlineText.text = error;
		errorOnlineText.gameObject.SetActive(true);
	}


	/// <summary>
	/// The login coroutine is started but not awaited; after 0.2 seconds the panels are moved out
	/// and the flow is reset to the age gate, whether or not the login has finished.
	/// </summary>
	public virtual IEnumerator LoginAfterRegistration(string _u, string _p)
    {
		StartCoroutine(app.login.Login(_u, _p, LoginMethod.SemiSilent));
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(app.panels.PanelTransitionAllOut());
		RegistrationPanelController("AgePanel");
	}



    /// <summary>
    /// Used when the request failed or the response had no loginname in generic mode; it also makes
    /// the online hint tappable again.
    /// </summary>
    void RegistrationFailure()
    {
		var notificationButton = errorOnlineText.GetComponent<Button>();
		notificationButton.enabled = true;

		gameObject.BroadcastMessage("ActivateRegistrationButtonCallback");
		errorText.transform.parent.gameObject.SetActive(true);
		errorText.text = app.language.GetLanguageItem("register_failure", errorText);
		errorText.gameObject.SetActive(true);
		errorOnlineText.text = app.language.GetLanguageItem("register_online", errorOnlineText);
		errorOnlineText.gameObject.SetActive(true);
		nameToBigLetter = true;
	}

	/// <summary>
	/// Runs every check and collects all error keys, without stopping at the first one; Register
	/// decides which key to show.
	/// </summary>
	private string[] ValidateRegister(string email, string password, string confirmPassword, string name)
	{
		
		string[] errorList = new string[] { };
		string[] blackList = new string[]
		{
			"Asdf",
			"Qwer",
			"Fgh",
			"Ghj",
			"Sdf",
			"Zxc",
			"Dfg",
			"Hjk",
			"Bnm",
			"Cvb",
			"Dft",
			"Jkl",
			"Trhx"
		};

		// Allows only ASCII letters, the character ranges from á to ű and Á to Ű, Cyrillic letters
		// and spaces, so digits, hyphens and apostrophes make the name invalid.
		var nameRegex = new System.Text.RegularExpressions.Regex(@"^[a-zA-Zá-űÁ-Ű\p{IsCyrillic} ]+$");
        
		char[] charSeparators = new char[] { ' ' };
		string[] words = name.Split(charSeparators);

		if (string.IsNullOrEmpty(email))
		{
			errorList = errorList.Concat(new string[] { "NecessaryEmail" }).ToArray();
		}

		if (!m3DStatic.ValidateEmail(email))
		{
			errorList = errorList.Concat(new string[] { "InvalidEmail" }).ToArray();
		}

		if (string.IsNullOrEmpty(password))
		{
			errorList = errorList.Concat(new string[] { "NecessaryPassword" }).ToArray();
		}

		// An empty password adds both NecessaryPassword and Password; a password of seven
		// characters adds only Password.
		if (string.IsNullOrEmpty(password) ||  password.Length < 8)
		{
			errorList = errorList.Concat(new string[] { "Password" }).ToArray();
		}

		if (string.IsNullOrEmpty(name))
		{
			errorList = errorList.Concat(new string[] { "NeccessaryName" }).ToArray();
		}

		// Needs at least two non-empty words. Example: "Anna Kiss" passes, "Anna " fails because
		// SplitCount gives 1, and "Anna  Kiss" passes because the empty part between the two
		// spaces is not counted.
		if (!name.Contains(" ") || SplitCount(name, " ") < 2)
        {
			errorList = errorList.Concat(new string[] { "NeccessaryFullName" }).ToArray();
		}

		if (string.IsNullOrEmpty(confirmPassword))
		{
			errorList = errorList.Concat(new string[] { "ConfirmPassword" }).ToArray();
		}

		if (password != confirmPassword)
		{
			errorList = errorList.Concat(new string[] { "PasswordDoesntMatch" }).ToArray();
		}

		if (!nameRegex.IsMatch(name))
		{
			errorList = errorList.Concat(new string[] { "InvalidName" }).ToArray();
		}

		// A word is rejected when it starts with a listed fragment, case-sensitively, so "Asdfgh"
		// adds InvalidName but "asdfgh" does not; one word can add the key more than once.
		foreach (var word in words)
		{
			foreach (var b in blackList)
			{
				
				if(word.StartsWith(b) && word.Contains(b))
                {
					errorList = errorList.Concat(new string[] { "InvalidName" }).ToArray();
				}
				
			}
		}


		return errorList;
	}

    /// <summary>
    /// Splits only on the first character of c and counts the parts that are not empty. Example:
    /// "Anna  Kiss" splits into "Anna", "" and "Kiss", which gives 2.
    /// </summary>
    private int SplitCount(string s, string c)
    {
        var parts = s.Split(c[0]);
        int count = 0;
        foreach (var p in parts)
        {
            if (p != string.Empty && p != "" && p != " ")
            {
                count++;
            }
        }

        return count;
    }

    public virtual void CountryPicker()
	{
		StartCoroutine(DoCountryPicker());

	}

	/// <summary>
	/// Opens the country picker, then after 0.1 seconds hides every native edit box on the Register
	/// panel; PickerCallbackCountry shows them again.
	/// </summary>
	public virtual IEnumerator DoCountryPicker()
	{
		GalvoDexAppPicker.ShowCountryPicker(new string[] { }, "register_country_placeholder", "Country", "");

		yield return new WaitForSeconds(0.1f);
		var myInputs = app.panels.GetPanelByName("Register")._obj.GetComponentsInChildren<NativeEditBox>();
		foreach (var myInput in myInputs)
		{
			myInput.SetVisible(false);
		}

	}


	/// <summary>
	/// "Dismiss" keeps the current country text; any other value replaces it.
	/// </summary>
	public virtual IEnumerator PickerCallbackCountry(string picked)
	{

		if (picked != "Dismiss")
		{
			var KonyvInput = m3DStatic.FindObject(gameObject, "RCountryInput");
			if (KonyvInput != null)
			{
				KonyvInput.GetComponent<Text>().text = picked;
			}
		}

		yield return new WaitForSeconds(0.05f);
		var myInputs = app.panels.GetPanelByName("Register")._obj.GetComponentsInChildren<NativeEditBox>();
		for (int i = 0; i < myInputs.Length; i++)
		{
			myInputs[i].SetVisible(true);
			// Re-aligns each native box with the text area of its InputField after it is made
			// visible again.
			myInputs[i].SetRectNative(myInputs[i].GetComponent<InputField>().textComponent.GetComponent<RectTransform>());
		}

		NativeEditBox myEmptyInput = null;
		// Focuses the first input that is still empty, in child order, so the user can go on
		// filling in the form after picking a country.
		for (int i = 0; i < myInputs.Length; i++)
		{
			if (myInputs[i].gameObject.GetComponent<InputField>().text == "")
			{
				myEmptyInput = myInputs[i];
				break;
			}
		}

		if (myEmptyInput)
		{
			StartCoroutine(myEmptyInput.ActivateInputField());
		}
	}

	public virtual void RegisterOnGalvodex()
	{
		Application.OpenURL("https://www.learning-portal.example/user.php?cmd=register_main");
	}

	public virtual void CloseRegister()
	{
		ClearRegister();
	}
	/// <summary>
	/// Besides emptying the form, it requests the location once per component lifetime, guarded by
	/// locationSet.
	/// </summary>
	public virtual void ClearRegister()
	{
		errorText.transform.parent.gameObject.SetActive(false);
		errorText.text = "";
		errorText.gameObject.SetActive(false);
		errorOnlineText.text = "";
		errorOnlineText.gameObject.SetActive(false);
		notificationPanel.GetComponent<Image>().color = new Color32(181, 181, 181, 255);

		if (!locationSet)
		{
			locationSet = true;
			StartCoroutine(FindObjectOfType<GalvoDexAppLocationServices>().GetLocation(false));
		}

		m3DStatic.FindObject(gameObject, "REmail").GetComponent<InputField>().text = "";
		m3DStatic.FindObject(gameObject, "RPassword").GetComponent<InputField>().text = "";
		m3DStatic.FindObject(gameObject, "RConfirmPassword").GetComponent<InputField>().text = "";
		m3DStatic.FindObject(gameObject, "RName").GetComponent<InputField>().text = "";
		// Puts the password fields back to masked input, in case their content type was changed
		// while typing.
		m3DStatic.FindObject(gameObject, "RPassword").GetComponent<InputField>().contentType = InputField.ContentType.Password;
		m3DStatic.FindObject(gameObject, "RConfirmPassword").GetComponent<InputField>().contentType = InputField.ContentType.Password;
		nameToBigLetter = true;

		
		var pickerScrollObj = m3DStatic.FindObject(gameObject, "Picker Scroll");

        
		m3DStatic.FindObject(gameObject, "RConfirmPassword").GetComponent<InputField>().contentType = InputField.ContentType.Password;

		if (pickerScrollObj)
		{
			// A normalized position of 1 puts the picker list at the top, and the vertical
			// velocity is zeroed so it stops scrolling.
			pickerScrollObj.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
			tempPos = pickerScrollObj.GetComponent<ScrollRect>().velocity;
			tempPos.y = 0f;
			pickerScrollObj.GetComponent<ScrollRect>().velocity = tempPos;
		}

		// Turns off every active Toggle found in the scene, not only those on this panel.
		var toggles = FindObjectsOfType<Toggle>();
		
		foreach(var toggle in toggles)
        {
			toggle.isOn = false;
        }
	}

	private bool locationSet = false;
	private Vector3 tempPos;
	public bool showKeyboard = false;

	/// <summary>
	/// Enables the native boxes, including those on inactive children. When showKeyboard is set, it
	/// focuses the name field once and clears the flag.
	/// </summary>
	public virtual void ActivateRegistrationInputFields()
	{
		foreach (var field in registrationPanel.GetComponentsInChildren<NativeEditBox>(true))
		{
			if (field.enabled)
			{
				RenderSharp.Debug.Log("Nem kéne látnunk");
			}
			field.enabled = true;
		}

		if (showKeyboard)
		{

			showKeyboard = false;
			var email = m3DStatic.FindObject(gameObject, "RName");
			email.GetComponent<NativeEditBox>().SetFocus(true);
		}
	}

    public bool registrationInProgress = false;

    public bool webviewAfterRegistration = false;


    /// <summary>
    /// Saves the current web view setting so Register can put it back before the automatic login.
    /// </summary>
    public virtual void CheckWebView()
	{
		webviewAfterRegistration = app.webviewController.webviewAfterLogin;
	}

	/// <summary>
	/// Capitalises each word once per reset of nameToBigLetter. Example: "aNNA kiss" becomes "Anna
	/// Kiss" and "anna " becomes "Anna ", because a space is added after every part except the last
	/// and empty parts are skipped.
	/// </summary>
	public void StartsWithBigLetter()
	{
		var name = m3DStatic.FindObject(gameObject, "RName").GetComponent<InputField>().text;
		string edited = "";
		char charSeperator = ' ';
		if (nameToBigLetter)
		{
			string[] parts = name.Split(charSeperator);
			edited = "";
			for (int i=0;i<parts.Length;i++)
            {
				var currentPart = parts[i];
				if (!string.IsNullOrEmpty(currentPart))
				{
					var partWord = char.ToUpper(currentPart[0]) + currentPart.Substring(1).ToLower() + ((i < parts.Length - 1) ? " " : "");
					edited += partWord;
				}
			}
			// The result is written through the native box, and later edits are left unchanged
			// until nameToBigLetter is reset.
			m3DStatic.FindObject(gameObject, "RName").GetComponent<NativeEditBox>().SetTextNative(edited);
			nameToBigLetter = false;
		}
	}
}
