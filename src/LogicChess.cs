/*
 * Runs a chess board scene in three modes: free play, quizzes that compare the board with a target
 * layout or count the squares the user marks, and knight step quizzes that count moves toward
 * target squares. Each frame, Update consumes one-shot inspector flags and sends mouse clicks
 * through UpdateClick. UpdateClick raycasts to a piece or square and then hits, steps, castles or
 * changes the selection through the piece and position managers. After a move,
 * CheckKingDangerPosition decides whether the turn passes or the layout saver is asked to load the
 * previous layout. CheckMate spreads its search over frames using shared resume counters while
 * examineChechMate stays set.
 */
using UnityEngine;
using System.Linq;

[System.Serializable()]
public class LogicChess : Logic
{
    /// <summary>
    /// Selects the mode. FreePlay runs scripted move updates and step highlighting. Quiz turns on
    /// target-layout completion, quiz scoring and the window flows.
    /// </summary>
    public LogicChessGameType gameType;
    public LogicChessQuizTpye quizType;
    public LogicChessStepTpye stepType;
    public LogicChessPieceColor currentPlayerColor;
    public LogicChessTableLayout currentLayout;
    public LogicChessTableLayout targetLayout;
    /// <summary>
    /// Landing the step piece on any of these squares ends a step quiz in DoStep. On entry they are
    /// tinted with the step color.
    /// </summary>
    public LogicChessPosition[] targetPositions = new LogicChessPosition[0];
    /// <summary>
    /// Holds the squares that moved pieces left, appended by DoStep before each move. Its length is
    /// the step count shown in the window, and StepBack pops from its end.
    /// </summary>
    public LogicChessPosition[] stepPositions = new LogicChessPosition[0];

    /// <summary>
    /// One-shot trigger. Update moves every target-layout piece onto its target square and then
    /// clears the flag.
    /// </summary>
    public bool setTargetLayout;
    /// <summary>
    /// Lets any color be selected. In free play it turns every empty square into a step and every
    /// enemy square into a hit. It also suppresses the automatic turn change.
    /// </summary>
    public bool ignoreRules;

    /// <summary>
    /// Passed unchanged to every pieceManager.SetPieceSelected call made here.
    /// </summary>
    public int highLight;
    public Color selectColor = Color.green;
    public kCameraControl cameraWhite;
    public kCameraControl cameraBlack;
    /// <summary>
    /// One-shot trigger that forces a turn change in Update, bypassing the mode checks of the
    /// parameterless SwitchPlayerColor.
    /// </summary>
    public bool switchPlayerColor;

    /// <summary>
    /// The par for step quizzes. EndStepQuiz reports steps beyond it: 6 steps against a minimum of
    /// 4 gives 2.
    /// </summary>
    public int minimumStepCount;

    /// <summary>
    /// The piece moved in step quizzes. It is preselected on entry and moved back by StepBack.
    /// </summary>
    public LogicChessPiece stepPiece;
    /// <summary>
    /// One-shot trigger consumed by Update only in step quizzes.
    /// </summary>
    public bool stepBack;

    public LogicChessWindow logicChessWindow;

    protected int stepCount;
    protected LogicChessPositionManager positionManager;
    protected LogicChessPieceManager pieceManager;
    /// <summary>
    /// Created in Awake. UpdateClick polls it once per frame and resets it once per frame.
    /// </summary>
    protected CommonClickHandler commonClickHandler;
    /// <summary>
    /// Latch so the completion window in Update appears once per board preparation. PrepareBoard
    /// clears it.
    /// </summary>
    protected bool quizCompleted;
    /// <summary>
    /// Set when a click hits a collider. UpdateQuizStepsClick clears it in Steps quizzes, so those
    /// clicks never move or select pieces.
    /// </summary>
    protected bool gotAction;
    protected LogicChessDinamicPieceLoader dinamicPieceLoader;
    protected LogicChessLayoutSaver logicChessLayoutSaver;
    protected LogicChessTableLayout logicChessTableLayout;
    protected SakkEvaluate sakkEvaluate;
    /// <summary>
    /// While true, Update calls CheckMate once per frame. The incremental search sets it again
    /// whenever it has not finished.
    /// </summary>
    private bool examineChechMate;
    /// <summary>
    /// Phase switch for CheckMate. True means it is still trying to capture the checking piece;
    /// false means it is trying blocking squares and king moves.
    /// </summary>
    private bool findingMyEnemyCurrentPositionInProgress = true;
    /// <summary>
    /// Resume cursor: the index of the piece being examined.
    /// </summary>
    private int iPieceCounter = 0;
    /// <summary>
    /// Resume cursor: the index within that piece's hit or step list.
    /// </summary>
    private int jPositionCounter = 0;
    /// <summary>
    /// Resume cursor: the index within the checking piece's step list, used only in the second
    /// phase.
    /// </summary>
    private int mPositionCounter = 0;

    /// <summary>
    /// Per-click result flag, reset in UpdateClick and set by HitPiece when a capture or probe move
    /// happens.
    /// </summary>
    private bool hitFound;
    /// <summary>
    /// Per-click result flag, set by the step loop and by CastlingPiece.
    /// </summary>
    private bool stepFound;

    /// <summary>
    /// Squares still to be marked in a Steps quiz. The array shrinks as correct squares are
    /// clicked.
    /// </summary>
    private LogicChessPosition[] quizStepsPositions = new LogicChessPosition[0];
    /// <summary>
    /// Fixed at build time in GetQuizStepsPositions. It is the total reported at the end.
    /// </summary>
    private int quizStepsCount;
    private int quizStepsCorrect;
    private int quizStepsWrong;

    /// <summary>
    /// Set examine checkmate state
    /// </summary>
    /// <param name="newValue"></param>
    public virtual void SetExamineChechMate(bool newValue)
    {
        // Sets only the flag. The next Update in FreePlay or Quiz mode then calls CheckMate.
        examineChechMate = newValue;
    }

    #region Logic

