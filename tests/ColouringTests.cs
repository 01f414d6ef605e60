/*
 * Assembles the colouring game either by hand (Scene) or from a bundle description
 * (RunningProject), enters it through LogicControl and drives it with simulated clicks. Scene
 * fills the logic, palette and part fields that the tests then read; the bundle test looks its
 * logic up after start. A part is painted only when the steps come in this order: a sheet chosen
 * from the menu, a colour picked on the palette over an opaque pixel of its mask, then a click on
 * the part. The colour then fades over several frames.
 */
using System.Text.Json.Nodes;
using UnityEngine;
using static BundleJson;
using Xunit;

/// <summary>
/// Colouring (kifestő): the colouring logic with its palette, a sheet of clickable parts and the sheet's camera,
/// under a running service. Choosing a sheet from the menu makes its parts clickable; a click on the palette
/// picks the colour under it (by the palette's mask); a click on a part fades it to the picked colour. A project's
/// colouring, from its bundle, on its canvas: the menu's sheet, the palette's swatch and the part clicked by mouse.
/// </summary>
public class ColouringTests : PlayerWorld
{
    LogicKifesto logic;
    PaletteKifesto palette;
    ClickHandlerKifesto part;

    /// <summary>
    /// With worldPositionStays false, the child keeps a zero local position under its parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>A 20x10 texture, opaque in the given colour on its left half (x below 10), clear elsewhere.</summary>
    static Texture2D LeftHalf(Color color)
    {
        // Used both as the palette's picture and as its mask. A palette click at x 3 lands on the
        // opaque left half, while one at x 15 lands on the clear half.
        var texture = new Texture2D(20, 10);
        for (int x = 0; x < 20; x++)
        {
            for (int y = 0; y < 10; y++) texture.SetPixel(x, y, x < 10 ? color : Color.clear);
        }
        // Apply uploads the pixels set above, so later pixel reads see them.
        texture.Apply();
        return texture;
    }

    void Scene()
    {
        var scene = new ServiceScene();
        // Two cameras: the menu's at z -10 and the sheet's at z -5. The camera manager lists both,
        // and the logic switches between them.
        GameObject view = scene.Object("menu camera", new Vector3(0f, 0f, -10f));
        view.AddComponent<Camera>();
        GameObject sheetView = scene.Object("sheet camera", new Vector3(0f, 0f, -5f));
        sheetView.AddComponent<Camera>();
        scene.cameraManager.cameras = new[] { view.AddComponent<kCameraControl>(), sheetView.AddComponent<kCameraControl>() };
        GameObject root = scene.Object("Main Template", Vector3.zero);
        LogicControl control = Child(root, "logicControl").AddComponent<LogicControl>();
        control.scores = new Scores();
        GameObject kifesto = Child(root, "kifesto");
        logic = kifesto.AddComponent<LogicKifesto>();
        palette = kifesto.AddComponent<PaletteKifesto>();
        palette.texture = LeftHalf(Color.white);
        palette.mask = LeftHalf(Color.red);
        palette.colorSelections = new[] { new ColorSelection { texture = LeftHalf(Color.white), color = Color.red } };
        GameObject sheet = scene.Object("sheet", Vector3.zero);
        GameObject flower = Child(sheet, "flower");
        // A plain white material: the fade changes its colour, and the tests read it back as white
        // or red.
        flower.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { color = Color.white };
        // The collider is 100 by 100, so screen points such as (500,300) seen through the sheet
        // camera land on the flower.
        flower.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        part = flower.AddComponent<ClickHandlerKifesto>();
        logic.sheetParent = sheet;
        logic.mainMenuCamera = scene.cameraManager.cameras[0];
        logic.sheets = new[] { new Sheet { parent = sheet, camera = scene.cameraManager.cameras[1] } };
        // The logic is entered by index 0 only after Start, and one frame runs so it is live
        // before the test acts.
        control.logics = new Logic[] { logic };
        scene.Start();
        control.DoEnterLogic(0, true, false);
        Frames(1);
    }

