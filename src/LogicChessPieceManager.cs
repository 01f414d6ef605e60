/*
 * Keeps the list of chess pieces and runs batch operations over all of them or over one color.
 * These cover storing and restoring their positions, gathering move squares, placing pieces onto
 * squares, selection and en passant marking. UpdatePositions merges each side's hit and step
 * squares into four duplicate-free arrays. It then marks every piece's danger squares by checking
 * its own squares against the other side's arrays. The manager relies on a
 * LogicChessPositionManager found in Awake for membership tests, the square list and the side to
 * move. Because the component also runs in edit mode, inspector checkboxes act as one-shot buttons
 * handled in Update.
 */
using UnityEngine;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System;
[Serializable, ExecuteInEditMode]
public class LogicChessPieceManager : MonoBehaviour {

	[HideInInspector] public string additionalProperties;

	public float pieceSize = 1;
	public Color selectColor = Color.green;
	public Color knockOutColor = Color.red;
	public Color baseColor = Color.blue;
	public Color positionColor = Color.gray;

	public bool updatePositions;
	public bool setHomePosition;
	public bool setBasePosition;
	public bool setKnockOutPosition;
	bool getHomePosition;
	bool getStandardPositions;
	/// <summary>
	/// Every batch loop dereferences entries without a null check, so each slot must hold a piece.
	/// </summary>
	public LogicChessPiece[] pieces = new LogicChessPiece[0];
	LogicChessPiece selectedPiece;
	/// <summary>
	/// Found in Awake when not assigned; DoUpdatePositions, DoResetPieces and SetPieceSelected
	/// dereference it, so a scene without a LogicChessPositionManager makes them throw a
	/// NullReferenceException.
	/// </summary>
	LogicChessPositionManager positionManager;

	/// <summary>
	/// Multipliers that GetSelectColor applies to selectColor's RGB for each side; alpha is left
	/// unchanged.
	/// </summary>
	public float blackTint = 0.4f;
	public float whiteTint = 1;

	/// <summary>
	/// Per-side unions of squares rebuilt by UpdatePositions: hit arrays hold every piece's hit
	/// squares, while step arrays hold only non-pawn step squares.
	/// </summary>
	public LogicChessPosition[] whiteHitPositions = new LogicChessPosition[0];
	public LogicChessPosition[] blackHitPositions = new LogicChessPosition[0];
	public LogicChessPosition[] whiteStepPositions = new LogicChessPosition[0];
	public LogicChessPosition[] blackStepPositions = new LogicChessPosition[0];

	public virtual void Awake () {
		if (!positionManager) {
			positionManager = FindObjectOfType<LogicChessPositionManager>();
		}
	}

	/// <summary>
	/// Each flag set in the inspector runs its batch once and is then cleared, so it behaves like a
	/// button. Within one frame, stored positions are written before they are read back, and the
	/// aggregate arrays are rebuilt last.
	/// </summary>
	public virtual void Update () {
		if (setHomePosition) {
			SetHomePosition();
			setHomePosition = false;
		}
		if (setBasePosition) {
			SetBasePosition();
			setBasePosition = false;
		}
		if (setKnockOutPosition) {
			SetKnockOutPosition();
			setKnockOutPosition = false;
		}
		if (getStandardPositions) {
			GetStandardPositions();
			getStandardPositions = false;
		}
		if (getHomePosition) {
			GetHomePosition();
			getHomePosition = false;
		}
		if (updatePositions) {
			UpdatePositions();
			updatePositions = false;
		}
	}

	public virtual void SetHomePosition () {
		foreach (LogicChessPiece _piece in pieces) {
			_piece.SetHomePosition ();
		}
	}

	public virtual void SetBasePosition () {
		foreach (LogicChessPiece _piece in pieces) {
			_piece.SetBasePosition ();
		}
	}

	public virtual void SetKnockOutPosition () {
		foreach (LogicChessPiece _piece in pieces) {
			_piece.SetKnockOutPosition ();
		}
	}

	public virtual void GetStandardPositions () {
		foreach (LogicChessPiece _piece in pieces) {
			_piece.GetStandardPositions ();
		}
	}

	public virtual void GetHomePosition () {
		foreach (LogicChessPiece _piece in pieces) {
			_piece.GetHomePosition ();
		}
	}

	public virtual void GetStepPositions () {
		DoGetStepPositions(pieces);
	}

