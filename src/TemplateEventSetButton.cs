/*
 * An event that, when run, hands its tool-button settings to the template event manager and then
 * changes the visibility and state of control buttons and icons, looked up by id, through k.
 * SetName rebuilds the object's name and a "|"-separated details string. That string lists only
 * the changes whose set flags are on, matching what StartEventSpecific applies. StartEventSpecific
 * does all its work between RegisterEventStart and RegisterEventEnd.
 */
using UnityEngine;
using System;

[Serializable]
[ExecuteInEditMode]
public class TemplateEventSetButton : TemplateEvent
{	
	public override void Awake() 
	{
		base.Awake();
        // Each channel is a byte value scaled to 0..1, so 85 becomes about 0.333 and 140 about
        // 0.549. Alpha 0.5 is half transparent. The color is set after base.Awake, so it replaces
        // any color the base assigns.
        color = new Color(85.0f / (float)byte.MaxValue, 140.0f / (float)byte.MaxValue, 140.0f / (float)byte.MaxValue, 0.5f);
    }

    /// <summary>
    /// Passed whole to the manager when the event starts. The set flags on each entry decide which
    /// of its values are listed in details.
    /// </summary>
    public TemplateEventButtonToolbuttonSettings toolButtons = new TemplateEventButtonToolbuttonSettings();
	public TemplateEventSetControlButton[] controlButtons = new TemplateEventSetControlButton[0];
	public TemplateEventSetControlIcon[] controlIcons = new TemplateEventSetControlIcon[0];

    public override void SetName()
	{
		// The name is rebuilt on every call. The two appends give "[Set Button]", two spaces, then
		// the id.
		base.gameObject.name = "[Set Button] ";
		base.gameObject.name += " " + id;
		
		// Every entry below is prefixed with "|". If no flag is set and both arrays are empty,
		// details stays empty.
		details = "";
		
		if(toolButtons.info.setVisibility)
		{
			details += "|";
			details += "  info visible <- " + (toolButtons.info.visible ? "true" : "false");
		}
		if(toolButtons.anaglyph.setVisibility)
		{
			details += "|";
			details += "  anaglyph visible <- " + (toolButtons.anaglyph.visible ? "true" : "false");
		}
		if(toolButtons.sound.setVisibility)
		{
			details += "|";
			details += "  sound visible <- " + (toolButtons.sound.visible ? "true" : "false");
		}
		if(toolButtons.panning.setVisibility)
		{
			details += "|";
			details += "  panning visible <- " + (toolButtons.panning.visible ? "true" : "false");
		}
		if(toolButtons.rotating.setVisibility)
		{
			details += "|";
			details += "  rotating visible <- " + (toolButtons.rotating.visible ? "true" : "false");
		}
		if(toolButtons.titles.setVisibility)
		{
			details += "|";
			details += "  titles visible <- " + (toolButtons.titles.visible ? "true" : "false");
		}
		if(toolButtons.textGame.setVisibility)
		{
			details += "|";
			details += "  textGame visible <- " + (toolButtons.textGame.visible ? "true" : "false");
		}
		if(toolButtons.textMode.setVisibility)
		{
			details += "|";
			details += "  textMode visible <- " + (toolButtons.textMode.visible ? "true" : "false");
		}
		
		if(toolButtons.info.setState)
		{
			details += "|";
			details += "  info state <- " + (toolButtons.info.state ? "true" : "false");
		}
		if(toolButtons.anaglyph.setState)
		{
			details += "|";
			details += "  anaglyph state <- " + (toolButtons.anaglyph.state ? "true" : "false");
		}
		// Sound carries a numeric volume rather than a boolean state, so the number is appended as
		// it is.
		if(toolButtons.sound.setVolume)
		{
			details += "|";
			details +=  "  sound volume <- " + toolButtons.sound.volume;
		}
		if(toolButtons.panning.setState)
		{
			details += "|";
			details += "  panning state <- " + (toolButtons.panning.state ? "true" : "false");
		}
		if(toolButtons.rotating.setState)
		{
			details += "|";
			details += "  rotating state <- " + (toolButtons.rotating.state ? "true" : "false");
		}
		// rotationGesture appears only among the state entries; the visibility block above has no
		// entry for it.
		if(toolButtons.rotationGesture.setState)
		{
			details += "|";
			details += "  rotationGesture state <- " + (toolButtons.rotationGesture.state ? "true" : "false");
		}
		if(toolButtons.titles.setState)
		{
			details += "|";
			details += "  titles state <- " + (toolButtons.titles.state ? "true" : "false");
		}
		if(toolButtons.textMode.setState)
		{
			details += "|";
			// Unlike the other states, textMode is appended through its own string form rather
			// than mapped to "true" or "false".
			details +=  "  textMode state <- " + toolButtons.textMode.state;
		}

        int i = 0;
        // Each control button gets a header entry even when none of its flags are set. Its flag
        // entries are indented two spaces further.
        if(controlButtons.Length > 0)
		{
			for(i = 0; i < controlButtons.Length; i++)
			{
				details += "|";
				details += "  Control Button - " + controlButtons[i].id;
			
				if(controlButtons[i].setVisible)
				{
					details += "|";
					details += "    visible <- " + (controlButtons[i].visible ? "true" : "false");
				}
				if(controlButtons[i].setState)
				{
					details += "|";
					details += "    state <- " + (controlButtons[i].state ? "true" : "false");
				}
				// A button with both setState and negateState on shows two state entries, the set
				// value and then "negate".
				if(controlButtons[i].negateState)
				{
					details += "|";
					details += "    state <- negate";
				}
			}
		}
		if(controlIcons.Length > 0)
		{
			for(i = 0; i < controlIcons.Length; i++)
			{
				details += "|";
				details += "  Control Icon - " + controlIcons[i].id;
			
				if(controlIcons[i].setVisible)
				{
					details += "|";
					details += "    visible <- " + (controlIcons[i].visible ? "true" : "false");
				}
				if(controlIcons[i].setState)
				{
					details += "|";
					details += "    state <- " + (controlIcons[i].state ? "true" : "false");
				}
			}
		}
	}
	
