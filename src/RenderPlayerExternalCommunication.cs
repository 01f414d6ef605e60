using System;
using System.Linq;
using UnityEngine;
using LitJson;
using Debug = RenderSharp.Debug;

/// <summary>
/// The link with the application that embeds the player. It sits on the RenderPlayer's object,
/// so the JSON messages that the service sends out (kEvents.DoSendJsonMsgToTelriLia, broadcast as
/// OnSendJsonMsgToTelriLia to the RenderPlayer's object) reach it, and it passes them on to the
/// embedding application through onJsonMsgToTelriLia.
/// The embedding application hands its messages in through OnReceiveJsonMsgFromTelriLia. They are
/// queued and handled in Update, so a disabled component holds them back:
/// - an open message (a dbinit JSON with "bundleUrl") is passed to RenderPlayer.RunAsValdatroApp,
///   and waits while a bundle is loading;
/// - any other message is a request ({"OnRequestForFullScreen":{...}}, ...) for
///   RenderPlayer.ExecuteTelriLiaRequest, and waits until a bundle runs and its project has started,
///   since the requests act on the running project's service.
/// </summary>
[System.Serializable]
public class RenderPlayerExternalCommunication : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Raised with each JSON message that goes out to the embedding application.
    /// </summary>
    public event Action<string> onJsonMsgToTelriLia;

    private string[] incomingMessages = new string[0];
    private bool wasExternalOpening = false;
    private bool bundleRun = false;
    private bool bundleIsLoading = false;
    private string developmentBundleBaseUrl = "";

    /// <summary>
    /// True once the embedding application has opened a project through an open message.
    /// </summary>
    public virtual bool WasExternalOpening()
    {
        return wasExternalOpening;
    }

    /// <summary>
    /// An open message whose bundleUrl has no protocol names a bundle under this base url.
    /// </summary>
    public virtual void SetDevelopmentBundleBaseUrl(string url)
    {
        developmentBundleBaseUrl = url;
    }

    public virtual void SetBundleRun(bool _bundleRun)
    {
        bundleRun = _bundleRun;
    }

    public virtual void SetBundleIsLoading(bool _bundleIsLoading)
    {
        bundleIsLoading = _bundleIsLoading;
    }

    /// <summary>
    /// Outgoing: every non-empty string of _params goes to the embedding application, in order.
    /// </summary>
    public virtual void OnSendJsonMsgToTelriLia(object[] _params)
    {
        if (_params == null)
        {
            return;
        }
        foreach (object param in _params)
        {
            string json = param as string;
            if (!string.IsNullOrEmpty(json) && onJsonMsgToTelriLia != null)
            {
                onJsonMsgToTelriLia(json);
            }
        }
    }

    /// <summary>
    /// Incoming: a JSON message from the embedding application. It is handled in a later Update,
    /// after the messages that came in before it.
    /// </summary>
    public virtual void OnReceiveJsonMsgFromTelriLia(string json)
    {
        if (!string.IsNullOrEmpty(json))
        {
            incomingMessages = incomingMessages.Concat(new string[] { json }).ToArray();
        }
    }

    public virtual void Update()
    {
        // Messages are handled in the order they came in. One that has to wait stays in the queue
        // without holding back the others, e.g. a request does not hold back an open message.
        string[] waiting = new string[0];
        while (incomingMessages.Length > 0)
        {
            string json = incomingMessages[0];
            incomingMessages = incomingMessages.Skip(1).ToArray();
            if (!HandleIncomingMessage(json))
            {
                waiting = waiting.Concat(new string[] { json }).ToArray();
            }
        }
        incomingMessages = waiting.Concat(incomingMessages).ToArray();
    }

    /// <summary>
    /// Returns false when the message has to wait, true when it is done with (handled or dropped).
    /// </summary>
    protected virtual bool HandleIncomingMessage(string json)
    {
        JsonData jd = null;
        try
        {
            jd = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(json));
        }
        catch (Exception e)
        {
            Debug.LogError("RenderPlayerExternalCommunication: the message is not JSON (" + e.Message + "): " + json, this);
            return true;
        }

        if (kJson.JsonContainsKey(jd, "bundleUrl"))
        {
            if (bundleIsLoading)
            {
                return false;
            }
            wasExternalOpening = true;
            RenderPlayer.renderPlayer.RunAsValdatroApp(ResolveBundleUrl(jd, json));
        }
        else
        {
            if (!bundleRun || !kGlobals.sceneStarted)
            {
                return false;
            }
            RenderPlayer.renderPlayer.ExecuteTelriLiaRequest(json);
        }
        return true;
    }

    protected virtual string ResolveBundleUrl(JsonData jd, string json)
    {
        string bundleUrl = ((IJsonWrapper)jd["bundleUrl"]).GetString();
        if (string.IsNullOrEmpty(developmentBundleBaseUrl) || kUtils.HasProtocol(bundleUrl))
        {
            return json;
        }
        jd["bundleUrl"] = developmentBundleBaseUrl.TrimEnd(new char[] { '/' }) + "/" + bundleUrl.TrimStart(new char[] { '/' });
        return jd.ToJson();
    }
}
