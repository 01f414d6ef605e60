/*
 * Describes scripted piece movement on the board as a list of steps, each moving one or more
 * pieces to given squares, optionally tinting the target squares. In play mode, inspector flags
 * step forward, step back and reset, or run a timed playback that waits stepTime plus each step's
 * delay. In edit mode a move list can be generated for one piece from a ';'-separated list of
 * square names. Every frame, each step's label is rebuilt from its pieces and squares.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Edit-mode input: setting create rebuilds the moves as one single-piece step per recognized
/// square name in moveString.
/// </summary>
[System.Serializable]
public class LogicChessTableMoveStructEdit
{
    public LogicChessPiece piece;
    public string moveString;
    public bool create;
}

/// <summary>
/// Moves one piece to one square; Move does nothing unless both are set.
/// </summary>
[System.Serializable]
public class LogicChessTablePieceMoveStruct
{
    [HideInInspector]
    public string name;
    public LogicChessPiece piece;
    public LogicChessPosition step;

    public virtual void Move()
    {
        Move(Color.clear);
    }

    /// <summary>
    /// A fully transparent color, such as the Color.clear the no-argument overload passes, moves
    /// the piece without tinting the square.
    /// </summary>
    public virtual void Move(Color stepColor)
    {
        if (piece && step)
        {
            piece.SetPosition(step);
            if (stepColor.a > 0.0f)
            {
                step.SetColor(stepColor);
            }
        }
    }

    /// <summary>
    /// Rebuilds the label as "piece-square", using "?" for a missing side.
    /// </summary>
    public virtual void Update()
    {
        name = "";
        if (piece)
        {
            name += piece.name + "-";
        }
        else
        {
            name += "?-";
        }
        if (step)
        {
            name += step.name;
        }
        else
        {
            name += "?";
        }
    }

    /// <summary>
    /// True when the piece currently stands on the target square.
    /// </summary>
    public virtual bool IsMoveApply()
    {
        return piece.position == step;
    }
}

/// <summary>
/// One playback step: all of its piece moves are applied together.
/// </summary>
[System.Serializable]
public class LogicChessTableMoveStruct
{
    [HideInInspector]
    public string name;
    /// <summary>
    /// Extra seconds added to the wait before this step during timed playback.
    /// </summary>
    public float delay;
    public LogicChessTablePieceMoveStruct[] pieceMoves;

    public LogicChessTableMoveStruct()
    {
        pieceMoves = new LogicChessTablePieceMoveStruct[0];
    }

    public virtual void Update()
    {
        name = "";
        foreach (var pieceMove in pieceMoves)
        {
            pieceMove.Update();
            name += pieceMove.name + " | ";
        }
    }

    public virtual void Move()
    {
        Move(Color.clear);
    }

    public virtual void Move(Color stepColor)
    {
        foreach (var pieceMove in pieceMoves)
        {
            pieceMove.Move(stepColor);
        }
    }

    /// <summary>
    /// True only if every piece move in the step is in place; a step with no piece moves counts as
    /// applied.
    /// </summary>
    public virtual bool IsMoveApply()
    {
        foreach (var pieceMove in pieceMoves)
        {
            if (!pieceMove.IsMoveApply())
            {
                return false;
            }
        }
        return true;
    }
}

/// <summary>
/// Holds the step list and the current step index, and drives the steps from inspector flags.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class LogicChessTableMove : MonoBehaviour
{
    public Color stepColor = Color.clear;
    public LogicChessTableMoveStruct[] moves = new LogicChessTableMoveStruct[0];
    public float stepTime = 0.5f;
    public LogicChessTableMoveStructEdit edit = new LogicChessTableMoveStructEdit();

    [HideInInspector]
    public string additionalProperties;

    public bool play;
    public bool loop;

    public bool updateMovement;
    public bool reset;
    public bool next;
    public bool prev;

    int previousStep;
    int currentStep;
    float nextStepTime;

    LogicChessPositionManager positionManager;

    public virtual void Awake()
    {
        positionManager = FindObjectOfType<LogicChessPositionManager>();
    }

    /// <summary>
    /// In play mode reset, next and prev run once and clear themselves, while updateMovement keeps
    /// the timed playback running for as long as it stays set.
    /// </summary>
    public virtual void Update()
    {
        var i = 0;
        var k = 0;

        //playmode
        if (Application.isPlaying)
        {
            if (reset)
            {
                Reset();
                reset = false;
            }

            if (next)
            {
                Next();
                next = false;
            }

            if (prev)
            {
                Prev();
                prev = false;
            }

            if (updateMovement)
            {
                UpdateMovement();
            }
        }
        //editmode
        else
        {
            // Replaces the whole move list; names that match no square are skipped, and steps
            // follow the order of the string.
            if (edit.create)
            {
                moves = new LogicChessTableMoveStruct[0];
                var positionNames = edit.moveString.Split(new char[] { ';' });
                if (positionManager)
                {
                    for (i = 0; i < positionNames.Length; i++)
                    {
                        for (k = 0; k < positionManager.positions.Length; k++)
                        {
                            if (positionManager.positions[k].name == positionNames[i])
                            {
                                var newMoveStruct = new LogicChessTableMoveStruct();
                                var pieceMoveStruct = new LogicChessTablePieceMoveStruct();
                                pieceMoveStruct.piece = edit.piece;
                                pieceMoveStruct.step = positionManager.positions[k];
                                newMoveStruct.pieceMoves = newMoveStruct.pieceMoves.Concat(new LogicChessTablePieceMoveStruct[] { pieceMoveStruct }).ToArray();
                                moves = moves.Concat(new LogicChessTableMoveStruct[] { newMoveStruct }).ToArray();
                                break;
                            }
                        }
                    }
                }
                edit.create = false;
            }
        }

        UpdateMoves();
    }

    /// <summary>
    /// Runs at most one step per frame, and only once the scheduled time has passed and play is on.
    /// </summary>
    public virtual void UpdateMovement()
    {
        if (play && Time.time > nextStepTime)
        {
            Move(currentStep);
            // The next step fires after stepTime plus its own delay, e.g. with stepTime 0.5 and a
            // delay of 1 it comes 1.5 s later.
            nextStepTime = Time.time + stepTime;
            previousStep = currentStep;
            currentStep++;
            // At the end, loop wraps to step 0 and playback continues; otherwise play turns off.
            if (currentStep >= moves.Length)
            {
                if (loop)
                {
                    currentStep = 0;
                }
                else
                {
                    play = false;
                }
            }
            if (currentStep < moves.Length)
            {
                nextStepTime += moves[currentStep].delay;
            }
        }
    }

    public virtual void UpdateMoves()
    {
        foreach (var move in moves)
        {
            move.Update();
        }
    }

    /// <summary>
    /// Puts the board back through the position manager and applies step 0 again.
    /// </summary>
    public virtual void Reset()
    {
        previousStep = -1;
        currentStep = 0;
        positionManager.ResetPositions();
        Move(currentStep);
    }

    /// <summary>
    /// currentStep is not clamped and may move past either end; Move ignores indexes out of range,
    /// so such calls change nothing on the board.
    /// </summary>
    public virtual void Next()
    {
        previousStep = currentStep;
        currentStep++;
        Move(currentStep);
    }

    public virtual void Prev()
    {
        previousStep = currentStep;
        currentStep--;
        Move(currentStep);
    }

    /// <summary>
    /// Only indexes from 0 to moves.Length-1 are applied.
    /// </summary>
    public virtual void Move(int index)
    {
        if (index < moves.Length && index > -1)
        {
            moves[index].Move(stepColor);
        }
    }

}
