/*
 * Keeps one static list of tool buttons built from the "toolButtons" object of kData.service and
 * ordered by each button's order field, then routes visibility, state and slider calls to them by
 * id. Initialize builds the list once per instance, and each Update first applies queued
 * visibility and state requests and then updates every button. A visibility or state call for an
 * id that has no button yet is queued instead of dropped, and it is retried each frame until a
 * button with that id exists. Hints come from the "toolButtons" entry of kData.language.service.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/ToolButtons")]
public class kToolButtons : kGUIBase
{
    /// <summary>
    /// Static, so every instance shares one list, and CreateButtonsArray replaces it whole whenever
    /// an instance initializes.
    /// </summary>
    public static ToolButtonStruct[] buttons = new ToolButtonStruct[0];

    /// <summary>
    /// Scratch reference that most lookups and CreateButtonsArray overwrite; it carries nothing
    /// from one call to the next.
    /// </summary>
    private ToolButtonStruct button;
    /// <summary>
    /// Requests for ids with no button yet; each add copies into a new array, and
    /// UpdatePendingButtonSettings drains them.
    /// </summary>
    private PendingButtonVisibilityStruct[] pendingButtonVisibility = new PendingButtonVisibilityStruct[0];
    private PendingButtonStateStruct[] pendingButtonState = new PendingButtonStateStruct[0];
    /// <summary>
    /// Returns -1, 1 or 0 as the first button's order is lower, higher or equal, so orders 2 and 5
    /// give -1 and orders 5 and 5 give 0.
    /// </summary>
    private Func<object, object, int> CompareButtonOrders = (item1, item2) => (item1 as ToolButtonStruct).order < (item2 as ToolButtonStruct).order ? -1 : (item1 as ToolButtonStruct).order > (item2 as ToolButtonStruct).order ? 1 : 0;

    public override void Initialize()
    {
        base.Initialize();

        if (!initialized)
        {
            CreateButtonsArray();
            initialized = true;
        }
    }

    /// <summary>
    /// Linear scan that returns the first button whose id matches under kUtils.StringsEqual, or
    /// null when none does; the pending queues rely on that null.
    /// </summary>
    public virtual ToolButtonStruct GetButton(string id)
    {
        var result = (ToolButtonStruct)null;

        foreach (ToolButtonStruct b in buttons)
        {
            if (kUtils.StringsEqual(id, b.id, true))
            {
                result = b;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the entry keyed by id under jsonData["toolButtons"], or null when that key is
    /// absent, when nothing matches or when enumeration throws, since any exception is swallowed.
    /// </summary>
    public virtual JsonData GetButtonData(JsonData jsonData, string id)
    {
        var result = (JsonData)null;

        if (kJson.JsonContainsKey(jsonData, "toolButtons"))
        {
            try
            {
                foreach (KeyValuePair<string, JsonData> item in (IEnumerable)jsonData["toolButtons"])
                {
                    JsonData iData = item.Value;
                    string iName = item.Key;

                    if (kUtils.StringsEqual(id, iName, true))
                    {
                        result = iData;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        return result;
    }

    /// <summary>
    /// A known button's visibility change resets every button's rect through UpdateRects, not only
    /// this one's; an unknown id is queued instead.
    /// </summary>
    public virtual void SetVisible(string id, bool visible)
    {
        button = GetButton(id);

        if (button != null)
        {
            button.SetVisible(visible);
            UpdateRects();
        }
        else
            AddPendingButtonVisibility(id, visible);
    }

    /// <summary>
    /// Only a live button is read; a request still in the queue is not consulted, so this returns
    /// false until that request is applied.
    /// </summary>
    public virtual bool GetVisible(string id)
    {
        var result = false;

        button = GetButton(id);

        if (button != null)
            result = button.visible;

        return result;
    }

    public virtual void SetState(string id, bool state)
    {
        button = GetButton(id);

        if (button != null)
            button.SetState(state);
        else
            AddPendingButtonState(id, state);
    }

    public virtual bool GetState(string id)
    {
        var result = false;

        button = GetButton(id);

        if (button != null)
            result = button.GetState();

        return result;
    }

    public virtual void AddPendingButtonVisibility(string id, bool visible)
    {
        pendingButtonVisibility = pendingButtonVisibility.Concat(new PendingButtonVisibilityStruct[] { new PendingButtonVisibilityStruct(id, visible) }).ToArray();
    }

    public virtual void AddPendingButtonState(string id, bool state)
    {
        pendingButtonState = pendingButtonState.Concat(new PendingButtonStateStruct[] { new PendingButtonStateStruct(id, state) }).ToArray();
    }

    /// <summary>
    /// Ignored for an unknown id or a non-slider button; slider values are never queued.
    /// </summary>
    public virtual void SetSliderValue(string id, float value)
    {
        var b = GetButton(id);

        if (b != null && b.type == ToolButtonType.Slider)
            b.SetSliderValue(value);
    }

    /// <summary>
    /// Returns 0 both for a missing or non-slider button and for a slider set to zero.
    /// </summary>
    public virtual float GetSliderValue(string id)
    {
        var result = 0f;

        button = GetButton(id);

        if (button != null && button.type == ToolButtonType.Slider)
            result = button.sliderValue;

        return result;
    }

    public virtual void Update()
    {
        int l;

        UpdatePendingButtonSettings();

        for (l = 0; l < buttons.Length; l++)
            buttons[l].Update();
    }

    protected virtual void UpdatePendingButtonSettings()
    {
        UpdatePendingButtonVisibilitySettings();
        UpdatePendingButtonStateSettings();
    }

    /// <summary>
    /// Applied entries leave the queue; entries whose button is still missing are kept and tried
    /// again next frame.
    /// </summary>
    protected virtual void UpdatePendingButtonVisibilitySettings()
    {
        var l = 0;

        if (pendingButtonVisibility.Length > 0)
        {
            var b = true;

            for (l = 0; l < pendingButtonVisibility.Length; l++)
            {
                button = GetButton(pendingButtonVisibility[l].id);

                if (button != null)
                    button.SetVisible(pendingButtonVisibility[l].visibility);
                else
                    b = false;
            }

            // Only entries whose button is still missing stay queued.
            if (b)
                pendingButtonVisibility = new PendingButtonVisibilityStruct[0];
            else
                pendingButtonVisibility = pendingButtonVisibility.Where(p => GetButton(p.id) == null).ToArray();
        }
    }    

    /// <summary>
    /// Same drain rule as the visibility queue: if every id resolved, the queue is emptied,
    /// otherwise each entry whose button exists has been applied and leaves.
    /// </summary>
    protected virtual void UpdatePendingButtonStateSettings()
    {
        var l = 0;

        if (pendingButtonState.Length > 0)
        {
            var b = true;

            for (l = 0; l < pendingButtonState.Length; l++)
            {
                button = GetButton(pendingButtonState[l].id);

                if (button != null)
                    button.SetState(pendingButtonState[l].state);
                else
                    b = false;
            }

            if (b)
                pendingButtonState = new PendingButtonStateStruct[0];
            else
                pendingButtonState = pendingButtonState.Where(p => GetButton(p.id) == null).ToArray();
        }
    }

    /// <summary>
    /// A button with no entry in the language data gets the placeholder hint "...".
    /// </summary>
    public virtual void UpdateHints()
    {
        foreach (ToolButtonStruct b in buttons)
        {
            var d = GetButtonData(kData.language.service, b.id);

            if (d != null)
                b.SetHint(kJson.JsonToString(d["hint"]));
            else
                b.SetHint("...");
        }
    }

    public virtual void UpdateRects()
    {
        foreach (ToolButtonStruct b in buttons)
            b.rect = kConstants.NULLRECT;
    }

    public virtual void UpdateIcons()
    {
        foreach (ToolButtonStruct b in buttons)
            b.ReloadIcons();
    }

    /// <summary>
    /// Each key/value pair under "toolButtons" becomes one button through JsonToObject, then the
    /// list is sorted by order and hints are loaded; without that key the list stays empty and no
    /// hints are set.
    /// </summary>
    private void CreateButtonsArray()
    {
        buttons = new ToolButtonStruct[0];

        if (kJson.JsonContainsKey(kData.service, "toolButtons"))
        {
            var d = kData.service["toolButtons"];

            if (d != null)
            {
                foreach (KeyValuePair<string, JsonData> item in (IEnumerable)d)
                {
                    button = new ToolButtonStruct();
                    button.JsonToObject(item.Key, item.Value);
                    // Appending keeps JSON enumeration order until the sort below.
                    buttons = buttons.Concat(new ToolButtonStruct[] { button }).ToArray();
                }
            }

            if (buttons.Length > 0)
                kUtils.SelectionSort(buttons, CompareButtonOrders);

            UpdateHints();
        }
    }
}
