/*
 * Chooses the backend server the app talks to, builds base URLs, and tracks connectivity and app
 * updates. Start restores the server saved in user prefs (or "eu") as the active server and writes
 * its id back. GetServer honours the manager's server lock and otherwise falls back to the first
 * active server. A separate download server comes from the core id in the mw_config response. It
 * can then be replaced by a faster neighbour, found by timing ping.php requests. Update aborts
 * neighbour tests that take longer than the current download server did. CheckInternetConnection
 * fills the shared InternetStatus, and CheckUpdates compares the version file against the build
 * number to show an update dialog.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

using System.Net;
using System.Net.Sockets;
using LitJson;

using UnityEngine.Networking;
using Debug = RenderSharp.Debug;

[Serializable]
public class GalvoDexAppServer : MonoBehaviour {

	#region Variables

	[HideInInspector]
	public	string		additionalProperties;

	[Space(10)]
	public	Server[]	servers						= new Server[0];
	/// <summary>
	/// Server id that CreateUrl uses when forceCOM is requested. An empty value makes
	/// GetForcedCoreServer return null.
	/// </summary>
	public	string		forcedCoreID;

	/// <summary>
	/// Shared status, read elsewhere through app.server.internet. For example, the panel code's
	/// offline gate checks its online flag.
	/// </summary>
	public	InternetStatus internet					= new InternetStatus();

	private	string		urlWWW						= "www.";
	private	string		urlBody						= "galvodex.";

	/// <summary>
	/// First underscore-separated part of base_server/id from mw_config, set by GetCoreServer.
	/// </summary>
	private	string		coreServerID;
	/// <summary>
	/// When off, download URLs and GetDownloadServer use the active server.
	/// </summary>
	public	bool		useDownloadServerGlobal		= true;

	[Space(10)]
	public	bool		simulateCarrierNetwork;		//-----------szimulációhoz
	public	bool		simulateOfflineNetwork;		//-----------szimulációhoz
	/*
	 * True: szimulál offline állapotot
	 * false normál működés
	 */

	private	bool		watchConnection;
	public	float		pingTime;
	public	float		pingTimeModifier			= 5;		//ennyi idő telik el internetvesztés informálások között
	private GalvoDex3DContainer waitingContainer;




	private	Server		activeServer;
	/// <summary>
	/// Neighbour ping tests that Update times out. Entries are marked inactive rather than removed.
	/// </summary>
	private ServerTestStruct[] downloadsToWatch		= new ServerTestStruct[0];
	private Server		downloadServer;

	/// <summary>
	/// Appended to the download-server URL in CheckUpdates.
	/// </summary>
	private string		versionFileSubpath			= "/elnono3D/service_ng/install/update/version.txt";
	/// <summary>
	/// Parsed version file, read through ReadVersionFileValue.
	/// </summary>
	private JsonData	versionObject				= null;
	private bool		hasUpdate;
	private bool		hasCriticalUpdate;
	private	string		storeURL;

	public GameObject	criticalUpdateDialog;
	public GameObject	commonUpdateDialog;
	#endregion

	#region Initialize

	//Start is called before the first frame update
	public virtual void Start () {

		// GetServer returns the saved server only if it is still active (and no lock applies),
		// otherwise a fallback. SetServer then saves whatever was chosen.
		UserData ud = app.prefs.GetData();
		if (!string.IsNullOrEmpty(ud.serverId) )
		{
			SetServer( GetServer(ud.serverId) );
		}
		else
		{
			SetServer (GetServer("eu"));
		}
	}


	/// <summary>
	/// GetActiveServer defaults an empty slot to "eu" before the comparison. Passing a server with
	/// the same id as the current one changes nothing.
	/// </summary>
	public virtual void SetActiveServer (Server server)
	{
		if (GetActiveServer () != null) {//ha más szervert akarunk beállítani - hívjuk meg a beállításra szánt logikát
			if (GetActiveServer ().id != server.id) {//figyeljünk arra ha azonos szerver akkor hagyjuk békén
				Debug.Log ("Setting active server to: " + server.id);
				activeServer = server;
			}
		}
	}

	public virtual Server GetActiveServer ()
	{
		// Lazy default: the first read with nothing set picks "eu" through GetServer, so the lock
		// and fallback rules still apply.
		if (activeServer == null) { //Még nem álllt be aktív szerver,--beállítjuk a a location alapján az EU-ra és mindent ráhúzunk
			Debug.Log ("Setting empty active server to " + GetServer ("eu").id);
			activeServer = GetServer ("eu");
		}
		return activeServer;
	}


	/// <summary>
	/// downloadServer becomes the server whose coreID matches the fetched id, or null when no
	/// server matches.
	/// </summary>
	public virtual IEnumerator SetDownloadServer ()
	{
		yield return StartCoroutine(GetCoreServer());
		if (coreServerID != string.Empty) {
			downloadServer = GetServerByCoreID (coreServerID);

		} else  {
			Debug.Log ("Nem sikerült core id-t szerezni.");
		}

	}


	private IEnumerator TestServers()
	{

		yield return StartCoroutine (CheckCoreNeighbour ());

	}
	public virtual void SetDownloadServer (Server s)
	{
		downloadServer = s;
		Debug.Log ("Setting download server to: " + s.id);
	}

	/// <summary>
	/// Falls back to the activeServer field directly, without the lazy "eu" default.
	/// </summary>
	public virtual Server GetDownloadServer ()
	{
		if (useDownloadServerGlobal  && downloadServer != null) {//ha be van kapcsolva
			return downloadServer;
		}
		return activeServer;

	}




	/// <summary>
	/// Asks the active server's mw_config endpoint. For example, a base_server id of "de_2" stores
	/// "de". Errors, empty bodies or a missing key leave coreServerID unchanged.
	/// </summary>
	IEnumerator GetCoreServer ()
	{

		string url = CreateUrl();
		url += "/Mobile/api/mw_config";

		DownloadStruct download = RenderPlayer.downloadManager.CreateDownload (url,false,DownloadMethod.WebRequest);

		yield return StartCoroutine (download.WaitForDownload ());

		if (string.IsNullOrEmpty (download.error) && !kUtils.StringEmpty (download.text)) {
			JsonData reponseJson = JsonMapper.ToObject<JsonData> (kJson.CleanJsonDataString (download.text));
			if (kJson.JsonContainsKey (reponseJson, "base_server/id")) {
				string[] result = kJson.JsonToString (reponseJson ["base_server"] ["id"]).Split ('_');
				if (result.Length != 0) {
					this.coreServerID = result [0];
				}
			}
		}

	}


	public virtual Server GetForcedCoreServer ()
	{
		if (forcedCoreID != "") {
			return GetServer (forcedCoreID);
		}
		return null;
	}

	/// <summary>
	/// Resolves through GetServer, so a server lock or an inactive match can return a different
	/// server.
	/// </summary>
	public virtual Server GetServerByCoreID (string coreID)
	{

		foreach (Server s in servers) {
			if (s.coreID == coreID) {
				return GetServer (s.id);
			}
		}
		return null;
	}

	/// <summary>
	/// While app.manager.serverLock is set, the requested id is ignored and the locked server is
	/// returned if it is active. In every other case the first active server is used, and null is
	/// returned only when none is active.
	/// </summary>
	public virtual Server GetServer (string id)
	{
		if (app.manager.serverLock != "") {
			foreach (Server s in servers) {
				if (s.id == app.manager.serverLock) {
					if (s.serverActive == false) {
						Debug.LogError ("ServerLock nem aktiv szerveren, ez nem jó!");
					} else {
						return s;
					}
				}
			}
		} else {
			foreach (Server s in servers) {
				if (s.id == id && s.serverActive == true) {
					return s;
				}
			}
		}

		foreach (Server s in servers) {
			if (s.serverActive == true) {
				return s;
			}
		}
		Debug.LogError ("Nem sikerült semmilyen szervert találnunk, ez nem jó!");

		return null;

	}


	/// <summary>
	/// Makes s active and saves its id to user prefs. A null server changes nothing.
	/// </summary>
	public virtual void SetServer (Server s)
	{
		if (s != null) {
			UserData ud = app.prefs.GetData();

			SetActiveServer (s);
			ud.serverId = GetActiveServer ().id;
			app.prefs.SetData (ud);
		}
	}

	public IEnumerator ServerSet (Server s)
	{
		if (s != null) {
			UserData ud = app.prefs.GetData();
			SetActiveServer (s);
			ud.serverId = GetActiveServer ().id;
			app.prefs.SetData (ud);
		}
		// Waits until the active server's id matches s. Since SetActiveServer assigns it
		// synchronously, this normally ends on the first check.
		while (s != null && GetActiveServer ().id != s.id) {
			yield return null;
		}
		yield return null;
	}

	public IEnumerator SetAppServer (Server s)
	{

		yield return StartCoroutine (ServerSet (s));

	}

	public virtual string CreateUrl ()
	{
		return CreateUrl (false);
	}

	public virtual string CreateUrl (bool useDownloadServer)
	{
		return CreateUrl (useDownloadServer, false);
	}

	/// <summary>
	/// The download server is used only when requested, not forced, enabled globally, and set to a
	/// non-empty entry. Otherwise the active server is used. forceCOM always uses the forced core
	/// server.
	/// </summary>
	public virtual string CreateUrl (bool useDownloadServer, bool forceCOM)
	{
		string url = "";

		if (useDownloadServer == true && forceCOM == false && useDownloadServerGlobal == true) {
			if (downloadServer != null && !downloadServer.IsNull())
				url = CreateUrlForServer (downloadServer);
			else url = CreateUrlForServer (GetActiveServer ());//lockolt szervere, emi viszont ha törlődni fog, akkor kell locationös csatlakozási logika
		} else if (forceCOM == true) {
			url = CreateUrlForServer (GetForcedCoreServer ());
		} else {
			url = CreateUrlForServer (GetActiveServer ());
		}

		return url;
	}

	public virtual string CreateUrlForServer (Server s)
	{

		string url = "";
		if (s.useWWW == true) {//az ajánlottak pl. nem használnak www-t
			url = "http://" + urlWWW + s.serverPrefix + urlBody + s.serverPostfix;
		} else {
			url = "http://" + s.serverPrefix + urlBody + s.serverPostfix;
		}



		return url;
	}




	/// <summary>
	/// Sets the server through GetServer, so an existing app.manager.serverLock still takes
	/// precedence over id.
	/// </summary>
	public virtual void ServerLock (string id)
	{
		SetServer (GetServer (id));
	}

	public virtual bool IsMobileNetwork ()
	{
		bool answ = false;

		string[] parts = GetLocalIPAddress ().Split ('.');
		if (parts.Length != 0) {
			if (int.Parse (parts [0]) == 100) {
				answ = true;
			}
		}

		if (simulateCarrierNetwork == true) {
			answ = true;
		}
		return answ;
	}



	/// <summary>
	/// Returns the first IPv4 address of this host's DNS entry and throws when there is none.
	/// </summary>
	public static string GetLocalIPAddress ()
	{
		var host = Dns.GetHostEntry (Dns.GetHostName ());
		foreach (var ip in host.AddressList) {
			if (ip.AddressFamily == AddressFamily.InterNetwork) {
				return ip.ToString ();
			}
		}
		throw new Exception ("No network adapters with an IPv4 address in the system!");
	}
	#endregion

	#region Internet check
	public virtual void Update ()
	{
		// While on mobile data without unlimited-data consent and watching after a net dialog,
		// this only moves pingTime forward by pingTimeModifier seconds each time it passes.
		if (internet.IsMobile () && !internet.IsMobileAndPlay () && watchConnection == true) {
			if (Time.time > pingTime) {
				pingTime = Time.time + pingTimeModifier;


			}
		}


		if (downloadsToWatch.Length > 0) {
			foreach (ServerTestStruct s in downloadsToWatch) {
				if (s.active == true) {
					// Aborts a neighbour test still running after its time-out. For example, one
					// started at 10 s with a 0.8 s limit is aborted once Time.time passes 10.8.
					if ((Time.time - s.startTime) > s.timeOut) {
						if (s.download.isDone == false) {
							s.download.Abort ();
						}
						s.active = false;
					} else {
						if (s.download.isDone == true) {
							s.active = false;
						}
					}
				}
			}
		}
	}

	public virtual void ShowNetDialog ()
	{
		DialogBoxButton[] myButtons = new DialogBoxButton[0];
		myButtons = myButtons.Concat (new DialogBoxButton[] { new DialogBoxButton ("net_yes", "Net Yes", ButtonValue.positive) }).ToArray ();
		myButtons = myButtons.Concat (new DialogBoxButton[] { new DialogBoxButton ("sandwich_exit", "Net Back", ButtonValue.negative) }).ToArray ();
		GalvoDexAppDialog.CreateDialog ("NetStart", "warning", "message_no_internet_start", DialogStyle.elnono, myButtons, true);
	}

	/// <summary>
	/// Remembers the container so NetCallback can resume loading it, and turns on connection
	/// watching.
	/// </summary>
	public virtual void ShowNetDialog (GalvoDex3DContainer container)
	{
		watchConnection = true;
		waitingContainer = container;
		DialogBoxButton[] myButtons = new DialogBoxButton[0];
		myButtons = myButtons.Concat (new DialogBoxButton[] { new DialogBoxButton ("net_yes", "Net Yes", ButtonValue.positive) }).ToArray ();
		myButtons = myButtons.Concat (new DialogBoxButton[] { new DialogBoxButton ("net_no", "Net No", ButtonValue.negative) }).ToArray ();
		GalvoDexAppDialog.CreateDialog ("Net", "warning", "net_question", DialogStyle.android, myButtons, true);
	}

	public virtual void NetCallback (ButtonValue _b)
	{
		// Only a positive answer grants data use and resumes the waiting container. Non-MOZ
		// containers go through the access check and MOZ ones load directly. Any answer stops
		// watching.
		switch (_b) {
		case ButtonValue.positive:
			internet.unlimitedDataUsage = true;
			if (waitingContainer != null) {
				if (waitingContainer.category != CatType.MOZ) {
					StartCoroutine (app.access.CheckSceneAccessForGalvodexApp (waitingContainer));
				} else {
					StartCoroutine (app.manager.Load3D (waitingContainer));
				}
			}
			break;

	
		}

		watchConnection = false;
	}

	public virtual void DialogCallbackNetStart (ButtonValue _b)
	{

		// Negative quits the app. Positive and every other value grant data use.
		switch (_b) {

		case ButtonValue.positive:
			internet.unlimitedDataUsage = true;
			break;
		case ButtonValue.negative:
			app.utilities.QuitApplication ();
			break;
		default:
			internet.unlimitedDataUsage = true;
			break;

		}

	}
	#endregion

	/// <summary>
	/// Times ping.php on the download server, then on each neighbour listed by the server that was
	/// current when the loop began. A faster neighbour becomes the download server, and later
	/// neighbours must beat it. For example, 0.6 s then a neighbour at 0.4 s switches, and the next
	/// must beat 0.4 s.
	/// </summary>
	public virtual IEnumerator CheckCoreNeighbour ()
	{
		string post = "/ping.php";
		float startTime = Time.time;
		if (useDownloadServerGlobal == true && downloadServer != null && !downloadServer.IsNull()) {
			string url = CreateUrlForServer (downloadServer) + post;
			DownloadStruct downloadServerDownload = RenderPlayer.downloadManager.CreateDownload (url, false);

			float timeAtStart = Time.time;
			yield return StartCoroutine (downloadServerDownload.WaitForDownload ());


			if (string.IsNullOrEmpty (downloadServerDownload.error)) {
				downloadServer.responseTime = Time.time - timeAtStart;
			}

			foreach (string s in downloadServer.neighbour) {
				Debug.Log ("Checking server neighbour: " + s);
				Server test = GetServer (s);
				url = CreateUrlForServer (test) + post;

				DownloadStruct download = RenderPlayer.downloadManager.CreateDownload (url, false);

				timeAtStart = Time.time;
				// The neighbour's time-out is the download server's response time. This stays 9999
				// when its own ping failed.
				WaitForServerTestToFinish (download, downloadServer.responseTime);
				yield return StartCoroutine (download.WaitForDownload ());


				if (string.IsNullOrEmpty (download.error) && !download.GetIsAborted ()) {
					test.responseTime = Time.time - timeAtStart;

					if (test.responseTime < downloadServer.responseTime) {
						SetDownloadServer (test);
					}

				}

			}
		} else {
			Debug.Log ("Nem használunk download servert");
		}

		if(downloadServer!= null) Debug.Log ("Server picker by downloadManager, time taken: " + (Time.time - startTime) + ". Download server : " + downloadServer.id);
	}

	/// <summary>
	/// Registers the download for the time-out check in Update, starting the clock now.
	/// </summary>
	public virtual void WaitForServerTestToFinish (DownloadStruct test,float timeOut)
	{

		downloadsToWatch = downloadsToWatch.Concat (new ServerTestStruct[] { new ServerTestStruct (test, timeOut)}).ToArray ();

	}

	public virtual IEnumerator CheckInternetConnection (string _url)
	{
		string url = _url + "/ping.php";
		DownloadStruct download = RenderPlayer.downloadManager.CreateDownload (url, false);

		yield return StartCoroutine (download.WaitForDownload ());

		// Online only when the ping succeeded and offline simulation is off. isChecked is set
		// either way, and then the connection type is refreshed.
		if (string.IsNullOrEmpty (download.error) && !simulateOfflineNetwork) {
			internet.online = true;
			internet.isChecked = true;

		} else {
			internet.online = false;
			internet.isChecked = true;
		}


		StartCoroutine (internet.CheckStatus ());
	}



	public IEnumerator CheckUpdates()
	{

		// Waits for the mw id before fetching the version file from the download-server URL.
		while (RenderPlayer.renderPlayer.GetMwId () == null) {
			yield return null;
		}

		DownloadStruct www = RenderPlayer.downloadManager.CreateDownload(CreateUrl(true) + versionFileSubpath, false, DownloadMethod.WebRequest);
		www.SetReadOnly (true);
		yield return StartCoroutine (www.WaitForDownload ());

		if (string.IsNullOrEmpty(www.error))
        {
			versionObject = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(www.text));

			// For example, a latest_version of 120 against build number 118 flags an update. The
			// critical flag then decides which dialog opens.
			if (versionObject != null && kJson.JsonToInt(ReadVersionFileValue("GalvoDex", "Android_beta", "latest_version")) > kConverter.StringToInt(RenderPlayer.renderPlayer.buildNumber) )
			{
				hasUpdate = true;

				if (hasUpdate==true) {
					hasCriticalUpdate = Convert.ToBoolean(ReadVersionFileValue("GalvoDex", "Android_beta", "critical").ToString());
					storeURL = ReadVersionFileValue ("GalvoDex", "Android_beta", "updater_url").ToString ();
				}
			}

			if (hasCriticalUpdate && hasUpdate) {
				criticalUpdateDialog.gameObject.SetActive(true);
			} else if (!hasCriticalUpdate && hasUpdate) {
				commonUpdateDialog.gameObject.SetActive(true);
			}
		}




	}


	/// <summary>
	/// "yes" opens the store page, "no_quit" quits the app, and "no_hide" closes the common update
	/// dialog.
	/// </summary>
	public virtual void ButtonClick(string buttonvalue) {
		if (buttonvalue == "yes")
		{
			//critical update dialog show esetén
			Application.OpenURL(app.manager.GetTargetStore());
		}
		else if (buttonvalue == "no_quit")
		{
			Application.Quit();
		}
		else if (buttonvalue == "no_hide")
		{
			commonUpdateDialog.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Looks up mode/platform/key, such as "GalvoDex/Android_beta/critical", and returns null when
	/// the path is absent.
	/// </summary>
	public virtual JsonData ReadVersionFileValue(string mode, string platform, string key)
	{
		if (kJson.JsonContainsKey(versionObject, mode + "/" + platform + "/" + key))
		{
			return kJson.JsonGetData(versionObject, mode + "/" + platform + "/" + key);

		}
		return null;

	}




	public virtual bool GetHasCriticalUpdate()
	{

		return hasCriticalUpdate;
	}

	public virtual bool GetHasUpdate()
	{

		return hasUpdate;
	}


}
