/*
 * Lays out the chess scene while it is inactive (Build), activates it and fills the managers'
 * lists (Wake), and then takes one of two routes. The first applies a FEN straight through a
 * layout and computes White's moves (Position). The second runs LogicChess under a service with a
 * camera looking down from above (Game). Every test keeps the order Build, then Wake, then the FEN
 * code. Moves are made either by clicks projected from square positions or by calling LogicChess's
 * move methods directly. Results are read from each piece's step, hit and castling squares, its
 * square and transform, and the FEN strings that the layout saver records.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Chess: the board's squares (a1..h8 under the position manager), the 32 pieces under the piece manager and
/// the table layouts, as the chess scene holds them; LogicChess plays a move from two clicks, and the move
/// rules that the pieces, the position manager and the layouts apply.
/// </summary>
public class ChessTests : PlayerWorld
{
    /// <summary>
    /// Only the piece-placement field of a FEN; the saver's strings add the side to move, castling
    /// rights and the en passant square.
    /// </summary>
    const string Start = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR";

    /// <summary>
    /// Shared by every helper below: Square looks squares up under root's "board" child.
    /// </summary>
    GameObject root;
    LogicChessPositionManager board;
    LogicChessPieceManager pieces;
    LogicChessTableLayout basic;

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void Paint(GameObject go)
    {
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
    }

    /// <summary>The chess scene, asleep: squares a1..h8 one unit apart (a1 at the origin), a full set of pieces, the basic layout.</summary>
    void Build()
    {
        root = new GameObject("jelenet");
        root.SetActive(false);
        GameObject boardObject = Child(root, "board");
        board = boardObject.AddComponent<LogicChessPositionManager>();
        // File index goes to x and rank to z, so e4 (file 4, rank 4) stands at (4, 0, 3), the
        // point the pawn test expects after e2-e4.
        for (int file = 0; file < 8; file++)
        {
            for (int rank = 1; rank <= 8; rank++)
            {
                GameObject square = Child(boardObject, "abcdefgh"[file] + rank.ToString());
                square.transform.localPosition = new Vector3(file, 0f, rank - 1);
                Paint(square);
                square.AddComponent<BoxCollider>();
                square.AddComponent<LogicChessPosition>().positionManager = board;
            }
        }
        GameObject pieceObject = Child(root, "pieces");
        pieces = pieceObject.AddComponent<LogicChessPieceManager>();
        // Sixteen white letters come first, then sixteen black. The name is built before Child
        // adds the object, so the count numbers them from 0, e.g. "white P0", "white P1", which
        // keeps the names unique.
        foreach (char letter in "PPPPPPPPRRNNBBQKpppppppprrnnbbqk")
        {
            GameObject go = Child(pieceObject, (char.IsUpper(letter) ? "white " : "black ") + letter + pieceObject.transform.childCount);
            Paint(go);
            LogicChessPiece piece = go.AddComponent<LogicChessPiece>();
            piece.color = char.IsUpper(letter) ? LogicChessPieceColor.White : LogicChessPieceColor.Black;
            // The piece type is the letter's index in "pkqrbn" cast to the enum; for example 'N'
            // lowers to 'n', index 5.
            piece.type = (LogicChessPieceType)"pkqrbn".IndexOf(char.ToLower(letter));
        }
        basic = Child(Child(root, "layouts"), "layout_basic").AddComponent<LogicChessTableLayout>();
    }

    /// <summary>Wakes the scene and fills the lists that the scene's inspector holds.</summary>
    void Wake()
    {
        root.SetActive(true);
        // The position manager collects its squares only now that the scene is active, and the
        // piece list is taken from the "pieces" children.
        board.GetPositions();
        pieces.pieces = root.transform.Find("pieces").GetComponentsInChildren<LogicChessPiece>();
    }

    /// <summary>A board woken with the position (FEN) set up and White to move.</summary>
    void Position(string fen)
    {
        Build();
        Wake();
        // The FEN places the pieces, and UpdateBoard then fills each piece's step and hit squares
        // with White to move, which is what the rule tests read.
        basic.UseFENCode(fen);
        basic.SetupPieces(true);
        board.UpdateBoard(LogicChessPieceColor.White);
    }

    LogicChessPosition Square(string name)
    {
        return root.transform.Find("board/" + name).GetComponent<LogicChessPosition>();
    }

    /// <summary>
    /// Sorted by ordinal, so the comparisons below do not depend on the order in which the squares
    /// were collected, e.g. "a3 c3".
    /// </summary>
    static string Names(LogicChessPosition[] squares)
    {
        var names = new System.Collections.Generic.List<string>();
        foreach (LogicChessPosition square in squares) names.Add(square.name);
        names.Sort(System.StringComparer.Ordinal);
        return string.Join(" ", names);
    }

    /// <summary>
    /// Projects a world point to the screen through the camera that GetCurrentCamera returns and
    /// clicks there.
    /// </summary>
    static void Click(Vector3 point) => ClickAt(k.cameraManager.GetCurrentCamera().GetComponent<Camera>().WorldToScreenPoint(point));

    public override void Dispose()
    {
        Input.ResetInputAxes();
        base.Dispose();
    }

    /// <summary>The chess scene under a running service, its camera looking down on the board, LogicChess in free play on the layout.</summary>
    (LogicChess, LogicChessLayoutSaver) Game(string fen)
    {
        var scene = new ServiceScene();
        Build();
        // Squares span 0..7 on x and z, so (3.5, 0, 3.5) is the board's centre; the camera 20
        // units up looks down on all 64 squares.
        GameObject top = scene.Object("Top", new Vector3(3.5f, 20f, 2f));
        top.AddComponent<Camera>();
        top.transform.LookAt(new Vector3(3.5f, 0f, 3.5f));
        scene.cameraManager.cameras = new[] { top.AddComponent<kCameraControl>() };
        GameObject game = Child(root, "game");
        LogicChessLayoutSaver saver = game.AddComponent<LogicChessLayoutSaver>();
        game.AddComponent<LogicChessDinamicPieceLoader>();
        LogicChess chess = game.AddComponent<LogicChess>();
        // The start position reuses the basic layout; any other FEN gets a new layout_game, which
        // receives its code only after Wake.
        chess.currentLayout = fen == Start ? basic : Child(root.transform.Find("layouts").gameObject, "layout_game").AddComponent<LogicChessTableLayout>();
        saver.logicChess = chess;
        saver.logicChessTableLayout = basic;
        Wake();
        if (fen != Start) chess.currentLayout.UseFENCode(fen);
        // The service starts before the game is entered, and the two frames let the game set up
        // its first layout before the test reads it.
        scene.Start();
        chess.DoEnterLogic(true);
        Frames(2);
        return (chess, saver);
    }

    [Fact]
    public void EnteredGameSetsUpTheStartAndPlaysAPawnMoveFromTwoClicks()
    {
        var (chess, saver) = Game(Start);
        // The first saved layout is the start position with White to move, full castling rights
        // and no en passant square.
        Assert.Equal(Start + " w KQkq -", saver.layouts[0]);
        Assert.Equal("e3 e4", Names(Square("e2").piece.stepPositions));

        LogicChessPiece pawn = Square("e2").piece;
        Click(Square("e2").transform.position);
        Assert.Same(pawn, pieces.GetSelectedPiece());
        Click(Square("e4").transform.position);

        Assert.Same(Square("e4"), pawn.position);
        Assert.Equal(new Vector3(4f, 0f, 3f), pawn.transform.position);
        Assert.Null(pieces.GetSelectedPiece());
        Assert.Equal(2, saver.layouts.Length);
        // The second entry has Black to move and e3, the square the pawn passed over, as the en
        // passant square.
        Assert.Equal("rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR b KQkq e3", saver.layouts[1]);

        // Black is to move: a click on its e7 pawn selects it.
        Click(Square("e7").transform.position);
        Assert.Same(Square("e7").piece, pieces.GetSelectedPiece());
    }

    [Fact]
    public void MoveThatLeavesTheOwnKingAttackedIsTakenBack()
    {
        // The bishop on e2 stands between the black rook on e8 and the white king on e1. Moving it
        // to d3 opens the e-file: the attempted position is still saved with White to move, but
        // the bishop returns to e2, at (4, 0, 1).
        var (chess, saver) = Game("k3r3/8/8/8/8/8/4B3/4K3");
        LogicChessPiece bishop = Square("e2").piece;

        Click(Square("e2").transform.position);
        Click(Square("d3").transform.position);

        Assert.Equal("k3r3/8/8/8/8/3B4/8/4K3 w KQkq -", saver.layouts[1]);
        Assert.Same(Square("e2"), bishop.position);
        Assert.Same(bishop, Square("e2").piece);
        Assert.Null(Square("d3").piece);
        Assert.Equal(new Vector3(4f, 0f, 1f), bishop.transform.position);
    }

    /// <summary>
    /// Hits are listed for a pawn's diagonals even when empty, as the b3 case shows with a4 and c4.
    /// Only the b2 pawn on its home rank gets the two-square step.
    /// </summary>
    [Theory]
    [InlineData("4k3/8/8/p7/8/8/8/R2BK3", "a1", "a2 a3 a4 a5 b1 c1", "a5")]
    [InlineData("4k3/8/8/8/8/8/8/2B1K3", "c1", "a3 b2 d2 e3 f4 g5 h6", "")]
    [InlineData("4k3/8/8/8/8/8/3p4/1N2K3", "b1", "a3 c3 d2", "d2")]
    [InlineData("4k3/8/8/8/8/8/4P3/4K3", "e1", "d1 d2 f1 f2", "")]
    [InlineData("4k3/8/8/8/8/2p5/1P6/4K3", "b2", "b3 b4", "a3 c3")]
    [InlineData("4k3/8/8/8/8/1P6/8/4K3", "b3", "b4", "a4 c4")]
    public void EachPieceReachesTheSquaresOfItsRule(string fen, string square, string steps, string hits)
    {
        Position(fen);

        LogicChessPiece piece = Square(square).piece;
        Assert.Equal(steps, Names(piece.stepPositions));
        Assert.Equal(hits, Names(piece.hitPositions));
    }

    [Fact]
    public void PawnTakesEnPassantThePawnThatJustSteppedTwoBesideIt()
    {
        // Runs without a service: the moves are made through SetPosition and HitPiece, not by
        // clicks.
        Build();
        LogicChess chess = Child(root, "game").AddComponent<LogicChess>();
        Child(root, "loader").AddComponent<LogicChessDinamicPieceLoader>();
        chess.currentLayout = basic;
        Wake();
        basic.UseFENCode("4k3/3p4/8/4P3/8/8/8/4K3");
        basic.SetupPieces(true);
        LogicChessPiece black = Square("d7").piece, white = Square("e5").piece;
        // Set so that the captured pawn's final transform has a known place to compare against.
        black.knockOutPosition = new Vector3(10f, 0f, 0f);
        // Black's directions are computed before its pawn makes the two-square step d7 to d5;
        // UpdateBoard for White then marks d6 as en passant and a hit square for the e5 pawn.
        board.UpdateDirections(LogicChessPieceColor.Black);
        black.SetPosition(Square("d5"));
        board.UpdateBoard(LogicChessPieceColor.White);
        Assert.True(Square("d6").GetEnPassant());
        Assert.Contains(Square("d6"), white.hitPositions);

        // The frame lets the capture finish: the white pawn takes d6, and the black pawn is marked
        // hit, loses its square and moves to its knock-out point.
        chess.HitPiece(Square("d6"), white, false);
        Frames(1);

        Assert.Same(Square("d6"), white.position);
        Assert.True(black.state.hit);
        Assert.Null(black.position);
        Assert.Equal(new Vector3(10f, 0f, 0f), black.transform.position);
    }

    [Fact]
    public void KingCastlesWithARookOnlyWhileBothStandHomeAndTheWayIsFree()
    {
        Build();
        LogicChess chess = Child(root, "game").AddComponent<LogicChess>();
        Child(root, "loader").AddComponent<LogicChessDinamicPieceLoader>();
        chess.currentLayout = basic;
        Wake();
        // The bishop on f1 blocks the king side, so only the queen-side square c1 is offered.
        basic.UseFENCode("4k3/8/8/8/8/8/8/R3KB1R");
        basic.SetupPieces(true);
        // Records the pieces' home squares before the moves are computed; castling is offered only
        // while king and rook stand on them.
        pieces.GetHomePosition();
        board.UpdateBoard(LogicChessPieceColor.White);
        LogicChessPiece king = Square("e1").piece, rook = Square("a1").piece;
        Assert.Equal("c1", Names(king.castlingPositions));

        // After castling, the king is on c1 and the rook on d1. A fresh UpdateBoard offers no
        // castling square, since neither piece stands home any more.
        chess.CastlingPiece(Square("c1"), king, 0);

        Assert.Same(Square("c1"), king.position);
        Assert.Same(Square("d1"), rook.position);
        board.UpdateBoard(LogicChessPieceColor.White);
        Assert.Empty(king.castlingPositions);
    }
}
