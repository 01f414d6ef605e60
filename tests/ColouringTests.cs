using UnityEngine;
using Xunit;

/// <summary>
/// Colouring (kifestő): the colouring logic with its palette, a sheet of clickable parts and the sheet's camera,
/// under a running service. Choosing a sheet from the menu makes its parts clickable; a click on the palette
/// picks the colour under it (by the palette's mask); a click on a part fades it to the picked colour.
/// </summary>
public class ColouringTests : PlayerWorld
{
    LogicKifesto logic;
    PaletteKifesto palette;
    ClickHandlerKifesto part;

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>A 20x10 texture, opaque in the given colour on its left half (x below 10), clear elsewhere.</summary>
    static Texture2D LeftHalf(Color color)
    {
        var texture = new Texture2D(20, 10);
        for (int x = 0; x < 20; x++)
        {
            for (int y = 0; y < 10; y++) texture.SetPixel(x, y, x < 10 ? color : Color.clear);
        }
        texture.Apply();
        return texture;
    }

    void Scene()
    {
        var scene = new ServiceScene();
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
        flower.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { color = Color.white };
        flower.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        part = flower.AddComponent<ClickHandlerKifesto>();
        logic.sheetParent = sheet;
        logic.mainMenuCamera = scene.cameraManager.cameras[0];
        logic.sheets = new[] { new Sheet { parent = sheet, camera = scene.cameraManager.cameras[1] } };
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
        Assert.True(part.occlusion);

        ClickPalette(new Vector2(3f, 5f));
        ClickAt(new Vector3(500f, 300f, 0f));
        Frames(2);
        Color halfway = part.GetComponent<Renderer>().material.color;
        Assert.True(halfway.g < 1f && halfway.g > 0f);
        Frames(15);

        Assert.Equal(Color.red, part.GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void ClickPaintsNothingWithoutAPickedColourOrBeforeTheSheetIsChosen()
    {
        Scene();
        ClickPalette(new Vector2(3f, 5f));
        ClickAt(new Vector3(500f, 300f, 0f));
        Frames(20);
        Assert.Equal(Color.white, part.GetComponent<Renderer>().material.color);

        logic.MenuClick(0);
        Frames(20);
        ClickPalette(new Vector2(15f, 5f));
        ClickAt(new Vector3(500f, 300f, 0f));
        Frames(20);
        Assert.Equal(Color.white, part.GetComponent<Renderer>().material.color);

        ClickPalette(new Vector2(3f, 5f));
        ClickAt(new Vector3(3f, Screen.height - 5f, 0f));
        Frames(20);
        Assert.Equal(Color.white, part.GetComponent<Renderer>().material.color);
    }
}
