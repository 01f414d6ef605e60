/*
 * Holds the data and play logic of a Soma cube puzzle built from the structs declared alongside
 * it. Awake records each piece's starting transform and the local positions of its child cubes,
 * and UpdateCubePositions turns those into world positions after every change; IsInLimits and
 * IsSolved read only those cached world positions. A move or turn is applied to the transform
 * first and undone if any cube leaves moveLimits, and only an accepted change calls CheckSolution.
 */
using UnityEngine;

[System.Serializable]
public class SomaPieceStruct {
	public Transform transform;
	public Vector3 origPosition;
	public Quaternion origRotation;
	/// <summary>
	/// Local positions of the piece's child cubes, taken once in Awake; cubeAbsolutePositions holds
	/// their world positions from the last UpdateCubePositions call.
	/// </summary>
	public Vector3[] cubeRelativePositions = new Vector3[0];
	public Vector3[] cubeSolutionRelativePositions = new Vector3[0];
	public Vector3[] cubeAbsolutePositions = new Vector3[0];
}

[System.Serializable]
public class SomaGameStruct {
	public Transform solution;
	/// <summary>
	/// Pieces listed here are left out of the cube count in IsSolved.
	/// </summary>
	public Transform[] excludedShapes = new Transform[0];
}

[System.Serializable]
public class SomaArrowsStruct {
	public Transform arrowXMin;
	public Transform arrowXMax;
	public Transform arrowY;
	public Transform arrowZMin;
	public Transform arrowZMax;
}

[System.Serializable]
public class SomaDebugStruct {
	public bool enabled = false;
	public Color debugColor1 = Color.black;
	public Color debugColor2 = Color.red;
}

[System.Serializable]
public class SomaPieceMoveLimits
{
    /// <summary>
    /// Each axis stores its minimum in x and its maximum in y; IsInLimits allows 0.001 past either
    /// end.
    /// </summary>
    public Vector2 x;
    public Vector2 y;
    public Vector2 z;
}

