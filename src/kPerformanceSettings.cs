/*
 * Plain holders for the per-object originals that kPerformance records and restores, plus Android
 * defaults whose lowFPS Awake copies.
 */
using System;

using UnityEngine;
using LitJson;

[Serializable()]
public class PerfomanceLightSettings{
  public LightShadows		shadows;
}

[Serializable()]
public class PerfomanceWaterSettings{
  public Water.WaterMode	waterMode;
}

[Serializable()]
public class PerfomanceCameraSettings{
  public RenderingPath		renderingPath;
}

[Serializable()]
public class AndroidPerformanceSettings{
  public QualityLevel level	= QualityLevel.Fast;
  public float lowFPS				= -1f;
}
