using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// A project running in the player, for the tests: the host's first scene (RENDERPLAYER_MANAGER, whose
/// messages to the embedding application are kept in SentBack) opens the project by an open message, as
/// the embedding application opens one. Start writes the project into a folder of the player's data (Write:
/// its main bundle in the stand-in's object-tree format, with the "Service" object that
/// kService.CreateScriptReferences looks up, the project's service settings, dbinit and English texts, a
/// camera, and the project's skin as blank placeholders) and runs frames until the player has loaded it,
/// joined it (RenderPlayer.EndSuccessfullBundleLoadProcess) and the project has started.
/// </summary>
public sealed class RunningProject
{
    const string Service = "{\"settings\":{},\"links\":{},\"popupMenu\":{\"Help\":{\"type\":\"common\",\"order\":0,\"visible\":true},\"Drawing\":{\"type\":\"common\",\"order\":1,\"visible\":true}}," +
        "\"supportedLanguages\":{\"en\":{\"caption\":\"English\",\"captionHu\":\"angol\",\"latin\":true,\"arNum\":false,\"order\":0,\"textDir\":\"ltr\"}}}";
    const string Dbinit = "{\"id\":\"proj\",\"settings\":{\"languages\":[\"en\"]},\"controls\":{}," +
        "\"controlButtons\":{\"start\":{\"type\":\"button\",\"style\":\"\",\"toggle\":false,\"order\":0,\"visible\":true}}}";

    public readonly StringWriter SentBack = new StringWriter();
    public readonly RenderPlayer player;
    public GameObject service;
    public kCameraControl camera;
    /// <summary>The project's English data (its data.xml) and its own objects beside the service and the camera, as Write writes them (their references are paths from the bundle's root).</summary>
    public string dataXML = "<data/>";
    /// <summary>The project's other languages (their ids and data.xml) and its skin's left-to-right GUI skin (a blank one's name, or the skin with its styles).</summary>
    public readonly JsonObject otherLanguages = new JsonObject();
    public JsonNode skinLTR = "Skin LTR";
    public readonly JsonArray objects = new JsonArray();
    /// <summary>The cameras of the project's camera manager, by their paths; the first is the one it starts with.</summary>
    public readonly JsonArray Cameras = new JsonArray("Main Camera");
    readonly List<Type> own = new List<Type>();

    /// <summary>The player starts in the mode that the host's PLAYER_MODE setting names.</summary>
    public RunningProject(RenderPlayerMode mode = RenderPlayerMode.TelriLia_Windows)
    {
        // What an earlier project left in the static registries and globals is gone with it.
        ServiceParts.ClearRegistry();
        // kGlobals.Awake resets the other globals.
        kGlobals.fullScreen = kGlobals.demo = kGlobals.split = kGlobals.accessForbidden = kGlobals.sceneStarted = false;
        kControlButtons.buttons = new ControlButtonStruct[0];
        Environment.SetEnvironmentVariable("PLAYER_MODE", mode.ToString());
        player = Program.CreateFirstScene(SentBack);
        Environment.SetEnvironmentVariable("PLAYER_MODE", null);
        EngineLoop.RunFrame(1f / 60f);
    }

    /// <summary>The project holds the test's own kind of one of its components (T) in place of it.</summary>
    public void Use<T>() where T : Component => own.Add(typeof(T));

    /// <summary>
    /// Writes the project (with the settings and controls of the given dbinit added to its own and the parts of the given
    /// service settings in place of its own) and opens it by message (with the given locals), then runs frames
    /// until it has started.
    /// </summary>
    public void Start(string dbinit = "{\"settings\":{}}", string locals = null, string serviceJson = "{}")
    {
        JsonNode merged = JsonNode.Parse(Dbinit);
        foreach (string part in new[] { "settings", "controls" })
            foreach (var setting in JsonNode.Parse(dbinit)[part]?.AsObject().ToList() ?? new()) merged[part][setting.Key] = setting.Value?.DeepClone();
        JsonNode settings = JsonNode.Parse(Service);
        foreach (var part in JsonNode.Parse(serviceJson).AsObject().ToList()) settings[part.Key] = part.Value?.DeepClone();
        Write(false, merged.ToJsonString(), own, dataXML, objects, settings.ToJsonString(), Cameras, otherLanguages, skinLTR);
        player.externalCommunication.OnReceiveJsonMsgFromTelriLia("{\"bundleUrl\":\"" + Url + "\"" + (locals == null ? "" : ",\"locals\":" + locals) + "}");
        // The player reads the project's files in the background: at least 12 s of real time between the frames.
        if (!PlayerWorld.FramesUntil(() => kGlobals.sceneStarted, 12000)) throw new InvalidOperationException("The project did not start.");
        service = kService.service;
        camera = k.cameraManager.cameras[0];
    }

