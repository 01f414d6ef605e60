/*
 * Builds and queries a chessboard made of LogicChessPosition children. An editor-time scan
 * collects the squares into positions, and UpdateDirection links each square to its eight
 * neighbours by index arithmetic. The GetForward/GetDirection family then walks those links to
 * list the squares a piece can step to or hit. Forward, left and the diagonals flip for Black, so
 * UpdateBoard relinks the board and asks the piece manager for step positions, first for the
 * opponent and then for the given side. Serializable helper classes record a piece paired with a
 * square or a no-position type, and keep an array of such records as a layout snapshot.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class LogicChessPositionManager : MonoBehaviour
{
    public float positionSize = 1f;
    public Color positionBaseColor = Color.white;
    public Color positionStepColor = Color.green;
    public Color positionHitColor = Color.red;
    public Color positionDangerColor = Color.yellow;
    public Color positionCastlingColor = Color.blue;
    public Color wrongStepColor = Color.red;
    public float flashSpeed = 1f;
    [HideInInspector] public string additionalProperties;

    /// <summary>
    /// Index order matters: UpdateDirection treats each run of 8 consecutive entries as one line of
    /// squares, so the order in which GetPositions collects them defines which squares are
    /// adjacent.
    /// </summary>
    public LogicChessPosition[] positions = new LogicChessPosition[0];
    public bool getPositions;
    public LogicChessPieceColor currentColor;

    /// <summary>
    /// A transform counts as a square only if its name contains one of these letters and one of the
    /// numbers.
    /// </summary>
    private string[] letters = new string[] { "a", "b", "c", "d", "e", "f", "g", "h" };
    private string[] numbers = new string[] { "1", "2", "3", "4", "5", "6", "7", "8" };
    public Vector3 whiteForward = Vector3.forward;


    /// <summary>
    /// Found in Awake. UpdateBoard calls into it without a null check, so a LogicChessPieceManager
    /// has to be present in the scene.
    /// </summary>
    private LogicChessPieceManager pieceManager;

    public virtual void Awake()
    {
        if (!pieceManager)
        {
            pieceManager = FindObjectOfType<LogicChessPieceManager>();
        }
    }

    /// <summary>
    /// With ExecuteInEditMode this also runs in the editor. Ticking getPositions in the Inspector
    /// while not playing rescans once and then clears the flag, so it works like a button.
    /// </summary>
    public virtual void Update()
    {
        if (!Application.isPlaying && getPositions)
        {
            GetPositions();
            getPositions = false;
        }
    }

    public virtual void GetPositions()
    {
        // Rebuilds from scratch, in the order GetComponentsInChildren returns transforms, which
        // includes this object itself; that order becomes the index order the neighbour math
        // relies on.
        positions = new LogicChessPosition[] { };
        foreach ( Transform child in gameObject.GetComponentsInChildren<Transform>() )
        {
            foreach (string letter in letters)
            {
                foreach (string number in numbers)
                {
                    // The test runs for every letter-number pair, and the square is appended each
                    // time a pair matches its name.
                    if (child.name.Contains(letter) && child.name.Contains(number))
                    {
                        LogicChessPosition position = child.GetComponent<LogicChessPosition>();
                        if (position)
                        {
                            positions = positions.Concat(new LogicChessPosition[] { position }).ToArray();
                        }
                    }
                }
            }
        }
    }

    public virtual void UpdateDirections()
    {
        UpdateDirections(currentColor);
    }

    /// <summary>
    /// Also stores the colour in currentColor, so later parameterless UpdateDirections or
    /// UpdateBoard calls reuse it.
    /// </summary>
    public virtual void UpdateDirections(LogicChessPieceColor _currentColor)
    {
        int i = 0;
        currentColor = _currentColor;
        for (i = 0; i < positions.Length; i++)
        {
            UpdateDirection(positions[i], currentColor);
        }
    }

    /// <summary>
    /// Linear search by reference; returns -1 when the square is not in positions.
    /// </summary>
    public virtual int GetPositionIndex(LogicChessPosition position)
    {
        int i = 0;
        for (i = 0; i < positions.Length; i++)
        {
            if (positions[i] == position)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Along a run of 8, a step of columnStep moves forward, and a jump of rowStep moves to the
    /// next run, which counts as right. For Black both signs flip, so every direction is mirrored.
    /// </summary>
    public virtual void UpdateDirection(LogicChessPosition position, LogicChessPieceColor color)
    {
        int i = GetPositionIndex(position);
        int columnStep = 1;
        int rowStep = 8;
        if (color == LogicChessPieceColor.White)
        {
            columnStep = 1;
            rowStep = 8;
        }
        else
        {
            columnStep = -1;
            rowStep = -8;
        }


        // Example for White at i = 10: forward 11, back 9, left 2, right 18, forwardLeft 3,
        // forwardRight 19, backLeft 1, backRight 17. For Black at i = 10, forward is 9, left is 18
        // and right is 2.
        int forwardIndex = i + columnStep;
        int backIndex = i - columnStep;
        int leftIndex = i - rowStep;
        int rightIndex = i + rowStep;
        int forwardLeftIndex = i - rowStep + columnStep;
        int forwardRightIndex = i + rowStep + columnStep;
        int backLeftIndex = i - rowStep - columnStep;
        int backRightIndex = i + rowStep - columnStep;
        // IsNear rejects wrap-around. At i = 7 forward is 8, whose offset in its run is 0 against
        // 7, so the link becomes -1 instead of jumping to the start of the next run.
        if (!IsNear(i, forwardIndex))
        {
            forwardIndex = -1;
        }

        if (!IsNear(i, backIndex))
        {
            backIndex = -1;
        }

        if (!IsNear(i, leftIndex))
        {
            leftIndex = -1;
        }

        if (!IsNear(i, rightIndex))
        {
            rightIndex = -1;
        }

        if (!IsNear(i, forwardLeftIndex))
        {
            forwardLeftIndex = -1;
        }

        if (!IsNear(i, forwardRightIndex))
        {
            forwardRightIndex = -1;
        }

        if (!IsNear(i, backLeftIndex))
        {
            backLeftIndex = -1;
        }

        if (!IsNear(i, backRightIndex))
        {
            backRightIndex = -1;
        }

        // GetPositionByIndex turns -1 and any index outside positions into null, which is how edge
        // squares end up with null links. Negative neighbours such as -1 or -8 at i = 0 pass
        // IsNear but become null here.
        position.forward = GetPositionByIndex(forwardIndex);
        position.back = GetPositionByIndex(backIndex);
        position.left = GetPositionByIndex(leftIndex);
        position.right = GetPositionByIndex(rightIndex);
        position.forwardLeft = GetPositionByIndex(forwardLeftIndex);
        position.forwardRight = GetPositionByIndex(forwardRightIndex);
        position.backLeft = GetPositionByIndex(backLeftIndex);
        position.backRight = GetPositionByIndex(backRightIndex);
    }

    public virtual void ResetPositions()
    {
        int i = 0;
        for (i = 0; i < positions.Length; i++)
        {
            positions[i].Reset();
        }
    }

    /// <summary>
    /// Clears only each square's piece reference, whereas ResetPositions calls each square's own
    /// Reset.
    /// </summary>
    public virtual void ResetPieces()
    {
        int i = 0;
        for (i = 0; i < positions.Length; i++)
        {
            positions[i].piece = null;
        }
    }

    /// <summary>
    /// Treats index % 8 as one coordinate and floor(index / 8) as the other, and accepts the pair
    /// when each differs by at most 1. C# % keeps the sign, so -1 % 8 is -1, and FloorToInt(-1 /
    /// 8f) is -1 rather than 0.
    /// </summary>
    public virtual bool IsNear(int index1, int index2)
    {
        int row1 = index1 % 8;
        int column1 = Mathf.FloorToInt((index1 + 0f) / 8f);
        int row2 = index2 % 8;
        int column2 = Mathf.FloorToInt((index2 + 0f) / 8f);
        if (Mathf.Abs(row1 - row2) > 1)
        {
            return false;
        }

        if (Mathf.Abs(column1 - column2) > 1)
        {
            return false;
        }

        return true;
    }

    public virtual LogicChessPosition GetPositionByIndex(int i)
    {
        if (i > -1 && i < positions.Length)
        {
            return positions[i];
        }

        return null;
    }

    /// <summary>
    /// The orthogonal getters only choose which link GetDirection follows; count caps how many
    /// squares the walk may cover.
    /// </summary>
    public virtual LogicChessPosition[] GetForward(LogicChessPosition position, LogicChessPiece piece, int count)
    {
        return GetDirection(position, piece, count, GetForwardLink);
    }

    public virtual LogicChessPosition GetForwardLink(LogicChessPosition position)
    {
        return position.forward;
    }

    public virtual LogicChessPosition[] GetBack(LogicChessPosition position, LogicChessPiece piece, int count)
    {
        return GetDirection(position, piece, count, GetBackLink);
    }

    public virtual LogicChessPosition GetBackLink(LogicChessPosition position)
    {
        return position.back;
    }

    public virtual LogicChessPosition[] GetRight(LogicChessPosition position, LogicChessPiece piece, int count)
    {
        return GetDirection(position, piece, count, GetRightLink);
    }

    public virtual LogicChessPosition GetRightLink(LogicChessPosition position)
    {
        return position.right;
    }

    public virtual LogicChessPosition[] GetLeft(LogicChessPosition position, LogicChessPiece piece, int count)
    {
        return GetDirection(position, piece, count, GetLeftLink);
    }

    public virtual LogicChessPosition GetLeftLink(LogicChessPosition position)
    {
        return position.left;
    }

    /// <summary>
    /// For a knight, count is ignored and the L-shaped move is built from the diagonal neighbour
    /// plus one further step, forwardLeft then left and forwardLeft then forward. Each target is
    /// kept if it is empty or hittable, and a null target fails both checks. Other piece types
    /// slide along the diagonal through GetDirection.
    /// </summary>
    public virtual LogicChessPosition[] GetForwardLeft(LogicChessPosition position, LogicChessPiece piece, int count,
        LogicChessPieceType type)
    {
        if (type == LogicChessPieceType.Knight)
        {
            LogicChessPosition[] result = new LogicChessPosition[] { };
            if (position.forwardLeft)
            {
                if (StepPossible(position.forwardLeft.left, piece) || HitPossible(position.forwardLeft.left, piece))
                {
                    result = result.Concat(new LogicChessPosition[] { position.forwardLeft.left }).ToArray();
                }

                if (StepPossible(position.forwardLeft.forward, piece) ||
                    HitPossible(position.forwardLeft.forward, piece))
                {
                    result = result.Concat(new LogicChessPosition[] { position.forwardLeft.forward }).ToArray();
                }
            }

            return result;
        }
        else
        {
            return GetDirection(position, piece, count, GetForwardLeftLink);
        }
    }

    public virtual LogicChessPosition GetForwardLeftLink(LogicChessPosition position)
    {
        return position.forwardLeft;
    }

    /// <summary>
    /// Same knight construction mirrored to the right: forwardRight then right, and forwardRight
    /// then forward.
    /// </summary>
    public virtual LogicChessPosition[] GetForwardRight(LogicChessPosition position, LogicChessPiece piece, int count,
        LogicChessPieceType type)
    {
        if (type == LogicChessPieceType.Knight)
        {
            LogicChessPosition[] result = new LogicChessPosition[] { };
            if (position.forwardRight)
            {
                if (StepPossible(position.forwardRight.right, piece) ||
                    HitPossible(position.forwardRight.right, piece))
                {
                    result = result.Concat(new LogicChessPosition[] { position.forwardRight.right }).ToArray();
                }

                if (StepPossible(position.forwardRight.forward, piece) ||
                    HitPossible(position.forwardRight.forward, piece))
                {
                    result = result.Concat(new LogicChessPosition[] { position.forwardRight.forward }).ToArray();
                }
            }

            return result;
        }
        else
        {
            return GetDirection(position, piece, count, GetForwardRightLink);
        }
    }

    public virtual LogicChessPosition GetForwardRightLink(LogicChessPosition position)
    {
        return position.forwardRight;
    }

    /// <summary>
    /// Knight targets behind and to the left: backLeft then left, and backLeft then back.
    /// </summary>
    public virtual LogicChessPosition[] GetBackLeft(LogicChessPosition position, LogicChessPiece piece, int count,
        LogicChessPieceType type)
    {
        if (type == LogicChessPieceType.Knight)
        {
            LogicChessPosition[] result = new LogicChessPosition[] { };
            if (position.backLeft)
            {
                if (StepPossible(position.backLeft.left, piece) || HitPossible(position.backLeft.left, piece))
                {
                    result = result.Concat(new LogicChessPosition[] { position.backLeft.left }).ToArray();
                }

                if (StepPossible(position.backLeft.back, piece) || HitPossible(position.backLeft.back, piece))
                {
                    result = result.Concat(new LogicChessPosition[] { position.backLeft.back }).ToArray();
                }
            }

            return result;
        }
        else
        {
            return GetDirection(position, piece, count, GetBackLeftLink);
        }
    }

    public virtual LogicChessPosition GetBackLeftLink(LogicChessPosition position)
    {
        return position.backLeft;
    }

    /// <summary>
    /// Knight targets behind and to the right: backRight then right, and backRight then back.
    /// </summary>
    public virtual LogicChessPosition[] GetBackRight(LogicChessPosition position, LogicChessPiece piece, int count,
         LogicChessPieceType type)
    {
        if (type == LogicChessPieceType.Knight)
        {
            LogicChessPosition[] result = new LogicChessPosition[] { };
            if (position.backRight)
            {
                if (StepPossible(position.backRight.right, piece) || HitPossible(position.backRight.right, piece))
                {
                    result = result.Concat(new LogicChessPosition[] { position.backRight.right }).ToArray();
                }

                if (StepPossible(position.backRight.back, piece) || HitPossible(position.backRight.back, piece))
                {
                    result = result.Concat(new LogicChessPosition[] { position.backRight.back }).ToArray();
                }
            }

            return result;
        }
        else
        {
            return GetDirection(position, piece, count, GetBackRightLink);
        }
    }

    public virtual LogicChessPosition GetBackRightLink(LogicChessPosition position)
    {
        return position.backRight;
    }

    /// <summary>
    /// Walks up to count squares starting from the neighbour of position, adding empty squares and
    /// stopping at the first occupied one, which is added only if HitPossible. Example: a rook with
    /// count 8 facing two empty squares and then an enemy gets three squares; with a friendly piece
    /// third it gets two. Once a link is null, the remaining iterations do nothing.
    /// </summary>
    public virtual LogicChessPosition[] GetDirection(LogicChessPosition position, LogicChessPiece piece, int count,
        System.Func<LogicChessPosition, LogicChessPosition> directionLink)
    {
        int i = 0;
        LogicChessPosition[] result = new LogicChessPosition[] { };
        LogicChessPosition currentPosition = directionLink(position);
        for (i = 0; i < count; i++)
        {
            if (currentPosition)
            {
                if (StepPossible(currentPosition, piece))
                {
                    result = result.Concat(new LogicChessPosition[] { currentPosition }).ToArray();
                }
                else if (HitPossible(currentPosition, piece))
                {
                    result = result.Concat(new LogicChessPosition[] { currentPosition }).ToArray();
                    break;
                }

                // Breaks even after a StepPossible match on an occupied square (the double-step
                // case), so a walk never passes an occupied square.
                if (currentPosition.piece)
                {
                    break;
                }

                currentPosition = directionLink(currentPosition);
            }
        }

        return result;
    }

    /// <summary>
    /// True for an empty square, or for one whose occupant reports this same square from
    /// GetPawnDoubleStepPosition. The piece argument is not read here.
    /// </summary>
    public virtual bool StepPossible(LogicChessPosition position, LogicChessPiece piece)
    {
        if (position)
        {
            if (!position.piece)
            {
                return true;
            }

            if (position.piece && position.piece.GetPawnDoubleStepPosition() == position)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A square can be hit when its occupant is of the other colour, or when the occupant's
    /// GetPawnDoubleStepPosition is this square, whatever its colour. piece.color is read only when
    /// the square is occupied.
    /// </summary>
    public virtual bool HitPossible(LogicChessPosition position, LogicChessPiece piece)
    {
        if (position)
        {
            if (position.piece && position.piece.color != piece.color)
            {
                return true;
            }

            if (position.piece && position.piece.GetPawnDoubleStepPosition() == position)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Picks the square nearest in world space to piece that is empty or already holds this piece.
    /// Because the comparison is strict, the earlier square wins a tie, and null is returned when
    /// no square qualifies.
    /// </summary>
    public virtual LogicChessPosition GetClosestPosition(LogicChessPiece piece)
    {
        float shortest = Mathf.Infinity;
        LogicChessPosition result = null;
        foreach (LogicChessPosition position in positions)
        {
            float distance = Vector3.Distance(piece.transform.position, position.transform.position);
            if (distance < shortest)
            {
                if (!position.piece || position.piece == piece)
                {
                    shortest = distance;
                    result = position;
                }
            }
        }

        return result;
    }

    public virtual void AlertWrongStep(LogicChessPosition position)
    {
        if (position)
        {
            position.Flash(wrongStepColor);
        }
    }

    /// <summary>
    /// Reference comparison; an empty array gives false.
    /// </summary>
    public virtual bool IsPositionInArray(LogicChessPosition position, LogicChessPosition[] array)
    {
        foreach (LogicChessPosition curr in array)
        {
            if (position == curr)
            {
                return true;
            }
        }

        return false;
    }

    public virtual void UpdateBoard()
    {
        UpdateBoard(currentColor);
    }

    /// <summary>
    /// The opponent pass runs first, then the pass for color. Each pass relinks directions for that
    /// side, clears square occupants, and has the piece manager reset and collect step positions,
    /// and UpdatePositions ends the sequence. Because UpdateDirections(color) runs last,
    /// currentColor and the neighbour links are left oriented for color.
    /// </summary>
    public virtual void UpdateBoard(LogicChessPieceColor color)
    {
        LogicChessPieceColor oppositeColor = LogicChessPieceColor.White;
        if (color == LogicChessPieceColor.White)
        {
            oppositeColor = LogicChessPieceColor.Black;
        }
        else
        {
            oppositeColor = LogicChessPieceColor.White;
        }

        UpdateDirections(oppositeColor);
        ResetPieces();
        pieceManager.ResetPieces(oppositeColor);
        pieceManager.GetStepPositions(oppositeColor);
        UpdateDirections(color);
        ResetPieces();
        pieceManager.ResetPieces(color);
        pieceManager.GetStepPositions(color);
        pieceManager.UpdatePositions();
    }
}

/// <summary>
/// Serializable record of one piece and where it is: either a board square or, through the second
/// constructor, a no-position type with position left null.
/// </summary>
[System.Serializable]
public class LogicChessPiecePositionStruct
{
    public LogicChessPiece piece;
    public LogicChessPosition position;
    public LogicChessPieceNoPositionType noPositionType;
    public bool hidden;
    public bool highlight;
    [HideInInspector]
    public string name;
    public LogicChessPiecePositionStruct(LogicChessPiece _piece, LogicChessPosition _position)
    {
        piece = _piece;
        position = _position;
        // Builds a "piece - square" label with "?" for a missing side; for example, a piece named
        // Rook on a square named a1 gives "Rook - a1".
        name = (piece ? piece.name : "?") + " - " + (position ? position.name : "?");
    }

    public LogicChessPiecePositionStruct(LogicChessPiece _piece, LogicChessPieceNoPositionType _noPositionType)
    {
        piece = _piece;
        noPositionType = _noPositionType;
        // The enum value's text takes the place of the square name in the label.
        name = (piece ? piece.name : "?") + " - " + noPositionType;
    }
}

/// <summary>
/// One snapshot of piece placements, stored as an array of those records.
/// </summary>
[System.Serializable]
public class LogicChessTableLayoutHistory
{
    public LogicChessPiecePositionStruct[] piecePositions;
}
