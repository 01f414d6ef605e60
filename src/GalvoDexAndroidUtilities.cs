/*
 * Holds UI and device helpers for a Unity app on Android. Awake measures the screen's diagonal in
 * inches once, and IsDeviceTablet compares that value with a 7-inch cut-off; Start scales the
 * EventSystem drag threshold by DPI. The other methods do separate jobs: they toggle password
 * masking and tint a matching eye icon, lock the selected button for a short time, show toasts in
 * the style set by toastBodyType, build the quit dialog and write a localized version string.
 * physicalSize stays 0 until Awake has run, so IsDeviceTablet reports false before then.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class GalvoDexAndroidUtilities : MonoBehaviour
{
    /// <summary>
    /// Public, so Unity still serializes it even though the Inspector hides it.
    /// </summary>
    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// GameObject.Find returns null when no active object named "Finder" exists at Start.
    /// </summary>
    private GameObject finder;
    public GameObject toast;
    public Text about_version;
    /// <summary>
    /// Set to true once SetVersion has written the version text.
    /// </summary>
    private bool isVersionSetted;
    /// <summary>
    /// Screen diagonal in inches, written only by CheckScreenPhysicalSize.
    /// </summary>
    private float physicalSize;
    /// <summary>
    /// Reset to false in OnEnable together with cRunning.
    /// </summary>
    public bool preparingForPlay;
    public bool cRunning;
    public ToastType toastBodyType;
    /// <summary>
    /// True only while DisableButton is waiting between disabling and re-enabling.
    /// </summary>
    public bool buttonDisabled;

    /// <summary>
    /// Seconds the selected button stays disabled in DisableButton.
    /// </summary>
    public float buttonWaitTime = 0.5f;
    /// <summary>
    /// Runs on every enable, not just the first one, so both flags are cleared each time the object
    /// is reactivated.
    /// </summary>
    public virtual void OnEnable()
    {
        cRunning = false;
        preparingForPlay = false;
    }

    public virtual void Awake()
    {
        CheckScreenPhysicalSize();
    }

    public virtual void Start()
    {
        // Needs an EventSystem in the scene, because SetSwipeTreshold writes to the one it finds.
        SetSwipeTreshold();
        finder = GameObject.Find("Finder");
    }

    public virtual void Update()
    {

    }

    /// <summary>
    /// Lets a UI event, which can only call a void method, start the DisableButton coroutine.
    /// </summary>
    public virtual void CallDisableButton()
    {
        StartCoroutine(DisableButton());
    }
    // Disables the selected button for a while, then enables it again
    IEnumerator DisableButton()
    {
        buttonDisabled = true;
        // Acts on whatever the EventSystem has selected, so the call must come from the click of
        // the button to be locked, and that object must carry a Button.
        var button = EventSystem.current.currentSelectedGameObject;
        button.GetComponent<Button>().enabled = false;
        // The reference is kept across the wait, so the same button is re-enabled even if the
        // selection moves; at the default 0.5 the button ignores clicks for half a second.
        yield return new WaitForSeconds(buttonWaitTime);
        button.GetComponent<Button>().enabled = true;
        buttonDisabled = false;
    }

    public virtual void PasswordToggle(InputField inputField)
    {
        // True when the text is currently masked; the negation is passed on, so a masked field
        // becomes visible and a visible one becomes masked.
        bool isPasswordShowing = inputField.contentType == InputField.ContentType.Password;
        SetPasswordVisiblity(inputField, !isPasswordShowing);
        // Logs the state from before the toggle.
        RenderSharp.Debug.Log(inputField.gameObject.name + " password field láthatósága : " + isPasswordShowing.ToString());
    }

    /// <summary>
    /// setState true masks the text. The eye icon is tinted blue while the text is visible and grey
    /// while it is masked. Only the three named parent objects have an icon; a field under any
    /// other parent changes masking but tints nothing.
    /// </summary>
    public virtual void SetPasswordVisiblity(InputField inputField, bool setState)
    {
        // Both colors are RGB components scaled from 0–255 to Unity's 0–1 range.
        Color normalColor = new Color(183 / 255f, 183 / 255f, 183 / 255f, 255 / 255f);
        Color highlightedColor = new Color(37 / 255f, 164 / 255f, 249 / 255f);

        // login
        if (inputField.transform.parent.name == "LPassword")
        {
            //Eye
            GameObject.Find("Eye").GetComponent<Image>().color = !setState ? highlightedColor : normalColor;
        }
        //register
        else if (inputField.transform.parent.name == "RPassword")
        {
            //Eye
            GameObject.Find("RPasswordEye").GetComponent<Image>().color = !setState ? highlightedColor : normalColor;
        }
        //register password confirm
        else if (inputField.transform.parent.name == "RPasswordConfirm")
        {
            //Eye
            GameObject.Find("RPasswordEyeConfirm").GetComponent<Image>().color = !setState ? highlightedColor : normalColor;
        }

        inputField.contentType = setState ? InputField.ContentType.Password : InputField.ContentType.Custom;
        // inputType follows the new contentType: Password gives Password, anything else gives
        // Standard.
        inputField.inputType = inputField.contentType == InputField.ContentType.Password ? InputField.InputType.Password : InputField.InputType.Standard;

        // Turning the component off and on again makes it refresh, so the new masking shows at
        // once.
        inputField.enabled = false;
        inputField.enabled = true;

        // Keeps focus and the keyboard on the field after the refresh; the caret is then sent to
        // the end by MoveTextEnd.
        inputField.ActivateInputField();
        inputField.Select();
        StartCoroutine(MoveTextEnd(inputField));
    }

    public virtual IEnumerator MoveTextEnd(InputField inputField)
    {
        // false moves the caret without extending a selection; the yield afterwards only ends the
        // coroutine after the frame.
        inputField.MoveTextEnd(false);
        yield return new WaitForEndOfFrame();
    }

    public virtual void QuitApplication()
    {
        // Requires a kDownloadManager in the scene; its coroutines are stopped before the app
        // exits.
        FindObjectOfType<kDownloadManager>().StopAllCoroutines();
        RenderSharp.Debug.Log("So long, and thanks for all the fish");
        Application.Quit();
    }

    public virtual void QuitApplicationWithPopup()
    {
        RenderSharp.Debug.Log("So long, and thanks for all the fish");
        // The buttons are built by appending one-element arrays, which gives [quit yes (positive),
        // quit no (negative)].
        DialogBoxButton[] buttons = new DialogBoxButton[0];
        buttons = ((IEnumerable<DialogBoxButton>) buttons).Concat((IEnumerable<DialogBoxButton>) new DialogBoxButton[1]
        {
      new DialogBoxButton("quit_yes", "Quit Yes", ButtonValue.positive)
        }).ToArray();
        buttons = ((IEnumerable<DialogBoxButton>) buttons).Concat((IEnumerable<DialogBoxButton>) new DialogBoxButton[1]
        {
      new DialogBoxButton("quit_no", "Quit No", ButtonValue.negative)
        }).ToArray();
        GalvoDexAppDialog.CreateDialog("Quit", "quit_title", "quit_question", DialogStyle.android, buttons, false);

    }

    /// <summary>
    /// Only ButtonValue.positive quits; any other value does nothing.
    /// </summary>
    public virtual void QuitCallback(ButtonValue _b)
    {
        if (_b == ButtonValue.positive)
        {
            Application.Quit();
            return;
        }
    }

    public virtual int BoolConvert(bool temp)
    {
        if (temp) { return 1; } else { return 0; };
    }

    public virtual void PopToast(string _id, int time = 2)
    {
        // Every branch passes 2f as the duration, and any toastBodyType other than normal gets the
        // elipsis style.
        if (toastBodyType == ToastType.normal)
        {
            GalvoDexAppToast.Toast(2f, _id, "");
        }
        else if (toastBodyType == ToastType.elipsis)
        {
            GalvoDexAppToast.Toast(2f, _id, ToastType.elipsis, "");
        }
        else {
            GalvoDexAppToast.Toast(2f, _id, ToastType.elipsis, "");
        }
    }


    /// <summary>
    /// Same as the two-argument form, but extraText is passed through to the toast.
    /// </summary>
    public virtual void PopToast(string _id, int time, string extraText)
    {
        if (toastBodyType == ToastType.normal)
        {
            GalvoDexAppToast.Toast(2f, _id, extraText);
        }
        else if (toastBodyType == ToastType.elipsis)
        {
            GalvoDexAppToast.Toast(2f, _id, ToastType.elipsis, extraText);
        }
        else {
            GalvoDexAppToast.Toast(2f, _id, ToastType.elipsis, extraText);
        }
    }

    /// <summary>
    /// Same style choice as PopToast, with the toast shown in landscape orientation.
    /// </summary>
    public virtual void PopToastLandscape(string _id, int time)
    {
        if (toastBodyType == ToastType.normal)
        {
            GalvoDexAppToast.Toast(2f, _id, "", ToastOrientation.landscape);
        }
        else if (toastBodyType == ToastType.elipsis)
        {
            GalvoDexAppToast.Toast(2f, _id, ToastType.elipsis, "", ToastOrientation.landscape);
        }
        else {
            GalvoDexAppToast.Toast(2f, _id, ToastType.elipsis, "", ToastOrientation.landscape);
        }
    }

    public virtual void SetVersion()
    {
        // Joins prefix, version and build with dots, for example "1", "4" and "27" give "1.4.27".
        string versionString = RenderPlayer.renderPlayer.versionNumberPrefix + "." + RenderPlayer.renderPlayer.versionNumber + "." + RenderPlayer.renderPlayer.buildNumber;
        // Packs the language key, the placeholder and its value with '&' separators, in the same
        // form the dialog texts in this program use.
        string textId = "about_version&%VERSION%&" + versionString;
        string item = app.language.GetLanguageItem(textId, about_version, false);

        GalvoDexAppTextItem itemScript = about_version.GetComponent<GalvoDexAppTextItem>();
        // On tablets the text stays translatable and the item is stored in the element. On phones
        // translation is turned off and the text is fitted to the rect size instead.
        if (app.views.IsDeviceTablet())
        {
            itemScript.element.value = item;
            itemScript.element.doNotTranslate = false;
            about_version.text = item;
        }
        else
        {
            itemScript.element.doNotTranslate = true;
            about_version.text = m3DStatic.FitTextToRectWithSize(item, about_version);
        }

        isVersionSetted = true;

    }

    public virtual string TrimSpaces(string inputString)
    {
        // Removes every space, inner ones too, so " a b " becomes "ab"; Trim then strips only
        // other whitespace, such as tabs or newlines, at the ends.
        return inputString.Replace(" ", string.Empty).Trim();
    }

    public virtual int GetDiffBetweenDates(DateTime dateOne, DateTime dateTwo)
    {
        // Negative when dateTwo is earlier. Convert.ToInt32 rounds the double to the nearest
        // integer and sends halves to the even value, so 1.5 days gives 2 and 2.5 days also gives
        // 2.
        return Convert.ToInt32((dateTwo - dateOne).TotalDays);
    }

    public virtual bool IsDeviceTablet()
    {
        float pSize = GetScreenPhysicalSize();
        // The 7-inch cut-off means a 5.3-inch phone is reported as not a tablet; before Awake the
        // size is 0, which also gives false.
        if (pSize >= 7.0f) { return true; } else { return false; }
    }

    public virtual float GetScreenPhysicalSize() {
        return physicalSize;
    }

    public virtual void CheckScreenPhysicalSize()
    { 
        // For example, 1080×1920 gives sqrt(1166400 + 3686400) ≈ 2202.9 pixels.
        float diagInPixels = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
        try
        {
            AndroidJavaClass frameWorkclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // Walks the Java bridge from the current activity to its DisplayMetrics; on any
            // exception from this path the catch branch is used instead.
            AndroidJavaObject metrics = frameWorkclass.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplicationContext").Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getDisplayMetrics");
            float xdpi = metrics.Get<float>("xdpi");
            float ydpi = metrics.Get<float>("ydpi");
            int densityDpi = metrics.Get<int>("densityDpi");

            float diSize = diagInPixels / Screen.dpi;
            // Averages the two estimates. With Screen.dpi 420, xdpi 400, ydpi 400 and densityDpi
            // 420, the average DPI is 410, so 2202.9/420 ≈ 5.245 and 2202.9/410 ≈ 5.373, which
            // gives about 5.31 inches.
            float dxySize = diagInPixels / ((xdpi + ydpi + densityDpi + Screen.dpi) / 4);

            physicalSize = (diSize + dxySize) / 2;
        }
        catch (Exception)
        {
            // Screen.dpi is 0 when Unity cannot read it, so any value of 1 or less is replaced
            // with 160.
            physicalSize = diagInPixels / (Screen.dpi > 1.0f ? Screen.dpi : 160.0f);
        }
    }

    /// <summary>
    /// Returns the input as given; _isRTL is not read.
    /// </summary>
    public virtual string TrimDesc(string inputString, bool _isRTL) {
        return inputString;
    }


    private void SetSwipeTreshold()
    {
        EventSystem eventSystem = FindObjectOfType<EventSystem>();
        // At 403 dpi this gives 15 px, at 160 dpi 5.95 floors to 5, and at 0 dpi it gives 0.
        float t = (Mathf.Abs(Screen.dpi / 403) * 15);
        eventSystem.pixelDragThreshold = Mathf.FloorToInt(t);
    }

    /// <summary>
    /// ShareApp and RateUsPlatformDependent only forward to m3DStatic.
    /// </summary>
    public virtual void ShareApp()
    {
        m3DStatic.ShareApp();
    }

    public virtual void RateUsPlatformDependent()
    {
        m3DStatic.RateUsPlatformDependent();
    }
}
