using UnityEngine;

[System.Serializable]
public class LogicChessPieceState
{
	#region public fields

	// The state of hit
	public bool hit;
	// The state of selected 
	public bool selected;

	#endregion
	
	#region private fields

	// The state of selected in last game loop
	private bool lastSelected;
	// The state of hit in last game loop
	private bool lastHit;

	LogicChessPieceManager pieceManager;
	LogicChessPiece piece;

	Color defaultColor;

	#endregion

	#region Predefined Methods

	public virtual void Update()
	{
		if (lastSelected != selected)
		{
			if (selected)
			{ // set selected color
				SetColor(pieceManager.GetSelectColor(piece.color));
			}
			else
			{ // set to default color
				SetColor(defaultColor);

			}
			lastSelected = selected;
		}

		if (lastHit != hit)
		{
			if (hit) { // set to hit
				// A captured piece is deselected too; its color is reset on the next Update, when
				// the selected change is seen.
				selected = false;
				piece.SetKnockOutPosition();
			} else { // put back to its position
				piece.SetPosition();
			}
			lastHit = hit;
		}
	}

	public virtual void Setup(LogicChessPieceManager _pieceManager, LogicChessPiece _piece)
	{
		pieceManager = _pieceManager;
		piece = _piece;

		if (piece && piece.GetComponent<Renderer>() && piece.GetComponent<Renderer>().material)
			defaultColor = piece.GetComponent<Renderer>().material.color;
	}

	#endregion

	#region Helper Methods

	/// <summary>
	/// Sets the color of the piece
	/// </summary>
	public virtual void SetColor(Color _color)
	{
		// A fully transparent color is ignored, so a select color with zero alpha leaves the piece
		// as it is.
		if (piece && piece.GetComponent<Renderer>() && piece.GetComponent<Renderer>().material && _color.a > 0.0f)
			piece.GetComponent<Renderer>().material.color = _color;
	}

	#endregion
}