    public override void DoEnterLogic(bool needReset)
    {
        // Clears the basic layout's piece names and the saver's stored layouts, then loads the
        // standard chess starting position in FEN notation, so every entry starts from the initial
        // setup.
        logicChessTableLayout.ClearCurrentLayoutPieceNames();
        logicChessLayoutSaver.DeleteLayouts();
        logicChessTableLayout.UseFENCode("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR");
        logicChessLayoutSaver.saveLayout = true;
        // Empties the move history so step counts restart at zero.
        stepPositions = new LogicChessPosition[0];

        if (gameType == LogicChessGameType.Quiz)
        {
            // Squares are reset here only for quizzes; PrepareBoard resets them again for every
            // mode.
            positionManager.ResetPositions();
        }

        // Stops and resets the scripted move before the board is rebuilt. The dynamic loader then
        // drops its piece list and deletes its clones.
        ResetMove();
        PrepareBoard();
        dinamicPieceLoader.ResetPieceManagerPiecesList();
        dinamicPieceLoader.DeleteClonePieces();

        // In step quizzes the step piece starts selected. Its square gets the scripted move's step
        // color when a move exists, and every target square gets the position step color.
        if (gameType == LogicChessGameType.Quiz && IsStepQuiz() && stepPiece)
        {
            pieceManager.SetPieceSelected(stepPiece, true, highLight);

            if (currentLayout && currentLayout.move)
            {
                stepPiece.position.SetColor(currentLayout.move.stepColor);
            }

            foreach (LogicChessPosition target in targetPositions)
            {
                target.SetColor(positionManager.positionStepColor);
            }
        }

        if (logicChessWindow)
        {
            // Links the window back to this logic. A step quiz gets the knight-step window layout;
            // every other case gets the classic one.
            logicChessWindow.logic = this;

            if (IsStepQuiz())
            {
                logicChessWindow.type = LogicChessWindowType.KnightStep;
            }
            else
            {
                logicChessWindow.type = LogicChessWindowType.Classic;
            }

            // The window is shown on entry only for quizzes, with no button state yet.
            if (quizType != LogicChessQuizTpye.None)
            {
                logicChessWindow.SetButtonState(QuizButtonState.None);
                logicChessWindow.Show();
            }
        }

        // The base Logic entry runs last, after the board and window are prepared.
        base.DoEnterLogic(needReset);
    }

    public virtual void ResetMove()
    {
        if (currentLayout && currentLayout.move)
        {
            // In quizzes the scripted move's playback is turned off before it is reset.
            if (gameType == LogicChessGameType.Quiz)
            {
                currentLayout.move.play = false;
            }

            currentLayout.move.Reset();
        }
    }

    public override void DoExitLogic(bool needReset)
    {
        // Disables the evaluation component that CheckMate enables at game end, and cancels any
        // pending pawn trade.
        sakkEvaluate.enabled = false;
        dinamicPieceLoader.SetTradeInProgress(false);
        ResetMove();

        // Only a reset exit puts the layout pieces back and disables square colliders, so the
        // board ignores clicks until PrepareBoard re-enables them.
        if (needReset)
        {
            if (currentLayout)
            {
                currentLayout.SetupPieces(true);
            }

            SetCollidersEnable(false);
        }

        if (logicChessWindow)
        {
            logicChessWindow.Hide();
        }

        positionManager.ResetPositions();

        if (logicChessWindow)
        {
            logicChessWindow.Hide();
        }

        base.DoExitLogic(needReset);
    }

    public override void DoContinueLogic()
    {
        // Continuing rebuilds the board with a full piece setup, the same as on entry.
        PrepareBoard();
        base.DoContinueLogic();
    }

    public virtual void PrepareBoard()
    {
        PrepareBoard(true);
    }

    /// <summary>
    /// Each preparation gives white the turn, reapplies the select color, resets piece and square
    /// state, places the layout pieces, and enables every square collider. It also hides the window
    /// and clears the completion latch.
    /// </summary>
    public virtual void PrepareBoard(bool setup)
    {
        SetPlayerColor(LogicChessPieceColor.White);
        pieceManager.selectColor = selectColor;
        pieceManager.ResetState();
        positionManager.ResetPositions();

        if (currentLayout)
        {
            currentLayout.SetupPieces(setup);
        }

        SetCollidersEnable(true);

        if (logicChessWindow)
        {
            logicChessWindow.Hide();
        }

        quizCompleted = false;
        // The board is refreshed before highlighting because the highlight pass reads each piece's
        // step, hit and castling lists.
        UpdateBoard();

        if (gameType == LogicChessGameType.FreePlay)
        {
            HighlightStepPositions(currentLayout);
        }
    }

    /// <summary>
    /// The parameter shadows the currentLayout field. An entry counts only if it has a piece with
    /// an enabled renderer and a square. Its highlight flag is checked inside each loop, so an
    /// entry whose flag is false tints nothing. Step, hit and castling squares each get their own
    /// position manager color.
    /// </summary>
    public virtual void HighlightStepPositions(LogicChessTableLayout currentLayout)
    {
        int i = 0;
        int j = 0;

        for (i = 0; i < currentLayout.piecePositions.Length; i++)
        {
            if (currentLayout.piecePositions[i].piece &&
                currentLayout.piecePositions[i].piece.GetComponent<Renderer>().enabled &&
                currentLayout.piecePositions[i].position)
            {
                // Step positions
                for (j = 0; j < currentLayout.piecePositions[i].piece.stepPositions.Length; j++)
                {
                    if (currentLayout.piecePositions[i].highlight)
                    {
                        currentLayout.piecePositions[i].piece.stepPositions[j].SetColor(positionManager.positionStepColor);
                    }
                }

                // Hit positions
                for (j = 0; j < currentLayout.piecePositions[i].piece.hitPositions.Length; j++)
                {
                    if (currentLayout.piecePositions[i].highlight)
                    {
                        currentLayout.piecePositions[i].piece.hitPositions[j].SetColor(positionManager.positionHitColor);
                    }
                }

                // Castling positions
                for (j = 0; j < currentLayout.piecePositions[i].piece.castlingPositions.Length; j++)
                {
                    if (currentLayout.piecePositions[i].highlight)
                    {
                        currentLayout.piecePositions[i].piece.castlingPositions[j].SetColor(positionManager.positionCastlingColor);
                    }
                }
            }
        }
    }
    #endregion

    #region MonoBehaviour Methods

    public override void Awake()
    {
        base.Awake();
        // The constructor values are fixed here. The handler is polled and reset in UpdateClick.
        commonClickHandler = new CommonClickHandler(10.0f, 0.025f);

        if (!positionManager)
        {
            positionManager = FindObjectOfType<LogicChessPositionManager>();
        }

        if (!pieceManager)
        {
            pieceManager = FindObjectOfType<LogicChessPieceManager>();
        }

        // The window is searched for only in step quizzes; other modes rely on the inspector
        // assignment.
        if (IsStepQuiz() && !logicChessWindow)
        {
            logicChessWindow = FindObjectOfType<LogicChessWindow>();
        }

        if (!dinamicPieceLoader)
        {
            dinamicPieceLoader = FindObjectOfType<LogicChessDinamicPieceLoader>();
        }

        if (!logicChessLayoutSaver)
        {
            logicChessLayoutSaver = FindObjectOfType<LogicChessLayoutSaver>();
        }

        if (!logicChessTableLayout)
        {
            // The basic layout is found by this hierarchy path and must exist, because
            // GetComponent is called on the result directly.
            GameObject basicLayout = GameObject.Find("jelenet/layouts/layout_basic");
            logicChessTableLayout = basicLayout.GetComponent<LogicChessTableLayout>();
        }

        if (!sakkEvaluate)
        {
            sakkEvaluate = FindObjectOfType<SakkEvaluate>();
        }
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        // All per-frame work happens only while this logic is active.
        if (isActive)
        {
            if (switchPlayerColor)
            {
                SwitchPlayerColor(true);
                switchPlayerColor = false;
            }

            if (setTargetLayout)
            {
                SetTargetLayout();
                setTargetLayout = false;
            }

            if (gameType == LogicChessGameType.FreePlay || gameType == LogicChessGameType.Quiz)
            {
                // Clicks and checkmate examination run only in FreePlay and Quiz.
                UpdateClick();

                if (examineChechMate)
                {
                    // The flag is cleared before CheckMate runs. CheckMate sets it again if the
                    // search needs another frame.
                    examineChechMate = false;
                    CheckMate();
                }
            }

            if (gameType == LogicChessGameType.FreePlay && currentLayout && currentLayout.move)
            {
                // Scripted move animation advances only in free play.
                currentLayout.move.UpdateMovement();
            }

            // Completion shows the evaluate state with fixed scores of 5, 0, 5 and 5. The latch is
            // set only when a window exists, so without one the check repeats every frame.
            if (gameType == LogicChessGameType.Quiz && CheckQuizCompleted() && !quizCompleted)
            {
                if (logicChessWindow)
                {
                    logicChessWindow.SetButtonState(QuizButtonState.Evaluate);
                    logicChessWindow.SetScores(5, 0, 5, 5, true);
                    logicChessWindow.Show();
                    quizCompleted = true;
                }
            }

            if (gameType == LogicChessGameType.Quiz && IsStepQuiz() && stepBack)
            {
                StepBack();
                stepBack = false;
            }
        }
    }

