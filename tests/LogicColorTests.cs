/*
 * Drives the logic colour window from parsed language data with one page and two toggle groups,
 * preserved "Light" and deselectable "Colour". Template events are tied to the window's events,
 * each with a pattern of item ids and required states. The first test clicks items and calls
 * SetSzin, then checks which events are active. The second test starts a project whose events
 * write the template manager's global states, then clicks the items on screen once the window has
 * opened. Dispose resets the static language struct that both tests rely on.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Logic colour: the colour window's pages of toggle groups, built from the language data, and the template
/// events it starts when a group's states match an event's pattern. A click in a preserved group switches
/// only the clicked item on (as radio buttons); a deselectable group flips the item; script calls set a
/// group's states through the same clicks. From the start, the window's items take the mouse through the GUI
/// hierarchy.
/// </summary>
public class LogicColorTests : PlayerWorld
{
    /// <summary>
    /// One page with two groups of two items each. The nolang_state attribute sets whether a group
    /// behaves as preserved or deselectable.
    /// </summary>
    const string Data =
        "<ablak><oldal title=\"Light and colour\">" +
        "<csoport title=\"Light\" nolang_state=\"preserved\"><gomb nolang_id=\"alacsony\" button=\"Low\"/><gomb nolang_id=\"magas\" button=\"High\"/></csoport>" +
        "<csoport title=\"Colour\" nolang_state=\"deselectable\"><gomb nolang_id=\"piros\" button=\"Red\"/><gomb nolang_id=\"zold\" button=\"Green\"/></csoport>" +
        "</oldal></ablak>";

    /// <summary>
    /// Set by the first test before Event is called, because Event appends to this window's events.
    /// </summary>
    WindowLogicColor window;

    /// <summary>
    /// Each call appends one pattern to window.events: the event matches when every listed id has
    /// the state at the same index.
    /// </summary>
    TemplateEvent Event(GameObject root, string id, string[] ids, bool[] states)
    {
        var go = new GameObject(id);
        go.transform.SetParent(root.transform, false);
        TemplateEvent templateEvent = go.AddComponent<TemplateEvent>();
        templateEvent.id = id;
        // The delay value stays as given; no assertion depends on it.
        templateEvent.delay = 1000f;
        window.events = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(window.events,
            new WindowLogicColorEventData { templateEvent = templateEvent, buttonIds = ids, buttonStates = states }));
        return templateEvent;
    }

    /// <summary>
    /// kData.language is static, so the parsed data set by the first test would otherwise leak into
    /// later tests.
    /// </summary>
    public override void Dispose()
    {
        kData.language = new LanguageStruct();
        base.Dispose();
    }

    [Fact]
    public void ClicksAndScriptCallsSwitchTheGroupsAndStartTheEventsOfTheirStates()
    {
        var scene = new ServiceScene();
        GameObject root = scene.Object("Main Template", Vector3.zero);
        window = root.AddComponent<WindowLogicColor>();
        GameObject events = new GameObject("events");
        events.transform.SetParent(root.transform, false);
        events.AddComponent<TemplateEventManager>();
        // high needs magas on; red needs piros on and zold off; dark needs both piros and zold
        // off.
        TemplateEvent high = Event(events, "high", new[] { "magas" }, new[] { true });
        TemplateEvent red = Event(events, "red", new[] { "piros", "zold" }, new[] { true, false });
        TemplateEvent dark = Event(events, "dark", new[] { "piros", "zold" }, new[] { false, false });
        scene.WakeBeforeService(root);
        scene.Start();
        // The data is parsed after the service starts, and the window builds its pages only when
        // the language-changed event fires.
        kData.language.dataXML = kXML.Parse(Data);
        k.events.DoLanguageChanged("en", "en");

        WindowLogicColorContentData page = Assert.Single(window.contents);
        Assert.Equal("Light and colour", page.title);
        WindowLogicColorGroupData light = page.groups[0], colour = page.groups[1];
        Assert.True(light.IsPreserved() && !light.IsDeselectable());
        Assert.True(colour.IsDeselectable() && !colour.IsPreserved());
        Assert.Equal("High", light.items[1].label);
        // No pattern starts an event before the first click.
        Assert.False(high.IsActive() || red.IsActive() || dark.IsActive());

        window.ButtonClick(page, light, light.items[1]);
        Assert.True(high.IsActive());
        Assert.False(red.IsActive() || dark.IsActive());
        // Radio behaviour in the preserved group: switching Low on turns High off.
        window.ButtonClick(page, light, light.items[0]);
        Assert.True(window.GetItemState("alacsony"));
        Assert.False(window.GetItemState("magas"));

        // SetSzin takes the states in the Colour group's item order (piros, zold), so {true,
        // false} switches piros on and matches red, not dark.
        window.SetSzin(new object[] { true, false });
        Assert.True(window.GetItemState("piros"));
        Assert.True(red.IsActive());
        Assert.False(dark.IsActive());

        // In the deselectable group, clicking the lit item flips it off. Both items are then off,
        // which matches dark.
        window.ButtonClick(page, colour, colour.items[0]);
        Assert.False(window.GetItemState("piros"));
        Assert.True(dark.IsActive());
    }

    [Fact]
    public void FromTheStartTheItemsTakeTheMouseThroughTheGuiHierarchyAndSetTheGlobalStatesTheySay()
    {
        // Two preserved groups; each item's event sets one of the template's global states.
        JsonObject SetState(string id, int index, int value) => new JsonObject { ["name"] = id, ["components"] = new JsonArray(new JsonObject { ["type"] = "TemplateEventSetGlobalState",
            ["fields"] = new JsonObject { ["id"] = id, ["templateManagerGlobalState"] = new JsonObject { ["index"] = index, ["value"] = value } } }) };
        JsonObject On(string item, string id) => new JsonObject { ["templateEvent"] = "Template/" + id, ["buttonIds"] = new JsonArray(item), ["buttonStates"] = new JsonArray(true) };
        // Both groups are made preserved, so each click lights exactly one item per group.
        var project = new RunningProject { dataXML = Data.Replace("deselectable", "preserved") };
        // globalStates starts at {0, 0}. low and high write 1 or 2 to index 0; red and green write
        // 1 or 2 to index 1.
        project.objects.Add(new JsonObject { ["name"] = "Template", ["components"] = new JsonArray(new JsonObject { ["type"] = "TemplateEventManager", ["fields"] = new JsonObject { ["globalStates"] = new JsonArray(0, 0) } }),
            ["children"] = new JsonArray(SetState("low", 0, 1), SetState("high", 0, 2), SetState("red", 1, 1), SetState("green", 1, 2)) });
        project.objects.Add(new JsonObject { ["name"] = "Logic Color", ["components"] = new JsonArray(new JsonObject { ["type"] = "WindowLogicColor",
            ["fields"] = new JsonObject { ["events"] = new JsonArray(On("alacsony", "low"), On("magas", "high"), On("piros", "red"), On("zold", "green")) } }) });
        project.Start();
        GUIHierarchyWindow shown = Object.FindObjectOfType<WindowLogicColor>().GetGUIHierarchyWindow();
        // Clicks are only tried once the window's open animation has finished, waiting up to 120
        // frames.
        Assert.True(FramesUntil(() => shown.windowAnimationState == GUIHierarchyWindowAnimationState.Opened, 120));
        int[] states = Object.FindObjectOfType<TemplateEventManager>().globalStates;

        // Expected {light, colour} after each click in turn: Low {1, 2}, Red {1, 1}, High {2, 1},
        // Green {2, 2}.
        foreach (var (label, light, colour) in new[] { ("Low", 1, 2), ("Red", 1, 1), ("High", 2, 1), ("Green", 2, 2) })
        {
            // Exactly one on-screen item carries each label. The click lands on its button's rect,
            // so it goes through the GUI hierarchy rather than a direct call.
            ClickAt(Object.FindObjectsOfType<GUIHierarchyWindowLogicColorItem>().Single(item => item.itemData.label == label).itemButton.rectTransform);
            Assert.Equal(new[] { light, colour }, states);
        }
    }
}