    /// <summary>
    /// A game of the project, as its template holds it: the root object (name) with its template event manager, whose
    /// event "start", on the project's OnReady, starts the first logic of its "logicControl" (logics: their paths),
    /// and the game's own objects (children).
    /// </summary>
    public static JsonObject Game(string name, JsonArray logics, params JsonNode[] children)
    {
        var all = new JsonArray(
            new JsonObject { ["name"] = "start", ["components"] = new JsonArray(new JsonObject { ["type"] = "TemplateEventLogicControl", ["fields"] = new JsonObject { ["actionType"] = "StartLogicByIndex" } }) },
            new JsonObject { ["name"] = "logicControl", ["components"] = new JsonArray(new JsonObject { ["type"] = "LogicControl", ["fields"] = new JsonObject { ["logics"] = logics } }) });
        foreach (JsonNode child in children) all.Add(child);
        return new JsonObject
        {
            ["name"] = name,
            ["components"] = new JsonArray(new JsonObject { ["type"] = "TemplateEventManager", ["fields"] = new JsonObject { ["autoStart"] = new JsonArray(new JsonObject { ["templateEvent"] = name + "/start" }) } }),
            ["children"] = all,
        };
    }

    static string Folder => Path.Combine(Application.dataPath, "projects", "proj");

    /// <summary>The project folder's url, for an open message.</summary>
    public static string Url => new Uri(Folder).AbsoluteUri;

    /// <summary>
    /// Writes the project "proj" into its folder (Url), with its dbinit.txt, its language text bundle and
    /// its English dbinit_lang.txt and data.xml beside it when withDbinit, else with its dbinit inside its
    /// main bundle; its scene holds the given objects too (object trees in the prefab format).
    /// </summary>
    public static void Write(bool withDbinit, string dbinit = Dbinit, IEnumerable<Type> own = null, string dataXML = "<data/>", JsonArray objects = null, string service = Service, JsonArray cameras = null, JsonObject otherLanguages = null, JsonNode skinLTR = null)
    {
        string folder = Folder;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
        var languages = new JsonArray(new JsonObject { ["id"] = "en", ["service"] = "{}", ["dbinit"] = "{}", ["dataXML"] = dataXML });
        foreach (var language in otherLanguages ?? new JsonObject()) languages.Add(new JsonObject { ["id"] = language.Key, ["service"] = "{}", ["dbinit"] = "{}", ["dataXML"] = language.Value.DeepClone() });
        var fields = new Dictionary<Type, JsonObject>
        {
            [typeof(kCameraManager)] = new JsonObject { ["cameras"] = cameras?.DeepClone() ?? new JsonArray("Main Camera") },
            [typeof(kDataSource)] = new JsonObject { ["internalFiles"] = new JsonObject { ["service"] = service, ["dbinit"] = dbinit, ["languages"] = languages } },
        };
        var children = new JsonArray();
        foreach (var (name, types) in ServiceScene.Tree)
        {
            var components = new JsonArray();
            foreach (Type type in types)
            {
                string typeName = (own?.FirstOrDefault(t => t.IsSubclassOf(type)) ?? type).FullName;
                // A window starts hidden (disabled), as the scene holds it, until its job shows it.
                components.Add(fields.ContainsKey(type) ? new JsonObject { ["type"] = typeName, ["fields"] = fields[type] }
                    : type.IsSubclassOf(typeof(kWindow)) ? new JsonObject { ["type"] = typeName, ["enabled"] = false } : typeName);
            }
            children.Add(new JsonObject { ["name"] = name, ["components"] = components });
        }
        var skin = new JsonObject { ["skinId"] = "Default", ["skinLTR"] = skinLTR?.DeepClone() ?? "Skin LTR", ["skinRTL"] = "Skin RTL", ["fontRegular"] = "Font Regular", ["fontBold"] = "Font Bold", ["settingsDataString"] = "{}" };
        var root = new JsonObject
        {
            ["name"] = "proj",
            ["children"] = new JsonArray(
                new JsonObject { ["name"] = "Service", ["components"] = new JsonArray("kControl", "kService", "kVersionInfo"), ["children"] = children },
                new JsonObject { ["name"] = "Main Camera", ["components"] = new JsonArray("Camera", "kCameraControl") },
                new JsonObject { ["name"] = "Skins", ["components"] = new JsonArray(new JsonObject { ["type"] = "InternalSkinManager", ["fields"] = new JsonObject { ["skins"] = new JsonArray(skin) } }) }),
        };
        foreach (JsonNode o in objects ?? new JsonArray()) root["children"].AsArray().Add(o.DeepClone());
        WriteFile(folder, "bundle_s/android/MainBundle/proj.a3d", root.ToJsonString());
        if (!withDbinit) return;
        WriteFile(folder, "dbinit.txt", dbinit);
        WriteFile(folder, "bundle_s/android/LanguageText/proj_LangText.a3d", "{\"name\":\"proj_LangText\"}");
        WriteFile(folder, "languages/en/dbinit_lang.txt", "{}");
        WriteFile(folder, "languages/en/data/data.xml", dataXML);
    }

    static void WriteFile(string folder, string path, string text)
    {
        string file = Path.Combine(folder, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
    }
}
