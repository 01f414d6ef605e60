/*
 * Adjusts the active GUI skin from OnGUI. When the skin reference changes, it applies a custom
 * control-bar logo base, an optional watermark and button and title font sizes, all scaled by
 * kGlobals.skinSize, then asks the tool buttons, control buttons and watermark to recompute their
 * rects. It also draws desiredLogo at the bottom right above the control bar and fades it out in
 * full-screen mode. DoSkinChanged clears currentSkin, so the next OnGUI fetches the new skin and
 * triggers both updates again.
 */
using UnityEngine;

[System.Serializable]
// Changes logo, watermark and font sizes of the current skin programatically

public class UniqueSkinManager : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public bool updateRects;
    public bool setFontSize;
    public bool setLogo;
    public Texture2D desiredLogo;
    public Texture2D desiredLogoBase;
    public Texture2D desiredWatermark;

    /// <summary>
    /// GUI.depth used while drawing the logo; in Unity's GUI lower values draw in front.
    /// </summary>
    public int depth = -301;
    /// <summary>
    /// Unscaled sizes; each is multiplied by kGlobals.skinSize and rounded down, so 18 at scale 1.5
    /// becomes 27.
    /// </summary>
    public int desiredButtonFontSize = 18;
    public int desiredTitleFontSize = 21;

    
    // Area where the logo will be drawn
    public Vector2 logoPadding = new Vector2(0f, 22f);
    
    // Default
    public float desiredGuiAlpha = 1f;
    /// <summary>
    /// Lerp factor per second; with speed 1 and a 0.02 second frame, alpha 1 aiming at 0 becomes
    /// 0.98.
    /// </summary>
    public float guiAlphaLerpSpeed = 1f;
    float guiAlpha = 1f;

    // Hide GUI Skin
    public GUISkin currentSkin; private GUISkin lastSkin;

    private Color tempColor;
    
    public bool exitIconVisible = false;

    // Use this for initialization
    public virtual void Start ()
	{
        // The exit icon setting is applied only when a tool bar exists.
        if (k.toolBar)
        {
            k.toolBar.SetExitIconVisible(exitIconVisible);
        }
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
	
	}
	
	
	// Sent when a skin has changed
	public virtual void DoSkinChanged ()
	{
		// Reset skin reference
		currentSkin = null;
	}
	
	// Handles Graphical User Interface events
	public virtual void OnGUI ()
	{
        // Fetches the skin lazily, which also picks up a new one after DoSkinChanged has cleared
        // the reference.
        if(!currentSkin && k.skinManager && k.skinManager.GetCurrentGUISkin())
		{
			currentSkin = k.skinManager.GetCurrentGUISkin();
		}
		
		// If skin has changed
		if (lastSkin != currentSkin)
		{
			// A new skin reference turns both flags back on; each stays on until its block runs
			// while a skin is available.
			setFontSize = true;
			setLogo = true;
			lastSkin = currentSkin;
		}
		
		// Refresh positions
		if (updateRects)
		{
			// While updateRects is set, these rects are recomputed on every GUI event.
			k.toolButtons.UpdateRects();
			k.controlButtons.UpdateRects();
			k.watermark.UpdateWatermark();
		}
        
        // Custom logo
        if (desiredLogo)
        {
            // Depth
            GUI.depth = depth;

            // Lerping
            if (kGlobals.fullScreen) desiredGuiAlpha = 0f;
            else desiredGuiAlpha = 1f;
            guiAlpha = Mathf.Lerp(guiAlpha, desiredGuiAlpha, Time.deltaTime * guiAlphaLerpSpeed);

            // Colour
            tempColor = GUI.color;
            // The faded alpha stays on GUI.color for the rest of this OnGUI call, so any later
            // drawing here fades with the logo.
            tempColor.a = guiAlpha;
            GUI.color = tempColor;

            // Show logo picture
            GUI.DrawTexture(
                 new Rect( 
                    Screen.width - desiredLogo.width - logoPadding.x,
                    Screen.height - k.controlBar.GetVisibleHeight() - logoPadding.y,
                    desiredLogo.width,
                    desiredLogo.height
                ),
                 desiredLogo
            );
        }
        
        // If a skin is specified
        if (currentSkin)
        {
            // If we need to update logo
			if (setLogo && k.skinManager && k.skinManager.GetCurrentGUISkin() && desiredLogoBase)
			    {
				        // The logo base is sized by skinSize, with no top or bottom margin and 5 *
				        // skinSize rounded down on each side (7 at 1.5). The right margin becomes
				        // logoPadding.x, so the drawn logo keeps the same gap from the screen's
				        // right edge.
				        k.skinManager.GetCurrentGUISkin().GetStyle("Control Bar Logo").normal.background = desiredLogoBase;
                        k.skinManager.GetCurrentGUISkin().GetStyle("Control Bar Logo").fixedWidth = desiredLogoBase.width * kGlobals.skinSize;
                        k.skinManager.GetCurrentGUISkin().GetStyle("Control Bar Logo").fixedHeight = -1;
                        k.skinManager.GetCurrentGUISkin().GetStyle("Control Bar Logo").margin.top = Mathf.FloorToInt(0 * kGlobals.skinSize);
                        k.skinManager.GetCurrentGUISkin().GetStyle("Control Bar Logo").margin.bottom = Mathf.FloorToInt(0 * kGlobals.skinSize);
                        k.skinManager.GetCurrentGUISkin().GetStyle("Control Bar Logo").margin.left = Mathf.FloorToInt(5 * kGlobals.skinSize);
                        k.skinManager.GetCurrentGUISkin().GetStyle("Control Bar Logo").margin.right = Mathf.FloorToInt(5 * kGlobals.skinSize);
                        logoPadding.x = k.skinManager.GetCurrentGUISkin().GetStyle("Control Bar Logo").margin.right;

                        // The "Watermark" style is set 5 * skinSize larger than "Watermark Logo"
                        // in both width and height.
                        if (desiredWatermark)
                        {
                        k.skinManager.GetCurrentGUISkin().GetStyle("Watermark Logo").normal.background = desiredWatermark;
                        k.skinManager.GetCurrentGUISkin().GetStyle("Watermark Logo").fixedWidth = desiredWatermark.width * kGlobals.skinSize;
                        k.skinManager.GetCurrentGUISkin().GetStyle("Watermark Logo").fixedHeight = desiredWatermark.height * kGlobals.skinSize;

                        k.skinManager.GetCurrentGUISkin().GetStyle("Watermark").fixedWidth = desiredWatermark.width * kGlobals.skinSize + (5 * kGlobals.skinSize);
                        k.skinManager.GetCurrentGUISkin().GetStyle("Watermark").fixedHeight = desiredWatermark.height * kGlobals.skinSize + (5 * kGlobals.skinSize);
                        }

                        k.controlButtons.UpdateRects();
				        k.watermark.UpdateWatermark();

				        // Clearing the flag makes this block run once per skin change rather than
				        // on every GUI event.
				        setLogo = false;
				        lastSkin = currentSkin;
            }
			
			// If we need to set font sizes
			if (setFontSize && k.skinManager && k.skinManager.GetCurrentGUISkin())
			{
				// Apply new font sizes
				k.skinManager.GetCurrentGUISkin().GetStyle("Control Button Label").fontSize = Mathf.FloorToInt(desiredButtonFontSize * kGlobals.skinSize);
				// Font sizes are rounded down after scaling, so fractional scales can only shrink
				// them.
				k.skinManager.GetCurrentGUISkin().GetStyle("Tool Bar Title Label").fontSize = Mathf.FloorToInt(desiredTitleFontSize * kGlobals.skinSize);
			
				// Update positions
				k.toolButtons.UpdateRects();
				k.controlButtons.UpdateRects();
				setFontSize = false;
				lastSkin = currentSkin;
			}
			
		}
	}
}
