/*
 * A chess piece component that runs both in the editor and during play. In the editor, Update
 * snaps a moved piece to the nearest board square and, when its square changes or updatePositions
 * is set, has the position and piece managers rebuild directions and every piece's move lists.
 * During play, per-frame work goes to the state object, and moves go through SetPosition.
 * SetPosition updates the square link, moves the transform and rebuilds the move lists.
 * GetStepPositions derives step, hit and castling squares from the links of the current square,
 * and SetSelected colours them by highlight level.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class LogicChessPiece : MonoBehaviour {
	
	/// <summary>
	/// Set up in Start during play (given both managers and a Renderer) and updated every frame
	/// through Update.
	/// </summary>
	public LogicChessPieceState state = new LogicChessPieceState();
	
	[HideInInspector]
	public string additionalProperties;
	public LogicChessPieceColor color;
	public LogicChessPieceType type;
	public LogicChessPosition position;

	/// <summary>
	/// Rebuilt on each GetStepPositions call; stepPositions is also what that method returns.
	/// </summary>
	public LogicChessPosition[] stepPositions = new LogicChessPosition[]{};
	public LogicChessPosition[] hitPositions = new LogicChessPosition[]{};
	/// <summary>
	/// Unlike the other lists, this one is never cleared here; it only grows through
	/// AddDangerPositions, which skips nulls and duplicates.
	/// </summary>
	public LogicChessPosition[] dangerPositions = new LogicChessPosition[]{}; //positions by enemies
	/// <summary>
	/// castlingPositions[i] is paired with castlingPieces[i]: the square the king would move to and
	/// the rook it castles with.
	/// </summary>
	public LogicChessPosition[] castlingPositions = new LogicChessPosition[]{};
	public LogicChessPiece[] castlingPieces = new LogicChessPiece[]{};
	
	/// <summary>
	/// Raised by SetSelected(true); only the editor branch of Update reads it, and clears it after
	/// the managers recompute.
	/// </summary>
	public bool updatePositions;

	/// <summary>
	/// One-shot switches set from the Inspector: Update runs the matching Set method once and turns
	/// the flag back off.
	/// </summary>
	public bool setHomePosition;
	public bool setBasePosition;
	public bool setKnockOutPosition;
	
	private bool getHomePosition;
	private bool getStandardPositions;
	/// <summary>
	/// Collected in Awake so Hide and Show can toggle every renderer in the hierarchy, not just the
	/// root one.
	/// </summary>
	private Renderer[] renderers = new Renderer[]{};
	
	/// <summary>
	/// Compared with position in editor Update so recomputation only happens when the square
	/// actually changes.
	/// </summary>
	private LogicChessPosition lastPosition;
	private Vector3 lastTransformPosition;

	/// <summary>
	/// For the stored positions below, a zero vector means "not set": the Set methods and the gizmo
	/// drawing skip it.
	/// </summary>
	[HideInInspector]
	public Vector3 homePosition;
	[HideInInspector]
	public Vector3 basePosition;
	public Transform baseTransform;
	[HideInInspector]
	public Vector3 knockOutPosition;
	public Transform knockOutTransform;
	private LogicChessPositionManager positionManager;
	private LogicChessPieceManager pieceManager;
	/// <summary>
	/// The square a pawn reached with a two-square advance on its last move; null after any other
	/// move or once it is hit.
	/// </summary>
	private LogicChessPosition pawnDoubleStepPosition;
	private Vector3 tempPos;

	public virtual void Awake () {
		if (!positionManager) {
			positionManager = FindObjectOfType<LogicChessPositionManager>();
		}
		if (!pieceManager) {
			pieceManager = FindObjectOfType<LogicChessPieceManager>();
		}

		// Reset before collecting so repeated Awake calls (edit mode re-enables) don't accumulate
		// duplicates.
		renderers = new Renderer[]{};
		foreach(Renderer renderer in gameObject.GetComponentsInChildren<Renderer>()) {
			renderers = renderers.Concat(new Renderer[]{renderer}).ToArray();
		}
			
		// Makes sure both helper transforms exist before anything reads basePosition or
		// knockOutPosition.
		UpdatePositionTransforms();

		if (GetComponent<MeshCollider>()!=null) {
            GetComponent<MeshCollider>().convex = true;
		}
	}

	/// <summary>
	/// Keeps each stored vector and its helper transform in sync. If the helper is missing, an
	/// empty sibling GameObject ("ko_"/"base_" plus the piece name) is created at the stored
	/// vector. Otherwise the vector is read back from the helper, so dragging the helper in the
	/// scene changes where SetBasePosition or SetKnockOutPosition send the piece.
	/// </summary>
	public virtual void UpdatePositionTransforms () {
		//check base position
		if (!knockOutTransform) {
			knockOutTransform = new GameObject("ko_"+name).transform;
			knockOutTransform.parent = transform.parent;
			knockOutTransform.position = knockOutPosition;
		} else {
			knockOutPosition = knockOutTransform.position;
		}
		if (!baseTransform) {
			baseTransform = new GameObject("base_"+name).transform;
			baseTransform.parent = transform.parent;
			baseTransform.position = basePosition;
		} else {
			basePosition = baseTransform.position;
		}
	}
	
	public virtual void Start () {
		if (Application.isPlaying) {
			// Setup is skipped when no piece manager was found or the object has no Renderer of
			// its own, leaving the state unconfigured.
			if (state != null && pieceManager && GetComponent<Renderer>()) {
				state.Setup(pieceManager, this);
			}
		}
	}
	
	public virtual void Update () {
	
		if (Application.isPlaying) {	
			state.Update();
		} else {
			UpdateEditorPositions();
			// Order matters: the current colour is set first so UpdateDirections orients the board
			// for this piece. Resetting both managers follows, and only then does UpdatePositions
			// rebuild every piece's lists.
			if (lastPosition != position || updatePositions) {
				positionManager.currentColor = color;
				positionManager.UpdateDirections();
				positionManager.ResetPieces();
				pieceManager.ResetPieces();
				pieceManager.UpdatePositions();

				lastPosition=position;
				updatePositions = false;
			}
		}

		//actions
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

		// Runs every frame: the square is re-linked to this piece and the hit flag cleared. A hit
		// piece stays hit only because SetHit(true) nulls position.
		if (position) {
			position.piece = this;
			state.hit = false;
		}
	}
	
	/// <summary>
	/// Samples the piece's world position under two rotations of the piece manager: yaw 0 gives
	/// knockOutPosition and yaw 90 gives basePosition. Afterwards the yaw goes back to 0, keeping
	/// the X and Z angles as they were.
	/// </summary>
	public virtual void GetStandardPositions() {
		if (pieceManager) {
			//rotate
			tempPos = pieceManager.transform.localEulerAngles;	
			tempPos.y = 0f;
			pieceManager.transform.localEulerAngles = tempPos;

			//knock out positon
			knockOutPosition = transform.position;

			//base position
			tempPos.y = 90f;
			pieceManager.transform.localEulerAngles = tempPos;
			basePosition = transform.position;
	
			//reset rotation
			tempPos.y = 0f;
			pieceManager.transform.localEulerAngles = tempPos;
		}

	}
	
	public virtual void GetHomePosition() {
		if (pieceManager) {
			homePosition = transform.position;	
		}
	}
	
	public virtual void SetKnockOutPosition() {
		if (knockOutPosition != Vector3.zero) {
			transform.position = knockOutPosition;
		}
	}
	
	public virtual void SetHomePosition() {
		if (basePosition != Vector3.zero) {
			transform.position = homePosition;
		}
	}

	public virtual void SetBasePosition() {
		if (basePosition != Vector3.zero) {
			transform.position = basePosition;
		}
	}


	/// <summary>
	/// Re-applies the current square, snapping the transform and rebuilding move lists.
	/// </summary>
	public virtual void SetPosition() {
		SetPosition(position);
	}


	/// <summary>
	/// For a pawn, a move to the square two links forward records pawnDoubleStepPosition; any other
	/// pawn move clears it. The manager is then told to clear the record for the opposite colour.
	/// Finally the piece is linked to the new square and its lists are rebuilt. With a null square,
	/// position becomes null, the transform stays put and all move lists come back empty.
	/// </summary>
	public virtual void SetPosition (LogicChessPosition newPosition) {
		if (type == LogicChessPieceType.Pawn) {
			if (position && position.forward && position.forward.forward && newPosition == position.forward.forward) {
				//doube
				pawnDoubleStepPosition = newPosition;
			} else {
				pawnDoubleStepPosition = null;
			}
		}

		pieceManager.ClearPawnDoubleStepPosition(color == LogicChessPieceColor.White ? LogicChessPieceColor.Black : LogicChessPieceColor.White);

		position = newPosition;
		if (position) {
			transform.position =  position.transform.position;
			position.piece = this;
		}

		GetStepPositions();
	}

	/// <summary>
	/// Editor gizmos for the selected piece: crosses at the knock-out and base points in the
	/// manager's colours, plus the current square and its move lists.
	/// </summary>
	public virtual void OnDrawGizmosSelected () {
		if (knockOutPosition != Vector3.zero) {
			DrawPosition(knockOutPosition, pieceManager.knockOutColor);
		}
		if (basePosition != Vector3.zero) {
			DrawPosition(basePosition, pieceManager.baseColor);
		}
		if (position) {
			DrawPosition();
			position.DrawPosition();
			position.DrawStepPositions();
			position.DrawHitPositions();
			position.DrawDangerPositions();
			position.DrawCastlingPositions();
		}
	}

	public virtual void DrawPosition () {
		if (position) {
			DrawPosition(position.transform.position, pieceManager.positionColor);
		}
	}

	/// <summary>
	/// Only acts when the transform was dragged and the piece already has a square. It then picks
	/// the closest square from the position manager and snaps the transform onto it.
	/// </summary>
	public virtual void UpdateEditorPositions () {
		if (lastTransformPosition != transform.position && position) {
			position = positionManager.GetClosestPosition(this);
			transform.position = position.transform.position;
			lastTransformPosition = transform.position;
		}
	}

	/// <summary>
	/// Clears and refills the step, hit and castling lists from the links of the current square and
	/// returns stepPositions. Without a square, all those lists stay empty.
	/// </summary>
	public virtual LogicChessPosition[] GetStepPositions () {
		stepPositions = new LogicChessPosition[]{};
		hitPositions = new LogicChessPosition[]{};
		castlingPositions = new LogicChessPosition[]{};
		castlingPieces = new LogicChessPiece[]{};
	
		if (position) {
			if (type == LogicChessPieceType.Pawn) {

				// A pawn steps forward only onto an empty square, and the double step also needs
				// the first square empty.
				if (position.forward && !position.forward.piece) {
					stepPositions = stepPositions.Concat(new LogicChessPosition[]{position.forward}).ToArray();

					// Double step is allowed only where the square behind exists but has no square
					// behind it, i.e. the second row from the pawn's own edge. Example: a square
					// with one square behind it and none beyond qualifies; a square two rows
					// further up does not.
					if (position.back && !position.back.back && position.forward.forward && !position.forward.forward.piece) {
						stepPositions = stepPositions.Concat(new LogicChessPosition[]{position.forward.forward}).ToArray();
					}
				}
			
				//hit positions
				if (position.forwardLeft && (!position.forwardLeft.piece || position.forwardLeft.piece.color != color)) {
					hitPositions = hitPositions.Concat(new LogicChessPosition[]{position.forwardLeft}).ToArray();
				}
				
				if (position.forwardRight && (!position.forwardRight.piece || position.forwardRight.piece.color != color)) {
					hitPositions = hitPositions.Concat(new LogicChessPosition[]{position.forwardRight}).ToArray();
				}
			}

			// King: range 1 in all eight directions. Its hits are the step squares holding an
			// enemy, then castling targets are added.
			if (type == LogicChessPieceType.King) {
				stepPositions = stepPositions.Concat(positionManager.GetForward(position, this, 1)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetBack(position, this, 1)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetRight(position, this, 1)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetLeft(position, this, 1)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetForwardLeft(position, this, 1, type)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetForwardRight(position, this, 1, type)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetBackLeft(position, this, 1, type)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetBackRight(position, this, 1, type)).ToArray();
				// Hits are not found separately: they are the step squares that hold an enemy
				// piece.
				hitPositions = hitPositions.Concat(CloneHitPositions(stepPositions)).ToArray();

				CheckCastling();
			}
			
			if (type == LogicChessPieceType.Queen) {
				stepPositions = stepPositions.Concat(positionManager.GetForward(position, this, 8)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetBack(position, this, 8)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetRight(position, this, 8)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetLeft(position, this, 8)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetForwardLeft(position, this, 8, type)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetForwardRight(position, this, 8, type)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetBackLeft(position, this, 8, type)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetBackRight(position, this, 8, type)).ToArray();
				hitPositions = hitPositions.Concat(CloneHitPositions(stepPositions)).ToArray();
			}

			if (type == LogicChessPieceType.Rook) {
				stepPositions = stepPositions.Concat(positionManager.GetForward(position, this, 8)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetBack(position, this, 8)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetRight(position, this, 8)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetLeft(position, this, 8)).ToArray();
				hitPositions = hitPositions.Concat(CloneHitPositions(stepPositions)).ToArray();
			}

			if (type == LogicChessPieceType.Bishop) {
				stepPositions = stepPositions.Concat(positionManager.GetForwardLeft(position, this, 8, type)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetForwardRight(position, this, 8, type)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetBackLeft(position, this, 8, type)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetBackRight(position, this, 8, type)).ToArray();
				hitPositions = hitPositions.Concat(CloneHitPositions(stepPositions)).ToArray();
			}
			
			// Knight targets come from the four diagonal getters with range 1 and the piece type
			// passed through. Which squares they return depends on the position manager.
			if (type == LogicChessPieceType.Knight) {
				stepPositions = stepPositions.Concat(positionManager.GetForwardLeft(position, this, 1, type)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetForwardRight(position, this, 1, type)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetBackLeft(position, this, 1, type)).ToArray();
				stepPositions = stepPositions.Concat(positionManager.GetBackRight(position, this, 1, type)).ToArray();
				hitPositions = hitPositions.Concat(CloneHitPositions(stepPositions)).ToArray();
			}
		}
		return stepPositions;
	}
	
	/// <summary>
	/// Filters a list down to squares holding a piece of the other colour, keeping order. Example:
	/// for white, [empty square, square with a black pawn, square with a white rook] gives [square
	/// with the black pawn].
	/// </summary>
	public virtual LogicChessPosition[] CloneHitPositions (LogicChessPosition[] stepPositions) {
		LogicChessPosition[] _stepPositions = new LogicChessPosition[]{};
		foreach (LogicChessPosition stepPos in stepPositions) {
			if (stepPos && stepPos.piece && stepPos.piece.color != color) {
				_stepPositions = _stepPositions.Concat(new LogicChessPosition[]{stepPos}).ToArray();
			}
		}
		return _stepPositions;
	}
	
	/// <summary>
	/// The next four methods map a move list to the squares' transforms in the same order.
	/// </summary>
	public virtual Transform[] GetHitPositionTransforms() {
		Transform[] _stepPositions = new Transform[]{};
		foreach (LogicChessPosition stepPos in hitPositions) {
			_stepPositions = _stepPositions.Concat(new Transform[]{stepPos.transform}).ToArray();
		}
		return _stepPositions;
	}
	
	public virtual Transform[] GetDangerPositionTransforms() {
		Transform[] _stepPositions = new Transform[]{};
		foreach (LogicChessPosition stepPos in dangerPositions) {
			_stepPositions = _stepPositions.Concat(new Transform[]{stepPos.transform}).ToArray();
		}
		return _stepPositions;
	}
	
	public virtual Transform[] GetCastlingPositionTransforms() {
		Transform[] _stepPositions = new Transform[]{};
		foreach (LogicChessPosition stepPos in castlingPositions) {
			_stepPositions = _stepPositions.Concat(new Transform[]{stepPos.transform}).ToArray();
		}
		return _stepPositions;
	}
	
	public virtual Transform[] GetStepPositionTransforms() {
		Transform[] _stepPositions = new Transform[]{};
		foreach (LogicChessPosition stepPos in stepPositions) {
			if (stepPos){
				_stepPositions = _stepPositions.Concat(new Transform[]{stepPos.transform}).ToArray();
			}
		}
		return _stepPositions;
	}

	/// <summary>
	/// One FEN letter for the piece: lowercase by type, uppercased for white. A type not listed
	/// yields an empty string.
	/// </summary>
	public virtual string GetFENCode() {
		string c = "";
		switch(type) {
			case (LogicChessPieceType.Pawn) :
				c = "p";
				break;
			case (LogicChessPieceType.King) :
				c = "k";
				break;
			case (LogicChessPieceType.Queen) :
				c = "q";
				break;
			case (LogicChessPieceType.Rook) :
				c = "r";
				break;
			case (LogicChessPieceType.Bishop) :
				c = "b";
				break;
			case (LogicChessPieceType.Knight) :
				c = "n";
				break;
		}
		if(color == LogicChessPieceColor.White) {   
			c = c.ToUpper();
		}
		return c;
	}
	
	/// <summary>
	/// Draws a flat plus sign on the X and Z axes, with arms pieceManager.pieceSize long on each
	/// side. The position parameter hides the field of the same name.
	/// </summary>
	public virtual void DrawPosition (Vector3 position, Color color) {
		Gizmos.color = color;
		float drawSize = pieceManager.pieceSize;
		Vector3[] _positions = new Vector3[]{
			position - Vector3.right * drawSize, position + Vector3.right * drawSize,
			position - Vector3.forward * drawSize, position + Vector3.forward * drawSize,
		};
		Gizmos.DrawLine(_positions[0], _positions[1]);
		Gizmos.DrawLine(_positions[2], _positions[3]);
	}

	public virtual void SetSelected (bool _selected) {
		SetSelected(_selected, 0);
	}

	/// <summary>
	/// Highlight levels add up: above 0 colours empty step and castling squares, above 1 also hit
	/// squares holding a piece (or, for a pawn, an en passant square), and above 2 also danger
	/// squares. Deselecting only clears the state flag; it changes no square colours here.
	/// </summary>
	public virtual void SetSelected (bool _selected, int highLight) {
		if (_selected) {
			updatePositions = true;
		}
		
		state.selected = _selected;

		if (_selected) {
			LogicChessPosition stepPosition = null;
			if (highLight > 0) {
				foreach(LogicChessPosition position in stepPositions) {
					stepPosition = position;
					if (!stepPosition.piece) {
						stepPosition.SetColor(positionManager.positionStepColor);
					}
				}
				foreach (LogicChessPosition position in castlingPositions) {
					stepPosition = position;
					if (!stepPosition.piece) {
						stepPosition.SetColor(positionManager.positionCastlingColor);
					}
				}
			}
			if (highLight > 1) {
				foreach (LogicChessPosition position in hitPositions) {	
					stepPosition = position;
					if (stepPosition.piece || (stepPosition.GetEnPassant() && type == LogicChessPieceType.Pawn) ) {
						stepPosition.SetColor(positionManager.positionHitColor);
					}
				}
			}
			if (highLight > 2) {
				foreach (LogicChessPosition position in dangerPositions) {	
					stepPosition = position;
					stepPosition.SetColor(positionManager.positionDangerColor);
				}
			}
		}
	}
	
	/// <summary>
	/// Drops the manager's selection if this piece is selected. A hit piece also loses its square
	/// and double-step record, which keeps Update from clearing the hit flag again.
	/// </summary>
	public virtual void SetHit (bool _hit) {
	
		state.hit = _hit;
		
		if (pieceManager.GetSelectedPiece() == this) {
			pieceManager.SetPieceSelected(this, false);
		}
		
		if (_hit) {
			position = null;
			pawnDoubleStepPosition = null;
		}
	}

	public virtual void ResetPawnDoubleStepPosition() {
		pawnDoubleStepPosition = null;
	}

	public virtual void SetPawnDoubleStepPosition(LogicChessPosition newPosition) {
		pawnDoubleStepPosition = newPosition;
	}

	public virtual LogicChessPosition GetPawnDoubleStepPosition() {
		return pawnDoubleStepPosition;
	}

	public virtual void Hide () {
		foreach (Renderer renderer in renderers) {
			if (renderer) {
				renderer.enabled = false;
			}
		}
		if (GetComponent<Collider>()) {
			GetComponent<Collider>().enabled = false;
		}
	}
	
	public virtual void Show () {
		foreach (Renderer renderer in renderers) {
			if (renderer) {
				renderer.enabled = true;
			}
		}
		if (GetComponent<Collider>()) {
			GetComponent<Collider>().enabled = true;
		}
	}
	
	public virtual void ResetState () {
		state.selected = false;
		state.hit = false;
	}
	
	/// <summary>
	/// Adds a square once; null squares and squares already in the list are ignored.
	/// </summary>
	public virtual void AddDangerPositions (LogicChessPosition position) {
		if (position && !positionManager.IsPositionInArray(position, dangerPositions)) {
			dangerPositions = dangerPositions.Concat(new LogicChessPosition[]{position}).ToArray();
		}
	}

	/// <summary>
	/// Adds castling targets to this king only if it is not on a square in its own danger list and
	/// sits on a home square. Candidates are same-colour rooks on home squares. Each rook's own
	/// castling lists are reset here, while the king's lists were already reset by GetStepPositions
	/// and are appended to.
	/// </summary>
	public virtual void CheckCastling() {
		LogicChessPiece piece = null;
		LogicChessPiece rook = null;

		LogicChessPiece[] rooks = new LogicChessPiece[]{};

		if (type == LogicChessPieceType.King && !positionManager.IsPositionInArray(position, dangerPositions)) {
			rooks = new LogicChessPiece[]{};
			foreach (LogicChessPiece _piece in pieceManager.pieces) {
				piece = _piece;
				if (piece.type == LogicChessPieceType.Rook && piece.color == color && piece.position && piece.position.IsHomePosition()) {
					rooks = rooks.Concat(new LogicChessPiece[]{piece}).ToArray();
				}
			}
			if (position && position.IsHomePosition() && rooks.Length > 0) {
				foreach (LogicChessPiece _rook in rooks) {
					rook = _rook;
					rook.castlingPositions = new LogicChessPosition[]{};
					rook.castlingPieces = new LogicChessPiece[]{};
				
					// Rook with a left neighbour but none to its right: walk left over empty
					// squares. If the next square holds the king, the walk stops on the square
					// beside the king; any other piece, or the board edge, sets position to null.
					if (rook.position.left && !rook.position.right) {
						LogicChessPosition position = rook.position.left;
						while (position) {
							if (position.left) {
								if (position.left.piece) {
									if (position.left.piece.type == LogicChessPieceType.King) {
										break;
									} else {
										position = null;
										break;
									}
								} else {
									position = position.left;
								}
							} else {
								position = null;
								break;
							}
						}
						// The square beside the king and the one to its right must both be absent
						// from the rook's danger list. The target is the square to its right.
						// Example: rook at the end, two empty squares, then king: the walk stops
						// on the square beside the king and the target is one further toward the
						// rook.
						if (position && position && position.right && !positionManager.IsPositionInArray(position, rook.dangerPositions) && !positionManager.IsPositionInArray(position.right, rook.dangerPositions)) {
							if (rook.color == LogicChessPieceColor.White) {
								castlingPositions = castlingPositions.Concat(
									new LogicChessPosition[]{ position.right }
								).ToArray();
								castlingPieces = castlingPieces.Concat(
									new LogicChessPiece[]{ rook }
								).ToArray();
							} else {
								// On this side only black needs a third square clear of danger:
								// the one two steps right of the square beside the king.
								if (!positionManager.IsPositionInArray(position.right.right, rook.dangerPositions)) {
									castlingPositions = castlingPositions.Concat(
										new LogicChessPosition[]{ position.right }
									).ToArray();
									castlingPieces = castlingPieces.Concat(
										new LogicChessPiece[]{ rook }
									).ToArray();
								}
							}
						}
					} else if (!rook.position.left && rook.position.right) {
						LogicChessPosition position = rook.position.right;
						while (position) {
							if (position.right) {
								if (position.right.piece) {
									if (position.right.piece.type == LogicChessPieceType.King) {
										break;
									} else {
										position = null;
										break;
									}
								} else {
									position = position.right;
								}
							} else {
								position = null;
								break;
							}
						}
						if (position && position && position.left && !positionManager.IsPositionInArray(position, rook.dangerPositions) && !positionManager.IsPositionInArray(position.left, rook.dangerPositions)) {
							if (rook.color == LogicChessPieceColor.White) {
								// On this side only white needs the third square, two steps left
								// of the square beside the king, to be clear of danger.
								if (!positionManager.IsPositionInArray(position.left.left, rook.dangerPositions)) {
									castlingPositions = castlingPositions.Concat(
										new LogicChessPosition[]{ position.left }
									).ToArray();
									castlingPieces = castlingPieces.Concat(
										new LogicChessPiece[]{ rook }
									).ToArray();
								}
                            } else {
								castlingPositions = castlingPositions.Concat(
									new LogicChessPosition[]{ position.left }
								).ToArray();
								castlingPieces = castlingPieces.Concat(
									new LogicChessPiece[]{ rook }
								).ToArray();
							}
						}
					}
				}
				
			}
		}
	}

	/// <summary>
	/// True for a null piece, a rook or a king; false for any other type.
	/// </summary>
	public virtual bool CanPieceInCastling (LogicChessPiece piece) {
		if (piece) {
			if (piece.type == LogicChessPieceType.Rook || piece.type == LogicChessPieceType.King) {
				return true;
			} 
		} else {
			return true;
		}
		return false;
	}
}