	public virtual void GetStepPositions (LogicChessPieceColor color) {
		LogicChessPiece[] __pieces = new LogicChessPiece[0];
		foreach (LogicChessPiece _piece in pieces) {
			if (_piece.color == color) {
				__pieces = __pieces.Concat(new[] { _piece }).ToArray();
			}
		}
		DoGetStepPositions(__pieces);
	}

	public virtual void DoGetStepPositions (LogicChessPiece[] _pieces) {
		foreach (LogicChessPiece _piece in _pieces) {
			_piece.GetStepPositions();
		}
	}

	/// <summary>
	/// All four arrays are emptied first, because DoUpdatePositions only appends and would
	/// otherwise keep squares from earlier calls.
	/// </summary>
	public virtual void UpdatePositions () {
		whiteHitPositions = new LogicChessPosition[0];
		whiteStepPositions = new LogicChessPosition[0];
		blackHitPositions = new LogicChessPosition[0];
		blackStepPositions = new LogicChessPosition[0];
		DoUpdatePositions(pieces);
	}

	/// <summary>
	/// Only this color's arrays are cleared and refilled. The other side's arrays keep whatever an
	/// earlier call left in them, and the danger pass still reads them.
	/// </summary>
	public virtual void UpdatePositions (LogicChessPieceColor color) {
		LogicChessPiece[] __pieces = new LogicChessPiece[0];

		if (color == LogicChessPieceColor.White) {
			whiteHitPositions = new LogicChessPosition[0];
			whiteStepPositions = new LogicChessPosition[0];
		}
		else {
			blackHitPositions = new LogicChessPosition[0];
			blackStepPositions = new LogicChessPosition[0];
		}
		foreach (LogicChessPiece _piece in pieces) {
			if (_piece.color == color) {
				__pieces = __pieces.Concat(new[] { _piece }).ToArray();
			}
		}
		DoUpdatePositions(__pieces);
	}

