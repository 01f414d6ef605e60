/// <summary>
/// Drives a player window through a slider whose direction is inverted: slider value 1 maps to the
/// start time and 0 to the start time plus the length, and SetTime counts back from the length. The
/// length is fixed at 4 before the base initializes. The player is rewound after the hierarchy is
/// built, each time the window is shown, and whenever the rewind flag is raised.
/// </summary>
[System.Serializable]
public class GUIHierarchyWindowReconPhotosAlphaSlider : GUIHierarchyWindowPlayer {
    /// <summary>
    /// One-shot trigger: Update rewinds the player once and clears the flag.
    /// </summary>
    public bool rewind;

    public override void Awake() {
        base.Awake();
    }
    
    public override void Start() {
        base.Start();
    }
    
    public override void Update() {
        base.Update();
        
        if(rewind) {
            // Cleared before rewinding, so the rewind runs once per raise rather than every frame.
            rewind = false;
            player.Rewind();
        }
    }
    
    public override void UpdateSettings(float transformedValue) {
        if(slider != null && slider.slider != null && !float.IsNaN(transformedValue)) {
            slider.sliderValue = transformedValue;
            // With length 4 and startTime 0, a value of 0.25 maps to time 3, 1 maps to 0, and 0
            // maps to 4.
            player.SetTime(((1f-transformedValue)*length) + startTime);
        }
    }
    
    public override void Show() {
        base.Show();
        
        player.Rewind();
    }
    
    public override void SetTime(float _time) {
        // Inverts the time: with length 4, a _time of 1 stores 3.
        time = length - _time;
    }
    
    public override bool InitializationRequirementsMet() {
        bool _b = true;
        
        if(initialized) _b = false;
        
        return _b;
    }
    
    public override bool ReadyToInitialize() {
        return (InitializationAllowed() && InitializationRequirementsMet()) ? true : false;
    }
    
    public override void Initialize() {
        // These values are set before base.Initialize, so the base setup already reads a length
        // and end time of 4.
        player.showButton = true;
        player.showLabel = false;
        length = 4f;
        endTime = 4f;
        base.Initialize();
    }
    
    public override void InitializeCustomWindow() {
        base.InitializeCustomWindow();
    }
    
    public override void InitializeHierarchy() {
        base.InitializeHierarchy();
        player.Rewind();
    }
    
    public override void UpdateSprite() {
        base.UpdateSprite();
    }
    
    public override void SetManager(GUIHierarchyManager _manager) {
        manager = _manager;
        SetManager();
    }
    
    public override void SetManager() {
        base.SetManager();
    }
    
    public override void SetupAutoLayout(){
        base.SetupAutoLayout();
    }
    
    public override void UpdateAutoLayout(){
        base.UpdateAutoLayout();
    }
    
    public override void LateUpdateAutoLayout(){
        base.LateUpdateAutoLayout();
    }
    
    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType){
        base.ForceUpdateAutoLayout(changeType);
    }
    
    public override void UpdateLayoutOrientation(){
        base.UpdateLayoutOrientation();
    }
    
    public override void StartContentChange(){
        base.StartContentChange();
    }
    
    public override void DoContentChange(){
        base.DoContentChange();
    }
    
    public override void EndContentChange(){
        base.EndContentChange();
    }
}