    public virtual void StepBack()
    {
        // Runs only with a step piece and a non-empty history. It vacates the piece's current
        // square and moves the piece to the last recorded square. For example, history [a, b, c]
        // puts the piece on c and leaves [a, b], so the label shows 2.
        if (stepPiece && GetLastStepPosition())
        {
            stepCount--;
            stepPiece.position.piece = null;
            stepPiece.position.Reset();
            stepPiece.SetPosition(PopLastStepPosition());
            logicChessWindow.stepCountString = "" + stepPositions.Length;
            logicChessWindow.UpdateLabels();
        }
    }

    /// <summary>
    /// Returns the last entry and rebuilds the array without it. With [a, b] it returns b and
    /// leaves [a]. With an empty array it returns null and the array stays empty.
    /// </summary>
    public virtual LogicChessPosition PopLastStepPosition()
    {
        int i = 0;
        LogicChessPosition[] outPositions = new LogicChessPosition[0];
        LogicChessPosition outPosition = null;

        for (i = 0; i < stepPositions.Length; i ++)
        {
            outPosition = stepPositions[i];

            if (i < stepPositions.Length - 1)
            {
                outPositions = outPositions.Concat(new LogicChessPosition[] { stepPositions[i] }).ToArray();
            }
        }

        stepPositions = outPositions;

        return outPosition;
    }

    public virtual LogicChessPosition GetLastStepPosition()
    {
        // Returns null on an empty history, which StepBack uses as its guard.
        if (stepPositions.Length > 0)
        {
            return stepPositions[stepPositions.Length - 1];
        }

        return null;
    }

