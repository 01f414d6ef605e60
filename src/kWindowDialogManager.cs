/*
 * Creates the application's modal dialogs, shows them, and routes their button presses. Each
 * dialog is a kWindowDialog component added to this object on its first Show call, registered with
 * k.windowManager, given localized text by SetupMessages and appended to windowDialogs. Later Show
 * calls reuse that component and call ShowDialog only when it is not already enabled.
 * ProcessButtonPress identifies the pressed dialog by reference and runs its action: quitting,
 * navigating, opening a URL, or handing control to a host app through AppCallback. The GalvoDex
 * dialogs store the pending scene request in shared fields, so the no-button path or
 * ExecuteQueuedSceneStartRequest can resume it later.
 */
using System;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// The dialog fields start null and are tested with UnityEngine.Object's overloaded null and bool
/// checks, so a destroyed component also counts as absent and is created again on the next Show
/// call.
/// </summary>
[System.Serializable]
public class kWindowDialogManager : kAsset
{
    // Variables

    private kWindowDialog quitDialog = null;
    /// <summary>
    /// Every field from here to updateFailedDialog holds one dialog, created on the first call of
    /// its Show method and reused afterwards. ProcessButtonPress compares against these references
    /// to tell the dialogs apart.
    /// </summary>
    private kWindowDialog loadFailedDialog = null;
    private kWindowDialog openRelatedDialog = null;
    private kWindowDialog backToMenu3DDialog = null;
    private kWindowDialog accessForbiddenDialog = null;
    private kWindowDialog navigateToMenu3DDialog = null;
    private kWindowDialog narrationLoadingDialog = null;
    private kWindowDialog unknownErrorContactDialog = null;
    private kWindowDialog bigScreenDialog = null;
    private kWindowDialog bigScreenStudentDialog = null;
    private kWindowDialog bigScreenFreeUserDialog = null;
    private kWindowDialog bigScreenBookLicenceDialog = null;
    private kWindowDialog galvodexFreeLimitReachedDialog = null;
    private kWindowDialog galvodexOpenPremiumContentDialog = null;
    private kWindowDialog galvodexRegisterNewAccountDialog = null;
    private kWindowDialog criticalUpdateDialog = null;
    private kWindowDialog commonUpdateDialog = null;
    private kWindowDialog updateFailedDialog = null;
    /// <summary>
    /// Holds every dialog created so far, one entry per dialog, in creation order. GetWindowDialog
    /// searches it and HideAllDialogs walks it. An entry is added only when its field is first
    /// assigned, so showing a dialog again adds no duplicate.
    /// </summary>
    private kWindowDialog[] windowDialogs = new kWindowDialog[0];
    /// <summary>
    /// The animation player passed to ShowNarrationLoadingDialog. When that dialog's yes button is
    /// pressed, this player is told to play without narration.
    /// </summary>
    private kAnimationPlayer narrAnimPlayer = null;

    /// <summary>
    /// The scene request that a GalvoDex premium or registration dialog interrupted. The no path of
    /// the premium dialog replays it, and ExecuteQueuedSceneStartRequest replays it too.
    /// </summary>
    private SceneOpenMode premiumOpenMode;
    private object[] premiumOpenParams;

    /// <summary>
    /// Both GalvoDex purchase dialogs share this URL, so the most recent Show call decides which
    /// address a later yes press opens.
    /// </summary>
    private string galvodexPremiumAccountUrl = "";
    /// <summary>
    /// The openRelated dialog and the premium dialog share relatedStartButton and related.
    /// ShowGalvodexOpenPremiumContentDialog clears or overwrites them, depending on the first
    /// request parameter.
    /// </summary>
    private string relatedStartButton = "";
    private object[] menu3dParams = new object[0];
    private RelatedStruct related;

    /// <summary>
    /// Set only when the registration dialog is actually shown and cleared only when that dialog
    /// reports closing. While it is true, each return of application focus replays the queued scene
    /// request.
    /// </summary>
    private bool waitForFocusRegisterDialog = false;

    /// <summary>
    /// SetupMessages puts these values into the %limitResetDate% and %remainingSceneNum%
    /// placeholders. They must be set before SetupMessages runs for the matching dialog.
    /// </summary>
    private string galvodexApiRemainingResetDate = "";
    private int galvodexApiRemainingSceneNumber = 0;

    /// <summary>
    /// Sets the initialized flag. Until then, Update, OnControlButtonClick and OnLanguageChanged do
    /// nothing.
    /// </summary>
    override public void Initialize()
    {
        initialized = true;
    }

    /// <summary>
    /// Each frame on which Escape goes down starts a quit request tagged EscapeKeyCode, so repeated
    /// presses start repeated requests.
    /// </summary>
    virtual public void Update()
    {
        if (initialized && Input.GetKeyDown(KeyCode.Escape))
        {
            StartCoroutine(k.service.ApplicationQuitRequest(ApplicationQuitEvent.EscapeKeyCode));
        }
    }

