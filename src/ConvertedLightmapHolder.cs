using UnityEngine;

/// <summary>
/// Use this script to replace old .exr lightmaps with .png lightmaps
/// Previously we used a conversion script that converted the .exr lightmaps that were saved within the root folder of the current scene to .png lightmaps - this was done whenever the level started
/// to create the png lightpmap data for a level, use this script on a gameobject with it´s lightmap selection set to "old lightmaps" (it stores the initial lightmap information).
/// the script will refresh the lightmap information and store the exr lightmap data within the inspector - replace the original lightmap once that is done.
/// The existing png data could be found in the projects´ png folder, which is gitignored: Png folders are excused as well
/// to use the png data, have to set the lightmap selection setting of the script to "converted .png lightmaps". The script will take the ConvertedLightmapHolderDataStruct attribute and generate the lightmap data from that
/// at runtime
/// </summary>

[ExecuteInEditMode]
public class ConvertedLightmapHolder : MonoBehaviour {

  //für nutzung dieses scripts aus der inspectorinformation  -- zum setzen/refreshen der png lightmaps
  //muss im update refreshOldLightmaps auf true gesetzt werden, das updatet den Wert des struct lightmapsDataOld 
  //anschliessend kann der bool zurück auf false gesetzt werden
  //somit sind im inspector die akutellen lightmapdaten vorhanden - die png texturen in den struct speichern reicht um neue png lightmappings zu erstellen
  public enum LightmapOptions
  {
    OldLightmaps,
    ConvertedPngLightmaps
  }

  public LightmapOptions useConverted;
  public bool refreshOldLightmaps;

  public LightmapData[] lightmapData;
  [HideInInspector]
  public LightmapsMode lightmapsMode;
  [HideInInspector]
  public LightProbes lightProbes;
  [HideInInspector]
  public ColorSpace bakedColorSpace;

  //wird im inspector gesetzt und erlaubt es die lightmaps per script zu resetten = hier das resett wird in Start ausgeführt
  public LightmapSettingsDataStruct[] lightmapsData;
  public LightmapSettingsDataStruct[] lightmapsDataOld;

  private LightmapOptions useconvertedLastState;

    /// <summary>
    /// Picks up converted data if none is stored yet, then applies the selected set; the state is
    /// stored first so Update does not apply it again.
    /// </summary>
    public void Start()
    {
    useconvertedLastState = useConverted;
    CheckLightmapData();
    if (useConverted == LightmapOptions.ConvertedPngLightmaps)
    {
      SetLightmaps(false);
    } else
    {
      SetLightmaps(true);
    }
  }

  // Update is called once per frame
  public void Update ()
  {
		//es kann sein dass update nach start aufegrufen wird - also während des levelaufbaus
		//deshalb abfragen ob der value sich geänddert hat, generell kann sich der Wert ändern aus dem inspector oder nach start
		//daher prüfen ob der Wert gleich dem zuletzt geupdateten Wert ist

    if (useConverted != useconvertedLastState)
    {
      useconvertedLastState = useConverted;
      if (useConverted == LightmapOptions.ConvertedPngLightmaps)
      {
        SetLightmaps(false);
      } else
      {
        SetLightmaps(true);
      }
    }

    if (refreshOldLightmaps)
    {
      // Cleared before capture so the capture runs once; it stores the scene's current lightmaps
      // as the old set and selects OldLightmaps.
      refreshOldLightmaps = false;
      SetLightmapData((true));
    } 
  }

  public void SetLightmaps(bool old = false) {
    LightmapData[] lightmapData = null;
    // The array is sized from lightmapsData when it exists; the old branch resizes it to the old set.
    if (lightmapsData != null)
    {
      lightmapData = new LightmapData[lightmapsData.Length];
    } else if (lightmapsDataOld != null)
    {
      lightmapData = new LightmapData[lightmapsDataOld.Length];
    }
    
    if (lightmapData != null)
    {
      if (old == false)
      {
        if (lightmapsData != null && lightmapsData.Length != 0)
        {
          // The array is sized from the converted set, so every entry is filled from it.
          for (int i = 0; i < lightmapData.Length; i++)
          {
            lightmapData[i] = lightmapsData[i].GetLightmapData();
          }
          // Mode and light probes come from the last capture, whichever set it was.
          LightmapSettings.lightmaps = lightmapData;
          LightmapSettings.lightmapsMode = lightmapsMode;
          LightmapSettings.lightProbes = lightProbes;
        }
      } else
      {
        if (lightmapsDataOld != null && lightmapsDataOld.Length != 0)
        {
          lightmapData = new LightmapData[lightmapsDataOld.Length];
          for (int i = 0; i < lightmapData.Length; i++)
          {
            lightmapData[i] = lightmapsDataOld[i].GetLightmapData();
          }          
          LightmapSettings.lightmaps = lightmapData;
          LightmapSettings.lightmapsMode = lightmapsMode;
          LightmapSettings.lightProbes = lightProbes;
        }
      }
    }
  }

  //wenn die strukts noch nicht gesetzt sind, nimm die aktuelle information und hol sie in den struct
  //das passiert wenn ein neues level erstellt wird - dann haben die Einstellungen fleder ihre initialisierung erhalten = 
  //somit exitieren die Daten der Lightmaps unter dem struct und die Texture2d sind ebenfalls vorhanden
  public void CheckLightmapData()
  {
        // Only fills the converted set when it is null; an empty array is kept, so nothing is
        // applied from it.
        if (lightmapsData == null)
    {
      lightmapsData = new LightmapSettingsDataStruct[LightmapSettings.lightmaps.Length];
      for (int i = 0; i < lightmapsData.Length && i < LightmapSettings.lightmaps.Length; i++)
      {
        if (lightmapsData[i].lightmapFar == null || lightmapsData[i].lightmapNear == null)
        {
          lightmapsData[i] = new LightmapSettingsDataStruct(LightmapSettings.lightmaps[i]);
        }
      }
    }
  }

  /// <summary>
  /// Captures the scene's current lightmaps into one set, switches the selection to it and records
  /// mode, probes and colour space; the colour space is stored but never applied.
  /// </summary>
  public void SetLightmapData(bool old = false)
  {
    if (old == false)
    {
      lightmapsData = new LightmapSettingsDataStruct[LightmapSettings.lightmaps.Length];
      for (int i = 0; i < LightmapSettings.lightmaps.Length; i++)
      {
        lightmapsData[i] = new LightmapSettingsDataStruct(LightmapSettings.lightmaps[i]);
      }      
      useConverted = LightmapOptions.ConvertedPngLightmaps;
    } else
    {
      lightmapsDataOld = new LightmapSettingsDataStruct[LightmapSettings.lightmaps.Length];
      for (int i = 0; i < LightmapSettings.lightmaps.Length; i++)
      {
        lightmapsDataOld[i] = new LightmapSettingsDataStruct(LightmapSettings.lightmaps[i]);
      }
      useConverted = LightmapOptions.OldLightmaps;
    }
    
    bakedColorSpace = LightmapSettings.bakedColorSpace;
    lightmapsMode = LightmapSettings.lightmapsMode;
    lightProbes = LightmapSettings.lightProbes;
  }

  public bool UsingConvertedLightmaps()
  {
    if (useConverted == LightmapOptions.ConvertedPngLightmaps)
    {
      return true;
    } else
    {
      return false;
    }
  }
}
