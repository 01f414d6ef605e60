using LitJson;
using UnityEngine;
using System;
using System.IO;
using Debug = RenderSharp.Debug;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

[System.Serializable]
public class DownloadStruct {

    [HideInInspector]
    public string name;

    public AssetBundle assetBundle;
    public AudioClip audioClip;
    [HideInInspector]
    public byte[] bytes;
    /// <summary>
    /// Null or empty means success; otherwise it holds exception text, the WWW error or "Aborted".
    /// </summary>
    public string error;
    public bool isDone;
    public UnityEngine.Object movie;
    /// <summary>
    /// Fraction from 0 to 1, set from WebClient events or from the WWW, and set to 1 when a
    /// blocking download ends.
    /// </summary>
    public float progress;
    [HideInInspector]
    public string text;
    public Texture2D texture;
    /// <summary>
    /// After Initialize this is the rewritten URL; when the WWW finishes, it is replaced with the
    /// WWW's own URL.
    /// </summary>
    public string url;

    protected bool isAborted;
    /// <summary>
    /// The URL as passed in, before the CDN redirect, kept for the single retry in UpdateFromWWW.
    /// </summary>
    protected string fallbackUrl;
    protected DownloadMethod downloadMethod;
    protected float startTime;
    protected float timeTaken;
    protected DownloadType downloadType;
    protected kDownloadManager downloadManager;
    protected bool readOnly;
    protected bool fileDownloaded;
    protected bool useSpecialAccount;
    protected bool useCache;
    /// <summary>
    /// Becomes true on the first WWW error; it blocks a second retry and skips the CDN redirect
    /// when the URL is rebuilt.
    /// </summary>
    protected bool isFallback;
    protected WWW www;
    protected int cacheVersion;
    protected uint cacheCrc;
    protected WebClient client;

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public virtual bool GetIsAborted() {
        return this.isAborted;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_isAborted"></param>
    public virtual void SetIsAborted(bool _isAborted) {
        this.isAborted = _isAborted;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public virtual UnityEngine.WWW GetWWW() {
        return this.www;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_www"></param>
    public virtual void SetWWW(UnityEngine.WWW _www) {
        this.www = _www;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public virtual DownloadType GetDownloadType() {
        return this.downloadType;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_downloadType"></param>
    public virtual void SetDownloadType(DownloadType _downloadType) {
        this.downloadType = _downloadType;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public virtual DownloadMethod GetDownloadMethod() {
        return this.downloadMethod;
    }

    /// <summary>
    /// 
    /// </summary>
    public virtual void SetTime() {
        // Elapsed Unity game time in seconds since Initialize recorded startTime.
        this.timeTaken = Time.time - this.startTime;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    public DownloadStruct(string _url)
    : this(_url, DownloadMethod.UnityWWW) {
        
    }

    protected string localFilePath = "";

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <param name="downloadMethod"></param>
    public DownloadStruct(string _url, DownloadMethod downloadMethod) {
        // Constructors without a version and CRC pass false for caching; those with them pass
        // true.
        this.Initialize(_url, 0, 0, false, new string[0], downloadMethod);
    }
    
    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    public DownloadStruct(string _url, string[] _downloadsToWait) {
        this.Initialize(_url, 0, 0, false, _downloadsToWait, DownloadMethod.UnityWWW);
    }

    public DownloadStruct(string _url, string[] _downloadsToWait, DownloadMethod _method) {
        this.Initialize(_url, 0, 0, false, _downloadsToWait, _method);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <param name="_version"></param>
    /// <param name="_crc"></param>
    public DownloadStruct(string _url, int _version, uint _crc) {
        this.Initialize(_url, _version, _crc, true, new string[0], DownloadMethod.UnityWWW);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <param name="_version"></param>
    /// <param name="_crc"></param>
    /// <param name="_downloadsToWait"></param>
    public DownloadStruct(string _url, int _version, uint _crc, string[] _downloadsToWait) {
        this.Initialize(_url, _version, _crc, true, _downloadsToWait, DownloadMethod.UnityWWW);
    }
    
    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <param name="_version"></param>
    /// <param name="_crc"></param>
    /// <param name="_downloadsToWait"></param>
    public DownloadStruct(string _url, int _version, uint _crc, string[] _downloadsToWait, DownloadMethod downloadMethod) {
        this.Initialize(_url, _version, _crc, true, _downloadsToWait, downloadMethod);
    }

    /// <summary>
    /// 
    /// </summary>
    public virtual void SetDownloadManager() {
        this.downloadManager = RenderPlayer.downloadManager;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <param name="_version"></param>
    /// <param name="_crc"></param>
    /// <param name="_fromCache"></param>
    /// <param name="_downloadsToWait"></param>
    public virtual void Initialize(string _url, int _version, uint _crc, bool _fromCache, string[] _downloadsToWait, DownloadMethod _downloadMethod) {
        isDone = false;

        // On the first call from a constructor no manager is set yet, so it is fetched from
        // RenderPlayer before the CDN redirect needs it.
        if (this.downloadManager == null) {
            this.SetDownloadManager();
        }

        // On the fallback retry fallbackUrl already holds the original URL, so it is neither
        // overwritten nor redirected again.
        if(!isFallback) {
            fallbackUrl = _url;
            _url = downloadManager.RedirectToCdnIfPossible(_url);
        }

        downloadMethod = _downloadMethod;

        _url = _url.Replace("file://jar:", "jar:file://");
        
        // For a special account, any query and fragment are cut off and the account's two values
        // are appended as login parameters. The stored account is then cleared, so only this
        // download receives them.
        if (RenderPlayer.renderPlayer.HasSpecialAccount() && _url.IndexOf("text2speech") == -1) {
            useSpecialAccount = true;
            string[] specialAccount = RenderPlayer.renderPlayer.GetSpecialAccount();
            
            if (_url.IndexOf("?") > -1) {
                // "?"[0] is the char '?'; only the part before the first '?' is kept.
                _url = _url.Split("?"[0])[0];
            }
            if (_url.IndexOf("#") > -1) {
                _url = _url.Split("#"[0])[0];
            }

            _url = _url + "?loginname=" + specialAccount[0] + "&password=" + specialAccount[1];
            RenderPlayer.renderPlayer.SetSpecialAccount(new string[] { "", "" });
        }
        // The session postfix is added only when the URL has no session or login token, is not a
        // pre-encoded API call and is not text-to-speech or local.
        if (_url.IndexOf("PHPSESSID=") == -1 
            && _url.IndexOf("login_token=") == -1 
            && !IsSessionAlreadyEncoded(_url) 
            && _url.IndexOf("text2speech") == -1
            && _url.IndexOf("file://") == -1 
            && _url.IndexOf("localhost:") == -1
          ) {

            if (_url.IndexOf("?") == -1) {
                _url += RenderPlayer.renderPlayer.GetUrlSessionPostFix();
            } else {
                // When a query already exists, each '?' in the postfix becomes '&', e.g.
                // "a.php?x=1" plus "?PHPSESSID=s" gives "a.php?x=1&PHPSESSID=s".
                _url += RenderPlayer.renderPlayer.GetUrlSessionPostFix().Replace("?", "&");
            }
        }
        // Removes session parameters that have empty values, e.g. "?PHPSESSID=&x=1" becomes
        // "?x=1". PHPSESSID goes first, so "SID=&" cannot match its tail.
        _url = _url.Replace("PHPSESSID=&", "").Replace("SID=&", "").Replace("login_token=&", "");
        _url = kUtils.TrimEnd(_url, "PHPSESSID=");
        _url = kUtils.TrimEnd(_url, "SID=");
        _url = kUtils.TrimEnd(_url, "login_token=");

        // Local and localhost URLs lose their whole query string, including any session postfix
        // added above.
        if (_url.IndexOf("file://") > -1 || _url.IndexOf("localhost:") > -1) {
            if (_url.IndexOf("?") > -1) {
                _url = _url.Substring(0, _url.IndexOf("?"));
            }
        }

        url = _url;

        this.useCache = _fromCache && (_url.IndexOf("file://") == -1) && (_url.IndexOf("localhost:") == -1);
        this.cacheVersion = _version;
        this.cacheCrc = _crc;

        string directory = kUtils.ExtractDirectory(kUtils.ClearUrlParameterListFromEnd(_url));
        // The file name, with URL parameters removed, names the download and is the base of the
        // local file path used by the WebClient path.
        string fileName = kUtils.ExtractFileName(kUtils.ClearUrlParameterListFromEnd(_url));
        this.name = fileName;

        this.SetDownloadType(_url);

        if (this.downloadManager == null) {
            this.SetDownloadManager();
        }

        // The download is registered before any transfer starts, so the manager also sees
        // downloads that finish synchronously below.
        this.downloadManager.AddDownload(this);

        string sessionId = "";

        sessionId = RenderPlayer.renderPlayer.GetMwId();

        string customUserAgentInfo = "";

        startTime = Time.time;

        // Ha proxy-ra van szükség...
        if (this.downloadManager.UseProxy(this.url) || downloadMethod == DownloadMethod.UnityWebClient) {

            // Forcing WebClient here lets DownloadFileCallback later switch the method to UnityWWW
            // for loading the saved file.
            downloadMethod = DownloadMethod.UnityWebClient;

            this.client = new WebClient();
            client.Encoding = Encoding.UTF8;

            Debug.Log(">>> Getting proxy: " + kUtils.ClearUrlParameterListFromEnd(this.url));
            // Proxy, user agent, mwid and cookie headers are set only when the manager asks for a
            // proxy; a WebClient download requested directly uses none of them.
            if (this.downloadManager.UseProxy(_url)) {
                
                client.Proxy = this.downloadManager.GetProxy();
                customUserAgentInfo = "UnityPlayer_Proxy";

                client.Headers[HttpRequestHeader.UserAgent] = downloadManager.AssembleUserAgent(sessionId, customUserAgentInfo);
                client.Headers.Add("mwid", sessionId);
                client.Headers.Add("Cookie", "PHPSESSID=" + sessionId);

            }
            // This callback is set on ServicePointManager, so it applies to every request in the
            // process, not just this one.
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);

            // Text is fetched with a blocking DownloadString call; success or failure, the
            // download is marked done right away.
            if (downloadType == DownloadType.Text) {
                try {
                    this.text = client.DownloadString(_url);
                } catch(Exception e) {
                    Debug.LogError("************************** Download Exception **************************\n"+e+"\n************************************************************************");
                    this.error = e.ToString();
                }
                
                this.isDone = true;
                this.SetTime();
                this.progress = 1.0f;
            } else {
                if (!Directory.Exists(this.downloadManager.GetDownloadDirectory())) {
                    Directory.CreateDirectory(this.downloadManager.GetDownloadDirectory());
                }
                
                try {
                    this.localFilePath = this.downloadManager.GetDownloadDirectory() + fileName;
                    
                    // Avoids overwriting: if "img.png" exists, "img_1.png", "img_2.png" and so on
                    // are tried until a free name is found.
                    if (File.Exists(this.localFilePath)) {
                        string prefix = this.downloadManager.GetDownloadDirectory() + kUtils.ExtractName(fileName);
                        string ext = kUtils.ExtractExtension(fileName);
                        int i = 1;
                        while (File.Exists(this.localFilePath)) {
                            this.localFilePath = prefix + "_" + i + "." + ext;
                            i++;
                        }
                    }
                    
                    Uri uRI = new Uri(_url);

                    // The file download is asynchronous: progress comes from events, and
                    // completion only sets flags that UpdateFromWWW acts on.
                    this.client.DownloadProgressChanged += DownloadProgressChanged;
                    this.client.DownloadFileCompleted += DownloadFileCallback;
                    this.client.DownloadFileAsync(uRI, this.localFilePath);
                    
                } catch(Exception e) {
                    Debug.LogError("************************** Download Exception **************************\n"+e+"\n************************************************************************");
                    this.error = e.ToString();
                    this.isDone = true;
                    this.SetTime();
                    this.progress = 1.0f;
                }
            }
        } else if (this.downloadMethod == DownloadMethod.UnityWWW) {
            // Headers come from the manager. The immediate UpdateFromWWW call usually only records
            // the initial progress, because the request has just started.
            this.www = new WWW(_url, null, this.downloadManager.GetRequestHeader(sessionId));
            this.UpdateFromWWW();
        } else if (this.downloadMethod == DownloadMethod.WebRequest) {
            // Blocking request. Only Text is handled; other types log a warning and stay not done.
            try {

                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);

                WebRequest webRequest = WebRequest.Create(_url);
                HttpWebRequest httpWebRequest = (System.Net.HttpWebRequest)webRequest;
                httpWebRequest.UserAgent = downloadManager.AssembleUserAgent(sessionId, "UnityPlayer");
                httpWebRequest.Accept = "*/*";
                // The request for an mwid sends an empty session id in both the cookie and the
                // mwid header.
                if (url.Contains("/Auth/api/requestMwId")) {
                    sessionId = "";
                }
                webRequest.Headers.Add("Cookie", "PHPSESSID=" + sessionId);
                webRequest.Headers.Add("mwid", sessionId);

                WebResponse webResponse = webRequest.GetResponse();
                if (downloadType == DownloadType.Text) {
                    StreamReader streamReader = new StreamReader(webResponse.GetResponseStream());
                    this.text = streamReader.ReadToEnd();
                    this.isDone = true;
                    this.SetTime();
                    this.progress = 1.0f;
                } else {
                    Debug.LogWarning("A downloadType nincs implementálva a WebRequest download methodhoz!");
                }

            } catch(WebException e) {

                if (e.Response != null) {
                    StreamReader streamReader = new StreamReader(e.Response.GetResponseStream());
                    this.text = streamReader.ReadToEnd();
                }
                this.error = e.ToString();

                this.isDone = true;
                this.SetTime();
                this.progress = 1.0f;

            }

        }

        // Only logs; the flag does not change the URL.
        if (forceSecureProtocol && kGlobals.sceneStarted) {
            Debug.Log("Forcing secure protocol: " + kUtils.ClearUrlParameterListFromEnd(_url));
        }
    }

    /// <summary>
    /// Accepts when there are no SSL errors. Rejects a name mismatch, a missing certificate or a
    /// null chain. Otherwise each chain status other than RevocationStatusUnknown triggers a
    /// rebuild with an online revocation check of the entire chain and a one-minute timeout, and
    /// the first failed rebuild rejects. If every status is RevocationStatusUnknown, the
    /// certificate is accepted.
    /// </summary>
    public virtual bool MyRemoteCertificateValidationCallback(System.Object sender,
        X509Certificate certificate,
        X509Chain chain,
        SslPolicyErrors sslPolicyErrors) {
        int i = 0;
        bool result = true;
        if (sslPolicyErrors != SslPolicyErrors.None) {
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != SslPolicyErrors.None || chain == null) {
                return false;
            }
            for(i=0; i<chain.ChainStatus.Length; i++) {
                if(chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown) {
                    chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                    if (!chain.Build(new X509Certificate2(certificate))) {
                        result = false;
                        break;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Picks the type from the extension with URL parameters removed; no extension means Text, and
    /// an unlisted extension leaves downloadType unchanged.
    /// </summary>
    public virtual void SetDownloadType(string _url) {
        string _ext = kUtils.ExtractExtension(kUtils.ClearUrlParameterListFromEnd(_url)).ToLower();
        if (_ext == "txt" || _ext == "xml" || _ext == "php" || _ext == "") {
            downloadType = DownloadType.Text;
        } else if (_ext == "png" || _ext == "jpg" || _ext == "jpeg") {
            downloadType = DownloadType.Image;
        } else if (_ext == "mpg" || _ext == "mpeg") {
            downloadType = DownloadType.Movie;
        } else if (_ext == "ogg" || _ext == "mp3") {
            downloadType = DownloadType.Audio;
        } else if (_ext == "zip") {
            downloadType = DownloadType.Raw;
        } else if (_ext == "d3d" || _ext == "a3d" || _ext == "i3d" || _ext == "w3d") {
            downloadType = DownloadType.Bundle;
        }
    }

    /// <summary>
    /// Both byte counts go through their string forms into floats, and their quotient is the
    /// progress.
    /// </summary>
    public virtual void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
        float receivedNumber = 0;
        float totalNumber = 0;
        float.TryParse(e.BytesReceived.ToString(), out receivedNumber);
        float.TryParse(e.TotalBytesToReceive.ToString(), out totalNumber);
        this.progress = receivedNumber / totalNumber;
    }

    /// <summary>
    /// Does not set isDone; switching to UnityWWW and setting fileDownloaded make the next
    /// UpdateFromWWW open the local file and finish from there.
    /// </summary>
    public virtual void DownloadFileCallback(object sender, AsyncCompletedEventArgs e) {
        downloadMethod = DownloadMethod.UnityWWW;
        fileDownloaded = true;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator WaitForDownload() {
        // Waits one frame per loop until isDone; it does not call UpdateFromWWW itself.
        while (!isDone) {
            yield return null;
        }

        //Delete tempfile when using proxy.
        if (this.downloadManager.UseProxy(this.url)) {
            if (downloadType != DownloadType.Text) {
                DeleteLocalFile();
            }
        }

    }

    public virtual void DeleteLocalFile() {
        if (!kUtils.StringEmpty(localFilePath) && File.Exists(localFilePath)) {
            File.Delete(localFilePath);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public virtual void Dispose() {
        if (this.downloadManager == null) {
            this.SetDownloadManager();
        }

        if (!isDone) {
            Abort();
        }
        downloadManager.RemoveDownload(this);
        if (this.www != null) {
            this.www.Dispose();
        }

    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_threeD"></param>
    /// <returns></returns>
    public virtual AudioClip GetAudioClip(bool _threeD) {
        // These overloads pass through to the WWW, so they need www to be set (the WWW path, or
        // after the local file is opened).
        return this.www.GetAudioClip(_threeD);
    }

    public virtual AudioClip GetAudioClip(bool _threeD, bool _stream) {
        return this.www.GetAudioClip(_threeD, _stream);
    }

    public virtual AudioClip GetAudioClip(bool _threeD, bool _stream, AudioType _audioType) {
        return this.www.GetAudioClip(_threeD, _stream, _audioType);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_texture"></param>
    public virtual void LoadImageIntoTexture(Texture2D _texture) {
        _texture = this.texture;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public virtual Texture2D GetTexture() {
        return this.texture;
    }

    public virtual string GetSessionID() {
        string PHPSESSID = string.Empty;
        // The ID is read from the WWW response cookies; for other transfer methods, or with no
        // WWW, it is empty.
        if (downloadMethod == DownloadMethod.UnityWWW && this.www != null) {
            Dictionary<string, string> cookiesDict = UnityCookies.ParseCookies(this.www);
            if (cookiesDict.ContainsKey("PHPSESSID")) {
                PHPSESSID = cookiesDict["PHPSESSID"];
            }
        }
        return PHPSESSID;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_state"></param>
    public virtual void SetReadOnly(bool _state) {
        this.readOnly = _state;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public virtual bool IsReadOnly() {
        return this.readOnly;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_url"></param>
    /// <returns></returns>
    public virtual bool IsSessionAlreadyEncoded(string _url) {

        // Each listed API path counts as already carrying its session, so Initialize adds no
        // session postfix.
        if (_url.Contains("/Lexikon/api/open3D")) {
            return true;
        }

        if (_url.Contains("/Lexikon/api/logOpenEvent")) {
            return true;
        }

        if (_url.Contains("/Lexikon/api/initM3DApp")) {
            return true;
        }

        return false;
    }

    #region Forcing protocol to secure or not

    /// <summary>
    /// Defaults to true and is read only by the log line at the end of Initialize.
    /// </summary>
    protected bool forceSecureProtocol = true;

    public virtual void SetForceSecureProtocol(bool _state) {
        forceSecureProtocol = _state;
    }

    public virtual bool GetForceSecureProtocol() {
        return forceSecureProtocol;
    }

    #endregion

    #region Aborting

    /// <summary>
    /// 
    /// </summary>
    public virtual void Abort() {
        // Only sets state and logs; the WWW and WebClient themselves are left untouched here.
        this.SetIsAborted(true);
        this.error = "Aborted";
        this.isDone = true;
        this.SetTime();
        Debug.Log("Download aborted.");
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// 
    /// </summary>
    public virtual void UpdateFromWWW() {

        if (this.fileDownloaded && this.www == null) {
            if (this.useCache && downloadType == DownloadType.Bundle) {
                this.www = WWW.LoadFromCacheOrDownload("file:///" + WWW.UnEscapeURL(this.localFilePath), this.cacheVersion, this.cacheCrc);
            } else {
                this.www = new WWW("file:///" + WWW.UnEscapeURL(this.localFilePath));
            }
        }

        // Results are copied only once the WWW has finished and this download is not already done.
        if (this.www != null && !this.isDone) {
            if (this.www.isDone) {
                this.url = this.www.url;
                this.error = this.www.error;

                // Once the player has a non-empty session ID, useSpecialAccount is cleared.
                if (!RenderPlayer.renderPlayer.HasUrlSessionIdInPostFix() || useSpecialAccount) {
                    string session = RenderPlayer.renderPlayer.GetSessionID();
                    if (!kUtils.StringEmpty(session)) {
                        RenderPlayer.renderPlayer.GetUrlSessionPostFix();
                        useSpecialAccount = false;
                    }
                }

                if (String.IsNullOrEmpty(www.error)) {
                    // Raw bytes are kept for every type except Bundle, which gets an AssetBundle
                    // instead.
                    if (downloadType != DownloadType.Bundle) {
                        this.bytes = this.www.bytes;
                    }
                    
                    if (downloadType == DownloadType.Bundle) {
                        this.assetBundle = this.www.assetBundle;
                    }
                    
                    if (downloadType == DownloadType.Text) {
                        this.text = this.www.text;
                    }
                    
                    if (downloadType == DownloadType.Image) {
                        // A downloaded 8x8 texture is treated as no image and leaves texture null.
                        // Otherwise a 4x4 RGB24 texture is created and LoadImageIntoTexture fills
                        // it with the image.
                        if (this.www.texture && this.www.texture.width == 8 && this.www.texture.height == 8) {
                            this.texture = null;
                        } else {
                            this.texture = new Texture2D(4, 4, TextureFormat.RGB24, false);
                            this.www.LoadImageIntoTexture(this.texture);
                        }
                    }

                    if (downloadType == DownloadType.Audio) {

                        // Stream the clip if the file name contains "music"
                        bool streamAudio = (this.name.IndexOf("music") > -1) ? true : false;

                        // The ".mp3" extension selects MPEG; every other audio extension is
                        // decoded as Ogg Vorbis.
                        AudioType audioType = (kUtils.ExtractExtension(this.name).ToLower() == "mp3") ? AudioType.MPEG : AudioType.OGGVORBIS;
                        this.audioClip = this.www.GetAudioClip(false, streamAudio, audioType);
                    }
                } else {
                    // On the first error Initialize reruns with the pre-CDN URL and a new
                    // transfer, and the early return keeps the failed WWW from marking this
                    // download done. A second error falls through and is kept.
                    if(!isFallback) {
                        isFallback = true;
                        url = fallbackUrl;

                        this.Initialize(url, cacheVersion, cacheCrc, useCache, downloadsToWait, downloadMethod);
                        return;
                    }
                }
            }
            
            if (this.downloadManager == null) {
                this.SetDownloadManager();
            }

            // Proxied downloads keep the progress reported by WebClient events instead of the
            // WWW's.
            if (!this.downloadManager.UseProxy(this.url)) {
                this.progress = this.www.progress;
            }
            
            // isDone follows the WWW, so this method must keep being called until the request
            // finishes.
            this.isDone = this.www.isDone;
            this.SetTime();
        }
    }

    /// <summary>
    /// Passed to Initialize on the fallback retry; the constructors' lists are not stored here.
    /// </summary>
    protected string[] downloadsToWait = new string[0];

    #endregion
}