	/// <summary>
	/// The first pass appends each given piece's squares to its side's arrays, skipping any square
	/// already present per IsPositionInArray, so each array holds each square once.
	/// </summary>
	public virtual void DoUpdatePositions (LogicChessPiece[] _pieces) {
		LogicChessPosition p_tempPosition = null;
		foreach (LogicChessPiece _piece in _pieces) {
			if (_piece.color == LogicChessPieceColor.White) {
				for (int i = 0; i < _piece.hitPositions.Length; i++) {
					p_tempPosition = _piece.hitPositions[i];
					if (!positionManager.IsPositionInArray(p_tempPosition, whiteHitPositions)) {
						whiteHitPositions = whiteHitPositions.Concat(new[] { p_tempPosition }).ToArray();
					}
				}
				// Pawn step squares are left out of the step union, so a square reachable only by
				// a pawn step never counts in the other side's danger checks.
				if (_piece.type != LogicChessPieceType.Pawn) {
					for (int i = 0; i < _piece.stepPositions.Length; i++) {
						p_tempPosition = _piece.stepPositions[i];
						if (!positionManager.IsPositionInArray(p_tempPosition, whiteStepPositions)) {
							whiteStepPositions = whiteStepPositions.Concat(new[] { p_tempPosition }).ToArray();
						}
					}
				}
			}
			else {
				for (int i = 0; i < _piece.hitPositions.Length; i++) {
					p_tempPosition = _piece.hitPositions[i];
					if (!positionManager.IsPositionInArray(p_tempPosition, blackHitPositions)) {
						blackHitPositions = blackHitPositions.Concat(new[] { p_tempPosition }).ToArray();
					}
				}
				if (_piece.type != LogicChessPieceType.Pawn) {
					for (int i = 0; i < _piece.stepPositions.Length; i++) {
						p_tempPosition = _piece.stepPositions[i];
						if (!positionManager.IsPositionInArray(p_tempPosition, blackStepPositions)) {
							blackStepPositions = blackStepPositions.Concat(new[] { p_tempPosition }).ToArray();
						}
					}
				}
			}
		}

		// The second pass walks every piece, not just the ones passed in, and restarts each
		// dangerPositions from empty. A white piece gets a square added when one of its step
		// squares is in blackHitPositions or blackStepPositions, when a castling square is in
		// blackStepPositions, or when its own square is in either black array. Black pieces mirror
		// this against the white arrays. For example, a white step square present in both black
		// arrays is passed to AddDangerPositions twice.
		foreach (LogicChessPiece _piece in pieces) {
			_piece.dangerPositions = new LogicChessPosition[0];
			if (_piece.color == LogicChessPieceColor.White) {
				for (int i = 0; i < _piece.stepPositions.Length; i++) {
					p_tempPosition = _piece.stepPositions[i];
					if (positionManager.IsPositionInArray(p_tempPosition, blackHitPositions)) {
						_piece.AddDangerPositions(p_tempPosition);
					}
				}
				for (int i = 0; i < _piece.castlingPositions.Length; i++) {
					p_tempPosition = _piece.castlingPositions[i];
					if (positionManager.IsPositionInArray(p_tempPosition, blackStepPositions)) {
						_piece.AddDangerPositions(p_tempPosition);
					}
				}
				// The position check skips pieces that are off the board, whose position is null.
				if (_piece.position && positionManager.IsPositionInArray(_piece.position, blackHitPositions)) {
					_piece.AddDangerPositions(_piece.position);
				}
				for (int i = 0; i < _piece.stepPositions.Length; i++) {
					p_tempPosition = _piece.stepPositions[i];
					if (positionManager.IsPositionInArray(p_tempPosition, blackStepPositions)) {
						_piece.AddDangerPositions(p_tempPosition);
					}
				}
				if (_piece.position && positionManager.IsPositionInArray(_piece.position, blackStepPositions)) {
					_piece.AddDangerPositions(_piece.position);
				}
			}
			else {
				for (int i = 0; i < _piece.stepPositions.Length; i++) {
					p_tempPosition = _piece.stepPositions[i];
					if (positionManager.IsPositionInArray(p_tempPosition, whiteHitPositions)) {
						_piece.AddDangerPositions(p_tempPosition);
					}
				}
				for (int i = 0; i < _piece.castlingPositions.Length; i++) {
					p_tempPosition = _piece.castlingPositions[i];
					if (positionManager.IsPositionInArray(p_tempPosition, whiteStepPositions)) {
						_piece.AddDangerPositions(p_tempPosition);
					}
				}
				if (_piece.position && positionManager.IsPositionInArray(_piece.position, whiteHitPositions)) {
					_piece.AddDangerPositions(_piece.position);
				}
				for (int i = 0; i < _piece.stepPositions.Length; i++) {
					p_tempPosition = _piece.stepPositions[i];
					if (positionManager.IsPositionInArray(p_tempPosition, whiteStepPositions)) {
						_piece.AddDangerPositions(p_tempPosition);
					}
				}
				if (_piece.position && positionManager.IsPositionInArray(_piece.position, whiteStepPositions)) {
					_piece.AddDangerPositions(_piece.position);
				}
			}
		}
	}

	/// <summary>
	/// Unbinds every piece so GetPiece can hand them out again; the squares' own piece links are
	/// not touched here.
	/// </summary>
	public virtual void ResetPositions () {
		foreach (LogicChessPiece _piece in pieces) {
			_piece.position = null;
		}
	}

	/// <summary>
	/// Binds the first piece of the requested color and type that has no square yet to the given
	/// square and returns it, or returns null when none is free. With two white rooks after
	/// ResetPositions, the first call binds one rook, the second call binds the other, and a third
	/// call returns null.
	/// </summary>
	public virtual LogicChessPiece GetPiece (LogicChessPieceColor color, LogicChessPieceType type, LogicChessPosition position) {
		LogicChessPiece _piece = null;
		foreach (LogicChessPiece _tempPiece in pieces) {
			if (_tempPiece.color == color && _tempPiece.type == type && _tempPiece.position == null) {
				_tempPiece.position = position;
				_piece = _tempPiece;
				break;
			}
		}
		return _piece;
	}

	public virtual void ResetPieces () {
		DoResetPieces(pieces);
	}

	public virtual void ResetPieces (LogicChessPieceColor color) {
		LogicChessPiece[] __pieces = new LogicChessPiece[0];
		foreach (LogicChessPiece _piece in pieces) {
			if (_piece.color == color) {
				__pieces = __pieces.Concat(new[] { _piece }).ToArray();
			}
		}
		DoResetPieces(__pieces);
	}