	public override void Start()
	{
		base.Start();
	}

    public override void Update()
    {
        base.Update();
    }

	public override void StartEventSpecific(object[] _params)
	{
        
		RegisterEventStart();
		
		// Tool buttons are applied before any control button or icon.
		templateEventManager.SetToolButtons(toolButtons);
		
		int i = 0;

        for (i = 0; i < controlButtons.Length; i++)
		{
            // Entries with an empty id are skipped here, although SetName still lists them.
            if (controlButtons[i].id != "")
            {
                if (controlButtons[i].setVisible)
                {
                    k.controlButtons.SetVisible(controlButtons[i].id, controlButtons[i].visible);
                }
                if (controlButtons[i].setState)
                {
                    k.controlButtons.SetState(controlButtons[i].id, controlButtons[i].state);
                }
                if (controlButtons[i].negateState)
                {
                    // The negation reads the state after the setState call above has run. For
                    // example, with state true and both flags on, the button is first set to true
                    // and then flipped to false.
                    k.controlButtons.SetState(controlButtons[i].id, !k.controlButtons.GetState(controlButtons[i].id));
                }
            }
        }
		
		// Icons support only setVisible and setState; there is no negate option for them.
		for(i = 0; i < controlIcons.Length; i++)
		{
			if(controlIcons[i].id != "")
			{
				if(controlIcons[i].setVisible)
				{
					k.controlIcons.SetVisible(controlIcons[i].id, controlIcons[i].visible);
				}
				if(controlIcons[i].setState)
				{
					k.controlIcons.SetState(controlIcons[i].id, controlIcons[i].state);
				}
			}
		}

        RegisterEventEnd();
	}
}
