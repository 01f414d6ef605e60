/*
 * Represents one board square that links to up to eight neighboring squares, records the piece
 * standing on it and carries an en passant flag. It shows itself through its renderer's color. In
 * play mode it copies its material in Awake and starts transparent, then each Update eases the
 * color toward desiredColor, which Flash and SetColor change. In edit mode it finds the
 * LogicChessPositionManager, whose size and colors the gizmo drawing reads.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System;
[Serializable, ExecuteInEditMode]
public class LogicChessPosition : MonoBehaviour {

	[HideInInspector] public string additionalProperties;

	/// <summary>
	/// Set and cleared by the piece manager's DoResetPieces around pawn double steps.
	/// </summary>
	bool enPassant;
	[HideInInspector] public LogicChessPositionManager positionManager;
	public LogicChessPiece piece;
	public LogicChessPosition forward;
	public LogicChessPosition back;
	public LogicChessPosition left;
	public LogicChessPosition right;
	public LogicChessPosition forwardLeft;
	public LogicChessPosition forwardRight;
	public LogicChessPosition backLeft;
	public LogicChessPosition backRight;

	public virtual bool GetEnPassant () {
		return enPassant;
	}

	public virtual void SetEnPassant (bool newValue) {
		enPassant = newValue;
	}

	/// <summary>
	/// Target that UpdateColor eases toward; Flash saves the current color here so the square fades
	/// back after the flash.
	/// </summary>
	Color desiredColor = new Color();
	bool flashing;
	Color tempColor;

	/// <summary>
	/// Replacing sharedMaterial with a copy keeps this square's color changes from reaching other
	/// renderers that share the asset. Alpha 0 makes the square start invisible.
	/// </summary>
	public virtual void Awake () {
		if (Application.isPlaying) {
			if (GetComponent<Renderer> () && GetComponent<Renderer> ().sharedMaterial) {
				GetComponent<Renderer> ().sharedMaterial = new Material (GetComponent<Renderer> ().sharedMaterial);
			}
			tempColor = GetComponent<Renderer> ().material.color;
			tempColor.a = 0;
			GetComponent<Renderer> ().material.color = tempColor;
			desiredColor.a = 0;
		}
	}

	public virtual void Update () {
		if (Application.isPlaying) {
			UpdateColor();
		}
		else {
			if (!positionManager) {
				positionManager = FindObjectOfType<LogicChessPositionManager>();
			}
		}
	}

	public virtual bool IsHomePosition () {
		if (piece != null && piece.homePosition == transform.position) {
			return true;
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// Each of these getters returns an empty array when no piece stands here, and otherwise the
	/// piece's matching square transforms.
	/// </summary>
	public virtual Transform[] GetHitPositions () {
		Transform[] positionTransforms = new Transform[0];
		if (piece) {
			positionTransforms = piece.GetHitPositionTransforms();
		}
		return positionTransforms;
	}

	public virtual Transform[] GetDangerPositions () {
		Transform[] positionTransforms = new Transform[0];
		if (piece) {
			positionTransforms = piece.GetDangerPositionTransforms();
		}
		return positionTransforms;
	}

	public virtual Transform[] GetCastlingPositions () {
		Transform[] positionTransforms = new Transform[0];
		if (piece) {
			positionTransforms = piece.GetCastlingPositionTransforms();
		}
		return positionTransforms;
	}

	public virtual Transform[] GetStepPositions () {
		Transform[] positionTransforms = new Transform[0];
		if (piece) {
			positionTransforms = piece.GetStepPositionTransforms();
		}
		return positionTransforms;
	}

	public virtual void OnDrawGizmos () {

	}

	/// <summary>
	/// Step, hit, danger and castling outlines are scaled by 1.0, 1.0, 1.1 and 1.2, so a square in
	/// several sets shows nested outlines. All of them need positionManager for colors and size.
	/// </summary>
	public virtual void OnDrawGizmosSelected () {
		if (piece) {
			piece.DrawPosition();
		}
		if (positionManager) {
			DrawPosition();
			DrawStepPositions();
			DrawHitPositions();
			DrawDangerPositions();
			DrawCastlingPositions();
		}
	}

	public virtual void DrawStepPositions () {
		DrawPositions(GetStepPositions(), positionManager.positionStepColor, positionManager.positionSize * 1.0f);
	}

	public virtual void DrawHitPositions () {
		DrawPositions(GetHitPositions(), positionManager.positionHitColor, positionManager.positionSize * 1.0f);
	}

	public virtual void DrawDangerPositions () {
		DrawPositions(GetDangerPositions(), positionManager.positionDangerColor, positionManager.positionSize * 1.1f);
	}

	public virtual void DrawCastlingPositions () {
		DrawPositions(GetCastlingPositions(), positionManager.positionCastlingColor, positionManager.positionSize * 1.2f);
	}

	public virtual void DrawPositions (Transform[] positionTransforms, Color color, float size) {
		foreach (Transform positionTransform in positionTransforms) {
			DrawPosition(positionTransform, color, size);
		}
	}

	public virtual void DrawPosition () {
		DrawPosition(transform, positionManager.positionBaseColor, positionManager.positionSize);
	}

	/// <summary>
	/// Draws a square outline in the XZ plane whose half-width is this square's localScale.x times
	/// size, even when outlining another transform. For example, scale 1, positionSize 0.5 and the
	/// danger factor 1.1 put the corners 0.55 from the center along each axis.
	/// </summary>
	public virtual void DrawPosition (Transform positionTransform, Color color, float size) {
		Vector3 relativePosition = new Vector3 ();
		float relativeSize = 0;

		Gizmos.color = color;
		float _size = transform.localScale.x * size;
		Vector3[] points = new Vector3[4] {
			positionTransform.position - Vector3.right * _size - Vector3.forward * _size,
			positionTransform.position + Vector3.right * _size - Vector3.forward * _size,
			positionTransform.position + Vector3.right * _size + Vector3.forward * _size,
			positionTransform.position - Vector3.right * _size + Vector3.forward * _size
		};
		Gizmos.DrawLine(points[0], points[1]);
		Gizmos.DrawLine(points[1], points[2]);
		Gizmos.DrawLine(points[2], points[3]);
		Gizmos.DrawLine(points[3], points[0]);

		// Only when drawing itself, at half alpha, it draws a line to each neighbor. Forward gets
		// a sphere placed 10% past the neighbor with a radius of 10% of the distance, and right
		// gets 5% of each, so the two directions can be told apart. A forward neighbor 1 unit away
		// gives a sphere 1.1 units out with radius 0.1.
		if (positionTransform == transform) {
			tempColor = Gizmos.color;
			tempColor.a *= 0.5f;
			Gizmos.color = tempColor;

			if (forward) {
				Gizmos.DrawLine(positionTransform.position, forward.transform.position);
				relativePosition = forward.transform.position - positionTransform.position;
				relativeSize = relativePosition.magnitude * 0.1f;
				Gizmos.DrawWireSphere(forward.transform.position + relativePosition * 0.1f, relativeSize);
			}
			if (back) {
				Gizmos.DrawLine(positionTransform.position, back.transform.position);
			}
			if (left) {
				Gizmos.DrawLine(positionTransform.position, left.transform.position);
			}
			if (right) {
				Gizmos.DrawLine(positionTransform.position, right.transform.position);
				relativePosition = right.transform.position - positionTransform.position;
				relativeSize = relativePosition.magnitude * 0.05f;
				Gizmos.DrawWireSphere(right.transform.position + relativePosition * 0.05f, relativeSize);
			}
			if (forwardLeft) {
				Gizmos.DrawLine(positionTransform.position, forwardLeft.transform.position);
			}
			if (forwardRight) {
				Gizmos.DrawLine(positionTransform.position, forwardRight.transform.position);
			}
			if (backLeft) {
				Gizmos.DrawLine(positionTransform.position, backLeft.transform.position);
			}
			if (backRight) {
				Gizmos.DrawLine(positionTransform.position, backRight.transform.position);
			}
		}
	}

	/// <summary>
	/// The current color is stored as the return target only when not already flashing, so repeated
	/// flashes still fade back to the color from before the first one.
	/// </summary>
	public virtual void Flash (Color color) {
		if (Application.isPlaying) {
			if (!flashing) {
				desiredColor = GetComponent<Renderer>().material.color;
			}
			GetComponent<Renderer>().material.color = color;
			flashing = true;
		}
	}

	public virtual void SetColor (Color color) {
		desiredColor = color;
	}

	public virtual void UpdateColor () {
		if (Application.isPlaying) {
			// Color.Lerp moves deltaTime times flashSpeed of the remaining gap each frame, so at
			// 0.02 s and speed 5 that is 10%. Flashing ends once the color compares equal to the
			// target.
			GetComponent<Renderer>().material.color = Color.Lerp(GetComponent<Renderer>().material.color, desiredColor, Time.deltaTime * positionManager.flashSpeed);
			if (flashing && GetComponent<Renderer>().material.color == desiredColor) {
				flashing = false;
			}
		}
	}

	/// <summary>
	/// Enables the collider and sets both the shown and target colors to transparent, so the square
	/// stays hidden instead of fading back.
	/// </summary>
	public virtual void Reset () {
		if (GetComponent<Collider>()) {
			GetComponent<Collider>().enabled = true;
		}
		GetComponent<Renderer>().material.color = Color.clear;
		desiredColor = Color.clear;
	}
}