    /// <summary>A left click on the palette at the GUI point (y from the top).</summary>
    static void ClickPalette(Vector2 guiPoint) => ClickAt(new Vector3(guiPoint.x, Screen.height - guiPoint.y, 0f));

    [Fact]
    public void PartOfTheChosenSheetFadesToTheColourPickedOnThePalette()
    {
        Scene();
        logic.MenuClick(0);
        Frames(20);
        // Choosing sheet 0 from the menu makes its part clickable, which shows as occlusion
        // turning true.
        Assert.True(part.occlusion);

        ClickPalette(new Vector2(3f, 5f));
        ClickAt(new Vector3(500f, 300f, 0f));
        Frames(2);
        // Two frames after the click, green lies strictly between white's 1 and red's 0, so the
        // colour is fading rather than set at once.
        Color halfway = part.GetComponent<Renderer>().material.color;
        Assert.True(halfway.g < 1f && halfway.g > 0f);
        Frames(15);

        Assert.Equal(Color.red, part.GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void ClickPaintsNothingWithoutAPickedColourOrBeforeTheSheetIsChosen()
    {
        Scene();
        // Before any sheet is chosen, picking red and clicking the part leaves it white.
        ClickPalette(new Vector2(3f, 5f));
        ClickAt(new Vector3(500f, 300f, 0f));
        Frames(20);
        Assert.Equal(Color.white, part.GetComponent<Renderer>().material.color);

        logic.MenuClick(0);
        Frames(20);
        // With the sheet chosen, a click on the clear half of the mask picks no colour, so the
        // following click on the part paints nothing.
        ClickPalette(new Vector2(15f, 5f));
        ClickAt(new Vector3(500f, 300f, 0f));
        Frames(20);
        Assert.Equal(Color.white, part.GetComponent<Renderer>().material.color);

        ClickPalette(new Vector2(3f, 5f));
        // The screen point of the palette pick itself: even with red picked, a click on the
        // palette does not paint the part behind it.
        ClickAt(new Vector3(3f, Screen.height - 5f, 0f));
        Frames(20);
        Assert.Equal(Color.white, part.GetComponent<Renderer>().material.color);
    }

    // ---- the colouring as its project's bundle holds it ----

    static JsonObject View(string name, float z, params JsonNode[] components)
    {
        // A camera object at (0,0,z) with the Camera component, followed by any extra components.
        var all = new JsonArray(At(0f, 0f, z), "Camera");
        foreach (JsonNode c in components) all.Add(c);
        return new JsonObject { ["name"] = name, ["components"] = all };
    }

    /// <summary>
    /// A RectTransform entry with its size and its anchored position.
    /// </summary>
    static JsonObject Rect(float width, float height, float x, float y) => Fields("RectTransform", new JsonObject
    {
        ["sizeDelta"] = new JsonObject { ["x"] = width, ["y"] = height }, ["anchoredPosition"] = new JsonObject { ["x"] = x, ["y"] = y },
    });

    [Fact]
    public void ProjectsPartIsPaintedInTheSwatchClickedOnItsCanvasPaletteAfterItsSheetIsChosenFromTheMenu()
    {
        // Path prefixes for objects under the main template and under its canvas.
        const string M = "Main Template/", C = M + "canvas/";
        var project = new RunningProject();
        project.objects.Add(View("menu camera", -10f, "kCameraControl"));
        project.objects.Add(View("sheet camera", -5f, "kCameraControl"));
        // The sheet's preview in the menu, named after its camera.
        project.objects.Add(View("sheet camera_render", -5f));
        // Only the menu and sheet cameras are listed, so the sheet's preview camera is not one the
        // player switches to.
        project.Cameras.Clear();
        project.Cameras.Add("menu camera");
        project.Cameras.Add("sheet camera");
        project.objects.Add(With(Obj("sheet"), Obj("flower", Fields("MeshRenderer", new JsonObject { ["sharedMaterials"] = new JsonArray("petal") }),
            Fields("BoxCollider", new JsonObject { ["size"] = new JsonObject { ["x"] = 100f, ["y"] = 100f, ["z"] = 1f } }), "ClickHandlerKifesto")));
        project.objects.Add(RunningProject.Game("Main Template", new JsonArray(M + "kifesto"),
            Obj("kifesto", Fields("LogicKifesto", new JsonObject { ["sheetParent"] = "sheet", ["mainMenuCamera"] = "menu camera", ["sheets"] = new JsonArray(new JsonObject { ["parent"] = "sheet", ["camera"] = "sheet camera" }) }),
                new JsonObject { ["type"] = "PaletteKifesto", ["enabled"] = false, ["fields"] = new JsonObject { ["texture"] = new JsonArray(20, 10), ["mask"] = new JsonArray(20, 10),
                    ["colorSelections"] = new JsonArray(new JsonObject { ["texture"] = new JsonArray(20, 10, "red"), ["color"] = new JsonObject { ["r"] = 1, ["g"] = 0, ["b"] = 0, ["a"] = 1 } }) } },
                "MainMenuKifesto"),
            // The project's canvas lies above the player's GUI, whose virtual screen takes the pointer everywhere.
            With(Obj("canvas", "RectTransform", Fields("Canvas", new JsonObject { ["sortingOrder"] = 10 }), "UnityEngine.UI.GraphicRaycaster"),
                With(Obj("menu", Rect(800, 400, 0, 0), "UnityEngine.UI.GridLayoutGroup", Fields("KifestoMainMenuCanvasHandler", new JsonObject
                    {
                        ["gridLayoutGroup"] = C + "menu", ["mainMenuKifesto"] = M + "kifesto", ["logicKifesto"] = M + "kifesto",
                        ["menuItems"] = new JsonArray(new JsonObject { ["renderCamera"] = "sheet camera_render", ["button"] = C + "menu/item", ["rawImage"] = C + "menu/item/preview" }),
                    })),
                    With(Obj("item", "RectTransform", "UnityEngine.UI.Image", Fields("UnityEngine.UI.Button", new JsonObject
                        {
                            ["onClick"] = new JsonArray(new JsonObject { ["target"] = C + "menu", ["component"] = "KifestoMainMenuCanvasHandler", ["method"] = "ButtonClick", ["argument"] = C + "menu/item" }),
                        })),
                        Obj("preview", Rect(100, 50, 0, 0), "UnityEngine.UI.RawImage"))),
                // The swatch's image names the palette's colour it stands for.
                With(Obj("palette", Rect(450, 347, 0, 0), "UnityEngine.UI.Image", Fields("KifestoMainPaletteCanvasHandler", new JsonObject
                    {
                        ["paletteKifesto"] = M + "kifesto", ["logicKifesto"] = M + "kifesto",
                        ["colorSelections"] = new JsonArray(new JsonObject { ["selectionImage"] = C + "palette/red", ["selectionTransform"] = C + "palette/red" }),
                    })),
                    Obj("red", Rect(50, 50, 100, 100), Fields("UnityEngine.UI.Image", new JsonObject { ["sprite"] = new JsonArray(50, 50, "red") }))))));
        project.Start();
        logic = Object.FindObjectOfType<LogicKifesto>();
        Renderer flower = GameObject.Find("sheet/flower").GetComponent<Renderer>();
        // Many frames let the project start and the menu fill its previews before the first click.
        Frames(200);

        // The menu item's button calls ButtonClick on the menu handler with itself as argument,
        // which chooses the sheet. The logic then plays Sheets and the sheet camera becomes
        // current.
        ClickAt(GameObject.Find(C + "menu/item").GetComponent<RectTransform>());
        Frames(200);
        Assert.Equal(LogicKifestoGameType.Sheets, logic.gameType);
        Assert.Equal("sheet camera", k.cameraManager.GetCurrentCamera().name);

        // The swatch's highlight is hidden until it is picked: the user clicks where it lies on the palette.
        ClickAt((RectTransform)GameObject.Find(C + "palette").transform.Find("red"));
        ClickAt(new Vector3(900f, 300f, 0f));
        Frames(30);
        Assert.Equal(Color.red, flower.material.color);
    }
}