	/// <summary>
	/// Works over the whole pieces array. It first links each occupied square back to its piece,
	/// then clears every square's en passant flag so only current double steps stay marked.
	/// Finally, for each piece with a double-step square, it sets the flag on that square's back
	/// neighbor when the piece's side equals currentColor, and on its forward neighbor otherwise.
	/// </summary>
	public virtual void DoResetPieces (LogicChessPiece[] _pieces) {
		int i = 0;

		for (i = 0; i < pieces.Length; i++) {
			if (pieces[i].position) {
				pieces[i].position.piece = pieces[i];
			}
		}

		for (i = 0; i < positionManager.positions.Length; i++) {
			positionManager.positions[i].SetEnPassant(false);
		}
		for (i = 0; i < pieces.Length; i++) {
			if (pieces[i].GetPawnDoubleStepPosition()) {
				if (positionManager.currentColor == pieces[i].color) {
					pieces[i].GetPawnDoubleStepPosition().back.SetEnPassant(true);
				}
				else {
					pieces[i].GetPawnDoubleStepPosition().forward.SetEnPassant(true);
				}
			}
		}
	}

	public virtual void ResetState () {
		int i = 0;
		selectedPiece = null;
		for (i = 0; i < pieces.Length; i++) {
			pieces[i].ResetState();
		}
	}

	/// <summary>
	/// Shortcut that defaults highLight to 0 and resets the squares.
	/// </summary>
	public virtual void SetPieceSelected (LogicChessPiece _piece, bool _selected) {
		SetPieceSelected(_piece, _selected, 0);
	}

	public virtual void SetPieceSelected (LogicChessPiece _piece, bool _selected, int highLight) {
		SetPieceSelected(_piece, _selected, highLight, true);
	}

	/// <summary>
	/// When doResetPositions is true, the square manager is reset first. With _selected true, only
	/// the matching piece is selected and all others are cleared; with false, every piece is
	/// cleared. selectedPiece is then read back from the pieces' state rather than taken from
	/// _piece, so it is the first piece reporting selected, or null.
	/// </summary>
	public virtual void SetPieceSelected (LogicChessPiece _piece, bool _selected, int highLight, bool doResetPositions) {
		int i = 0;
		if (doResetPositions) {
			positionManager.ResetPositions();
		}
		for (i = 0; i < pieces.Length; i++) {
			if (_selected) {
				if (pieces[i] == _piece) {
					pieces[i].SetSelected(true, highLight);
				}
				else {
					pieces[i].SetSelected(false, highLight);
				}
			}
			else {
				pieces[i].SetSelected(false, highLight);
			}
		}
		selectedPiece = null;
		for (i = 0; i < pieces.Length; i++) {
			if (pieces[i].state.selected) {
				selectedPiece = pieces[i];
				break;
			}
		}
	}

	public virtual LogicChessPiece GetSelectedPiece () {
		return selectedPiece;
	}

	public virtual void HidePieces () {
		int i = 0;
		for (i = 0; i < pieces.Length; i++) {
			pieces [i].Hide();
		}
	}

	/// <summary>
	/// For each piece of the given color with a double-step square, that square's piece link is
	/// emptied before the piece's own record is reset.
	/// </summary>
	public virtual void ClearPawnDoubleStepPosition (LogicChessPieceColor color) {
		int i = 0;
		for (i = 0; i < pieces.Length; i++) {
			if (pieces[i].GetPawnDoubleStepPosition() != null && pieces[i].color == color) {
				pieces[i].GetPawnDoubleStepPosition().piece = null;
				pieces[i].ResetPawnDoubleStepPosition();
			}
		}
	}

	/// <summary>
	/// Scales RGB by the side's tint and keeps alpha. With selectColor green (0,1,0,1) and
	/// blackTint 0.4, black gets (0,0.4,0,1). Any color value other than White or Black returns new
	/// Color(), with all components zero.
	/// </summary>
	public virtual Color GetSelectColor (LogicChessPieceColor color) {
		Color _color = new Color();
		if (color == LogicChessPieceColor.White) {
			_color = new Color(selectColor.r * whiteTint, selectColor.g * whiteTint, selectColor.b * whiteTint, selectColor.a);
		}
		else if (color == LogicChessPieceColor.Black) {
			_color = new Color(selectColor.r * blackTint, selectColor.g * blackTint, selectColor.b * blackTint, selectColor.a);
		}
		return _color;
	}
}
