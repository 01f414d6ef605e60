/*
 * Replaces a pawn with a chosen piece type. While a trade is pending, it shows a GUI and waits for
 * one of four flags or a DoTradeTo call. It then clones the first managed piece with the current
 * player's colour and the chosen type, writes the clone into the table layout at the target
 * square, knocks out the pawn and steps the clone there. After that it passes the turn and asks
 * the layout saver to save and to examine mate. Clones carry a running number in their names, so
 * later calls can find, hide, drop or destroy them.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class LogicChessDinamicPieceLoader : MonoBehaviour
{
	#region public fields

	[HideInInspector]
	public string additionalProperties;

	public LogicChess logicChess;
	public LogicChessTableLayout layout_basic;
	public EventGUI eventGUI;

	/// <summary>
	/// These four flags are read only while a trade is pending; Update clears each one as it uses
	/// it, together with tradeInProgress.
	/// </summary>
	public bool tradeToQueen;
	public bool tradeToBishop;
	public bool tradeToKnight;
	public bool tradeToRook;

	#endregion

	#region private fields

	private bool tradeInProgress;
	/// <summary>
	/// Square whose pawn is replaced; it must be set through SetTargetPosition before a trade runs,
	/// because both the layout edit and the step read it.
	/// </summary>
	private LogicChessPosition targetPosition;
	/// <summary>
	/// Running number used in clone names; it is raised before each name is built, so the first
	/// clone ends in "_clone1", and DisableClonePieces tries suffixes 1 up to this value.
	/// </summary>
	private int cloneCounter;
	private LogicChessPieceManager pieceManager;
	private LogicChessLayoutSaver logicChessLayoutSaver;
	private LogicChessPiece cloneLogicChessPiece;

	#endregion

	#region Accessor Methods

	public virtual bool GetTradeInProgress() { return tradeInProgress; }
	public virtual void SetTradeInProgress(bool newValue) { tradeInProgress = newValue; }

	/// <summary>
	/// Reports only whether a target has been set, not the target itself.
	/// </summary>
	public virtual bool GetTargetPosition() {
		return (targetPosition != null);
	}
	public virtual void SetTargetPosition(LogicChessPosition newValue) { targetPosition = newValue; }

	#endregion

	#region Predefined Methods

	/// <summary>
	/// Same work as the matching Update branch but leaves the GUI shown; setting saveLayout makes
	/// the layout saver store the new board on its next Update.
	/// </summary>
	public virtual void DoTradeToQueen()
	{
		tradeInProgress = false;
		DoTrade(FindSelectedPiece(logicChess.currentPlayerColor, LogicChessPieceType.Queen));
		logicChessLayoutSaver.saveLayout = true;
	}
	public virtual void DoTradeToBishop()
	{
		tradeInProgress = false;
		DoTrade(FindSelectedPiece(logicChess.currentPlayerColor, LogicChessPieceType.Bishop));
		logicChessLayoutSaver.saveLayout = true;
	}
	public virtual void DoTradeToKnight()
	{
		tradeInProgress = false;
		DoTrade(FindSelectedPiece(logicChess.currentPlayerColor, LogicChessPieceType.Knight));
		logicChessLayoutSaver.saveLayout = true;
	}
	public virtual void DoTradeToRook()
	{
		tradeInProgress = false;
		DoTrade(FindSelectedPiece(logicChess.currentPlayerColor, LogicChessPieceType.Rook));
		logicChessLayoutSaver.saveLayout = true;
	}

	public virtual void Awake() {
		if (!pieceManager)	pieceManager = GameObject.FindObjectOfType<LogicChessPieceManager>();
		if (!logicChessLayoutSaver)	logicChessLayoutSaver = GameObject.FindObjectOfType<LogicChessLayoutSaver>();
	}

	public virtual void Update()
	{
		if (tradeInProgress)
		{
			// GetVisible keeps Show from being called again on every frame of a pending trade.
			if (!eventGUI.GetVisible())
			{
				eventGUI.Show();
			}
			if (tradeToQueen)
			{
				tradeToQueen = false; tradeInProgress = false;
				DoTrade(FindSelectedPiece(logicChess.currentPlayerColor, LogicChessPieceType.Queen));
				logicChessLayoutSaver.saveLayout = true;
				eventGUI.Hide();
			}
			if (tradeToBishop)
			{
				tradeToBishop = false; tradeInProgress = false;
				DoTrade(FindSelectedPiece(logicChess.currentPlayerColor, LogicChessPieceType.Bishop));
				logicChessLayoutSaver.saveLayout = true;
				eventGUI.Hide();
			}
			if (tradeToKnight)
			{
				tradeToKnight = false; tradeInProgress = false;
				DoTrade(FindSelectedPiece(logicChess.currentPlayerColor, LogicChessPieceType.Knight));
				logicChessLayoutSaver.saveLayout = true;
				eventGUI.Hide();
			}
			if (tradeToRook)
			{
				tradeToRook = false; tradeInProgress = false;
				DoTrade(FindSelectedPiece(logicChess.currentPlayerColor, LogicChessPieceType.Rook));
				logicChessLayoutSaver.saveLayout = true;
				eventGUI.Hide();
			}
		}
	}

	/// <summary>
	/// Returns the first managed piece that matches both colour and type, used only as the template
	/// to copy; returns null when none matches.
	/// </summary>
	public virtual LogicChessPiece FindSelectedPiece(LogicChessPieceColor color, LogicChessPieceType type)
	{
		for(int i = 0; i < pieceManager.pieces.Length; i++)
		{
			if (pieceManager.pieces[i].color.Equals(color) && pieceManager.pieces[i].type.Equals(type)) {
				return pieceManager.pieces[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The turn is switched here, before the saver's next Update stores the board, so the saved
	/// layout names the other player to move; the saver forwards the checkmate request to
	/// LogicChess only after saving.
	/// </summary>
	public virtual void DoTrade(LogicChessPiece selectedPiece)
	{
		TradeInPawn(selectedPiece);
		logicChess.SwitchPlayerColor();
		logicChess.UpdateBoard();
		logicChessLayoutSaver.SetExamineChechMate(true);
	}

	/// <summary>
	/// The clone is created first because ChangeLayoutEntry and ChangePawnToSelectedPiece both read
	/// cloneLogicChessPiece.
	/// </summary>
	public virtual void TradeInPawn(LogicChessPiece selectedPiece) {
		cloneLogicChessPiece = CreatePieceClone(selectedPiece);
		ChangeLayoutEntry();
		ChangePawnToSelectedPiece();
	}

	public virtual LogicChessPiece CreatePieceClone(LogicChessPiece selectedPiece)
	{
		// The colour picks one of two parent objects; each new clone is appended to pieceCopies,
		// so its last element is the one just made.
		if (selectedPiece.color.Equals(LogicChessPieceColor.White)) {
			pieceCopies = pieceCopies.Concat(new GameObject[] {CreateCloneGameObject(selectedPiece.gameObject, "feher_clone")} ).ToArray();
		} else {
			pieceCopies = pieceCopies.Concat(new GameObject[] {CreateCloneGameObject(selectedPiece.gameObject, "fekete_clone")} ).ToArray();
		}

		return pieceCopies[pieceCopies.Length - 1].GetComponent<LogicChessPiece>();
	}
	public virtual GameObject CreateCloneGameObject(GameObject pieceGameObject, string parentName)
	{
		// For example, copying a piece named Q as the third clone gives Q_clone3; the parent is
		// looked up by a scene path that includes this object's own name.
		cloneCounter++;
		var clone = Instantiate(pieceGameObject);
		clone.name = pieceGameObject.name + "_clone" + cloneCounter;
		GameObject parent = GameObject.Find("jelenet/pieces/" + gameObject.name + "/" + parentName);
		clone.transform.SetParent(parent.transform, false);

		return clone;
	}

	public virtual void ChangeLayoutEntry()
	{
		// Only the first layout entry at the target square is updated; if no entry matches, the
		// layout stays unchanged.
		for(int i = 0; i < layout_basic.piecePositions.Length; i++)
		{
			if (layout_basic.piecePositions[i].position == targetPosition) {
				layout_basic.piecePositions[i].piece = cloneLogicChessPiece;
				return;
			}
		}
	}
	public virtual void ChangePawnToSelectedPiece()
	{
		// Marks the pawn hit, moves the clone onto the square, clears selection on both, then adds
		// the clone to the manager so later lookups and resets see it.
		targetPosition.piece.SetHit(true);
		logicChess.DoStep(cloneLogicChessPiece, targetPosition);
		pieceManager.SetPieceSelected(targetPosition.piece, false, logicChess.highLight);
		pieceManager.SetPieceSelected(cloneLogicChessPiece, false, logicChess.highLight);

		pieceManager.pieces = pieceManager.pieces.Concat(new LogicChessPiece[] {cloneLogicChessPiece} ).ToArray();
	}

	/// <summary>
	/// Removes every piece whose name contains "_clone" from the manager's array; when no other
	/// piece is left, the array is kept as it is, with the cleared entries null.
	/// </summary>
	public virtual void ResetPieceManagerPiecesList() {
		int index = 0;
		LogicChessPiece[] newPiecesList = new LogicChessPiece[0];

		for (index = 0; index < pieceManager.pieces.Length; index++) {
			if (pieceManager.pieces[index].name.Contains("_clone")) {
				pieceManager.pieces[index] = null;
			}
		}

		for (index = 0; index < pieceManager.pieces.Length; index++) {
			if (pieceManager.pieces[index] != null) {
				newPiecesList = newPiecesList.Concat(new LogicChessPiece[] {pieceManager.pieces[index]} ).ToArray();
			}
		}

		if (newPiecesList.Length != 0) {
			pieceManager.pieces = newPiecesList;
		}
	}

	/// <summary>
	/// Destroys all clone objects and resets the counter, so clone naming starts again at
	/// "_clone1".
	/// </summary>
	public virtual void DeleteClonePieces() {
		for (int i = 0; i < pieceCopies.Length; i++) {
			Destroy(pieceCopies[i]);
		}
		pieceCopies = new GameObject[0];
		cloneCounter = 0;
	}

	/// <summary>
	/// For a square holding a clone, hides that clone when its source piece, or another clone with
	/// the same base name, is hit. For a square holding an original, hides a hit clone of it. Each
	/// suffix from 1 to cloneCounter is tried, and break ends only the inner scan.
	/// </summary>
	public virtual void DisableClonePieces(LogicChessPosition position)
	{
		string[] names = null;
		for(int j = 1; j <= cloneCounter; j++) {
			names = new string[2];
			names[0] = SplitPieceNames(position.piece.name);
			for (int i = 0; i < pieceManager.pieces.Length; i++) {
				if (position.piece.name.Contains("_clone")) {
					names[1] = null;
					if (pieceManager.pieces[i].name.Contains("_clone")) {
						names[1] = SplitPieceNames(pieceManager.pieces[i].name);
					}

					if ( position.piece.name == (pieceManager.pieces[i].name + "_clone" + j) 
						&& pieceManager.pieces[i].state.hit) {
						position.piece.gameObject.SetActive(false);
						break;
					} else if ( (names[0] == names[1]) 
						&& pieceManager.pieces[i].state.hit) {
						position.piece.gameObject.SetActive(false);
						break;
					}
				} else if (pieceManager.pieces[i].name == (position.piece.name + "_clone" + j) 
					&& pieceManager.pieces[i].state.hit) {
						pieceManager.pieces[i].gameObject.SetActive(false);
						break;
					
				}
			}
		}
	}

	/// <summary>
	/// Returns the text before the first "_clone": Q_clone3 gives Q, and a name without "_clone"
	/// comes back whole.
	/// </summary>
	public virtual string SplitPieceNames(string name) {
		string[] nameSections = name.Replace("_clone", "$").Split("$"[0]);
		return nameSections[0];
	}

	#endregion

	/// <summary>
	/// All clone objects made so far, in creation order; emptied by DeleteClonePieces.
	/// </summary>
	private GameObject[] pieceCopies = new GameObject[0];

}
