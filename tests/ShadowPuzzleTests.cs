using UnityEngine;
using Xunit;

/// <summary>
/// Shadow puzzle: the in-place check that the shadow puzzle logic runs after a piece is dropped or snapped.
/// The pieces of the game pool must each lie on an element of the current layout with the piece's name
/// (within the stick distance), as laid out or, with a rotation origin, turned by a quarter turns about it;
/// then the game stops and, a second later, the quiz window reports the puzzle solved.
/// </summary>
public class ShadowPuzzleTests : PlayerWorld
{
    ShadowPuzzleLogic puzzle;
    GameObject data;

    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>A layout of piece "bar" at (1, 0, 0) and piece "cube" at (0, 0, 2); the pool holds one of each.</summary>
    void Puzzle(bool rotated)
    {
        var root = new GameObject("shadow puzzle");
        data = Child(root, "data", Vector3.zero);
        data.SetActive(false);
        PuzzlePiecesData pieces = data.AddComponent<PuzzlePiecesData>();
        PuzzleLayoutData layout = Child(data, "layout", Vector3.zero).AddComponent<PuzzleLayoutData>();
        PuzzleElement Element(GameObject parent, string name, Vector3 position) => Child(parent, name, position).AddComponent<PuzzleElement>();
        PuzzleElement bar = Element(layout.gameObject, "bar", new Vector3(1f, 0f, 0f)), cube = Element(layout.gameObject, "cube", new Vector3(0f, 0f, 2f));
        layout.puzzleElements = new[] { bar, cube };
        layout.puzzleElementClasses = new[]
        {
            new LayoutElementClass { name = "bar", puzzleElements = new[] { bar } },
            new LayoutElementClass { name = "cube", puzzleElements = new[] { cube } },
        };
        pieces.layoutParents = new[] { layout };
        pieces.currentLayoutIndex = 0;
        PuzzleFieldData field = Child(data, "field", Vector3.zero).AddComponent<PuzzleFieldData>();
        if (rotated) field.rotateSolutionOrigo = Child(root, "origo", Vector3.zero);
        GameObject pool = Child(data, "pool", new Vector3(5f, 0f, 5f));
        puzzle = Child(root, "logic", Vector3.zero).AddComponent<ShadowPuzzleLogic>();
        puzzle.pieces = pieces;
        puzzle.field = field;
        puzzle.editor.puzzleElementStickDistance = 0.1f;
        puzzle.gamePoolItems = new[] { Element(pool, "bar", Vector3.zero), Element(pool, "cube", Vector3.zero) };
        puzzle.control.isPlaying = true;
        GameObject template = Child(root, "Main Template", Vector3.zero);
        LogicControl control = template.AddComponent<LogicControl>();
        control.scores = new Scores();
        control.windowQuiz = Child(template, "windowQuiz", Vector3.zero).AddComponent<WindowQuiz>();
        puzzle.SetLogicControl(control);
    }

    void Place(Vector3 bar, Vector3 cube)
    {
        puzzle.gamePoolItems[0].transform.position = bar;
        puzzle.gamePoolItems[1].transform.position = cube;
    }

    [Fact]
    public void PiecesOnTheirLayoutPlacesSolveThePuzzleAndTheQuizReportsIt()
    {
        Puzzle(false);
        Place(new Vector3(1f, 0f, 0.05f), new Vector3(0f, 0f, 2f));

        puzzle.CheckInPlace();

        Assert.False(puzzle.control.isPlaying);
        Assert.True(puzzle.gamePoolItems[0].inPlace && puzzle.gamePoolItems[1].inPlace);
        Assert.NotEqual(QuizButtonState.Evaluate, puzzle.logicControl.windowQuiz.GetButtonState());
        Frames(70);
        Assert.Equal(QuizButtonState.Evaluate, puzzle.logicControl.windowQuiz.GetButtonState());
    }

    [Fact]
    public void PieceOffItsPlaceOrOnAnotherPiecesPlaceLeavesThePuzzleOpen()
    {
        Puzzle(false);
        Place(new Vector3(1f, 0f, 0.2f), new Vector3(0f, 0f, 2f));
        puzzle.CheckInPlace();
        Assert.True(puzzle.control.isPlaying);
        Assert.False(puzzle.gamePoolItems[0].inPlace);
        Assert.True(puzzle.gamePoolItems[1].inPlace);

        Place(new Vector3(0f, 0f, 2f), new Vector3(1f, 0f, 0f));
        puzzle.CheckInPlace();

        Assert.True(puzzle.control.isPlaying);
        Assert.False(puzzle.gamePoolItems[0].inPlace || puzzle.gamePoolItems[1].inPlace);
    }

    [Theory]
    [InlineData(0f, 0f, 1f, -2f, 0f, 0f, true)]
    [InlineData(0f, 0f, -1f, 2f, 0f, 0f, true)]
    [InlineData(-1f, 0f, 0f, 0f, 0f, -2f, true)]
    [InlineData(0f, 0f, 1f, 0f, 0f, -2f, false)]
    public void WithARotationOriginTheLayoutTurnedByQuarterTurnsAlsoSolvesIt(float bx, float by, float bz, float cx, float cy, float cz, bool solved)
    {
        Puzzle(true);
        Place(new Vector3(bx, by, bz), new Vector3(cx, cy, cz));

        puzzle.CheckInPlace();

        Assert.Equal(!solved, puzzle.control.isPlaying);
        Assert.Equal(solved, puzzle.gamePoolItems[0].inPlace && puzzle.gamePoolItems[1].inPlace);
    }
}
