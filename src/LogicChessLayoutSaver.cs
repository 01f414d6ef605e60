/*
 * Keeps an undo/redo history of board layouts as FEN-style strings and moves through it on
 * request. Other scripts set saveLayout, loadPreviousLayout or loadNextLayout, and the next Update
 * handles each flag once, in that order. A save drops any entries past the current index before
 * appending. Loading rebuilds the board from the stored code, resets game state, then restores the
 * en passant square and the player to move. After a save, any pending checkmate request is passed
 * on to LogicChess.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class LogicChessLayoutSaver : MonoBehaviour {

	#region public fields

	[HideInInspector]
	public string additionalProperties;

	public LogicChess logicChess;
	public LogicChessTableLayout logicChessTableLayout;

	public bool saveLayout;
	public bool loadPreviousLayout;
	public bool loadNextLayout;

	#endregion

	private LogicChessPieceManager pieceManager;
	private LogicChessPositionManager positionManager;
	private LogicChessDinamicPieceLoader dinamicPieceLoader;

	/// <summary>
	/// Each entry is "&lt;board code&gt; &lt;w|b&gt; KQkq &lt;square or -&gt;"; the castling field
	/// is always written as KQkq and never read back.
	/// </summary>
	public string[] layouts = new string[0];
	/// <summary>
	/// All three at -1 means an empty history; previousLayoutIndex and nextLayoutIndex both follow
	/// the entry being shown, and lastIndexOfLayoutList marks the newest one.
	/// </summary>
	int previousLayoutIndex = -1;
	int nextLayoutIndex = -1;
	int lastIndexOfLayoutList = -1;

	private bool examineChechMate = false;

	#region Accessor Methods

	public virtual void SetExamineChechMate(bool newValue) { examineChechMate = newValue; }

	#endregion

	#region Predefined Methods

	public virtual void Awake()
	{
		if (!pieceManager)	pieceManager = GameObject.FindObjectOfType<LogicChessPieceManager>();
		if (!positionManager)	positionManager = GameObject.FindObjectOfType<LogicChessPositionManager>();
		if (!dinamicPieceLoader)	dinamicPieceLoader = GameObject.FindObjectOfType<LogicChessDinamicPieceLoader>();
		DeleteLayouts();
	}

	public virtual void SetLoadPreviousLayout() {
		loadPreviousLayout = true;
	}

	public virtual void SetLoadNextLayout() {
		loadNextLayout = true;
	}

	public virtual void DeleteLayouts() {
		layouts = new string[0];
		previousLayoutIndex = -1;
		nextLayoutIndex = -1;
		lastIndexOfLayoutList = -1;
	}

	public virtual void Update()
	{
		if (saveLayout)
		{
			saveLayout = false;
			// Trace: the first save, with index -1, keeps nothing and appends entry 0, so all
			// three indexes become 0; a second save makes them 1. After one step back (showing 0),
			// a save cuts entry 1 and writes the new layout as entry 1.
			SaveLayout(previousLayoutIndex);
			lastIndexOfLayoutList = previousLayoutIndex + 1;
			nextLayoutIndex = previousLayoutIndex = lastIndexOfLayoutList;
			if (examineChechMate)
			{
				examineChechMate = false;
				logicChess.SetExamineChechMate(true);
			}
		}
		if (loadPreviousLayout)
		{
			loadPreviousLayout = false;
			// Stepping back stops at entry 0, and stepping forward stops at the newest entry.
			if (previousLayoutIndex > 0) {
				LoadLayout(--previousLayoutIndex);
				nextLayoutIndex = previousLayoutIndex;
			}
		}
		if (loadNextLayout)
		{
			loadNextLayout = false;
			if (nextLayoutIndex < lastIndexOfLayoutList) {
				LoadLayout(++nextLayoutIndex);
				previousLayoutIndex = nextLayoutIndex;
			}
		}
	}

	public virtual void SaveLayout(int index)
	{
		string layoutCode = logicChessTableLayout.GetFENCodeDinamically(index);
		// Null when no position is flagged, which is then written as "-".
		string enPassant = CheckEnPassant();
		RearrangeLayouts(index);
		if (logicChess.currentPlayerColor.Equals(LogicChessPieceColor.White)) { // white is the current player
			if (!string.IsNullOrEmpty(enPassant)) {
				layouts = layouts.Concat(new string[] { layoutCode + " w KQkq " + enPassant } ).ToArray();
			} else {
				layouts = layouts.Concat(new string[] { layoutCode + " w KQkq -" } ).ToArray();
			}
		} else { // black is the current player
			if (!string.IsNullOrEmpty(enPassant)) {
				layouts = layouts.Concat(new string[] { layoutCode + " b KQkq " + enPassant } ).ToArray();
			} else {
				layouts = layouts.Concat(new string[] { layoutCode + " b KQkq -" } ).ToArray();
			}
		}
	}

	public virtual string CheckEnPassant()
	{
		for(int i = 0; i < positionManager.positions.Length; i++)
		{
			if (positionManager.positions[i].GetEnPassant()) {
				return positionManager.positions[i].name;
			}
		}
		return null;
	}

	public virtual void RearrangeLayouts(int index)
	{
		int i = 0;
		string[] rmvLayouts = new string[0];
		// Keeps entries 0 through index and discards the rest; an index of -1 keeps none.
		for (i = 0; i <= index; i++) {
			rmvLayouts = rmvLayouts.Concat(new string[] {layouts[i]} ).ToArray();
		}
		layouts = new string[0];
		for (i = 0; i < rmvLayouts.Length; i++) {
			layouts = layouts.Concat(new string[] {rmvLayouts[i]} ).ToArray();
		}		
	}

	public virtual void LoadLayout(int index)
	{
		// Splits on single spaces: [0] is the board code, [1] the player, [3] the en passant
		// square; [2] is skipped.
		string[] layoutParams = layouts[index].Split(" "[0]);
		string layoutCode = layoutParams[0];
		string currentPlayer = layoutParams[1];
		string enPassantInLayout = layoutParams[3];
		logicChessTableLayout.UseFENCodeDinamically(layoutCode, index);
		// The board is rebuilt from the code first, then the game state is reset, and only after
		// that are the en passant square and the player applied.
		ResetGameState();
		RestoreEnPassant(enPassantInLayout);
		RestoreColor(currentPlayer);
	}

	public virtual void ResetGameState()
	{
		logicChess.stepPositions = new LogicChessPosition[0];
		logicChess.ResetMove();
		logicChess.SetCollidersEnable(false);
		positionManager.ResetPositions();
		logicChess.PrepareBoard(false);
	}

	public virtual void RestoreEnPassant(string enPassantInLayout)
	{
		// "-", or a name matching no position, sets no en passant flag.
		if (enPassantInLayout != "-") {
			for (int i = 0; i < positionManager.positions.Length; i++) {
				if (positionManager.positions[i].name == enPassantInLayout) {
					positionManager.positions[i].SetEnPassant(true);
					return;
				}
			}
		}
	}

	public virtual void RestoreColor(string color)
	{
		// Any value other than "w" selects black.
		if (color == "w") {
			logicChess.SetPlayerColor(LogicChessPieceColor.White);
		} else {
			logicChess.SetPlayerColor(LogicChessPieceColor.Black);
		}
	}

	#endregion
	
}
