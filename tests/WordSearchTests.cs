/*
 * Tests drive the alphabet letter and word games through whole frames and simulated mouse input
 * rather than calling their handlers directly. LetterSearch wires the scene for one test: its
 * cameras, game data, logic control and quiz window, plus one cube set and one sound set per
 * language. It starts the service only after all of these references are in place. Each test then
 * enters the logic or starts a game, advances frames, and checks the resulting active flags,
 * colours, indexes and playing sounds. Global state the tests touch, namely the service parts and
 * the static language id, is reset or restored after each test so the next test does not inherit
 * it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Letter search (betűkereső) of the alphabet scenes: the letter cubes and their sounds (paired by name, in the
/// order of the current language's game data), the search logic and its quiz window, under a running service.
/// A letter's sound is played; a click on its cube takes the cube out of play and the next letter follows,
/// a click on another cube only flashes it.
/// </summary>
public class WordSearchTests : PlayerWorld
{
    /// <summary>
    /// Resets ServiceParts after the base teardown, since each letter-search scene is started under
    /// them and they would otherwise carry over into the next test.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        ServiceParts.Reset();
    }

    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        // Passing false for worldPositionStays keeps the new object's local transform as set, so
        // the position assigned next is relative to the parent.
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// The letter search of an alphabet scene, started under a running service: its menu and letters cameras, and
    /// for each language (the first the default) its letter cubes and their sounds with its game data's order.
    /// </summary>
    static LogicBetuKeresoAlphabet LetterSearch(out LogicControl control, params (string language, string[] order)[] sets)
    {
        var scene = new ServiceScene();
        kCameraControl View(string name)
        {
            // Both cameras sit at the same point and look at x = 2, the middle cube of a
            // three-letter set with cubes at 0, 2 and 4, so every cube is on screen for
            // screen-point clicks.
            GameObject go = scene.Object(name, new Vector3(2f, 10f, -6f));
            go.AddComponent<Camera>();
            go.transform.LookAt(new Vector3(2f, 0f, 0f));
            return go.AddComponent<kCameraControl>();
        }
        kCameraControl menu = View("menu camera"), game = View("letters camera");
        scene.cameraManager.cameras = new[] { menu, game };
        GameObject root = scene.Object("Main Template", Vector3.zero);
        GameDataManagerAlphabet data = Child(root, "gameData", Vector3.zero).AddComponent<GameDataManagerAlphabet>();
        control = Child(root, "logicControl", Vector3.zero).AddComponent<LogicControl>();
        control.scores = new Scores();
        WindowQuizBetuKereso window = Child(root, "windowQuizBetuKereso", Vector3.zero).AddComponent<WindowQuizBetuKereso>();
        LogicBetuKeresoAlphabet search = Child(root, "logicBetuKereso", Vector3.zero).AddComponent<LogicBetuKeresoAlphabet>();
        // Both parent lists start empty so each language's sets can be appended in turn. The
        // language at index i of gameData then lines up with index i of both lists.
        search.cubeObjectsParent = search.soundObjectsParent = new GameObject[0];
        foreach (var (language, order) in sets)
        {
            GameObject cubes = Child(root, "cubes " + language, Vector3.zero), sounds = Child(root, "sounds " + language, Vector3.zero);
            // Cubes are created in alphabetical order, not game-data order: for c, a, b, cube a
            // sits at x = 0, b at 2 and c at 4. A letter list that follows c, a, b therefore
            // proves it came from the game data and not from child order.
            string[] letters = order.OrderBy(l => l).ToArray();
            for (int i = 0; i < letters.Length; i++)
            {
                GameObject cube = Child(cubes, letters[i], new Vector3(2 * i, 0f, 0f));
                cube.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { color = Color.gray };
                cube.AddComponent<BoxCollider>();
                // Each clip is 44100 × 5 samples at 44100 Hz, so five seconds of mono audio, long
                // enough that a sound started by the game is still playing when checked several
                // frames later.
                Child(sounds, letters[i], Vector3.zero).AddComponent<AudioSource>().clip = AudioClip.Create(letters[i], 44100 * 5, 1, 44100, false);
            }
            // The game data order holds the very cube objects, looked up by name, in the order the
            // caller gave.
            data.gameData = data.gameData.Append(new GameDataAlphabet { languageId = language, order = order.Select(l => cubes.transform.Find(l).gameObject).ToArray() }).ToArray();
            search.cubeObjectsParent = search.cubeObjectsParent.Append(cubes).ToArray();
            search.soundObjectsParent = search.soundObjectsParent.Append(sounds).ToArray();
        }
        search.gameDataManager = data;
        search.windowQuizBetuKereso = window;
        search.menuGameCamera = menu.GetComponent<Camera>();
        search.betukFeladatGameCamera = game.GetComponent<Camera>();
        window.logicBetuKeresoAlphabet = search;
        window.logicDragAndDropAlphabet = Child(root, "logicDragAndDropAlphabet", Vector3.zero).AddComponent<LogicDragAndDropAlphabet>();
        window.gameDataManager = data;
        control.logics = new Logic[] { search };
        // The service is started only once every reference above is assigned.
        scene.Start();
        return search;
    }

    [Fact]
    public void ClickOnTheCubeOfThePlayedLetterTakesItOutAndTheNextLetterFollows()
    {
        LogicBetuKeresoAlphabet search = LetterSearch(out LogicControl control, ("hu", new[] { "c", "a", "b" }));
        GameObject cubes = search.cubeObjectsParent[0], sounds = search.soundObjectsParent[0];
        WindowQuizBetuKereso window = search.windowQuizBetuKereso;
        Camera game = search.betukFeladatGameCamera;

        // letterStruct follows the game data order, and each entry pairs the cube and the sound of
        // the same name.
        Assert.Equal(new[] { "c", "a", "b" }, search.letterStruct.Select(l => l.name));
        Assert.All(search.letterStruct, l => Assert.Same(sounds.transform.Find(l.name).gameObject, l.sound));
        Assert.All(search.letterStruct, l => Assert.Same(cubes.transform.Find(l.name).gameObject, l.cube));

        control.DoEnterLogic(0, true, false);
        search.BetuKeresoStartGame(1);
        Frames(70);
        // After starting with 1 and running 70 frames, cube b is out of play and only two letters
        // are left for the quiz sounds.
        Assert.False(cubes.transform.Find("b").gameObject.activeSelf);
        Assert.Equal(2, window.randomCharacterSounds.Length);
        // With b excluded, played is either c or a, and other is the one that remains.
        string played = window.randomCharacterSounds[0].name, other = played == "c" ? "a" : "c";
        Assert.True(sounds.transform.Find(played).GetComponent<AudioSource>().isPlaying);
        void Click(string letter) => ClickAt(game.WorldToScreenPoint(cubes.transform.Find(letter).position));

        // A click on the other cube, the mouse off the cubes the frame after the release: it flashes and fades back, and a
        // second click on it is taken as the first.
        Input.mousePosition = game.WorldToScreenPoint(cubes.transform.Find(other).position);
        Frames(1);
        Input.SetMouseButton(0, true);
        Frames(3);
        Input.SetMouseButton(0, false);
        Frames(1);
        // Moving the pointer off the cubes right after release shows the flash does not depend on
        // the pointer staying over the cube.
        Input.mousePosition = Vector3.zero;
        Assert.Equal(search.selectionColor, cubes.transform.Find(other).GetComponent<Renderer>().material.color);
        // 65 frames is enough for the flash to fade back to the grey the material started with.
        Frames(65);
        Assert.Equal(Color.gray, cubes.transform.Find(other).GetComponent<Renderer>().material.color);
        Click(other);
        Assert.Equal(search.selectionColor, cubes.transform.Find(other).GetComponent<Renderer>().material.color);
        Frames(65);
        Assert.Equal(Color.gray, cubes.transform.Find(other).GetComponent<Renderer>().material.color);
        Assert.True(cubes.transform.Find(other).gameObject.activeSelf);
        // Wrong clicks leave the cube in play and keep the question index at 0.
        Assert.Equal(0, search.questionIndex);

        // A click on the played letter shows highlightColor at once. After 100 frames its cube and
        // sound are deactivated, the index moves to 1, and the other letter's sound plays.
        Click(played);
        Assert.Equal(search.highlightColor, cubes.transform.Find(played).GetComponent<Renderer>().material.color);
        Frames(100);

        Assert.False(cubes.transform.Find(played).gameObject.activeSelf);
        Assert.False(sounds.transform.Find(played).gameObject.activeSelf);
        Assert.Equal(1, search.questionIndex);
        Assert.True(sounds.transform.Find(other).GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void AnEnglishProjectPlaysTheEnglishLetters()
    {
        LogicBetuKeresoAlphabet search = LetterSearch(out LogicControl control, ("hu", new[] { "a", "b" }), ("en", new[] { "y", "x" }));
        // The project's language is set while the project loads, after its objects have woken, with no change event.
        k.control.SetLanguage("en", SenderType.Value);

        // Entering the logic without BetuKeresoStartGame is enough here: the letter list, the
        // active cube set and the first played sound are all checked after 70 frames.
        control.DoEnterLogic(0, true, false);
        Frames(70);

        Assert.Equal(new[] { "y", "x" }, search.letterStruct.Select(l => l.name));
        // Only the en set, at index 1 of both parent lists, stays active; the hu set at index 0 is
        // hidden.
        Assert.False(search.cubeObjectsParent[0].activeSelf);
        Assert.True(search.cubeObjectsParent[1].activeSelf);
        GameObject played = search.windowQuizBetuKereso.randomCharacterSounds[0];
        Assert.Same(search.soundObjectsParent[1].transform, played.transform.parent);
        Assert.True(played.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void WordGameLaysTheLetterCubesOfAWordOnTheTray()
    {
        var root = new GameObject("alphabet");
        GameObject words = Child(root, "words", Vector3.zero), pool = Child(root, "pool", Vector3.zero);
        Child(words, "ab ba", Vector3.zero);
        // The pool holds one inactive object per letter occurrence, placed below the tray, and the
        // word's blank has its own object named space.
        foreach (string letter in new[] { "a", "b", "space", "a", "b" }) Child(pool, letter, new Vector3(0f, -5f, 0f)).SetActive(false);
        LogicDragAndDropAlphabet game = root.AddComponent<LogicDragAndDropAlphabet>();
        game.wordObjectsParent = new[] { words };
        game.cubePoolParent = new[] { pool };
        game.tray = Child(root, "tray", new Vector3(10f, 0f, 0f)).transform;

        game.StartWordGame();
        Frames(70);

        // "ab ba" is laid out letter by letter, with the blank becoming the space cube. The
        // Distinct count shows the second a and b are the pool's other copies, not the first ones
        // reused.
        Assert.Equal(new[] { "a", "b", "space", "b", "a" }, game.currentQuestionCubes.Select(c => c.name));
        Assert.Equal(5, game.currentQuestionCubes.Distinct().Count());
        Assert.Equal(1, game.spaceNumber);
        Assert.All(game.currentQuestionCubes, c => Assert.True(c.activeSelf));
        // The tray is at x = 10 under a root at the origin, and the five cubes land one unit apart
        // from it: 10, 11, 12, 13, 14.
        Assert.Equal(new[] { 10f, 11f, 12f, 13f, 14f }, game.currentQuestionCubes.Select(c => c.transform.position.x));
    }

    [Theory]
    [InlineData("en", 1)]
    [InlineData("sr_la", 2)]
    [InlineData("de", 0)]
    public void LetterDataOfTheCurrentLanguageIsUsedAndTheFirstOtherwise(string language, int index)
    {
        // kGlobals.languageId is static and shared with other tests, so it is saved here and
        // restored in finally even when an assertion fails.
        string before = kGlobals.languageId;
        kGlobals.languageId = language;
        try
        {
            GameDataManagerAlphabet data = new GameObject("gameData").AddComponent<GameDataManagerAlphabet>();
            data.gameData = new[] { new GameDataAlphabet { languageId = "hu" }, new GameDataAlphabet { languageId = "en" }, new GameDataAlphabet { languageId = "sr_LA" } };
            // Called directly with a null argument, the handler picks the entry for the language
            // id set above.
            data.OnLanguageChanged(null);

            // en matches index 1. sr_la matches sr_LA at index 2 even though the case differs. de
            // matches nothing and falls back to index 0, the first entry.
            Assert.Equal(index, data.gameDataIndex);
            Assert.Same(data.gameData[index], data.GetCurrentGameData());
        }
        finally
        {
            kGlobals.languageId = before;
        }
    }
}
