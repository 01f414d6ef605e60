/*
 * Tracks a list of DownloadStruct entries and builds them from URLs that are normalised first: a
 * protocol is added, the secure protocol is forced unless a proxy is on, and doubled slashes are
 * collapsed. CreateDownload only builds or reuses an entry; the caller must pass it to AddDownload
 * for Update to poll it each frame and for GetTexture to find it. The class also fetches an mwid
 * from the auth API, turns it into request headers and a User-Agent, holds proxy settings, and can
 * rewrite non-API URLs from the base URL to a CDN URL.
 */
using LitJson;
using UnityEngine;
using Debug = RenderSharp.Debug;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

/// <summary>
/// 
/// </summary>
[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Utils/DownloadManager")]
public class kDownloadManager : kAsset {

    #region Public variables

    /// <summary>
    /// Shared list searched by the CreateDownload overloads and GetTexture. It is replaced with a
    /// new array on every add or remove rather than changed in place.
    /// </summary>
    public DownloadStruct[] downloads;
    public bool useProxy;
    public EditorProxySettingsStruct editorProxySettings;

    #endregion
    #region Private variables

    /// <summary>
    /// Defaults to false, so RedirectToCdnIfPossible leaves URLs unchanged until
    /// SetCdnEnabled(true) is called.
    /// </summary>
    private bool useCdn;
    private string cdnUrl = "";
    private string downloadDirectory = "";
    private ICredentials credentials;
    private WebProxy proxy;
    private bool forceSecureProtocol;
    private bool cacheMaintanceNeeded;
    private string lastRequestedMwid = "";

    #endregion

    /// <summary>
    /// 
    /// </summary>
    public kDownloadManager() {
        downloads = new DownloadStruct[0];
        editorProxySettings = new EditorProxySettingsStruct();
        cdnUrl = "";
        downloadDirectory = "";
        // Secure-protocol forcing is on by default and can be turned off with
        // SetSecureProtocolForcing(false).
        forceSecureProtocol = true;
        cacheMaintanceNeeded = true;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="b"></param>
    public virtual void SetCacheMaintanceNeeded(bool b) {
        cacheMaintanceNeeded = b;
    }

    /// <summary>
    /// 
    /// </summary>
    public virtual void Start() {
        // Until Start runs the directory is empty, so DeleteDownloadedFiles finds no folder and
        // does nothing.
        downloadDirectory = Application.persistentDataPath + "/TempDownloadFiles/";
    }

    /// <summary>
    /// 
    /// </summary>
    public virtual void Update() {
        // Only entries using DownloadMethod.UnityWWW are polled here each frame; other methods are
        // not touched by this loop.
        foreach (DownloadStruct _download in downloads) {
            if (_download.GetDownloadMethod() == DownloadMethod.UnityWWW) {
                _download.UpdateFromWWW();
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <returns></returns>
    public Texture2D GetTexture(string _url) {
        int i = 0;
        // Returns the first exact URL match, so the caller must pass the URL as CreateDownload
        // normalised it, or null comes back.
        for (i=0 ; i<downloads.Length ; i++) {
            if (downloads[i].url == _url) {
                return downloads[i].texture;
            }
        }
        return null;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public virtual string GetDownloadDirectory() {
        return downloadDirectory;
    }

    public void RequestNewMwId() {
        StartCoroutine(GetNewMwId());
    }

    public IEnumerator GetNewMwId() {
        yield return StartCoroutine(GetNewMwId(""));
    }

    public IEnumerator GetNewMwId(string url) {

        string host = "";
        string mwid = "";

        // An empty or null url falls back to the player's base URL, so GetNewMwId() and
        // GetNewMwId("") call the same endpoint.
        if(String.IsNullOrEmpty(url)) { 
            host = RenderPlayer.renderPlayer.GetBaseUrl();
        } else {
            host = url;
        }
        
        // _useExisting is false, so each request builds a fresh entry instead of reusing an
        // earlier mwid response.
        DownloadStruct download = this.CreateDownload(host + "/Auth/api/requestMwId", false, DownloadMethod.WebRequest);
        // Marking the entry read-only keeps it in the list when ClearDownloads runs.
        download.SetReadOnly(true);
        yield return StartCoroutine(download.WaitForDownload());
        JsonData downloadJsonData = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(download.text));

        if (kJson.JsonContainsKey(downloadJsonData, "mwid")) {
            mwid = kJson.JsonToString(downloadJsonData["mwid"]);
            lastRequestedMwid = mwid;
            RenderPlayer.renderPlayer.SetMwId(mwid);
            RenderPlayer.renderPlayer.SetSessionID(mwid);
            Debug.Log("Kapott MWID.");
        } else {
            Debug.LogError("Nem kaptunk MWID-t az Api-tól");
        }

        // Yields one frame at a time until the player reports the new mwid. The loop is skipped
        // when no mwid arrived, so a failed request ends the coroutine at once.
        while (!String.IsNullOrEmpty(mwid) && RenderPlayer.renderPlayer.GetMwId() != mwid) {
            yield return null;
        }

    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_mwid"></param>
    /// <returns></returns>
    public Dictionary<string, string> GetRequestHeader(string _mwid) {
        // With mwid "abc" the result holds User-Agent, Accept, mwid: abc and Cookie:
        // PHPSESSID=abc. With a null or empty mwid only the first two headers are added.
        Dictionary<string, string> _dictionary = new Dictionary<string, string>();

        _dictionary.Add("User-Agent", AssembleUserAgent(_mwid, "UnityPlayer"));
        _dictionary.Add("Accept", "*/*");

        if (!String.IsNullOrEmpty(_mwid)) {
            _dictionary.Add("mwid", _mwid);
            _dictionary.Add("Cookie", "PHPSESSID=" + _mwid);
        }

        return _dictionary;
    }

    public string AssembleUserAgent(string _mwid, string customUserAgentInfo) {

        // application name
        string appName = "";
        appName = "M3D_ANDROID";

        // application version
        string appVersion = "";
        // With prefix 1, version 2 and build 3, and customUserAgentInfo "UnityPlayer", the result
        // is "M3D_ANDROID/1.2.3 (UnityPlayer <device model>)".
        appVersion = RenderPlayer.renderPlayer.versionNumberPrefix + "." + RenderPlayer.renderPlayer.versionNumber + "." + RenderPlayer.renderPlayer.buildNumber;

        // device model
        string deviceModel = customUserAgentInfo + " " + SystemInfo.deviceModel;
        
        string _userAgentHeader = appName + "/" + appVersion + " (" + deviceModel + ")";
        return _userAgentHeader;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public virtual bool UseProxy() {
        return useProxy;
    }


    public virtual bool UseProxy(string _url) {
        // A URL containing "localhost:" never uses the proxy, while a null URL follows the
        // useProxy flag alone.
        return useProxy && (_url == null || (_url != null && _url.IndexOf("localhost:") < 0));
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public virtual IWebProxy GetProxy() {
        return proxy;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_server"></param>
    /// <param name="_username"></param>
    /// <param name="_password"></param>
    public virtual void SetProxySettings(string _server, string _username, string _password) {
        UnityEngine.Debug.Log(_server + " " + _username);
        // When both username and password are empty, the proxy is built without credentials. In
        // both branches local addresses bypass the proxy, because the second argument is true.
        if(kUtils.StringEmpty(_username) && kUtils.StringEmpty(_password)) {
            proxy = new WebProxy(_server, true);
        } else {
            credentials = new NetworkCredential(_username, _password);
            proxy = new WebProxy(_server, true, null, credentials);
        }
        // Enabling the proxy stops CreateDownload from forcing the secure protocol, and the
        // plain-URL overloads also skip removing doubled slashes.
        useProxy = true;
        Debug.Log(">>> Using proxy...");
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <returns></returns>
    public virtual DownloadStruct CreateDownload(string _url) {
        return this.CreateDownload(_url, true);
    }

    public virtual DownloadStruct CreateDownload(string _url, string[] _downloadsToWait) {
        return this.CreateDownload(_url, true, _downloadsToWait);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <param name="_useExisting"></param>
    /// <returns></returns>
    public virtual DownloadStruct CreateDownload(string _url, bool _useExisting) {
        return this.CreateDownload(_url, _useExisting, new string[0], DownloadMethod.UnityWWW);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <param name="_useExisting"></param>
    /// <returns></returns>
    public virtual DownloadStruct CreateDownload(string _url, bool _useExisting, string[] _downloadsToWait) {
        return this.CreateDownload(_url, _useExisting, _downloadsToWait, DownloadMethod.UnityWWW);
    }

    public virtual DownloadStruct CreateDownload(string _url, bool _useExisting, DownloadMethod _method) {
        return this.CreateDownload(_url, _useExisting, new string[0], _method);
    }

    /// <summary>
    /// Builds or reuses an entry but never adds it to the downloads list; AddDownload does that.
    /// </summary>
    public virtual DownloadStruct CreateDownload(string _url, bool _useExisting, string[] _downloadsToWait, DownloadMethod _method) {
        int i = 0;
        bool secureProtocolForced = false;

        _url = kUtils.AddHttpProtocol(_url);

        // Both rewrites run only without a proxy. In this branch useProxy is false, so
        // UseProxy(_url) is false too and forcing depends only on forceSecureProtocol.
        if(!UseProxy()) {
            if (forceSecureProtocol && !UseProxy(_url)) {
                // The URL is compared before and after forcing so the entry can record whether its
                // protocol was changed.
                if (!kUtils.StringsEqual(_url, kUtils.ForceSecureProtocol(_url))) {
                    secureProtocolForced = true;
                }
                _url = kUtils.ForceSecureProtocol(_url);
            }
            _url = this.RemoveDoubleSlashInUrl(_url);
        }

        // Matching uses the normalised URL, and aborted or errored entries are skipped, so a
        // failed download is not handed back again.
        if (_useExisting == true) {
            for (i=0 ; i<downloads.Length ; i++) {
                if (downloads[i].url == _url && !downloads[i].GetIsAborted() && String.IsNullOrEmpty(downloads[i].error)) {
                    return downloads[i];
                }
            }
        }

        DownloadStruct _download = new DownloadStruct(_url, _downloadsToWait, _method);
        _download.SetForceSecureProtocol(secureProtocolForced);

        return _download;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <param name="_version"></param>
    /// <param name="_crc"></param>
    /// <returns></returns>
    public virtual DownloadStruct CreateDownload(string _url, int _version, uint _crc) {
        return this.CreateDownload(_url, _version, _crc, new string[0]);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <param name="_version"></param>
    /// <param name="_crc"></param>
    /// <param name="_downloadsToWait"></param>
    /// <returns></returns>
    public virtual DownloadStruct CreateDownload(string _url, int _version, uint _crc, string[] _downloadsToWait) {
        int i = 0;
        bool secureProtocolForced = false;

        _url = kUtils.AddHttpProtocol(_url);

        // Unlike the plain overload, doubled slashes below are removed even when a proxy is used.
        if (!UseProxy() && forceSecureProtocol && !UseProxy(_url)) {
            if (!kUtils.StringsEqual(_url, kUtils.ForceSecureProtocol(_url))) {
                secureProtocolForced = true;
            }
            _url = kUtils.ForceSecureProtocol(_url);
        }

        _url = this.RemoveDoubleSlashInUrl(_url);

        // Reuse here checks the URL only, so an aborted or failed entry with the same URL is
        // returned as it is.
        for (i=0 ; i<downloads.Length ; i++) {
            if (downloads[i].url == _url) {
                return downloads[i];
            }
        }
        DownloadStruct _download = new DownloadStruct(_url, _version, _crc, _downloadsToWait);
        _download.SetForceSecureProtocol(secureProtocolForced);

        return _download;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <returns></returns>
    public virtual string RemoveDoubleSlashInUrl(string _url) {
        _url = _url.Replace("://", ":::");
        _url = _url.Replace("//", "/");
        _url = _url.Replace(":::", "://");

        return _url;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_download"></param>
    public virtual void AddDownload(DownloadStruct _download) {
        bool alreadyAdded = false;
        // Entries are compared with ==, and an entry that is already present is not added twice.
        foreach (DownloadStruct downloadStruct in downloads) {
            if (downloadStruct == _download) {
                alreadyAdded = true;
            }
        }
        if (!alreadyAdded) {
            downloads = downloads.Concat(new DownloadStruct[]{_download}).ToArray();
        }    
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_download"></param>
    public virtual void RemoveDownload(DownloadStruct _download) {
        DownloadStruct[] tmpDownloads = new DownloadStruct[0];
        // Every entry equal to _download is dropped, not just the first one.
        foreach (DownloadStruct downloadStruct in downloads) {
            if (downloadStruct != _download) {
                tmpDownloads = tmpDownloads.Concat(new DownloadStruct[]{downloadStruct}).ToArray();
            }
        }
        downloads = tmpDownloads;
    }

    /// <summary>
    /// 
    /// </summary>
    public virtual void ClearDownloads() {
        int i = 0;
        DownloadStruct[] _tmpDownloads = new DownloadStruct[0];
        // Only read-only entries survive, such as the mwid request made in GetNewMwId.
        for (i=0 ; i<downloads.Length ; i++) {
            if (downloads[i].IsReadOnly()) {
                _tmpDownloads = _tmpDownloads.Concat(new DownloadStruct[]{downloads[i]}).ToArray();
            }
        }
        downloads = _tmpDownloads;
    }

    /// <summary>
    /// 
    /// </summary>
    public virtual void DeleteDownloadedFiles() {
        if(Directory.Exists(downloadDirectory)) {
            // Deletes only the top-level files; subfolders and their contents are left in place.
            string[] files = Directory.GetFiles(downloadDirectory);
            foreach (string _file in files) {
                if (File.Exists(_file)) {
                    File.Delete(_file);
                }
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_state"></param>
    public virtual void SetSecureProtocolForcing(bool _state) {
        forceSecureProtocol = _state;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_cdnUrl"></param>
    public virtual void SetCdnUrl(string _cdnUrl) {
        // Leading and trailing slashes and backslashes are trimmed so the value lines up with the
        // trimmed base URL that RedirectToCdnIfPossible replaces.
        cdnUrl = _cdnUrl.Trim(new char[]{'/', '\\'});
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public virtual string GetCdnUrl() {
        return cdnUrl;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_enabled"></param>
    public virtual void SetCdnEnabled(bool _enabled) {
        useCdn = _enabled;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <returns></returns>
    public virtual bool IsApiCall(string _url) {
        // Substring matches anywhere in the URL. Any URL containing one of these paths counts as
        // an API call and is never redirected to the CDN.
        if (_url.Contains("/Lexikon/api/open3D")) {
            return true;
        }

        if (_url.Contains("/Lexikon/api/logOpenEvent")) {
            return true;
        }

        if (_url.Contains("/Lexikon/api/initM3DApp")) {
            return true;
        }
        
        if (_url.Contains("/Base/api/date")) {
            return true;
        }
        
        if (_url.Contains("/Mobile/api/auth")) {
            return true;
        }
        
        if (_url.Contains("/User/createAccount")) {
            return true;
        }

        if (_url.Contains("/user.php?cmd=login")) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <returns></returns>
    public virtual string RedirectToCdnIfPossible(string _url) {
        string redirectedUrl = _url;
        
        // Redirects only when the CDN is enabled and the URL is not an API call; otherwise the
        // input comes back unchanged.
        if (!IsApiCall(_url) && useCdn) {

            string baseUrl = "";
            baseUrl = RenderPlayer.renderPlayer.GetBaseUrl();
            // The base URL is trimmed the same way as cdnUrl, so the replacement does not leave a
            // doubled or missing slash.
            baseUrl = baseUrl.Trim(new char[]{'/', '\\'});
            if (_url.Contains(baseUrl)) {
                redirectedUrl = _url.Replace(baseUrl, cdnUrl);
            }
            // Both checks test the original _url. When the secure form of the base URL matches,
            // this result overwrites the one above and uses the secure form of cdnUrl.
            if (_url.Contains(kUtils.ForceSecureProtocol(baseUrl))) {
                redirectedUrl = _url.Replace(kUtils.ForceSecureProtocol(baseUrl), kUtils.ForceSecureProtocol(cdnUrl));
            }
        }
        
        return redirectedUrl;
        
    }
}
