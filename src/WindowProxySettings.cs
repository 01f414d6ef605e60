/*
 * A proxy-settings dialog drawn with Unity's immediate-mode GUI. Update loads the localized title
 * and labels from the language service JSON, and Content lays out three rows, each a label and a
 * field, plus OK and Cancel buttons, on every GUI event. OK saves the entered values to
 * PlayerPrefs, passes them to a download manager, reloads the scene and hides the window. Cancel
 * only hides it. The skin-change and language-change handlers clear flags, so the style and texts
 * are fetched again on the next Content or Update call.
 */
using System;
using LitJson;
using UnityEngine;

[System.Serializable]
public class WindowProxySettings : kWindow
{
	protected bool updateGUIStyle = true;
	protected string labelServer = "";
	protected string labelUsername = "";
	protected string labelPassword = "";
	protected string labelButtonOk = "";
	protected string labelButtonCancel = "";
	protected GUIStyle windowStyle;
    protected int firstColumnMinWidth;

	protected string server = "";
	protected string username = "";
	protected string password = "";

    protected bool textsUpdated;

    public override void Content(Rect rect, bool isRTL, Event eventReference)
    {
        // The style lookup is cached. It runs again only after OnSkinChanged sets the flag, and it
        // waits while GUI.skin is unset.
        if(updateGUIStyle && GUI.skin)
        {
			windowStyle = GUI.skin.GetStyle("Window Dialog Label");
			updateGUIStyle = false;
        }

        // The label column takes the width of the widest of the three labels, floored to whole
        // pixels, so the fields line up. For example, widths of 52.4, 70.9 and 66.0 give 70.
        firstColumnMinWidth = Mathf.FloorToInt(Mathf.Max(windowStyle.CalcSize(new GUIContent(labelServer)).x, windowStyle.CalcSize(new GUIContent(labelUsername)).x, windowStyle.CalcSize(new GUIContent(labelPassword)).x));

        if(windowStyle != null)
        {
			GUILayout.BeginVertical(windowStyle);

			GUILayout.BeginHorizontal();
			GUILayout.Label(labelServer, GUILayout.Width(firstColumnMinWidth));
			// The field fills the remaining width: 300 wide with a 70 label column and 20 of
			// horizontal padding gives 210.
			server = GUILayout.TextField(server, GUILayout.Width(rect.width-firstColumnMinWidth-windowStyle.padding.horizontal));
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label(labelUsername, GUILayout.Width(firstColumnMinWidth));
			username = GUILayout.TextField(username, GUILayout.Width(rect.width-firstColumnMinWidth-windowStyle.padding.horizontal));
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label(labelPassword, GUILayout.Width(firstColumnMinWidth));
			password = GUILayout.PasswordField(password, '*', GUILayout.Width(rect.width-firstColumnMinWidth-windowStyle.padding.horizontal));
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			// The settings are stored and applied before the scene reload runs. Only after that is
			// the window hidden.
			if(GUILayout.Button(labelButtonOk))
			{
				SendProxySettings();
				ReloadScene();
				Hide();
			}

			if(GUILayout.Button(labelButtonCancel))
			{
				Hide();
			}
			GUILayout.EndHorizontal();

			GUILayout.EndVertical();
		}

		// Only resize on repaint-events
		if(eventReference.type == EventType.Repaint)
		{
			// The last rect is the vertical group, so the height follows the content while the
			// width stays as given.
			Rect guiRect = GUILayoutUtility.GetLastRect();
			ResizeToContentSize(Mathf.FloorToInt(rect.width), Mathf.FloorToInt(guiRect.height));
		}
    }

    public override void Update()
    {
        base.Update();

        UpdateTexts();
    }

    protected virtual void UpdateTexts()
    {
        // The texts are read once per language. Until the data and the language service exist, the
        // check is repeated on every Update.
        if(!textsUpdated && k.data != null && kData.language != null && kData.language.service != null)
        {
            // If the key is absent, the flag is still set, so the labels keep their previous
            // values until the language changes.
            if(kJson.JsonContainsKey(kData.language.service, "windows/proxySettings"))
            {
                JsonData windowData = kData.language.service["windows"]["proxySettings"];

                title = kJson.JsonToString(windowData["title"]);
                labelServer = kJson.JsonToString(windowData["server"]);
                labelUsername = kJson.JsonToString(windowData["username"]);
                labelPassword = kJson.JsonToString(windowData["password"]);
                labelButtonOk = kJson.JsonToString(windowData["yesButton"]);
                labelButtonCancel = kJson.JsonToString(windowData["noButton"]);
            }

            textsUpdated = true;
        }
    }

    protected virtual void SendProxySettings()
    {
        // Store setting in PlayerPrefs
        PlayerPrefs.SetString("RENDERPLAYER_PS", kConverter.EncodeBase64(server));
        PlayerPrefs.SetString("RENDERPLAYER_PU", kConverter.EncodeBase64(username));
        PlayerPrefs.SetString("RENDERPLAYER_PP", kConverter.EncodeBase64(password));

        // Set proxy settings
        if(k.downloadManager != null)
            k.downloadManager.SetProxySettings(server, username, password);
		else if(RenderPlayer.downloadManager != null)
			RenderPlayer.downloadManager.SetProxySettings(server, username, password);
    }

    protected virtual void ReloadScene()
    {
        RenderPlayer.renderPlayer.ReloadScene();
    }

    public virtual void OnSkinChanged(object[] _params)
    {
        updateGUIStyle = true;
    }

    public override void OnLanguageChanged(object[] _params)
    {
        textsUpdated = false;
    }
}
