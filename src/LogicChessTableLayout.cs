/*
 * Keeps a list of piece-to-square assignments for a chess board and converts it to and from
 * FEN-style piece-placement strings. It places the listed pieces on the board through the position
 * and piece managers found in the scene. Inspector flags, polled in Update, trigger the build,
 * placement and FEN actions once each, including in edit mode. FEN text is handled by expanding
 * digit runs into one "_" per empty square and removing "/", so that character i maps to board
 * square GetHorizontalPositionIndex(i). The "dynamic" variants also record the name of each piece
 * on each square, so a saved layout can be restored with the exact same piece objects.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class LogicChessTableLayout : MonoBehaviour
{
    /// <summary>
    /// Each entry pairs a piece with a square, or with no square plus a Base or KnockOut placement;
    /// SetupPieces applies the entries in array order.
    /// </summary>
    public LogicChessPiecePositionStruct[] piecePositions = new LogicChessPiecePositionStruct[0];
    /// <summary>
    /// Grows by one empty entry for each UpdateHistory call.
    /// </summary>
    public LogicChessTableLayoutHistory[] history = new LogicChessTableLayoutHistory[0];

    [HideInInspector]
    public string additionalProperties;


    /// <summary>
    /// Inspector buttons: Update runs the matching action once and then sets the flag back to
    /// false.
    /// </summary>
    public bool initBaseLayout;
    public bool initQuizBaseLayout;
    public bool setupPieces;

    public int historyIndex;

    public LogicChessTableMove move;


    LogicChessPositionManager positionManager;
    LogicChessPieceManager pieceManager;
    int lastHistoryIndex;

    /// <summary>
    /// FEN piece-placement text applied when the useFENCode flag is handled in Update.
    /// </summary>
    string inputFENCode = "1nbq1b1n/3ppp2/1rp3pr/pp2k2p/PP2K2P/1RP3PR/3PPP2/1NBQ1B1N";
    bool printFENCode;
    bool useFENCode;
    bool initFENPieceArray;
    /// <summary>
    /// Pool of pieces that GetPieceByFENCode takes from, nulling each slot it hands out so that no
    /// piece is used twice.
    /// </summary>
    LogicChessPiece[] fenPieceArray;
    /// <summary>
    /// One entry per recorded layout: space-separated piece names in FEN square order, with "_" for
    /// empty squares.
    /// </summary>
    string[] currentLayoutPieceNames;

    /// <summary>
    /// Empties the recorded layouts; the next GetFENCodeDinamically(-1) then stores its layout at
    /// index 0.
    /// </summary>
    public virtual void ClearCurrentLayoutPieceNames()
    {
        currentLayoutPieceNames = new string[0];
    }

    public virtual void Awake()
    {
        if (!positionManager)
        {
            positionManager = FindObjectOfType<LogicChessPositionManager>();
        }
        if (!pieceManager)
        {
            pieceManager = FindObjectOfType<LogicChessPieceManager>();
        }
    }

    /// <summary>
    /// The manager lookup is retried every frame outside play mode, so edit-mode use works even
    /// when the references were not set in Awake.
    /// </summary>
    public virtual void Update()
    {
        if (!Application.isPlaying)
        {
            if (!positionManager)
            {
                positionManager = FindObjectOfType<LogicChessPositionManager>();
            }
            if (!pieceManager)
            {
                pieceManager = FindObjectOfType<LogicChessPieceManager>();
            }
        }

        //init
        if (initBaseLayout)
        {
            InitBaseLayout();
            initBaseLayout = false;
        }

        if (initQuizBaseLayout)
        {
            InitQuizBaseLayout();
            initQuizBaseLayout = false;
        }

        if (setupPieces)
        {
            SetupPieces(true);
            setupPieces = false;
        }


        //FEN
        if (printFENCode)
        {
            PrintFENCode();
            printFENCode = false;
        }

        if (initFENPieceArray)
        {
            InitFENPieceArray();
            initFENPieceArray = false;
        }

        if (useFENCode)
        {
            UseFENCode(inputFENCode);
            useFENCode = false;
        }
    }

    /// <summary>
    /// Rebuilds piecePositions from a placement string; each letter is matched to a free piece with
    /// the same FEN letter, and empty squares get no entry.
    /// </summary>
    public virtual void UseFENCode(string fenCode)
    {
        var i = 0;
        var k = 0;
        InitFENPieceArray();
        piecePositions = new LogicChessPiecePositionStruct[0];
        // After expanding digits and removing slashes, each character is exactly one square, e.g.
        // "8/8" becomes 16 underscores.
        fenCode = GetFENCodeWithSpaces(fenCode);
        fenCode = fenCode.Replace("/", "");
        for (i = 0; i < fenCode.Length; i++)
        {
            var setup = false;
            // Character i of the flattened string is board square GetHorizontalPositionIndex(i) in
            // positionManager.positions.
            var index = GetHorizontalPositionIndex(i);
            for (k = 0; k < piecePositions.Length; k++)
            {
                if (piecePositions[k].position == positionManager.positions[index])
                {
                    // An existing entry for this square gets its piece replaced instead of a
                    // second entry being added.
                    piecePositions[k].piece = GetPieceByFENCode(fenCode.Substring(i, 1));
                    setup = true;
                    break;
                }
            }
            if (!setup && fenCode.Substring(i, 1) != "_")
            {
                piecePositions = piecePositions.Concat(new LogicChessPiecePositionStruct[] { new LogicChessPiecePositionStruct(GetPieceByFENCode(fenCode.Substring(i, 1)), positionManager.positions[index])}).ToArray();
            }
        }
    }

    /// <summary>
    /// Same square walk as UseFENCode, but each piece is looked up by the name recorded for layout
    /// index at that square, so the exact saved objects come back instead of any piece with a
    /// matching letter.
    /// </summary>
    public virtual void UseFENCodeDinamically(string fenCode, int index)
    {
        InitFENPieceArray();
        piecePositions = new LogicChessPiecePositionStruct[0];
        fenCode = GetFENCodeWithSpaces(fenCode);
        fenCode = fenCode.Replace("/", "");

        for (int i = 0; i < fenCode.Length; i++)
        {
            if (fenCode.Substring(i, 1) != "_")
            {
                var positionIndex = GetHorizontalPositionIndex(i);
                // The square counter i also indexes the recorded name list, because both were
                // built in the same square order.
                piecePositions = piecePositions.Concat(new LogicChessPiecePositionStruct[] { new LogicChessPiecePositionStruct(FindMultiplyCopiedPieces(index, i), positionManager.positions[positionIndex])}).ToArray();
            }
        }
    }

    /// <summary>
    /// Refills the pool with every managed piece; call it before a run of GetPieceByFENCode calls,
    /// since those calls empty slots.
    /// </summary>
    public virtual void InitFENPieceArray()
    {
        var i = 0;
        fenPieceArray = new LogicChessPiece[0];
        for (i = 0; i < pieceManager.pieces.Length; i++)
        {
            fenPieceArray = fenPieceArray.Concat(new LogicChessPiece[] { pieceManager.pieces[i] } ).ToArray();
        }
    }

    /// <summary>
    /// Splits the recorded names for layoutIndex on spaces and returns the managed piece whose name
    /// equals the token at fenCodeIndex, activating its GameObject first; it returns null when no
    /// name matches, including the "_" tokens.
    /// </summary>
    public virtual LogicChessPiece FindMultiplyCopiedPieces(int layoutIndex, int fenCodeIndex)
    {
        var pieceNameArray = currentLayoutPieceNames[layoutIndex].Split( new char[] {' '} );
        for (int i = 0; i < pieceManager.pieces.Length; i++)
        {
            if (pieceManager.pieces[i].name == pieceNameArray[fenCodeIndex])
            {
                pieceManager.pieces[i].gameObject.SetActive(true);
                return pieceManager.pieces[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first pool piece whose GetFENCode equals the given letter and removes it from
    /// the pool; it returns null when none remain, so a ninth "P" finds nothing if there are only
    /// eight such pieces.
    /// </summary>
    public virtual LogicChessPiece GetPieceByFENCode(string fenCode)
    {
        var i = 0;
        LogicChessPiece piece = null;
        for (i = 0; i < fenPieceArray.Length; i++)
        {
            if (fenPieceArray[i] != null && fenPieceArray[i].GetFENCode() == fenCode)
            {
                piece = fenPieceArray[i];
                fenPieceArray[i] = null;
                break;
            }
        }
        return piece;
    }

    public virtual void PrintFENCode()
    {
        Debug.Log( GetFENCode() );
    }



    /// <summary>
    /// Walks every square in FEN order, writes the letter of the piecePositions entry on that
    /// square or "_" when there is none, and then compresses the "_" runs into digits.
    /// </summary>
    public virtual string GetFENCode()
    {
        var i = 0;
        var k = 0;
        var fenCode = "";
        var counter = 0;
        for (i = 0; i < positionManager.positions.Length; i++)
        {
            var setup = false;
            var index = GetHorizontalPositionIndex(i);
            for (k = 0; k < piecePositions.Length; k++)
            {
                if (piecePositions[k].position == positionManager.positions[index])
                {
                    fenCode += piecePositions[k].piece.GetFENCode();
                    setup = true;
                    break;
                }
            }
            if (!setup)
            {
                fenCode += "_";
            }
            counter++;
            // Puts a "/" after every 8 squares except after the last square, so 64 squares give 8
            // ranks with 7 slashes.
            if (counter == 8 && i < positionManager.positions.Length - 1)
            {
                counter = 0;
                fenCode += "/";
            }
        }

        fenCode = GetFENCodeWithNumbers(fenCode);
        return fenCode;
    }

    /// <summary>
    /// Builds the placement string from the live board instead of piecePositions, and records the
    /// matching piece names as layout index+1.
    /// </summary>
    public virtual string GetFENCodeDinamically(int index)
    {
        var i = 0;
        var pieceNames = "";
        var fenCode = "";
        var counter = 0;

        // Cuts the recorded list to entries 0..index, so the append below lands at index+1 and any
        // later entries are dropped.
        RearrangeCurrentLayoutPieceNames(index);

        for (i = 0; i < positionManager.positions.Length; i++)
        {
            var setup = false;
            var positionIndex = GetHorizontalPositionIndex(i);
            // A square counts as occupied only when its piece also points back to this square, so
            // a piece whose own position has moved elsewhere is written as empty.
            if (positionManager.positions[positionIndex].piece && 
                positionManager.positions[positionIndex] == positionManager.positions[positionIndex].piece.position)
            {
                fenCode += positionManager.positions[positionIndex].piece.GetFENCode();
                pieceNames += positionManager.positions[positionIndex].piece.name + " ";
                setup = true;
            }
            if (!setup)
            {
                fenCode += "_";
                pieceNames += "_ ";
            }
            counter++;
            if (counter == 8 && i < positionManager.positions.Length - 1)
            {
                counter = 0;
                fenCode += "/";
            }
        }

        // The names string keeps a trailing space; Split then yields an empty last token that no
        // square index reaches.
        currentLayoutPieceNames = currentLayoutPieceNames.Concat(new string[] { pieceNames }).ToArray();
        fenCode = GetFENCodeWithNumbers(fenCode);
        return fenCode;
    }

    /// <summary>
    /// Keeps only entries 0..index; with index -1 the list becomes empty, and an index at or past
    /// the current length throws.
    /// </summary>
    public virtual void RearrangeCurrentLayoutPieceNames(int index)
    {
        var i = 0;
        var currentLayoutPieceNamesCopy = new string[0];
        for (i = 0; i <= index; i++)
        {
            currentLayoutPieceNamesCopy = currentLayoutPieceNamesCopy.Concat(new string[] { currentLayoutPieceNames[i] }).ToArray();
        }

        currentLayoutPieceNames = new string[0];
        for (i = 0; i < currentLayoutPieceNamesCopy.Length; i++)
        {
            currentLayoutPieceNames = currentLayoutPieceNames.Concat(new string[] { currentLayoutPieceNamesCopy[i] }).ToArray();
        }
    }

    /// <summary>
    /// Expands each digit into that many "_" characters; single-digit replacements cannot overlap,
    /// so their order does not matter here.
    /// </summary>
    public virtual string GetFENCodeWithSpaces(string fenCode)
    {
        fenCode = fenCode.Replace("8", "________");
        fenCode = fenCode.Replace("7", "_______");
        fenCode = fenCode.Replace("6", "______");
        fenCode = fenCode.Replace("5", "_____");
        fenCode = fenCode.Replace("4", "____");
        fenCode = fenCode.Replace("3", "___");
        fenCode = fenCode.Replace("2", "__");
        fenCode = fenCode.Replace("1", "_");
        return fenCode;
    }

    /// <summary>
    /// Replaces the longest runs first: replacing "__" before "___" would turn three empty squares
    /// into "21" instead of "3". Runs never exceed 8 because ranks are separated by "/".
    /// </summary>
    public virtual string GetFENCodeWithNumbers(string fenCode)
    {
        fenCode = fenCode.Replace("________", "8");
        fenCode = fenCode.Replace("_______", "7");
        fenCode = fenCode.Replace("______", "6");
        fenCode = fenCode.Replace("_____", "5");
        fenCode = fenCode.Replace("____", "4");
        fenCode = fenCode.Replace("___", "3");
        fenCode = fenCode.Replace("__", "2");
        fenCode = fenCode.Replace("_", "1");
        return fenCode;
    }

    /// <summary>
    /// Maps FEN reading order onto positions stored eight per file; with 64 positions, i=0 gives 7,
    /// i=1 gives 15 and i=9 gives 72-64=8 with one wrap, plus 6, so 14; in general, ranks move down
    /// as the wrap count grows.
    /// </summary>
    public virtual int GetHorizontalPositionIndex(int index)
    {
        var positionIndex = index * 8;
        var rows = 0;
        while (positionIndex >= positionManager.positions.Length)
        {
            positionIndex -= positionManager.positions.Length;
            rows++;
        }
        positionIndex += 7 - rows;
        return positionIndex;
    }







    /// <summary>
    /// Appends a new, empty history entry.
    /// </summary>
    public virtual void UpdateHistory()
    {
        var layoutHistory = new LogicChessTableLayoutHistory();
        history = history.Concat(new LogicChessTableLayoutHistory[] { layoutHistory}).ToArray();
    }

    /// <summary>
    /// Resets all pieces and squares, then applies each entry: entries with a square move the piece
    /// there, and the others clear its square and send it to its base or knock-out spot. Only when
    /// setup is true are all pieces hidden first and the entries that are not marked hidden shown
    /// again.
    /// </summary>
    public virtual void SetupPieces(bool setup)
    {
        if (setup)
        {
            pieceManager.HidePieces();
        }
        pieceManager.ResetPositions();
        positionManager.ResetPieces();
        foreach (var set in piecePositions)
        {
            if (set.position)
            {
                set.piece.SetPosition(set.position);
            }
            else
            {
                set.piece.position = null;
                if (set.noPositionType == LogicChessPieceNoPositionType.Base)
                {
                    set.piece.SetBasePosition();
                }
                else
                {
                    set.piece.SetKnockOutPosition();
                }
            }
            if (!set.hidden & setup)
            {
                set.piece.Show();
            }
        }
    }

    /// <summary>
    /// Rebuilds piecePositions as the standard starting position, 16 pieces per side looked up by
    /// square name.
    /// </summary>
    public virtual void InitBaseLayout()
    {
        piecePositions = new LogicChessPiecePositionStruct[0];
        pieceManager.ResetPositions();

        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "a2");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "b2");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "c2");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "d2");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "e2");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "f2");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "g2");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "h2");

        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Rook, "a1");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Rook, "h1");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Knight, "b1");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Knight, "g1");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Bishop, "c1");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Bishop, "f1");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.King, "e1");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Queen, "d1");


        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "a7");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "b7");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "c7");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "d7");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "e7");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "f7");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "g7");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "h7");

        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Rook, "a8");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Rook, "h8");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Knight, "b8");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Knight, "g8");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Bishop, "c8");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Bishop, "f8");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.King, "e8");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Queen, "d8");
    }

    /// <summary>
    /// Lists all 32 pieces with no square, in the base placement, so SetupPieces puts every piece
    /// at its base spot.
    /// </summary>
    public virtual void InitQuizBaseLayout()
    {
        piecePositions = new LogicChessPiecePositionStruct[0];
        pieceManager.ResetPositions();

        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Pawn, "BASE");

        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Rook, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Rook, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Knight, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Knight, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Bishop, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Bishop, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.King, "BASE");
        AddPiece(LogicChessPieceColor.White, LogicChessPieceType.Queen, "BASE");


        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Pawn, "BASE");

        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Rook, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Rook, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Knight, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Knight, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Bishop, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Bishop, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.King, "BASE");
        AddPiece(LogicChessPieceColor.Black, LogicChessPieceType.Queen, "BASE");
    }

    /// <summary>
    /// "BASE" and "KNOCKOUT" are reserved names for off-board placement; any other name adds an
    /// entry only if a square has that exact name, so an unknown name adds nothing.
    /// </summary>
    public virtual void AddPiece(LogicChessPieceColor color, LogicChessPieceType type, string positionName)
    {
        if (positionName == "BASE")
        {
            AddPiece(color, type, LogicChessPieceNoPositionType.Base);
            return;
        }
        if (positionName == "KNOCKOUT")
        {
            AddPiece(color, type, LogicChessPieceNoPositionType.KnockOut);
            return;
        }

        foreach (var position in positionManager.positions)
        {
            if (position.name == positionName)
            {
                AddPiece(color, type, position);
                return;
            }
        }
    }

    /// <summary>
    /// Picks the first managed piece that no entry in piecePositions uses yet, so repeated calls
    /// hand out pieces in pieceManager.pieces order.
    /// </summary>
    public virtual void AddPiece(LogicChessPieceColor color, LogicChessPieceType type, LogicChessPieceNoPositionType noPositionType)
    {
        var i = 0;
        var k = 0;
        if (pieceManager)
        {
            LogicChessPiece setPiece = null;
            for (i = 0; i < pieceManager.pieces.Length; i++)
            {
                var set = false;
                for (k = 0; k < piecePositions.Length; k++)
                {
                    if (pieceManager.pieces[i] == piecePositions[k].piece)
                    {
                        set = true;
                        break;
                    }
                }
                if (!set)
                {
                    setPiece = pieceManager.pieces[i];
                    break;
                }
            }
            // When every piece is already listed, setPiece is still null and is stored that way.
            piecePositions = piecePositions.Concat(new LogicChessPiecePositionStruct[] { new LogicChessPiecePositionStruct(setPiece, noPositionType) }).ToArray();
        }
    }

    /// <summary>
    /// The piece comes from pieceManager.GetPiece for the given color, type and square; nothing is
    /// added when there is no piece manager.
    /// </summary>
    public virtual void AddPiece(LogicChessPieceColor color, LogicChessPieceType type, LogicChessPosition position)
    {
        if (pieceManager)
        {
            piecePositions = piecePositions.Concat(new LogicChessPiecePositionStruct[] { new LogicChessPiecePositionStruct(pieceManager.GetPiece(color, type, position), position)}).ToArray();
        }
    }
}