    /// <summary>
    /// A linear search over the dialogs created so far that compares windowId with
    /// kUtils.StringsEqual. It returns the first match, or null when the id has never been created
    /// or the id is unknown.
    /// </summary>
    virtual public kWindowDialog GetWindowDialog(string _windowId)
    {
        for (int i = 0; i < windowDialogs.Length; i++)
        {
            if (kUtils.StringsEqual(_windowId, windowDialogs[i].windowId))
            {
                return windowDialogs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Delegates with an empty lexikonId.
    /// </summary>
    virtual public void ShowGalvodexFreeLimitReachedDialog(string _limitResetDate, string _premiumUrl)
    {
        ShowGalvodexFreeLimitReachedDialog(_limitResetDate, _premiumUrl, string.Empty);
    }

    /// <summary>
    /// The reset date and premium URL are stored on every call, not only the first, and the text is
    /// set up again each time. A later call with a new date therefore updates the message even
    /// while the dialog already exists.
    /// </summary>
    virtual public void ShowGalvodexFreeLimitReachedDialog(string _limitResetDate, string _premiumUrl, string lexikonId)
    {
        
        if (!galvodexFreeLimitReachedDialog)
        {
            // The field is assigned before SetupMessages runs. That order lets SetupMessages
            // recognise this dialog by reference and fill in %limitResetDate%.
            galvodexFreeLimitReachedDialog = gameObject.AddComponent<kWindowDialog>();
            galvodexFreeLimitReachedDialog.windowId = "galvodexFreeLimitReachedDialog";
            galvodexFreeLimitReachedDialog.SetMinWidth(350);
            galvodexFreeLimitReachedDialog.SetClosable(true);
            // lexikonId is applied only when the dialog is created. Later calls pass a new
            // lexikonId but leave the first one in place, and GetLexikonId reads it back for the
            // mobile AppCallback.
            galvodexFreeLimitReachedDialog.SetLexikonId(lexikonId);
            k.windowManager.AddWindow(galvodexFreeLimitReachedDialog);

            galvodexPremiumAccountUrl = _premiumUrl;
            galvodexApiRemainingResetDate = _limitResetDate;

            SetupMessages("galvodexFreeLimitReachedDialog", galvodexFreeLimitReachedDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { galvodexFreeLimitReachedDialog }).ToArray();
        }
        else
        {
            galvodexPremiumAccountUrl = _premiumUrl;
            galvodexApiRemainingResetDate = _limitResetDate;
            SetupMessages("galvodexFreeLimitReachedDialog", galvodexFreeLimitReachedDialog);
        }

        // When the dialog is already enabled, it is not shown again, but its text has still been
        // refreshed above.
        if (!galvodexFreeLimitReachedDialog.enabled)
        {
            galvodexFreeLimitReachedDialog.ShowDialog();
        }
    }


    /// <summary>
    /// Delegates with an empty lexikonId.
    /// </summary>
    virtual public void ShowGalvodexOpenPremiumContentDialog(object[] _params, int _remaining, string _premiumUrl, SceneOpenMode _openMode)
    {
        ShowGalvodexOpenPremiumContentDialog(_params, _remaining, _premiumUrl, _openMode, string.Empty);
    }

    virtual public void ShowGalvodexOpenPremiumContentDialog(object[] _params, int _remaining, string _premiumUrl, SceneOpenMode _openMode, string lexikonId)
    {
        
        if (!galvodexOpenPremiumContentDialog)
        {
            galvodexOpenPremiumContentDialog = gameObject.AddComponent<kWindowDialog>();
            galvodexOpenPremiumContentDialog.windowId = "galvodexOpenPremiumContentDialog";
            galvodexOpenPremiumContentDialog.SetMinWidth(350);
            galvodexOpenPremiumContentDialog.SetClosable(true);
            galvodexOpenPremiumContentDialog.SetLexikonId(lexikonId);
            k.windowManager.AddWindow(galvodexOpenPremiumContentDialog);

            galvodexPremiumAccountUrl = _premiumUrl;
            // This count is stored before SetupMessages on both branches, so %remainingSceneNum%
            // shows the number from this call. For example, _remaining = 3 turns
            // "%remainingSceneNum% left" into "3 left".
            galvodexApiRemainingSceneNumber = _remaining;

            SetupMessages("galvodexOpenPremiumContentDialog", galvodexOpenPremiumContentDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { galvodexOpenPremiumContentDialog }).ToArray();
        }
        else
        {
            galvodexPremiumAccountUrl = _premiumUrl;
            galvodexApiRemainingSceneNumber = _remaining;
            SetupMessages("galvodexOpenPremiumContentDialog", galvodexOpenPremiumContentDialog);
        }

        // These values are stored on every call. They are what the no button and
        // ExecuteQueuedSceneStartRequest use to continue the interrupted request.
        premiumOpenMode = _openMode;
        premiumOpenParams = _params;

        // _params must have at least one element. When the first element is a RelatedStruct, the
        // request is treated as a related scene and kept in related. Otherwise the whole array is
        // kept as menu parameters and the related state is cleared.
        if (_params[0] is RelatedStruct) {
            related = (_params[0] as RelatedStruct);
            menu3dParams = new object[0];
        }
        else
        {
            menu3dParams = _params;
            related = null;
            relatedStartButton = "";
        }

        if (!galvodexOpenPremiumContentDialog.enabled)
        {
            galvodexOpenPremiumContentDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Delegates with an empty lexikonId.
    /// </summary>
    virtual public void ShowGalvodexRegisterNewAccountDialog(object[] _params, SceneOpenMode _openMode)
    {
        ShowGalvodexRegisterNewAccountDialog(_params, _openMode, string.Empty);
    }

    /// <summary>
    /// Unlike the two other GalvoDex dialogs, this one has no placeholder text, so SetupMessages
    /// runs only on creation and the stored URL and counters are left untouched.
    /// </summary>
    virtual public void ShowGalvodexRegisterNewAccountDialog(object[] _params, SceneOpenMode _openMode, string lexikonId)
    {
        if (!galvodexRegisterNewAccountDialog)
        {
            galvodexRegisterNewAccountDialog = gameObject.AddComponent<kWindowDialog>();
            galvodexRegisterNewAccountDialog.windowId = "galvodexRegisterNewAccountDialog";
            galvodexRegisterNewAccountDialog.SetMinWidth(350);
            galvodexRegisterNewAccountDialog.SetClosable(true);
            galvodexRegisterNewAccountDialog.SetLexikonId(lexikonId);
            k.windowManager.AddWindow(galvodexRegisterNewAccountDialog);

            SetupMessages("galvodexRegisterNewAccountDialog", galvodexRegisterNewAccountDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { galvodexRegisterNewAccountDialog }).ToArray();

        }

        // The request is stored even when the dialog is already open, so the latest call decides
        // what the focus-return replay will load.
        premiumOpenMode = _openMode;
        premiumOpenParams = _params;

        if (!galvodexRegisterNewAccountDialog.enabled)
        {
            // The flag is raised only on the path that actually shows the dialog. If the dialog is
            // already open, the flag keeps whatever value it had.
            waitForFocusRegisterDialog = true;
            galvodexRegisterNewAccountDialog.ShowDialog();
        }
    }

    /// <summary>
    /// The player is stored before the dialog is created or shown, so the yes button always acts on
    /// the player from the latest call.
    /// </summary>
    virtual public void ShowNarrationLoadingDialog(kAnimationPlayer _narrAnimPlayer)
    {
        narrAnimPlayer = _narrAnimPlayer;
        if (!narrationLoadingDialog)
        {
            narrationLoadingDialog = gameObject.AddComponent<kWindowDialog>();
            narrationLoadingDialog.windowId = "narrationLoadingDialog";
            narrationLoadingDialog.SetMinWidth(350);
            k.windowManager.AddWindow(narrationLoadingDialog);
            SetupMessages("narrationLoadingDialog", narrationLoadingDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { narrationLoadingDialog }).ToArray();
        }

        if (!narrationLoadingDialog.enabled)
        {
            narrationLoadingDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Uses the "quitWindow" key for both its windowId and its text. OnLanguageChanged uses the
    /// same key to refresh it.
    /// </summary>
    virtual public void ShowQuitWindowDialog()
    {
        if (!quitDialog)
        {
            quitDialog = gameObject.AddComponent<kWindowDialog>();
            quitDialog.windowId = "quitWindow";
            k.windowManager.AddWindow(quitDialog);
            SetupMessages("quitWindow", quitDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { quitDialog }).ToArray();
        }

        if (!quitDialog.enabled)
        {
            quitDialog.ShowDialog();
        }
    }

    /// <summary>
    /// The windowId "backToMenu3DWindow" also serves as the language key in SetupMessages and
    /// OnLanguageChanged.
    /// </summary>
    virtual public void ShowBackToMenu3DWindowDialog()
    {
        if (!backToMenu3DDialog)
            {
            backToMenu3DDialog = gameObject.AddComponent<kWindowDialog>();
            backToMenu3DDialog.windowId = "backToMenu3DWindow";
            k.windowManager.AddWindow(backToMenu3DDialog);
            SetupMessages("backToMenu3DWindow", backToMenu3DDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { backToMenu3DDialog }).ToArray();
        }

        if (!backToMenu3DDialog.enabled)
        {
            backToMenu3DDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Shown directly by callers and also by the premium dialog's no button when the interrupted
    /// request was a Menu3D open.
    /// </summary>
    virtual public void ShowNavigateToMenu3DDialog()
    {
        if (!navigateToMenu3DDialog)
            {
            navigateToMenu3DDialog = gameObject.AddComponent<kWindowDialog>();
            navigateToMenu3DDialog.windowId = "navigateToMenu3DWindow";
            k.windowManager.AddWindow(navigateToMenu3DDialog);
            SetupMessages("navigateToMenu3DWindow", navigateToMenu3DDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { navigateToMenu3DDialog }).ToArray();
        }

        if (!navigateToMenu3DDialog.enabled)
        {
            navigateToMenu3DDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Delegates with an empty start button.
    /// </summary>
    virtual public void ShowOpenRelatedDialog(RelatedStruct _related)
    {
        ShowOpenRelatedDialog(_related, "");
    }

    virtual public void ShowOpenRelatedDialog (RelatedStruct _related, string _startButton)
    {
        // related and relatedStartButton are overwritten on every call, even when the dialog is
        // already visible, so a yes press opens the most recently requested scene.
        related = _related;
        relatedStartButton = _startButton;

        if (!openRelatedDialog)
        {
            openRelatedDialog = gameObject.AddComponent<kWindowDialog>();
            openRelatedDialog.windowId = "openRelatedDialog";
            k.windowManager.AddWindow(openRelatedDialog);
            SetupMessages("openRelatedDialog", openRelatedDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { openRelatedDialog }).ToArray();
        }

        if (!openRelatedDialog.enabled)
        {
            openRelatedDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Calls Hide on every dialog created so far, whether or not it is currently visible. Dialogs
    /// never created are not in the array and are skipped.
    /// </summary>
    virtual public void HideAllDialogs()
    {
        for (int i = 0; i < windowDialogs.Length; i++)
        {
            windowDialogs[i].Hide();
        }
    }

    /// <summary>
    /// Does nothing when the dialog has not been created yet.
    /// </summary>
    virtual public void HideOpenRelatedDialog()
    {
        if (openRelatedDialog != null)
        {
            openRelatedDialog.Hide();
        }
    }

    /// <summary>
    /// Text is set up again on every call, not only at creation. A resize follows each time, so the
    /// dialog fits the message it has just received.
    /// </summary>
    virtual public void ShowLoadFailedDialog()
    {
        if (loadFailedDialog == null)
        {
            loadFailedDialog = gameObject.AddComponent<kWindowDialog>();
            loadFailedDialog.windowId = "loadFailedDialog";
            k.windowManager.AddWindow(loadFailedDialog);
            SetupMessages("loadFailedDialog", loadFailedDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { loadFailedDialog }).ToArray();
        }
        else
        {
            SetupMessages("loadFailedDialog", loadFailedDialog);
        }

        // Runs after the text update on both branches, so the size matches the latest message.
        loadFailedDialog.UpdateDialogSize();

        if (!loadFailedDialog.enabled)
        {
            loadFailedDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Any button of this dialog quits the application; see ProcessButtonPress.
    /// </summary>
    virtual public void ShowAccessForbiddenDialog()
    {
        if (!accessForbiddenDialog)
        {
            accessForbiddenDialog = gameObject.AddComponent<kWindowDialog>();
            accessForbiddenDialog.windowId = "accessForbiddenDialog";
            k.windowManager.AddWindow(accessForbiddenDialog);
            SetupMessages("accessForbiddenDialog", accessForbiddenDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { accessForbiddenDialog }).ToArray();
        }

        if (!accessForbiddenDialog.enabled)
        {
            accessForbiddenDialog.ShowDialog();
        }
    }

    /// <summary>
    /// The yes button opens a mail message; this manager never hides this dialog itself.
    /// </summary>
    virtual public void ShowUnknownErrorContactDialog()
    {
        if (!unknownErrorContactDialog)
        {
            unknownErrorContactDialog = gameObject.AddComponent<kWindowDialog>();
            unknownErrorContactDialog.windowId = "unknownErrorContactDialog";
            k.windowManager.AddWindow(unknownErrorContactDialog);
            SetupMessages("unknownErrorContactDialog", unknownErrorContactDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { unknownErrorContactDialog }).ToArray();
        }

        if (!unknownErrorContactDialog.enabled)
        {
            unknownErrorContactDialog.ShowDialog();
        }
    }

    /// <summary>
    /// The four big-screen dialogs and the three update dialogs below set a 350 minimum width after
    /// AddWindow, while the GalvoDex dialogs set it before.
    /// </summary>
    virtual public void ShowBigScreenDialog()
    {
        if (!bigScreenDialog)
        {
            bigScreenDialog = gameObject.AddComponent<kWindowDialog>();            
            bigScreenDialog.windowId = "bigScreenDialog";
            k.windowManager.AddWindow(bigScreenDialog);
            bigScreenDialog.SetMinWidth(350);
            SetupMessages("bigScreenDialog", bigScreenDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { bigScreenDialog }).ToArray();
        }

        if (!bigScreenDialog.enabled)
        {
            bigScreenDialog.ShowDialog();
        }

    }

    /// <summary>
    /// Only the cancel button reacts; it hides the dialog.
    /// </summary>
    virtual public void ShowBigScreenBookLicenceDialog()
    {
        
        if (!bigScreenBookLicenceDialog)
        {
            bigScreenBookLicenceDialog = gameObject.AddComponent<kWindowDialog>();
            bigScreenBookLicenceDialog.windowId = "bigScreenBookLicenceDialog";
            k.windowManager.AddWindow(bigScreenBookLicenceDialog);
            bigScreenBookLicenceDialog.SetMinWidth(350);
            SetupMessages("bigScreenBookLicenceDialog", bigScreenBookLicenceDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { bigScreenBookLicenceDialog }).ToArray();
        }

        if (!bigScreenBookLicenceDialog.enabled)
        {
            bigScreenBookLicenceDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Only the cancel button reacts, and it quits the application immediately.
    /// </summary>
    virtual public void ShowBigScreenStudentDialog()
    {
        
        if (!bigScreenStudentDialog)
        {
            bigScreenStudentDialog = gameObject.AddComponent<kWindowDialog>();
            bigScreenStudentDialog.windowId = "bigScreenStudentDialog";
            k.windowManager.AddWindow(bigScreenStudentDialog);
            bigScreenStudentDialog.SetMinWidth(350);
            SetupMessages("bigScreenStudentDialog", bigScreenStudentDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { bigScreenStudentDialog }).ToArray();

        }

        if (!bigScreenStudentDialog.enabled)
        {
            bigScreenStudentDialog.ShowDialog();
        }

    }

    /// <summary>
    /// Only the no button reacts, and it quits the application immediately.
    /// </summary>
    virtual public void ShowBigScreenFreeUserDialog()
    {
        
        if (!bigScreenFreeUserDialog)
        {
            bigScreenFreeUserDialog = gameObject.AddComponent<kWindowDialog>();
            bigScreenFreeUserDialog.windowId = "bigScreenFreeUserDialog";
            k.windowManager.AddWindow(bigScreenFreeUserDialog);
            bigScreenFreeUserDialog.SetMinWidth(350);
            SetupMessages("bigScreenFreeUserDialog", bigScreenFreeUserDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { bigScreenFreeUserDialog }).ToArray();
        }

        if (!bigScreenFreeUserDialog.enabled)
        {
            bigScreenFreeUserDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Both the yes and no buttons end in a quit request; only other buttons simply close it.
    /// </summary>
    public void ShowCriticalUpdateDialog()
    {
        if (!criticalUpdateDialog)
        {
            criticalUpdateDialog = gameObject.AddComponent<kWindowDialog>();
            criticalUpdateDialog.windowId = "criticalUpdateDialog";
            k.windowManager.AddWindow(criticalUpdateDialog);
            criticalUpdateDialog.SetMinWidth(350);
            SetupMessages("criticalUpdateDialog", criticalUpdateDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { criticalUpdateDialog }).ToArray();
        }

        if (!criticalUpdateDialog.enabled)
        {
            criticalUpdateDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Yes downloads the update and quits; any other button just hides the dialog.
    /// </summary>
    public void ShowCommonUpdateDialog()
    {
        if (!commonUpdateDialog)
        {
            commonUpdateDialog = gameObject.AddComponent<kWindowDialog>();
            commonUpdateDialog.windowId = "commonUpdateDialog";
            k.windowManager.AddWindow(commonUpdateDialog);
            commonUpdateDialog.SetMinWidth(350);
            SetupMessages("commonUpdateDialog", commonUpdateDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { commonUpdateDialog }).ToArray();
        }

        if (!commonUpdateDialog.enabled)
        {
            commonUpdateDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Yes hides and quits; any other button only hides.
    /// </summary>
    public void ShowUpdateFailedDialog()
    {
        if (!updateFailedDialog)
        {
            updateFailedDialog = gameObject.AddComponent<kWindowDialog>();
            updateFailedDialog.windowId = "updateFailedDialog";
            k.windowManager.AddWindow(updateFailedDialog);
            updateFailedDialog.SetMinWidth(350);
            SetupMessages("updateFailedDialog", updateFailedDialog);

            windowDialogs = windowDialogs.Concat(new kWindowDialog[] { updateFailedDialog }).ToArray();
        }

        if (!updateFailedDialog.enabled)
        {
            updateFailedDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Finds the dialog by reference against the stored fields and runs that dialog's branch.
    /// Branches hide their dialog only where shown; for example, accessForbidden,
    /// unknownErrorContact and the mobile GalvoDex paths leave it to other code. Button names not
    /// handled in a branch do nothing unless that branch hides unconditionally.
    /// </summary>
    virtual public void ProcessButtonPress(kWindowDialog dialog, string button)
    {


        if (dialog == quitDialog)
        {
            if (button == "yesButton")
            {
                // If an object named "QuitScreenPrefab" exists in the scene, it is activated and
                // sent DoQuitScreen instead of requesting quit directly. The dialog is hidden in
                // every case below.
                GameObject quitScreenPrefab = GameObject.Find("QuitScreenPrefab");
                if (quitScreenPrefab)
                {
                    quitScreenPrefab.SetActive(true);
                    quitScreenPrefab.SendMessage("DoQuitScreen");
                }
                else
                {
                    StartCoroutine(k.service.ApplicationQuitRequest(ApplicationQuitEvent.QuitDialogWindowYes));
                }
            }
            quitDialog.Hide();
        }
        else if (dialog == backToMenu3DDialog)
        {
            if (button == "yesButton")
            {
                k.events.DoExecuteMenu3D();
                // The back-to-menu path also resets kService.fromMenu3D after starting the menu;
                // the navigate path below does not.
                kService.fromMenu3D = false;
            }
            backToMenu3DDialog.Hide();
        }
        else if (dialog == navigateToMenu3DDialog)
        {
            if (button == "yesButton")
            {
                k.events.DoExecuteMenu3D();
            }
            navigateToMenu3DDialog.Hide();
        }
        else if (dialog == openRelatedDialog)
        {
            // The related buttons are deactivated on any press, before the button is checked.
            k.controlButtons.DeactivateRelatedButtons();
            if (button == "yesButton")
            {
                // Outside telriLia, when the GalvoDex API is in use, the related scene goes through
                // the access manager with parameters [related, startButton]. In all other cases it
                // opens directly.
                if (!kGlobals.telrilia && k.galvoDexSceneAccessManager.GetUsingGalvodexApi())
                {
                    object[] _params = new object[0];
                    _params = _params.Concat(new object[] { related }).ToArray();
                    _params = _params.Concat(new object[] { relatedStartButton }).ToArray();

                    StartCoroutine(k.galvoDexSceneAccessManager.RequestOpenRelated(_params));
                }
                else
                {
                    k.events.DoExecuteRelated(related, relatedStartButton);
                }
                openRelatedDialog.Hide();
                
            }
            else if (button == "noButton")
            {
                // The no button uses the two-argument Hide overload. A button other than yes or no
                // leaves the dialog open.
                openRelatedDialog.Hide(true, true);
            }
        }
        else if (dialog == loadFailedDialog)
        {
            if (button == "yesButton")
            {
                // Yes only toggles the details view and keeps the dialog open. No closes it and
                // shows the app.
                RenderPlayer.renderPlayer.bundleLoadFailedDisplay.ToggleDetails();
            }

            if (button == "noButton")
            {
                loadFailedDialog.Hide();

                RenderPlayer.renderPlayer.ShowElnono3DApp();
            }
        }
        else if (dialog == accessForbiddenDialog)
        {
            // The quit action is set to immediate before the request starts, whichever button was
            // pressed.
            k.service.quitAction = ServiceQuitAction.QuitImmediatelly;
            StartCoroutine(k.service.ApplicationQuitRequest(ApplicationQuitEvent.QuitDialogWindowYes));
        }
        else if (dialog == unknownErrorContactDialog)
        {
            if (button == "yesButton")
            {
                // The address comes from the service data links and the subject from the localized
                // title. The dialog stays open.
                k.utils.SendMail(kJson.JsonToString(kData.service["links"]["email"]), ("3D: " + kJson.JsonToString(kData.language.dbinit["title"]) + " - Error code: #001130"));
            }
        }
        else if (dialog == bigScreenDialog)
        {
            if (button == "cancelButton")
            {
                bigScreenDialog.Hide();
            }
        }
        else if (dialog == bigScreenBookLicenceDialog)
        {
            if (button == "cancelButton")
            {
                bigScreenBookLicenceDialog.Hide();
            }
        }
        else if (dialog == bigScreenStudentDialog)
        {

            if (button == "cancelButton")
            {
                k.service.quitAction = ServiceQuitAction.QuitImmediatelly;
                StartCoroutine(k.service.ApplicationQuitRequest(ApplicationQuitEvent.QuitDialogWindowYes));
            }

        }
        else if (dialog == bigScreenFreeUserDialog)
        {
	        // Any other button on this dialog has no effect.
	        if (button == "noButton")
            {
                k.service.quitAction = ServiceQuitAction.QuitImmediatelly;
                StartCoroutine(k.service.ApplicationQuitRequest(ApplicationQuitEvent.QuitDialogWindowYes));
            }
        }
        else if (dialog == narrationLoadingDialog)
        {
            if (button == "yesButton")
            {
                // The dialog is hidden after either button, but only yes changes playback.
                narrAnimPlayer.PlayWithoutNarration();
            }

            narrationLoadingDialog.Hide();
        }
        else if (dialog == galvodexFreeLimitReachedDialog)
        {
            // On the GalvoDex iOS and Android players, every button press hands control to the host
            // app through AppCallback and the dialog is not hidden here. Other players open the
            // premium URL on "yesButton" and then hide the dialog.
            if (RenderPlayer.renderPlayer.playerMode != RenderPlayerMode.GalvoDex_Ios &&
                RenderPlayer.renderPlayer.playerMode != RenderPlayerMode.GalvoDex_Android)
            {
                if (button == "yesButton")
                {
                    Application.OpenURL(galvodexPremiumAccountUrl);
                }

                galvodexFreeLimitReachedDialog.Hide();
            }
            else
            {
                AppCallback("PURCHASE", galvodexFreeLimitReachedDialog.GetLexikonId());
            }
        }
        else if (dialog == galvodexOpenPremiumContentDialog)
        {
            // Yes sends the user to buy premium, either by URL or by host-app callback, and drops
            // the request. No goes on with the interrupted request according to premiumOpenMode.
            // In both cases the dialog is hidden and the request state is cleared afterwards.
            if (button == "yesButton")
            {
                if (RenderPlayer.renderPlayer.playerMode != RenderPlayerMode.GalvoDex_Ios &&
                    RenderPlayer.renderPlayer.playerMode != RenderPlayerMode.GalvoDex_Android)
                {
                    Application.OpenURL(galvodexPremiumAccountUrl);
                }
                else
                {
                    AppCallback("PURCHASE", galvodexOpenPremiumContentDialog.GetLexikonId());
                }
            }
            else if (button == "noButton")
            {
                switch (premiumOpenMode)
                {
                    case SceneOpenMode.Default:

                        k.service.SendMessageToRenderPlayer("LoadBundle", premiumOpenParams);

                        break;
                    case SceneOpenMode.Related:

                        // Uses the first stored parameter, which
                        // ShowGalvodexOpenPremiumContentDialog found to be a RelatedStruct in this
                        // mode.
                        k.events.DoExecuteRelated(premiumOpenParams[0] as RelatedStruct);
                        break;
                    case SceneOpenMode.Menu3D:

                        k.windowDialogManager.ShowNavigateToMenu3DDialog();
                        break;
                    case SceneOpenMode.FromMenu3D:

                        k.events.DoCustomEvent("OnHasAccessToScene", premiumOpenParams);

                        break;

                }
            }
            galvodexOpenPremiumContentDialog.Hide();
            // related is nulled here. If the openRelated dialog closes after this,
            // OnWindowDialogClosed reads related.id, so it needs related set again by then.
            related = null;
            menu3dParams = new object[0];
        }
        else if (dialog == galvodexRegisterNewAccountDialog)
        {
            // On desktop and web players, yes and no hide the dialog at once and open the login or
            // account-creation page under the data source's base URL. Other buttons use a normal
            // Hide. On the GalvoDex mobile players, the host app is called and the dialog stays
            // open.
            if (RenderPlayer.renderPlayer.playerMode != RenderPlayerMode.GalvoDex_Ios &&
                RenderPlayer.renderPlayer.playerMode != RenderPlayerMode.GalvoDex_Android)
            {
                if (button == "yesButton")
                {
                    galvodexRegisterNewAccountDialog.HideImmediate();

                    Application.OpenURL(k.dataSource.GetBaseUrl() + "/user.php?cmd=login");


                }
                else if (button == "noButton")
                {
                    galvodexRegisterNewAccountDialog.HideImmediate();

                    Application.OpenURL(k.dataSource.GetBaseUrl() + "/User/createAccount");
                }
                else
                {
                    galvodexRegisterNewAccountDialog.Hide();
                }
            }
            else
            {
                if (button == "yesButton")
                {
                    AppCallback("LOGIN", galvodexRegisterNewAccountDialog.GetLexikonId());
                }
                else if (button == "noButton")
                {
                    AppCallback("REGISTRATION", galvodexRegisterNewAccountDialog.GetLexikonId());
                }
            }
        }
        else if (dialog == criticalUpdateDialog)
        {
            if (button == "yesButton")
            {
                criticalUpdateDialog.Hide();
                // The update download starts before the quit request, so the download is already
                // running when quitting begins.
                RenderPlayer.renderPlayer.selfUpdater.DownloadUpdateOnOtherPlatforms();
                
                StartCoroutine(k.service.ApplicationQuitRequest(ApplicationQuitEvent.QuitDialogWindowYes));                
            }
            else if (button == "noButton")
            {
                criticalUpdateDialog.Hide();
                StartCoroutine(k.service.ApplicationQuitRequest(ApplicationQuitEvent.QuitDialogWindowYes));
            }
            else
            {
                criticalUpdateDialog.Hide();
            }
        }
        else if (dialog == commonUpdateDialog)
        {
            if (button == "yesButton")
            {
                commonUpdateDialog.Hide();
                RenderPlayer.renderPlayer.selfUpdater.DownloadUpdateOnOtherPlatforms();

                StartCoroutine(k.service.ApplicationQuitRequest(ApplicationQuitEvent.QuitDialogWindowYes));
            }
            else if (button == "noButton")
            {
                commonUpdateDialog.Hide();
            }
            else
            {
                commonUpdateDialog.Hide();
            }
        }
        else if (dialog == updateFailedDialog)
        {
            if (button == "yesButton")
            {
                updateFailedDialog.Hide();
                StartCoroutine(k.service.ApplicationQuitRequest(ApplicationQuitEvent.QuitDialogWindowYes));
            }
            else
            {
                updateFailedDialog.Hide();
            }
        }
    }

    /// <summary>
    /// Hands control back to the host app by starting RenderPlayer's OnQuitToApp with parameters
    /// [ToolBarExitButton, null, action, lexikonId]. The actions passed here are PURCHASE, LOGIN
    /// and REGISTRATION.
    /// </summary>
    private void AppCallback(string action, string lexikonId)
    {
        Debug.Log("AppCallback " + action + " és " + lexikonId);

        object[] _params = new object[] { ApplicationQuitEvent.ToolBarExitButton, null, action, lexikonId };

        StartCoroutine(RenderPlayer.renderPlayer.OnQuitToApp(_params));
    }

    /// <summary>
    /// A click on any control button hides the narration loading dialog if it exists. The
    /// parameters are ignored.
    /// </summary>
    virtual public void OnControlButtonClick(object[] _params)
    {
        if (initialized)
        {
            if (narrationLoadingDialog != null)
            {
                narrationLoadingDialog.Hide();
            }
        }
    }

    /// <summary>
    /// Reloads the text of each dialog listed here that exists. The narration loading dialog is
    /// hidden first. The GalvoDex dialogs reuse the stored date and count for their placeholders.
    /// loadFailedDialog is absent because it reloads its text on every show, and the three update
    /// dialogs are also absent.
    /// </summary>
    virtual public void OnLanguageChanged(object[] _params)
    {
        if (initialized)
        {
            if (quitDialog != null)
            {
                SetupMessages("quitWindow", quitDialog);
            }

            if (backToMenu3DDialog != null)
            {
                SetupMessages("backToMenu3DWindow", backToMenu3DDialog);
            }

            if (openRelatedDialog != null)
            {
                SetupMessages("openRelatedDialog", openRelatedDialog);
            }

            if (navigateToMenu3DDialog != null)
            {
                SetupMessages("navigateToMenu3DWindow", navigateToMenu3DDialog);
            }

            if (narrationLoadingDialog != null)
            {
                narrationLoadingDialog.Hide();
                SetupMessages("narrationLoadingDialog", narrationLoadingDialog);
            }

            if (galvodexFreeLimitReachedDialog != null)
            {
                SetupMessages("galvodexFreeLimitReachedDialog", galvodexFreeLimitReachedDialog);
            }

            if (galvodexOpenPremiumContentDialog != null)
            {
                SetupMessages("galvodexOpenPremiumContentDialog", galvodexOpenPremiumContentDialog);
            }

			if (galvodexRegisterNewAccountDialog != null)
			{
				SetupMessages("galvodexRegisterNewAccountDialog", galvodexRegisterNewAccountDialog);
			}

			if (accessForbiddenDialog != null)
			{
				SetupMessages("accessForbiddenDialog", accessForbiddenDialog);
			}

            if (unknownErrorContactDialog != null)
            {
                SetupMessages("unknownErrorContactDialog", unknownErrorContactDialog);
            }

            if (bigScreenDialog != null)
            {
                SetupMessages("bigScreenDialog", bigScreenDialog);
            }

            if (bigScreenBookLicenceDialog != null)
            {
                SetupMessages("bigScreenBookLicenceDialog", bigScreenBookLicenceDialog);
            }

            if  (bigScreenStudentDialog != null)
            {
                SetupMessages("bigScreenStudentDialog", bigScreenStudentDialog);
            }

            if   (bigScreenFreeUserDialog != null)
            {
                SetupMessages("bigScreenFreeUserDialog", bigScreenFreeUserDialog);
            }
        }
    }

    /// <summary>
    /// Reads windows/&lt;dialogName&gt; from the language service data. Each key that is present is
    /// copied, and each missing key becomes an empty string. If the lookup throws, for example
    /// because there is no entry for dialogName, an error is logged and every value keeps the "..."
    /// default. UpdateText runs in both cases.
    /// </summary>
    void SetupMessages(string dialogName, kWindowDialog dialog)
    {
        string title = "...";
        string msg = "...";
        string yesButton = "...";
        string noButton = "...";
        string cancelButton = "...";

        try
        {
            LitJson.JsonData _window = kData.language.service["windows"][dialogName];

            if (kJson.JsonContainsKey(_window, "titleMessage"))
            {
                title = kJson.JsonToString(_window["titleMessage"]);
            }
            else
            {
                title = "";
            }

            if (kJson.JsonContainsKey(_window, "dialogMessage"))
            {
                msg = kJson.JsonToString(_window["dialogMessage"]);
            }
            else
            {
                msg = "";
            }

            if (kJson.JsonContainsKey(_window, "yesButton"))
            {
                yesButton = kJson.JsonToString(_window["yesButton"]);
            }
            else
            {
                yesButton = "";
            }

            if (kJson.JsonContainsKey(_window, "noButton"))
            {
                noButton = kJson.JsonToString(_window["noButton"]);
            }
            else
            {
                noButton = "";
            }

            if (kJson.JsonContainsKey(_window, "cancelButton"))
            {
                cancelButton = kJson.JsonToString(_window["cancelButton"]);
            }
            else
            {
                cancelButton = "";
            }
        }
        catch (Exception)
        {
            RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE_LANG + " - windows/" + dialogName);
        }
        
        dialog.UpdateText(title, msg, yesButton, noButton, cancelButton);

        // Compared by reference, so this only matches once the caller has assigned the dialog
        // field. Each Show method does that before calling here.
        if (dialog == galvodexOpenPremiumContentDialog)
        {
            // The integer is turned into a string by concatenating it with an empty string. Every
            // occurrence of the placeholder is replaced.
            dialog.SetDialogMsg(dialog.GetDialogMsg().Replace("%remainingSceneNum%", galvodexApiRemainingSceneNumber + ""));
        }
        else if (dialog == galvodexFreeLimitReachedDialog)
        {
            dialog.SetDialogMsg(dialog.GetDialogMsg().Replace("%limitResetDate%", galvodexApiRemainingResetDate));
        }
    }

    /// <summary>
    /// Replays the interrupted request according to premiumOpenMode. Default goes through
    /// CheckAccessAndLoadBundle, Related and FromMenu3D go through the access manager with the
    /// stored params, and Menu3D passes a fresh one-element array holding null instead of the
    /// stored params.
    /// </summary>
    virtual public void ExecuteQueuedSceneStartRequest()
    {
        switch (premiumOpenMode)
        {
            case SceneOpenMode.Default:
                k.service.SendMessageToRenderPlayer("CheckAccessAndLoadBundle", premiumOpenParams);
                break;
            case SceneOpenMode.Related:
                StartCoroutine(k.galvoDexSceneAccessManager.RequestOpenRelated(premiumOpenParams));
                break;
            case SceneOpenMode.Menu3D:
                StartCoroutine(k.galvoDexSceneAccessManager.RequestOpen3DMenu(new object[1]));
                break;
            case SceneOpenMode.FromMenu3D:
                StartCoroutine(k.galvoDexSceneAccessManager.RequestOpenFrom3DMenu(premiumOpenParams));
                break;
        }
    }

    /// <summary>
    /// Focus events arriving while waitForFocusRegisterDialog is true each trigger a replay,
    /// because the replay itself does not clear the flag.
    /// </summary>
    virtual public void OnApplicationFocus(bool hasFocus)
    {
        // ha ráfókuszál az ablakra, visszatérünk a browserben lévő regisztrációról, GalvoDex módban
        if (hasFocus && waitForFocusRegisterDialog)
        {
            ExecuteQueuedSceneStartRequest();
        }
    }

    /// <summary>
    /// _params[0] is the closed dialog's windowId. Closing the registration dialog stops the focus
    /// replay, and closing the openRelated dialog raises the closed event with related.id and
    /// deactivates the related buttons again.
    /// </summary>
    virtual public void OnWindowDialogClosed(object[] _params)
    {
        string windowId = System.Convert.ToString(_params[0]);

        if (kUtils.StringsEqual(windowId, "galvodexRegisterNewAccountDialog"))
        {
            waitForFocusRegisterDialog = false;
        }

        if (kUtils.StringsEqual(windowId, "openRelatedDialog"))
        {
            k.events.DoOpenRelatedDialogClosed(related.id);
            k.controlButtons.DeactivateRelatedButtons();
            
        }
    }
}
