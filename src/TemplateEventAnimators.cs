/*
 * Pushes configured speed, parameter values and layer weights onto a list of Unity Animators when
 * a progress event starts, and keeps float and layer interpolation running every frame. Awake
 * collects the float interpolation data of every parameter on every active TemplateEventAnimators
 * found in the scene into one array and gives that shared array back to each parameter. Update
 * advances the interpolations and then refreshes their data ids. StartEventSpecific registers the
 * start and calls SetAnimator. SetName only builds the readable object name and the pipe-separated
 * details string.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]

public class TemplateEventAnimators : ProgressEvent
{
  /// <summary>
  /// SetAnimator, SetName and the per-frame interpolation all read this one instance.
  /// </summary>
  public TemplateEventAnimatorsSettingsStruct settings = new TemplateEventAnimatorsSettingsStruct();
  public override void Awake()
  {
    base.Awake();
    color = new Color(0f, 1f, 0.75f, 1f);

    // This runs in Awake so the shared data exists before the first Update advances interpolation.
    // Every instance's Awake repeats the full scene-wide rebuild.
    SetAllFloatInterpolationData();
  }

  public override void Start()
  {
    base.Start();
  }

  public virtual void SetAllFloatInterpolationData()
  {
    int i = 0;
    int j = 0;

    // This scans all active instances, not just this one, so each parameter can see interpolation
    // data that belongs to other animator events.
    TemplateEventAnimators[] ts = FindObjectsOfType<TemplateEventAnimators>();
    TemplateEventAnimatorFloatInterpolationData[] datas = new TemplateEventAnimatorFloatInterpolationData[0];
    for (i = 0; i < ts.Length; i++)
    {
      for (j = 0; j < ts[i].settings.parameters.Length; j ++)
      {
        TemplateEventAnimatorFloatInterpolationData data = ts[i].settings.parameters[j].GetFloatInterpolationData();

        data.parentName = ts[i].name;

        // For an object named "Door" whose data.name is "Open", the id becomes "Door.Open".
        data.id = data.parentName + "." + data.name;

        // Each append allocates a new array that holds all previous entries plus the new one.
        datas = datas.Concat(new TemplateEventAnimatorFloatInterpolationData[] { data }).ToArray();
      }
    }

    // The second pass starts only after the first has finished, so every parameter receives the
    // complete array, including entries from instances visited later.
    for (i = 0; i < ts.Length; i++)
    {
      for (j = 0; j < ts[i].settings.parameters.Length; j++)
      {
        ts[i].settings.parameters[j].SetAllFloatInterpolationData(datas);
      }
    }
  }

  /// <summary>
  /// Example: a Float parameter "Speed" with floatValue 2 and crossFade 0.5 adds "Speed (Float)
  /// &lt;- 2 |    crossFade length: 0.5" to details.
  /// </summary>
  public override void SetName()
  {
    int i = 0;
    gameObject.name = "[Animator] ";
    if (id != "") gameObject.name += " " + id;

    details = "";
    for (i = 0; i < settings.animators.Length; i++)
    {
      details += "|";
      details += settings.animators[i].name;
    }

    if (settings.parameters.Length > 0)
    {
      details += "|";
      for (i = 0; i < settings.parameters.Length; i++)
      {
        details += settings.parameters[i].name;
        details = details + " (" + settings.parameters[i].type.ToString() + ")";
        // Trigger parameters have no case here, so only their name and type are shown.
        switch (settings.parameters[i].type)
        {
          case TemplateEventAnimatorParameterType.Float:
            details = details + " <- " + settings.parameters[i].floatValue + " ";
            if (settings.parameters[i].crossFade > 0) details += "|    crossFade length: " + settings.parameters[i].crossFade;
            break;
          case TemplateEventAnimatorParameterType.Int:
            details = details + " <- " + settings.parameters[i].intValue + " ";
            break;
          case TemplateEventAnimatorParameterType.Bool:
            details = details + " <- " + ((settings.parameters[i].boolValue) ? "true" : "false") + " ";
            break;

        }
        // The separator goes only between parameters, so the last one has no trailing "|".
        if (i < settings.parameters.Length - 1) details += "|";
      }
    }
    if (settings.layers.Length > 0)
    {
      details += "|";
      for (i = 0; i < settings.layers.Length; i++)
      {
        details += settings.layers[i].name;
        details += " weight: " + settings.layers[i].weight;
        if (settings.layers[i].crossFade > 0) details += "|    crossFade length: " + settings.layers[i].crossFade;
        if (i < settings.layers.Length - 1) details += "|";
      }
    }

  }
  public override void Update()
  {
    base.Update();
    UpdateSettingsInterpolation();

    UpdateDataId();




  }
  public virtual void UpdateDataId()
  {
    int j = 0;
    for (j = 0; j < settings.parameters.Length; j++)
    {
      settings.parameters[j].UpdateDataId();
    }
    for (j = 0; j < settings.layers.Length; j++)
    {

      settings.layers[j].UpdateDataId();
    }
  }
  /// <summary>
  /// Each animator is handled in turn. Speed is set only when setSpeed is true, then every
  /// parameter is applied by type, then every layer weight. Float and layer values go through their
  /// own SetFloatValue and SetWeight helpers. Int, bool and trigger values are written directly by
  /// parameter name, so a trigger fires again each time the event starts.
  /// </summary>
  public virtual void SetAnimator()
  {
    int i = 0;
    int j = 0;
    for (i = 0; i < settings.animators.Length; i++)
    {
      if (settings.setSpeed) settings.animators[i].speed = settings.speed;
      for (j = 0; j < settings.parameters.Length; j++)
      {
        switch (settings.parameters[j].type)
        {
          case TemplateEventAnimatorParameterType.Float:
            settings.parameters[j].SetFloatValue(settings.animators[i]);
            break;
          case TemplateEventAnimatorParameterType.Int:
            settings.animators[i].SetInteger(settings.parameters[j].name, settings.parameters[j].intValue);
            break;
          case TemplateEventAnimatorParameterType.Bool:
            settings.animators[i].SetBool(settings.parameters[j].name, settings.parameters[j].boolValue);
            break;
          case TemplateEventAnimatorParameterType.Trigger:
            settings.animators[i].SetTrigger(settings.parameters[j].name);
            break;
        }
      }
      for (j = 0; j < settings.layers.Length; j++)
      {
        settings.layers[j].SetWeight(settings.animators[i]);
      }
    }
  }
  /// <summary>
  /// Each parameter gets the whole animator array, not a single animator.
  /// </summary>
  public virtual void UpdateSettingsInterpolation()
  {
    int i = 0;
    for (i = 0; i < settings.parameters.Length; i++)
    {
      settings.parameters[i].UpdateFloatValueInterpolation(settings.animators);
    }
    for (i = 0; i < settings.layers.Length; i++)
    {
      settings.layers[i].UpdateInterpolation();
    }
  }
  public override void StartEvent(object[] _params)
  {
    base.StartEvent(_params);
    
  }
  public override void StartEventSpecific(object[] param)
  {
    RegisterEventStart();
    SetAnimator();
  }


}

/// <summary>
/// This is a class, so assigning it shares the instance. Use the copy constructor to get an
/// independent copy.
/// </summary>
[System.Serializable]
public class TemplateEventAnimatorsSettingsStruct
{
  //General
  public Animator[] animators = new Animator[0];

  //Start
  public bool setSpeed = false;
  public float speed = 0f;
  public float crossFade = 0f;



  //Parameters & Layers
  public TemplateEventAnimatorsParameterSettingsStruct[] parameters = new TemplateEventAnimatorsParameterSettingsStruct[0];
  public TemplateEventAnimatorsLayerSettingsStruct[] layers = new TemplateEventAnimatorsLayerSettingsStruct[0];

  public TemplateEventAnimatorsSettingsStruct()
  {

  }

  /// <summary>
  /// Parameters and layers are rebuilt element by element through their own copy constructors. The
  /// animators array reference is shared with the source, so replacing an element in one array
  /// changes the other.
  /// </summary>
  public TemplateEventAnimatorsSettingsStruct(TemplateEventAnimatorsSettingsStruct settings)
  {
    int i = 0;
    animators = settings.animators;
    setSpeed = settings.setSpeed;
    speed = settings.speed;
    crossFade = settings.crossFade;

    parameters = new TemplateEventAnimatorsParameterSettingsStruct[settings.parameters.Length];
    for (i = 0; i < parameters.Length; i++)
    {
      parameters[i] = new TemplateEventAnimatorsParameterSettingsStruct(settings.parameters[i]);
    }

    layers = new TemplateEventAnimatorsLayerSettingsStruct[settings.layers.Length];
    for (i = 0; i < layers.Length; i++)
    {
      layers[i] = new TemplateEventAnimatorsLayerSettingsStruct(settings.layers[i]);
    }
  }
}