    public virtual bool CheckQuizCompleted()
    {
        int i = 0;

        // True only when a target layout exists and each target square holds a piece of the
        // expected color and type. Pieces on other squares are not checked. A target layout with
        // no entries counts as complete, and no target layout counts as incomplete.
        if (targetLayout)
        {
            for (i = 0; i < targetLayout.piecePositions.Length; i ++)
            {
                if (!targetLayout.piecePositions[i].position.piece)
                {
                    return false;
                }

                if (targetLayout.piecePositions[i].position.piece.color != targetLayout.piecePositions[i].piece.color)
                {
                    return false;
                }

                if (targetLayout.piecePositions[i].position.piece.type != targetLayout.piecePositions[i].piece.type)
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }

    public virtual void SetTargetLayout()
    {
        int i = 0;

        if (targetLayout)
        {
            // Places pieces directly through SetPosition, without history, rules or step
            // recording.
            for (i = 0; i < targetLayout.piecePositions.Length; i++)
            {
                targetLayout.piecePositions[i].piece.SetPosition(targetLayout.piecePositions[i].position);
            }
        }
    }

    public virtual void UpdateClick()
    {
        int i = 0;

        // Polled first and reset at the end whatever happens, so each click is handled in one
        // frame only.
        commonClickHandler.Update();

        if (commonClickHandler.leftButton.click)
        {
            kCameraControl cam = k.cameraManager.GetCurrentCamera();

            RaycastHit[] hits = null;

            // RaycastAll returns every collider on the ray in no guaranteed order, so the loop
            // below keeps the nearest one.
            hits = Physics.RaycastAll(
                cam.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition),
                Mathf.Infinity,
                cam.GetComponent<Camera>().cullingMask);

            float distance = Mathf.Infinity;
            // An index of -1 means no collider was hit, which leaves both piece and position null.
            int index = -1;

            for (i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider && hits[i].distance < distance)
                {
                    distance = hits[i].distance;
                    index = i;
                }
            }

            LogicChessPiece piece = null;
            LogicChessPosition position = null;

            // A hit on a piece resolves to its square. A hit on a square resolves to its occupant,
            // if any. Clicking an empty square therefore yields a square with no piece.
            if (index > -1 && hits[index].collider)
            {
                piece = hits[index].collider.gameObject.GetComponent<LogicChessPiece>();

                if (!piece)
                {
                    position = hits[index].collider.gameObject.GetComponent<LogicChessPosition>();

                    if (position && position.piece)
                    {
                        piece = position.piece;
                    }
                }
                else
                {
                    position = piece.position;
                }

                gotAction = true;
            }

            // Steps quizzes handle the click here and clear gotAction, which skips the move logic
            // below.
            UpdateQuizStepsClick(piece, position);

            if (gotAction)
            {
                gotAction = false;
                // With a piece already selected, the click is tried as a hit, step or castle.
                // Otherwise it is tried as a new selection.
                LogicChessPiece selectedPiece = pieceManager.GetSelectedPiece();

                if (selectedPiece)
                {
                    bool pawnBlocked = false;
                    hitFound = false;
                    stepFound = false;

                    // Refreshes the selected piece's lists. They are overwritten only in free play
                    // with ignoreRules or in a Quiz with quizType None.
                    UpdatePiecePositions(selectedPiece);

                    // A square matching any hit entry, or the pawn double-step square, is passed
                    // to HitPiece. HitPiece sets hitFound only for an enemy occupant or an en
                    // passant capture.
                    for (i = 0; i < selectedPiece.hitPositions.Length; i++)
                    {
                        if (position)
                        {
                            if (position == selectedPiece.hitPositions[i] || position == selectedPiece.GetPawnDoubleStepPosition())
                            {
                                HitPiece(position, selectedPiece, false);
                            }
                        }
                    }

                    // Steps and castling are tried only when no capture happened.
                    if (!hitFound)
                    {
                        for (i = 0; i < selectedPiece.stepPositions.Length; i++)
                        {
                            bool kingSafe = true;

                            // A king may not step onto a square in its own danger list.
                            if (selectedPiece.type == LogicChessPieceType.King && IsPositionInArray(position, selectedPiece.dangerPositions))
                            {
                                kingSafe = false;
                            }

                            // A step needs the clicked square to be in the step list and to be
                            // empty.
                            if (position != null && 
                                selectedPiece != null && 
                                position == selectedPiece.stepPositions[i] &&
                                position.piece == null &&
                                kingSafe)
                            {
                                UpdateHistory();
                                DoStep(selectedPiece, position);

                                // Outside quizzes, or in a Quiz with quizType None, the piece is
                                // deselected after stepping. In other quizzes it stays selected,
                                // and the new square is tinted with the scripted move's step color
                                // when that color's alpha is above zero.
                                if (gameType != LogicChessGameType.Quiz || quizType == LogicChessQuizTpye.None)
                                {
                                    pieceManager.SetPieceSelected(selectedPiece, false, highLight);
                                }
                                else if (currentLayout && currentLayout.move && currentLayout.move.stepColor.a > 0)
                                {
                                    position.SetColor(currentLayout.move.stepColor);
                                }

                                stepFound = true;
                            }
                        }

                        // Castling is tried only for a king that is not standing on a danger
                        // square.
                        if (selectedPiece.type == LogicChessPieceType.King && ExamineKing(selectedPiece))
                        {
                            for (i = 0; i < selectedPiece.castlingPositions.Length; i++)
                            {
                                if (position && position == selectedPiece.castlingPositions[i] && !position.piece)
                                {
                                    // For white, the square left of the target must be empty and
                                    // the square right of it must be empty or hold a rook. Black
                                    // mirrors this, with the left and right sides swapped.
                                    if (selectedPiece.color == LogicChessPieceColor.White)
                                    {
                                        if (!position.left.piece)
                                        {
                                            if (!position.right.piece)
                                            {
                                                CastlingPiece(position, selectedPiece, i);
                                            }
                                            else if (position.right.piece.type == LogicChessPieceType.Rook)
                                            {
                                                CastlingPiece(position, selectedPiece, i);
                                            }
                                        }
                                    }
                                    else if (selectedPiece.color == LogicChessPieceColor.Black)
                                    {
                                        if (!position.right.piece)
                                        {
                                            if (!position.left.piece)
                                            {
                                                CastlingPiece(position, selectedPiece, i);
                                            }
                                            else if (position.left.piece.type == LogicChessPieceType.Rook)
                                            {
                                                CastlingPiece(position, selectedPiece, i);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Select new piece
                    if (!stepFound && !hitFound && !pawnBlocked)
                    {
                        // Clicking a piece of the current color, or any piece under ignoreRules,
                        // toggles its selection. Clicking the selected piece again deselects it.
                        if (piece && (piece.color == currentPlayerColor || ignoreRules))
                        {
                            UpdateHistory();
                            SetPieceSelection(piece, !piece.state.selected);

                            if (piece.state.selected)
                            {
                                // Selecting a piece makes its color the current player. Under
                                // ignoreRules this hands the turn to whichever color was clicked.
                                SetPlayerColor(piece.color);
                                UpdatePiecePositions(piece);
                            }
                        }
                        else if (position && gameType == LogicChessGameType.Quiz)
                        {
                            // In quizzes, a click on a square that does not give a valid selection
                            // shows the wrong-step alert.
                            positionManager.AlertWrongStep(position);
                        }
                    }

                    // The turn has not changed yet, so the safety test checks the mover's own
                    // king.
                    if (hitFound || stepFound)
                    {
                        if (CheckKingDangerPosition())
                        {
                            // If the king is safe and a pawn reached a square with no forward
                            // neighbour, the promotion trade starts and the turn does not pass
                            // yet. Otherwise the turn passes and the next round is prepared.
                            if (selectedPiece.position.forward == null && selectedPiece.type == LogicChessPieceType.Pawn)
                            {
                                dinamicPieceLoader.SetTargetPosition(selectedPiece.position);
                                dinamicPieceLoader.SetTradeInProgress(true);
                            }
                            else
                            {
                                SwitchPlayerColor();
                                PrepareNextRound();
                            }
                        }
                        else
                        {
                            // An unsafe king still prepares the next round, and the saver is then
                            // asked to load its previous layout.
                            PrepareNextRound();
                            logicChessLayoutSaver.SetLoadPreviousLayout();
                        }
                    }
                }
                else if (!dinamicPieceLoader.GetTradeInProgress() && SelectionCorrect(piece, currentPlayerColor))
                {
                    // Equals: no other pieces are selected
                    UpdateHistory();
                    // Toggles the piece and, when it becomes selected, hands the turn to its color
                    // and refreshes its lists.
                    SetPieceSelection(piece, !piece.state.selected);

                    if (piece.state.selected)
                    {
                        SetPlayerColor(piece.color);
                        UpdatePiecePositions(piece);
                    }
                }
            }
        }

        // Clears the click so the next frame starts fresh.
        commonClickHandler.Reset();
    }

    public virtual void HitPiece(LogicChessPosition position, LogicChessPiece selectedPiece, bool mateExamination)
    {
        // An enemy on the target square is captured.
        if (position.piece && position.piece.color != selectedPiece.color)
        {
            UpdateHistory();
            // Clone pieces on the captured square are disabled before the piece is marked as hit.
            dinamicPieceLoader.DisableClonePieces(position);
            position.piece.SetHit(true);
            StepToHitPlace(position, selectedPiece);
            hitFound = true;
        }
        else if (position.GetEnPassant() && position.back.piece && position.back.piece.color != selectedPiece.color)
        {
            UpdateHistory();
            dinamicPieceLoader.DisableClonePieces(position.back);
            position.back.piece.SetHit(true);
            StepToHitPlace(position, selectedPiece);
            hitFound = true;
        }
        else if (mateExamination)
        {
            UpdateHistory();
            StepToHitPlace(position, selectedPiece);
            hitFound = true;
        }
    }

    public virtual void StepToHitPlace(LogicChessPosition position, LogicChessPiece selectedPiece)
    {
        // DoStep records the origin square and moves the piece. Afterwards both the square's
        // current occupant and the mover are deselected.
        DoStep(selectedPiece, position);

        pieceManager.SetPieceSelected(position.piece, false, highLight);
        pieceManager.SetPieceSelected(selectedPiece, false, highLight);
    }

    public virtual void CastlingPiece(LogicChessPosition position, LogicChessPiece selectedPiece, int i)
    {
        // History is recorded even when no rook is paired at index i and nothing moves.
        UpdateHistory();

        // castlingPieces[i] is the rook paired with castlingPositions[i]. When the king's target
        // is two squares to the right, the rook goes one square right; when it is two squares to
        // the left, the rook goes one square left. If neither matches, the rook stays put but the
        // king still moves.
        if (i < selectedPiece.castlingPieces.Length && selectedPiece.castlingPieces[i])
        {
            if (selectedPiece.position && selectedPiece.position.right && selectedPiece.position.right.right && selectedPiece.position.right.right == position)
            {
                selectedPiece.castlingPieces[i].SetPosition(selectedPiece.position.right);
            }
            else if (selectedPiece.position && selectedPiece.position.left && selectedPiece.position.left.left && selectedPiece.position.left.left == position)
            {
                selectedPiece.castlingPieces[i].SetPosition(selectedPiece.position.left);
            }

            DoStep(selectedPiece, position);

            pieceManager.SetPieceSelected(selectedPiece, false, highLight);
            stepFound = true;
        }
    }

    public virtual bool ExaminePosition(LogicChessPosition position, LogicChessPiece piece)
    {
        // True when the square is not in the piece's danger list.
        foreach (LogicChessPosition dangerPosition in piece.dangerPositions)
        {
            if (position == dangerPosition)
            {
                return false;
            }
        }

        return true;
    }

    public virtual bool CheckKingDangerPosition()
    {
        // Refreshes the board first so danger lists reflect the move just made. It checks the
        // first king of positionManager.currentColor and returns true when no such king exists.
        UpdateBoard();

        for (int i = 0; i < pieceManager.pieces.Length; i++)
        { 
            if (pieceManager.pieces[i].type == LogicChessPieceType.King &&
                pieceManager.pieces[i].color == positionManager.currentColor)
            {
                return ExamineKing(pieceManager.pieces[i]);
            }
        }

        return true;
    }

    public virtual bool ExamineKing(LogicChessPiece examinedKing)
    {
        // True when the king's own square is not among its danger squares.
        foreach (LogicChessPosition dangerPosition in examinedKing.dangerPositions)
        {
            if (examinedKing.position == dangerPosition)
            {
                return false;
            }
        }

        return true;
    }

    public virtual void PrepareNextRound()
    {
        // Refreshes the board, sets the saver's checkmate-examination flag and asks the saver to
        // store the layout.
        UpdateBoard();

        logicChessLayoutSaver.SetExamineChechMate(true);
        logicChessLayoutSaver.saveLayout = true;
    }

    public virtual void CheckMate()
    {
        // The checking piece is the first opposing piece whose step list, not hit list, contains
        // the current player's king square. Nothing happens when none is found, and because Update
        // has already cleared the flag, the examination stops there.
        LogicChessPiece myKing = FindMyKing();
        LogicChessPiece myEnemy = FindMyEnemy(myKing);


        if (myEnemy)
        {
            if (findingMyEnemyCurrentPositionInProgress)
            {
                // Phase one tries capturing the checking piece. Finding an escape ends the search.
                // Exhausting every piece, shown by iPieceCounter equal to the piece count, resets
                // the counters and moves on to phase two.
                if (StepOntoMyEnemyCurrentPositions(myKing, myEnemy))
                {
                    ResetCounters();
                    examineChechMate = false;
                }

                if (iPieceCounter == pieceManager.pieces.Length)
                {
                    ResetCounters();
                    findingMyEnemyCurrentPositionInProgress = false;
                }
            }
            else
            {
                // Phase two tries blocking squares and king moves. Finding an escape ends the
                // search and rearms phase one for the next examination.
                if(StepOntoPossibleStepPositions(myKing, myEnemy))
                {
                    ResetCounters();
                    examineChechMate = false;
                    findingMyEnemyCurrentPositionInProgress = true;
                }
            }

            // This is reached only when phase two is exhausted, because phase one resets the
            // counters on exhaustion. No escape was found, so the game ends and the evaluation
            // component is enabled.
            if (iPieceCounter == pieceManager.pieces.Length)
            {
                ResetCounters();
                examineChechMate = false;
                findingMyEnemyCurrentPositionInProgress = true;
                Debug.Log("Vége a játéknak!");
                sakkEvaluate.enabled = true;
            }

        }
    }

    public virtual LogicChessPiece FindMyKing()
    {
        // Returns the first king of the current color, or null when there is none.
        for (int i = 0; i < pieceManager.pieces.Length; i++)
        {
            if (pieceManager.pieces[i].color == currentPlayerColor &&
                pieceManager.pieces[i].type == LogicChessPieceType.King
               )
            {
                return pieceManager.pieces[i];
            }
        }

        return null;
    }

    public virtual LogicChessPiece FindMyEnemy(LogicChessPiece myKing)
    {
        for (int i = 0; i < pieceManager.pieces.Length; i++)
        {
            // Only the enemy's step squares are compared with the king's square.
            if (pieceManager.pieces[i].color != currentPlayerColor) 
            {
                for (int j = 0; j < pieceManager.pieces[i].stepPositions.Length; j++)
                {
                    if (pieceManager.pieces[i].stepPositions[j] == myKing.position)
                    {
                        return pieceManager.pieces[i];
                    }
                }
            }
        }

        return null;
    }

    public virtual bool StepOntoMyEnemyCurrentPositions(LogicChessPiece myKing, LogicChessPiece myEnemy)
    {
        int jCounter = 0;
        bool numberWasChanged = false;
        // Resumes from the saved cursor. For each piece of the current color, it looks for the
        // checking piece's square among that piece's hit squares and probes the capture. A failed
        // probe saves the cursor one entry past the tried square and stops, so each call runs at
        // most one probe per frame.
        int i = iPieceCounter;

        for (; i < pieceManager.pieces.Length; i++)
        {
            if (pieceManager.pieces[i].color == currentPlayerColor)
            {
                for (jCounter = jPositionCounter; jCounter < pieceManager.pieces[i].hitPositions.Length; jCounter++)
                {
                    if (pieceManager.pieces[i].hitPositions[jCounter] == myEnemy.position)
                    {
                        if (ExamineAbilityToContinue(myEnemy.position, pieceManager.pieces[i], myKing))
                        {
                            Debug.Log("current position-jére tudunk lépni");
                            return true;
                        }
                        else
                        {
                            numberWasChanged = true;
                            iPieceCounter = i;
                            // For example, a failed probe at piece 3, hit index 1 saves (3, 2), so
                            // the next frame resumes at piece 3 with hit index 2.
                            jPositionCounter = ++jCounter;
                            break;
                        }

                    }
                }

                if (numberWasChanged)
                {
                    break;
                }
            }

            // Not reached after a break, so it only starts the next piece's list from its first
            // entry.
            jPositionCounter = 0;
        }

        // When the loop runs out, i equals the piece count, which tells CheckMate that this phase
        // is exhausted.
        if (!numberWasChanged)
        {
            iPieceCounter = i;
            jPositionCounter = jCounter;
        }

        // Every false return rearms the flag so Update calls CheckMate again next frame.
        examineChechMate = true;
        return false;
    }

    public virtual bool ExamineAbilityToContinue(LogicChessPosition myEnemyPosition, LogicChessPiece steppingPiece, LogicChessPiece myKing)
    {
        // HitPiece with mateExamination true always moves the piece. The probe therefore goes
        // through DoStep and also appends to stepPositions.
        HitPiece(myEnemyPosition, steppingPiece, true);
        UpdateBoard();

        // In both outcomes the saver is told to save and to load its previous layout; only the
        // king's safety after the probe move is returned.
        if (ExamineKing(myKing))
        {
            logicChessLayoutSaver.saveLayout = true;
            logicChessLayoutSaver.SetLoadPreviousLayout();
            return true;
        }
        else
        {
            logicChessLayoutSaver.saveLayout = true;
            logicChessLayoutSaver.SetLoadPreviousLayout();
            return false;
        }
    }

    public virtual void ResetCounters()
    {
        // Zeroes all three resume cursors so the next search starts from the first piece.
        iPieceCounter = 0;
        jPositionCounter = 0;
        mPositionCounter = 0;
    }

    public virtual bool StepOntoPossibleStepPositions(LogicChessPiece myKing, LogicChessPiece myEnemy)
    {
        bool countersWereChanged = false;
        bool examineAbilityToContinue = false;
        int jCounter = 0;
        int mCounter = 0;
        // Resumes from the saved cursor. For each own piece step j and each checking-piece step m,
        // a shared square is probed as a blocking move. When the own piece is a king, its step j
        // is probed for every m that differs. Any probe ends the call, and the cursor is saved
        // with m advanced by one.
        int i = iPieceCounter;

        for (; i < pieceManager.pieces.Length; i++)
        {
            if (pieceManager.pieces[i].color == currentPlayerColor)
            {
                for (jCounter = jPositionCounter; jCounter < pieceManager.pieces[i].stepPositions.Length; jCounter++)
                {
                    for (mCounter = mPositionCounter; mCounter < myEnemy.stepPositions.Length; mCounter++)
                    {
                        examineAbilityToContinue = false;

                        if (pieceManager.pieces[i].stepPositions[jCounter] == myEnemy.stepPositions[mCounter])
                        {
                            examineAbilityToContinue = ExamineAbilityToContinue(myEnemy.stepPositions[mCounter], pieceManager.pieces[i], myKing);
                            countersWereChanged = true;
                        }
                        else if (pieceManager.pieces[i].type == LogicChessPieceType.King &&
                                 pieceManager.pieces[i].stepPositions[jCounter] != myEnemy.stepPositions[mCounter])
                        {
                            examineAbilityToContinue = ExamineAbilityToContinue(pieceManager.pieces[i].stepPositions[jCounter], pieceManager.pieces[i], myKing);
                            countersWereChanged = true;
                        }

                        if (examineAbilityToContinue){
                            Debug.Log("step position-re tudunk lépni");
                            return true;
                        }

                        if (countersWereChanged)
                        {
                            iPieceCounter = i;
                            jPositionCounter = jCounter;
                            // For example, a probe at piece 2, step 0, enemy step 4 saves (2, 0,
                            // 5).
                            mPositionCounter = ++mCounter;
                            break;
                        }
                    }

                    if (countersWereChanged)
                    {
                        break;
                    }

                    // Not reached after a break, so it restarts the enemy list for the next own
                    // step.
                    mPositionCounter = 0;
                }

                if (countersWereChanged)
                {
                    break;
                }
            }

            // Starts the next piece's step list from its first entry.
            jPositionCounter = 0;
        }

        // When every combination is used up, i equals the piece count, which signals the end of
        // the game to CheckMate.
        if (!countersWereChanged)
        {
            iPieceCounter = i;
            jPositionCounter = jCounter;
            mPositionCounter = mCounter;
        }

        examineChechMate = true;
        return false;
    }

    /// <summary>
    /// Collects the squares the quiz expects the user to mark: each piece's steps that are not also
    /// hit squares, skipping hidden entries. A square reachable by several pieces is listed once,
    /// so one correct click accounts for it.
    /// </summary>
    public virtual void GetQuizStepsPositions()
    {
        int i = 0;
        int j = 0;

        quizStepsPositions = new LogicChessPosition[0];

        if (currentLayout)
        {
            for (i = 0; i < currentLayout.piecePositions.Length; i++)
            {
                // Entries without a square are skipped. The hidden check is made per step square,
                // so a hidden entry contributes nothing.
                if (currentLayout.piecePositions[i].position != null)
                {
                    for (j = 0; j < currentLayout.piecePositions[i].piece.stepPositions.Length; j++)
                    {
                        if (!IsPositionInArray(currentLayout.piecePositions[i].piece.stepPositions[j], currentLayout.piecePositions[i].piece.hitPositions) &&
                            !IsPositionInArray(currentLayout.piecePositions[i].piece.stepPositions[j], quizStepsPositions) &&
                            !currentLayout.piecePositions[i].hidden)
                        {
                            quizStepsPositions = quizStepsPositions.Concat(new LogicChessPosition[] {currentLayout.piecePositions[i].piece.stepPositions[j]}).ToArray();
                        }
                    }
                }
            }
        }

        quizStepsCorrect = 0;
        quizStepsWrong = 0;
        // The total is fixed now. For example, two pieces with 5 distinct non-hit step squares
        // between them give 5, even if they share a square.
        quizStepsCount = quizStepsPositions.Length;
    }

    public virtual LogicChessPosition[] RemovePosition(LogicChessPosition position, LogicChessPosition[] positions)
    {
        int i = 0;

        // As a side effect, the removed square's collider is disabled so it cannot be clicked
        // again.
        if (position.GetComponent<Collider>())
        {
            position.GetComponent<Collider>().enabled = false;
        }

        LogicChessPosition[] outPositions = new LogicChessPosition[0];

        // Builds a new array without any occurrence of the square; the input array is left as it
        // was.
        for (i = 0; i < positions.Length; i ++)
        {
            if (positions[i] != position)
            {
                outPositions = outPositions.Concat(new LogicChessPosition[] { positions[i] }).ToArray();
            }
        }

        return outPositions;
    }

    public virtual void UpdateQuizStepsClick(LogicChessPiece piece, LogicChessPosition position)
    {
        if (quizType == LogicChessQuizTpye.Steps)
        {
            // Only clicks on empty squares count, and only while squares remain.
            if (!piece && position)
            {
                if (quizStepsPositions.Length > 0)
                {
                    if (IsPositionInArray(position, quizStepsPositions))
                    {
                        // A correct square is tinted, removed and counted.
                        position.SetColor(positionManager.positionStepColor);
                        quizStepsPositions = RemovePosition(position, quizStepsPositions);
                        quizStepsCorrect++;
                    }
                    else if (position.GetComponent<Collider>())
                    {
                        // A wrong square loses its collider before it is counted, so each wrong
                        // square is counted at most once.
                        position.GetComponent<Collider>().enabled = false;
                        positionManager.AlertWrongStep(position);
                        quizStepsWrong++;
                    }

                    // The quiz ends the moment the last expected square is marked.
                    if (quizStepsPositions.Length == 0)
                    {
                        EndQuizSteps();
                    }
                }
            }

            // Cleared for every click in a Steps quiz, so pieces are never selected or moved
            // there.
            gotAction = false;
        }
    }

    public virtual void DoStep(LogicChessPiece piece, LogicChessPosition position)
    {
        // The origin square is recorded before the move; StepBack restores it later.
        stepPositions = stepPositions.Concat(new LogicChessPosition[] { piece.position }).ToArray();
        piece.SetPosition(position);

        // In step quizzes the window label shows the history length, for example 3 after the third
        // move. Landing on a target square ends the quiz.
        if (IsStepQuiz())
        {
            if (logicChessWindow)
            {
                logicChessWindow.stepCountString = "" + stepPositions.Length;
                logicChessWindow.UpdateLabels();
            }

            if (IsPositionInArray(position, targetPositions))
            {
                EndStepQuiz();
            }
        }
    }

    public virtual bool IsStepQuiz()
    {
        // True only in Quiz mode for the three knight quiz types.
        return (gameType == LogicChessGameType.Quiz &&
                (quizType == LogicChessQuizTpye.KnightToOppositeCorner || 
                 quizType == LogicChessQuizTpye.KnightWalk || 
                 quizType == LogicChessQuizTpye.KnightToNextCorner));
    }

    public virtual void EndStepQuiz()
    {
        if (logicChessWindow)
        {
            // Scores are passed as the minimum, the steps over the minimum, and the total twice.
            // For example, a minimum of 4 with 4 steps passes 4, 0, 4, 4.
            logicChessWindow.SetScores(minimumStepCount, stepPositions.Length - minimumStepCount, stepPositions.Length, stepPositions.Length, true);
            logicChessWindow.SetButtonState(QuizButtonState.Evaluate);
            logicChessWindow.Show();
        }
    }

    public virtual void EndQuizSteps()
    {
        if (logicChessWindow)
        {
            logicChessWindow.SetButtonState(QuizButtonState.Evaluate);
            // Passes correct, wrong and the total twice. For example, 4 correct and 1 wrong out of
            // 5 passes 4, 1, 5, 5.
            logicChessWindow.SetScores(quizStepsCorrect, quizStepsWrong, quizStepsCount, quizStepsCount, true);
            logicChessWindow.Show();
        }
    }

    public virtual void UpdateBoard()
    {
        positionManager.UpdateBoard();
    }

    public virtual void UpdatePiecePositions(LogicChessPiece selectedPiece)
    {
        int i = 0;

        // Free play with ignoreRules makes every empty square a step and every square with an
        // enemy piece a hit.
        if (gameType == LogicChessGameType.FreePlay && ignoreRules)
        {
            selectedPiece.stepPositions = new LogicChessPosition[0];
            selectedPiece.hitPositions = new LogicChessPosition[0];

            for (i = 0; i < positionManager.positions.Length; i++)
            {
                if (!positionManager.positions[i].piece)
                {
                    selectedPiece.stepPositions = selectedPiece.stepPositions.Concat(new LogicChessPosition[] { positionManager.positions[i] }).ToArray();
                }

                if (positionManager.positions[i].piece && positionManager.positions[i].piece.color != selectedPiece.color)
                {
                    selectedPiece.hitPositions = selectedPiece.hitPositions.Concat(new LogicChessPosition[] { positionManager.positions[i] }).ToArray();
                }
            }
        }

        // A Quiz with quizType None lets a piece move only onto empty target squares meant for its
        // color and type, and gives it no hits. For example, two empty white-rook targets give a
        // white rook exactly those two steps.
        if (gameType == LogicChessGameType.Quiz && quizType == LogicChessQuizTpye.None)
        {
            selectedPiece.stepPositions = new LogicChessPosition[0];
            selectedPiece.hitPositions = new LogicChessPosition[0];

            if (targetLayout)
            {
                for (i = 0; i < targetLayout.piecePositions.Length; i ++)
                {
                    if (targetLayout.piecePositions[i].piece.color == selectedPiece.color &&
                        targetLayout.piecePositions[i].piece.type == selectedPiece.type &&
                        !targetLayout.piecePositions[i].position.piece)
                    {
                        selectedPiece.stepPositions = selectedPiece.stepPositions.Concat(new LogicChessPosition[] { targetLayout.piecePositions[i].position }).ToArray();
                    }
                }
            }
        }
    }

    public virtual LogicChessPosition GetPositionByVector3(Vector3 homePosition)
    {
        foreach (LogicChessPosition position in positionManager.positions)
        {
            // Uses Unity's Vector3 equality, which allows tiny differences. It returns null when
            // no square matches.
            if (position.transform.position == homePosition)
            {
                return position;
            }
        }

        return null;
    }

    public virtual bool SelectionCorrect(LogicChessPiece piece, LogicChessPieceColor currentPlayerColor)
    {
        // A piece is accepted if it belongs to the given color, if ignoreRules is on, or in a Quiz
        // with quizType None. Null is always rejected.
        if (piece)
        {
            if (piece.color == currentPlayerColor)
            {
                return true;
            }
            else if (ignoreRules)
            {
                return true;
            }
            else if (gameType == LogicChessGameType.Quiz && quizType == LogicChessQuizTpye.None)
            {
                return true;
            }
        }

        return false;
    }

    public virtual void UpdateHistory()
    {
        // Needs currentLayout to be set, because it is used directly.
        currentLayout.UpdateHistory();
    }

    public virtual void SetPieceSelection(LogicChessPiece piece, bool selected)
    {
        bool moveTarget = true;

        // Steps quizzes never select a piece. Step quizzes always keep it selected. Both pass
        // moveTarget as false.
        if (gameType == LogicChessGameType.Quiz)
        {
            if (quizType == LogicChessQuizTpye.Steps)
            {
                selected = false;
                moveTarget = false;
            }

            if (IsStepQuiz())
            {
                selected = true;
                moveTarget = false;
            }
        }

        pieceManager.selectColor = selectColor;
        pieceManager.SetPieceSelected(piece, selected, highLight, moveTarget);
    }

    /// <summary>
    /// The turn change is suppressed for Quiz and under ignoreRules, so it happens in FreePlay
    /// with rules enforced and for any other game type.
    /// </summary>
    public virtual void SwitchPlayerColor()
    {
        bool doSwitch = true;

        if (ignoreRules)
        {
            doSwitch = false;
        }

        if (gameType == LogicChessGameType.Quiz)
        {
            doSwitch = false;
        }

        if (gameType == LogicChessGameType.FreePlay)
        {
            // FreePlay overrides the earlier decisions, so the result there depends only on
            // ignoreRules.
            doSwitch = !ignoreRules;
        }

        SwitchPlayerColor(doSwitch);
    }

    public virtual void SwitchPlayerColor(bool doSwitch)
    {
        // The camera for the side to move is switched by name when one is assigned, then the turn
        // flips between white and black.
        if (doSwitch) {
            if (currentPlayerColor == LogicChessPieceColor.White)
            {
                if (cameraBlack)
                {
                    cameraLinkManager.SwitchCamera(cameraBlack.name);
                }

                SetPlayerColor(LogicChessPieceColor.Black);
            }
            else
            {
                if (cameraWhite)
                {
                    cameraLinkManager.SwitchCamera(cameraWhite.name);
                }

                SetPlayerColor(LogicChessPieceColor.White);
            }
        }
    }

    public virtual void SetPlayerColor(LogicChessPieceColor color)
    {
        currentPlayerColor = color;
        // Kept in step with currentPlayerColor because CheckKingDangerPosition reads the position
        // manager's color.
        positionManager.currentColor = color;
    }

    public virtual void SetCollidersEnable(bool _enabled)
    {
        // Does nothing without a position manager. Squares without a collider are skipped.
        if (positionManager)
        {
            foreach(LogicChessPosition position in positionManager.positions)
            {
                if (position.GetComponent<Collider>())
                {
                    position.GetComponent<Collider>().enabled = _enabled;
                }
            }
        }
    }

    public virtual bool IsPositionInArray(LogicChessPosition position, LogicChessPosition[] array)
    {
        // Uses Unity object equality. A null square matches any null entry in the array.
        foreach (LogicChessPosition arrayItem in array)
        {
            if (arrayItem == position)
            {
                return true;
            }
        }

        return false;
    }

    public override void DoGetCurrentQuestion()
    {
        int i = 0;

        // Every request starts with the answer rating pending.
        answerRating = QuizRating.Pending;

        if (allNodes != null && gameType == LogicChessGameType.Quiz)
        {
            if (IsStepQuiz() && logicChessWindow)
            {
                string questionTitle = null;
                string stepCountLabel = null;
                string stepCount = null;
                string minStepCountLabel = null;
                string minStepCount = null;
                string buttonRestartString = null;
                string buttonBackString = null;
                string buttonSolutionString = null;

                // Labels are read from fixed attribute names on the root node and its first two
                // children, which must exist.
                questionTitle = allNodes.attributes["cim"];
                stepCountLabel = allNodes.children[0].attributes["lepes1"];
                minStepCountLabel = allNodes.children[0].attributes["lepes2"];
                buttonRestartString = allNodes.children[1].attributes["gomb1"];
                buttonBackString = allNodes.children[1].attributes["gomb2"];
                buttonSolutionString = allNodes.children[1].attributes["gomb3"];

                // Every label is converted for right-to-left display when the data says so.
                if (kService.data.IsRightToLeft())
                {
                    questionTitle = kConverter.TextToRTL(questionTitle);
                    stepCountLabel = kConverter.TextToRTL(stepCountLabel);
                    minStepCountLabel = kConverter.TextToRTL(minStepCountLabel);
                    buttonRestartString = kConverter.TextToRTL(buttonRestartString);
                    buttonBackString = kConverter.TextToRTL(buttonBackString);
                    buttonSolutionString = kConverter.TextToRTL(buttonSolutionString);
                }

                // The window shows the current history length and the minimum.
                stepCount = "" + stepPositions.Length;
                minStepCount = "" + minimumStepCount;

                logicChessWindow.SetWindowTitle(questionTitle);
                logicChessWindow.stepCountLabelString = stepCountLabel;
                logicChessWindow.stepCountString = stepCount;
                logicChessWindow.minStepCountLabelString = minStepCountLabel;
                logicChessWindow.minStepCountString = minStepCount;
                logicChessWindow.buttonRestartString = buttonRestartString;
                logicChessWindow.buttonBackString = buttonBackString;
                logicChessWindow.buttonSolutionString = buttonSolutionString;

                logicChessWindow.UpdateLabels();
            }
            else if (quizType != LogicChessQuizTpye.None)
            {
                currentNode = null;

                // Test mode: questions in order
                if (logicControl.testMode)
                {
                    // Test mode takes the children in order, indexed by how many have already been
                    // given. When all have been given, currentNode stays null.
                    if (allNodes.children.Length > hasGivenIds.Length )
                    {
                        currentNode = allNodes.children[hasGivenIds.Length];
                        SetObjectIdToGiven("" + hasGivenIds.Length);
                    }
                }
                // Randomized question node selection
                else
                {
                    string currentNodeId = "";
                    int counter = 0;
                    int counterMax = allNodes.children.Length;

                    // Draws a random child until one not yet given turns up. The break fires once
                    // counter exceeds counterMax, after counterMax plus two draws. For example,
                    // with 3 children that is at most 5 draws. If every child was given, the last
                    // draw is reused.
                    do
                    {
                        i = Random.Range(0, allNodes.children.Length);
                        currentNodeId = "" + i;

                        if (counter > counterMax)
                        {
                            break;
                        }

                        counter++;
                    }
                    while (HasObjectIdGiven(currentNodeId));

                    SetObjectIdToGiven(currentNodeId);

                    if (allNodes.children.Length > i)
                    {
                        currentNode = allNodes.children[i];
                    }
                }

                if (currentNode == null)
                {
                    Debug.LogWarning("(" + GetType() + ") No question node");
                }

                // StartCoroutine runs DoShowQuestion up to its first yield immediately. When a
                // node was found, it finishes here, so any layout the node names is already
                // current before SetupPieces and GetQuizStepsPositions.
                StartCoroutine(DoShowQuestion());

                if (currentLayout)
                {
                    currentLayout.SetupPieces(true);
                    GetQuizStepsPositions();
                }
            }
        }
    }

    public virtual System.Collections.IEnumerator DoShowQuestion()
    {
        int i = 0;
        string feedbackName = "";
        string layoutName = "";

        // Polls every half second until a node is assigned.
        while (currentNode == null)
        {
            yield return new WaitForSeconds(.5f);
            Debug.Log("!currentNode");
        }

        if (logicChessWindow && gotNodes && currentNode != null)
        {
            string questionString = "";
            // The question text is a newline, the root's task text, the node's task text, and
            // another newline. Either text may be absent.
            questionString += "\n";

            if (allNodes.HasAttribute("feladat"))
            {
                questionString += allNodes.attributes["feladat"];
            }

            if (currentNode.HasAttribute("feladat"))
            {
                questionString += currentNode.attributes["feladat"];
            }

            questionString += "\n";

            logicChessWindow.SetQuestion(questionString);
            logicChessWindow.ClearAnswers();

            // The node may name a scene layout; the first layout with that name becomes current.
            if (currentNode.HasAttribute("nolang_layout"))
            {
                layoutName = currentNode.attributes["nolang_layout"];
                LogicChessTableLayout[] layouts = FindObjectsOfType<LogicChessTableLayout>();

                for (i = 0; i < layouts.Length; i ++)
                {
                    if (layouts[i].name == layoutName)
                    {
                        currentLayout = layouts[i];
                        break;
                    }
                }
            }

            // Shown only when the window is disabled or fading out, so a visible window is not
            // restarted.
            if (!logicChessWindow.enabled || logicChessWindow.GetFadingState() == GUIFadingState.FadingOut)
            {
                logicChessWindow.Show();
            }

            if (currentNode.HasAttribute("nolang_feedback"))
            {
                feedbackName = currentNode.attributes["nolang_feedback"];
            }
        }

        // Runs whether or not a node was found. Without a feedback name it falls back to the
        // default preparation.
        if (feedback)
        {
            if (kUtils.StringEmpty(feedbackName))
            {
                feedback.PrepareFeedback();
            }
            else
            {
                feedback.PrepareFeedback(feedbackName);
            }
        }
    }

    public override void DoStartCurrentQuestion()
    {
        base.DoStartCurrentQuestion();
    }

    public override void ResetLogic()
    {
        base.ResetLogic();
    }

    public override void ResetData()
    {
        base.ResetData();
    }

    public override void ResetWindows()
    {
        base.ResetWindows();
    }
    #endregion
}
