/*
 * Serializable per-setup record of build and runtime options, held in the setup manager's
 * setupModeSettings and edited in the inspector. It covers app identity, start and quit behaviour,
 * communication mode, bundle caching with a cache size in megabytes, build output naming and
 * icons, objects to keep, camera background colour and store permissions. The record only stores
 * these values and does not act on them itself.
 */
using UnityEngine;

[System.Serializable]
public class RenderPlayerSetupStruct {
	
	public string setupName = "";
    public RenderPlayerMode renderPlayerMode;

    public string productName = "???";
    public string bundleIdentifier = "com.quanovex.???";
    public ServiceStartAction startAction = ServiceStartAction.Wait;
    public ServiceQuitAction quitAction = ServiceQuitAction.ExternalApplicationQuitEvent;
    public TelriLiaCommunicationMode telriLiaCommunicationMode = TelriLiaCommunicationMode.InternalService;
    public string galvoDexOpenUrl = "http://www.webportal.example/lexikon.php?cmd=getlist&let=7";
    public bool useLanguageTemplate = true;
    public bool useBundleCaching = true;
    public int bundleCacheSizeInMB = 150;

    public TextAsset[] dbInitOverrides = new TextAsset[] { };

    [Space(10f)]
    public bool useGUIServerLoader = false;
    public bool ignoreStartupHelp = false;
    public bool debugMessages = false;
    public RuntimePlatform[] externalDataAccessModes;

    [Space(10f)]
    public bool forceSingleInstance = false;
    public bool runInBackground = false;
    public RuntimePlatform buildTargetGroupSelector;
    public TargetStoreOption targetStore;

    public GameObject[] keepTheseObjects = new GameObject[] {};

    public RenderPlayerCustomSetupOptions[] customSetupOptions = new RenderPlayerCustomSetupOptions[1];

    [Space(10f)]
    public string buildIconFolder = "Assets/RENDERPLAYER/images/Icon";
    public string[] buildIconNames = new string[0];

    public string editorBuildTarget = "";
    public string editorBuildOption = "";
    public string buildFolderPrefix = "";
    public string buildFolderPostfix = "";
    public string buildFile = "";

    public Color32 cameraBackgroundColor = new Color32(87, 110, 156, 255);

    [Space(10f)]
    public string appServerLockID = "";

    public bool isSubscriptionAllowed = true;

    public bool isPlayStoreAllowed = true;
}
