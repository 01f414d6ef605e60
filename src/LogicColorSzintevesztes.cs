/*
 * Extends the colour logic so that one colour channel can be marked as missing and removed from
 * the seen colour. The colour is computed as in the base class and also sets the emission colour
 * of the light objects before any channel is removed. debugColor1 and debugColor2 keep the colour
 * before and after removal for inspection.
 */
using System;
using UnityEngine;

[Serializable]
public class LogicColorSzintevesztes : LogicColor
{
    /// <summary>
    /// Renderers whose material "_Emission" colour follows the seen colour before a channel is
    /// removed.
    /// </summary>
    public GameObject[] lightGradientObjects = new GameObject[0]; 

    public Color debugColor1 = new Color();
    public Color debugColor2 = new Color();
    
    /// <summary>
    /// Set by SetMissingColor; at most one is true at a time.
    /// </summary>
    protected bool missingRed   = false;
    protected bool missingGreen = false;
    protected bool missingBlue  = false;

    public override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Same outcome as the base: "magas" and "alacsony" return right after setting the corner
    /// button, and any other unmatched string clears every active flag.
    /// </summary>
    public override void ButtonColorClick(params object[] _params)
    {
        int i = 0;
        string inString   = Convert.ToString(_params[0]);
        bool   foundColor = false;

        for (i = 0; i < this.colorData.Length; i++)
        {
            if (this.colorData[i].name == inString)
            {
                this.colorData[i].active = true;
                foundColor = true;
                break;
            }
        }

        if (foundColor == false)
        {
            if (inString == "magas")
            {
                foundColor = true;
                this.cornerButton.state = true;
                return;
            }
            if (inString == "alacsony")
            {
                foundColor = true;
                this.cornerButton.state = false;
                return;
            }
            for (i = 0; i < this.colorData.Length; i++)
                this.colorData[i].active = false;
        }
    }

    /// <summary>
    /// Clears all three flags and then sets at most one; any other string leaves no channel
    /// missing.
    /// </summary>
    public virtual void SetMissingColor(params object[] _params)
    {
        string inString = Convert.ToString(_params[0]);
        this.missingRed = false;
        this.missingGreen = false;
        this.missingBlue = false;

        if (inString == "piros_t") { this.missingRed = true;}
        if (inString == "zold_t") { this.missingGreen = true;}
        if (inString == "kek_t") { this.missingBlue = true;}
    }

    public override Color GetSeenColor()
    {
        int i = 0;
        if (this.currentIndex > -1)
        {
            Color color = this.colorData[this.currentIndex].color;

            if (this.cornerButton)
            {
                var sat = this.cornerButton.state ? 1f : this.highSaturation;
                var n_sat = this.cornerButton.state ? 0f : this.lowSaturation;

                color.r = color.r > 0 ? sat : n_sat;
                color.g = color.g > 0 ? sat : n_sat;
                color.b = color.b > 0 ? sat : n_sat;
            }

            // Called every frame through UpdatePerceptionTexture, so emission follows the colour
            // continuously; black is sent with alpha 0.
            for (i = 0; i < this.lightGradientObjects.Length; i++)
            {
                if (color == Color.black)
                {
                    lightGradientObjects[i].GetComponent<Renderer>().material.SetColor("_Emission",
                        new Color(color.r, color.g, color.b, 0));
                }
                else
                {
                    lightGradientObjects[i].GetComponent<Renderer>().material.SetColor("_Emission", color);
                }
            }
            debugColor1 = color;
            if (missingRed || missingGreen || missingBlue)
            {
                // Subtracting 1 and clamping sets a missing channel to 0, so (1,1,0) with red
                // missing becomes (0,1,0).
                color = new Color(Mathf.Clamp01(color.r - ((missingRed)? 1:0)), Mathf.Clamp01(color.g - ((missingGreen) ? 1 : 0)), Mathf.Clamp01(color.b - ((missingBlue) ? 1 : 0)), color.a);
            }
            debugColor2 = color;
            return color;
        }
        else
        {
            return Color.black;
        }
    }
}
