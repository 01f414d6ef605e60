/*
 * Holds the serializable data behind server selection. Server entries are edited in the inspector
 * and chosen and timed by GalvoDexAppServer. InternetStatus is its shared connectivity state.
 * ServerTestStruct records a neighbour ping download that GalvoDexAppServer.Update watches for a
 * time-out.
 */
using System;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Security.Cryptography;

[System.Serializable]
public class Server{

    /// <summary>
    /// Joined with "galvodex." and serverPostfix by CreateUrlForServer to form the host.
    /// </summary>
    public string serverPrefix;
    public string serverPostfix;

    public bool inAppSubscribe;

    public string id = "";

    /// <summary>
    /// Matched against the id from mw_config by GetServerByCoreID.
    /// </summary>
    public string coreID = "";

    public bool serverActive = true; // Kérdés ez még. Nemtom hogy beletegyem az isCoreServerAvaliable-be vagy se.
    public bool useWWW = true;

    public bool isCoreAvaliable = true;

    /// <summary>
    /// 9999 until CheckCoreNeighbour measures a successful ping. It also serves as the time-out for
    /// this server's neighbour tests.
    /// </summary>
    public float responseTime = 9999f;

    /// <summary>
    /// Ids of servers that CheckCoreNeighbour pings as possible faster download servers.
    /// </summary>
    public string[] neighbour = new string[0];

    /// <summary>
    /// An empty id, or empty prefix and postfix, marks the entry as unset, so CreateUrl and
    /// CheckCoreNeighbour skip it as a download server.
    /// </summary>
    public virtual bool IsNull() {
        if(id == string.Empty){
            return true;
        }
        if(serverPostfix == string.Empty && serverPrefix == string.Empty){
            return true;
        }
        return false;
    }
}

[System.Serializable]
public class InternetStatus {
    /// <summary>
    /// Set by CheckStatus from the local IP address.
    /// </summary>
    public InternetType internetType;
    public bool online = false;
    // FormerlySerializedAs is for keeping settings of a variable name change intact
    [UnityEngine.Serialization.FormerlySerializedAs("checked")]
    public bool isChecked = false;
    /// <summary>
    /// Set when the user agrees to use mobile data in a net dialog.
    /// </summary>
    public bool unlimitedDataUsage = false;
    // Check for net type beforeinit
    public virtual IEnumerator CheckStatus () {
        // Writes through app.server.internet rather than this instance, so it affects the server's
        // shared status.
        if (app.server.IsMobileNetwork ()) {
            app.server.internet.internetType = InternetType.mobile;
        } else {
            // A fallback if it is not checked elsehwere dunno this or not
            app.server.internet.internetType = InternetType.wifi;
        }
        yield return null;
    }

    // Internet type

    public virtual bool IsWifi () {
        return internetType == InternetType.wifi;
    }

    /// <summary>
    /// The carrier simulation flag also makes this true.
    /// </summary>
    public virtual bool IsMobile () {
        return internetType == InternetType.mobile || app.server.simulateCarrierNetwork;
    }

    /// <summary>
    /// True only on a mobile network (real or simulated) after the user has agreed to unlimited
    /// data.
    /// </summary>
    public virtual bool IsMobileAndPlay () {
        return (internetType == InternetType.mobile || app.server.simulateCarrierNetwork) && unlimitedDataUsage;
    }
}

// Create and get struct
[System.Serializable]
public class ServerTestStruct {
    /// <summary>
    /// Cleared by GalvoDexAppServer.Update when the download finishes or times out.
    /// </summary>
    public bool active;
    public DownloadStruct download;
    public float startTime;
    public float timeOut;

    /// <summary>
    /// Records the current Time.time as the start, so the time-out counts from creation.
    /// </summary>
    public ServerTestStruct (DownloadStruct download, float timeOut) {
        this.active = true;
        this.download = download;
        this.startTime = UnityEngine.Time.time;
        this.timeOut = timeOut;
    }
}
