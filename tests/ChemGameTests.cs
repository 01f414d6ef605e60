/*
 * Builds the atom-colouring game by hand under a service scene, then plays it with simulated mouse
 * clicks: each atom's world position is projected to the screen through the scene's one camera,
 * and the menu icons are clicked at the centre of their screen rects. The chem game object stays
 * inactive while its fields are filled and is activated afterwards, so Unity runs its Awake and
 * OnEnable with the data, curves, cursor and menu already set; the service is started only after
 * that. The score is read from the evaluation's private fields by reflection.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Chem game (atom colouring): the molecule's atoms grouped by atom type, the type menu (icons), the cursor and
/// the evaluation window, under a running service. Once the game is started the player picks a type in the
/// menu and clicks atoms: an atom of that type's colour is revealed, another one is marked wrong; when every
/// atom is revealed the game ends and the atoms never clicked wrongly are the score.
/// </summary>
public class ChemGameTests : PlayerWorld
{
    /// <summary>
    /// Parents with worldPositionStays false, so the position is local; root and molecule both sit
    /// at the origin, so an atom's local x is also its world x.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// Each object gets its own material; the atoms start grey and the test later reads the
    /// revealed atom's colour back from it.
    /// </summary>
    static GameObject Solid(GameObject parent, string name, Vector3 position, Color color)
    {
        GameObject go = Child(parent, name, position);
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { color = color };
        return go;
    }

    /// <summary>A GUI texture whose object has no scale, as the engine's: its screen rect is its pixel inset.</summary>
    static GUITexture Panel(GameObject parent, string name)
    {
        GameObject go = Child(parent, name, Vector3.zero);
        go.transform.localScale = Vector3.zero;
        return go.AddComponent<GUITexture>();
    }

    /// <summary>
    /// Clears the input state left by ClickAt before the base teardown, so a held button does not
    /// reach the next test.
    /// </summary>
    public override void Dispose()
    {
        Input.ResetInputAxes();
        base.Dispose();
    }

    [Fact]
    public void AtomsOfThePickedTypeAreRevealedAndTheGameEndsScoredWhenAllAre()
    {
        var scene = new ServiceScene();
        // The camera stands ten units in front of the molecule, facing +z by default, so the atoms
        // at z = 0 are in view and WorldToScreenPoint lands on them.
        GameObject view = scene.Object("game camera", new Vector3(0f, 0f, -10f));
        Camera camera = view.AddComponent<Camera>();
        scene.cameraManager.cameras = new[] { view.AddComponent<kCameraControl>() };
        GameObject root = scene.Object("Main Template", Vector3.zero);
        ChemGameEvaluate evaluate = Child(root, "chemGameEvaluate", Vector3.zero).AddComponent<ChemGameEvaluate>();
        GameObject molecule = Child(root, "molecule", Vector3.zero);
        // The collider lets a click hit the atom; typeID is the index into gameData, so hydrogen
        // is type 0 and oxygen type 1.
        AtomContainerClass Atom(string name, float x, int type)
        {
            GameObject atom = Solid(molecule, name, new Vector3(x, 0f, 0f), Color.gray);
            atom.AddComponent<BoxCollider>();
            return new AtomContainerClass { atomObj = atom, textObj = Solid(molecule, name + " label", new Vector3(x, 1f, 0f), Color.black), typeID = type };
        }
        GameObject chem = Child(root, "chemGame", Vector3.zero);
        chem.SetActive(false);
        ChemGame game = chem.AddComponent<ChemGame>();
        // The atoms sit three units apart on x, so their screen points differ and a click can hit
        // only one of them.
        AtomContainerClass hydrogen = Atom("H1", -1.5f, 0), oxygen = Atom("O1", 1.5f, 1);
        game.gameData = new[]
        {
            new AtomTypeContainerClass { name = "H", color = Color.white, atoms = new[] { hydrogen } },
            new AtomTypeContainerClass { name = "O", color = Color.red, atoms = new[] { oxygen } },
        };
        game.controls = new ChemGameControlClass();
        game.blinkCurveRight = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        game.blinkCurveWrong = AnimationCurve.Linear(0f, 1f, 1f, 0f);
        game.gameCamera = view.GetComponent<kCameraControl>();
        // The cursor starts fifty units above the atoms, off the rays cast from the camera at
        // them.
        game.cursorObj = Child(root, "cursor", new Vector3(0f, 50f, 0f));
        Solid(game.cursorObj, "cursorPlane", Vector3.zero, Color.white);
        Child(game.cursorObj, "hitPlane", new Vector3(0f, 0f, -0.1f)).AddComponent<BoxCollider>();
        GameObject menu = Child(root, "menu", new Vector3(0f, 0f, 0f));
        game.menuHandler.window = Panel(menu, "window");
        game.menuHandler.header = Panel(menu, "header");
        game.menuHandler.body = Panel(menu, "body");
        game.menuHandler.footer = Panel(menu, "footer");
        game.menuHandler.evaluate = Panel(menu, "evaluate");
        game.menuHandler.evaluate.gameObject.AddComponent<GUIText>();
        // One icon per atom type; atomContainerTypeID uses the same index as gameData, so icon 1
        // selects oxygen.
        game.menuHandler.items = new IconHandler[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject icon = Panel(menu, "icon" + i).gameObject;
            icon.AddComponent<GUIText>();
            game.menuHandler.items[i] = icon.AddComponent<IconHandler>();
            game.menuHandler.items[i].atomContainerTypeID = i;
            game.menuHandler.items[i].logic = game;
        }
        chem.SetActive(true);
        scene.WakeBeforeService(root);
        scene.Start();
        void Click(AtomContainerClass atom) => ClickAt(camera.WorldToScreenPoint(atom.atomObj.transform.position));

        // After this flag is set, 150 frames pass before the game is checked; by then it is
        // playing with two atoms and type 0 (H) is selected.
        game.controls.play = true;
        Frames(150);
        Assert.True(game.isPlaying);
        Assert.Equal(2, game.atomCount);
        Assert.Equal(0, game.selectedTypeID);

        // With H selected, a click on the oxygen atom neither reveals it nor marks it correct;
        // this wrong click is what lowers the score at the end.
        Click(oxygen);
        Assert.False(oxygen.revealed);
        Assert.False(oxygen.correct);
        Click(hydrogen);
        Assert.True(hydrogen.revealed);
        Assert.Equal(1, game.revealedCount);
        Assert.Equal(Color.white, hydrogen.atomObj.GetComponent<Renderer>().material.color);

        // The icon's scale is zero, so its screen rect is its pixel inset, and the centre of that
        // rect is a point on the icon.
        Rect oxygenIcon = game.menuHandler.items[1].GetComponent<GUITexture>().GetScreenRect();
        ClickAt(oxygenIcon.center);
        Assert.Equal(1, game.selectedTypeID);
        Click(oxygen);

        // Both atoms are now revealed, so the game stops: hydrogen was never clicked wrongly and
        // oxygen was once, which gives one correct and one wrong.
        Assert.True(oxygen.revealed);
        Assert.False(game.isPlaying);
        Assert.Equal(1, (int)typeof(WindowEvaluate).GetField("scoreCorrect", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(evaluate));
        Assert.Equal(1, (int)typeof(WindowEvaluate).GetField("scoreWrong", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(evaluate));
        Assert.True(evaluate.enabled);
    }
}