/// <summary>
/// Soma cube puzzle: the pieces (made of unit cubes, their children) are put together into the
/// solution shape of the current game. A click selects a piece; the arrows move the selected piece
/// one cube along x or z (within moveLimits) and arrowY turns it a quarter round about y. When the
/// cubes of all pieces fill exactly the cubes of the solution, the puzzle is solved and
/// windowEvaluate opens; its restart calls RestartGame.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class LogicSoma : Logic
{
	public SomaPieceStruct[] pieces = new SomaPieceStruct[0];
	public SomaGameStruct[] games = new SomaGameStruct[0];
	public int gameIndex = 0;
	public SomaArrowsStruct arrows = new SomaArrowsStruct();
	public SomaPieceMoveLimits moveLimits = new SomaPieceMoveLimits();
	public SomaDebugStruct debug = new SomaDebugStruct();
	/// <summary>
	/// Length of one move step; a quarter of it is the distance within which a piece cube fills a
	/// solution cube.
	/// </summary>
	public float cubeSize = 1.0f;
	public WindowEvaluateSoma windowEvaluate;

	[HideInInspector]
	public int selectedPiece = -1;
	[HideInInspector]
	public bool solved = false;

	protected CommonClickHandler commonClickHandler;

	public override void Awake()
	{
		base.Awake();

		commonClickHandler = new CommonClickHandler(10.0f, 0.025f);

		// Origins are taken here so RestartGame can return each piece to where the scene placed
		// it.
		foreach (SomaPieceStruct piece in pieces)
		{
			if (piece.transform)
			{
				piece.origPosition = piece.transform.position;
				piece.origRotation = piece.transform.rotation;
				piece.cubeRelativePositions = new Vector3[piece.transform.childCount];
				for (int i = 0; i < piece.transform.childCount; i++)
				{
					piece.cubeRelativePositions[i] = piece.transform.GetChild(i).localPosition;
				}
			}
		}
		UpdateCubePositions();
	}

	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);
		RestartGame();
	}

	public virtual void RestartGame()
	{
		foreach (SomaPieceStruct piece in pieces)
		{
			if (piece.transform)
			{
				piece.transform.position = piece.origPosition;
				piece.transform.rotation = piece.origRotation;
			}
		}
		selectedPiece = -1;
		solved = false;
		UpdateCubePositions();
	}

	public override void Update()
	{
		base.Update();

		// ExecuteInEditMode makes Update run in the editor too; input is read only while playing,
		// active and not yet solved.
		if (Application.isPlaying && isActive && !solved)
		{
			commonClickHandler.Update();
			if (commonClickHandler.leftButton.click)
			{
				DoClick();
			}
			commonClickHandler.Reset();
		}
	}

	public virtual void DoClick()
	{
		kCameraControl currentCamera = k.cameraManager.GetCurrentCamera();
		RaycastHit hit;
		// The ray only hits layers the current camera renders; no camera or no hit ignores the
		// click.
		if (!currentCamera || !Physics.Raycast(currentCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, currentCamera.GetComponent<Camera>().cullingMask))
		{
			return;
		}

		Transform hitTransform = hit.collider.transform;
		if (selectedPiece > -1)
		{
			// Arrows come before pieces only while a piece is selected; otherwise an arrow click
			// falls through to the piece search.
			if (IsArrow(hitTransform, arrows.arrowXMin)) { MovePiece(Vector3.left); return; }
			if (IsArrow(hitTransform, arrows.arrowXMax)) { MovePiece(Vector3.right); return; }
			if (IsArrow(hitTransform, arrows.arrowZMin)) { MovePiece(Vector3.back); return; }
			if (IsArrow(hitTransform, arrows.arrowZMax)) { MovePiece(Vector3.forward); return; }
			if (IsArrow(hitTransform, arrows.arrowY)) { TurnPiece(); return; }
		}

		// A hit on any child cube selects its piece; a click on anything else keeps the current
		// selection.
		for (int i = 0; i < pieces.Length; i++)
		{
			if (pieces[i].transform && IsInHierarchy(hitTransform, pieces[i].transform))
			{
				selectedPiece = i;
				return;
			}
		}
	}

	protected static bool IsArrow(Transform hitTransform, Transform arrow)
	{
		return arrow && IsInHierarchy(hitTransform, arrow);
	}

	/// <summary>
	/// True when t is root or below it.
	/// </summary>
	protected static bool IsInHierarchy(Transform t, Transform root)
	{
		for (; t != null; t = t.parent)
		{
			if (t == root)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Moves the selected piece one cube in direction, unless a cube of it would leave moveLimits.
	/// </summary>
	public virtual void MovePiece(Vector3 direction)
	{
		// Example with cubeSize 1 and x limits 0 to 3: moving right a piece with a cube at x 3
		// puts that cube at 4, so the move is undone and no check runs.
		SomaPieceStruct piece = pieces[selectedPiece];
		Vector3 move = direction * cubeSize;
		piece.transform.position += move;
		UpdateCubePositions();
		if (!IsInLimits(piece))
		{
			piece.transform.position -= move;
			UpdateCubePositions();
			return;
		}
		CheckSolution();
	}

	public virtual void TurnPiece()
	{
		SomaPieceStruct piece = pieces[selectedPiece];
		Quaternion rotation = piece.transform.rotation;
		// Left-multiplying turns the piece 90 degrees about the world y axis through its own
		// pivot.
		piece.transform.rotation = Quaternion.Euler(0f, 90f, 0f) * rotation;
		UpdateCubePositions();
		if (!IsInLimits(piece))
		{
			piece.transform.rotation = rotation;
			UpdateCubePositions();
			return;
		}
		CheckSolution();
	}

	public virtual bool IsInLimits(SomaPieceStruct piece)
	{
		foreach (Vector3 p in piece.cubeAbsolutePositions)
		{
			if (p.x < moveLimits.x.x - 0.001f || p.x > moveLimits.x.y + 0.001f ||
				p.y < moveLimits.y.x - 0.001f || p.y > moveLimits.y.y + 0.001f ||
				p.z < moveLimits.z.x - 0.001f || p.z > moveLimits.z.y + 0.001f)
			{
				return false;
			}
		}
		return true;
	}

	public virtual void UpdateCubePositions()
	{
		foreach (SomaPieceStruct piece in pieces)
		{
			if (piece.transform)
			{
				piece.cubeAbsolutePositions = new Vector3[piece.cubeRelativePositions.Length];
				for (int i = 0; i < piece.cubeRelativePositions.Length; i++)
				{
					// TransformPoint applies the piece's position, rotation and scale, so this
					// must run after every transform change before limits or the solution are
					// read.
					piece.cubeAbsolutePositions[i] = piece.transform.TransformPoint(piece.cubeRelativePositions[i]);
				}
			}
		}
	}

	/// <summary>
	/// Solved when every cube of the solution shape (the solution's children) has one piece cube
	/// on it and no piece cube is elsewhere.
	/// </summary>
	public virtual bool IsSolved()
	{
		if (gameIndex < 0 || gameIndex >= games.Length || !games[gameIndex].solution)
		{
			return false;
		}
		Transform solution = games[gameIndex].solution;
		int cubeCount = 0;
		foreach (SomaPieceStruct piece in pieces)
		{
			if (piece.transform && System.Array.IndexOf(games[gameIndex].excludedShapes, piece.transform) < 0)
			{
				cubeCount += piece.cubeAbsolutePositions.Length;
			}
		}
		// Example: a solution with 27 children needs the counted pieces to hold 27 cubes in all
		// before positions are compared.
		if (cubeCount != solution.childCount)
		{
			return false;
		}
		for (int i = 0; i < solution.childCount; i++)
		{
			Vector3 target = solution.GetChild(i).position;
			bool filled = false;
			foreach (SomaPieceStruct piece in pieces)
			{
				foreach (Vector3 p in piece.cubeAbsolutePositions)
				{
					// With cubeSize 1, a piece cube within 0.25 of a solution cube fills it.
					if (Vector3.Distance(p, target) < cubeSize * 0.25f)
					{
						filled = true;
					}
				}
			}
			if (!filled)
			{
				return false;
			}
		}
		return true;
	}

	public virtual void CheckSolution()
	{
		if (IsSolved())
		{
			// Setting solved stops input in Update; the selection is cleared before DoRight and
			// the evaluation window.
			solved = true;
			selectedPiece = -1;
			DoRight();
			if (windowEvaluate)
			{
				windowEvaluate.Show();
			}
		}
	}
}
