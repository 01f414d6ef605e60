/*
 * Forwards every lifecycle and layout call to GUIHierarchyGraphicFrame with two changes. It is
 * ready to initialize whenever initialized is false, and it stores a given manager before running
 * the parameterless SetManager.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyWaterMarkWrapper : GUIHierarchyGraphicFrame
{
    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Only the initialized flag gates readiness here.
    /// </summary>
    public override bool ReadyToInitialize()
    {
        return !initialized;
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }


    /// <summary>
    /// Storing the manager first lets the parameterless overload see it.
    /// </summary>
    public override void SetManager(GUIHierarchyManager _manager)
    {
        manager = _manager;
        SetManager();
    }

    public override void SetManager()
    {
        base.SetManager();
    }

    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }

    public override void UpdateAutoLayout()
    {
        base.UpdateAutoLayout();
    }

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

}
