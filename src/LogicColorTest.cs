/*
 * Runs a browsable set of colour tests: Update builds a shuffled order of the data entries, moves
 * a pointer through it and switches the camera when the shown entry changes. Navigation comes from
 * the prev/next flags, which the fallback OnGUI arrows set, or from corner buttons found in the
 * scene in Awake. The solution flag controls whether the current entry's text is visible. The
 * camera-change callbacks hide that text before a switch and restore it afterwards.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class LogicColorTest : Logic
{
	/// <summary>
	/// Shuffled order of data indices; testIndexPointer indexes into this array, and testIndex is
	/// the data entry it yields.
	/// </summary>
	public int[] testIndexes = new int[0];
	public LogicColorTestData[] data = new LogicColorTestData[0];
	public float buttonPadding = 10;
	public float buttonSize = 1;
	public bool solution;
	public int testIndex;
	public int testIndexPointer;
	/// <summary>
	/// One-shot navigation requests; Update applies each one once and clears it.
	/// </summary>
	public bool prev;
	public bool next;
	public Texture2D leftButton;
	public Texture2D rightButton;
	public TemplateEvent solutionActive;
	public TemplateEvent solutionInactive;

	private int lastTestIndex;

	//controller
	private CornerButton cornerButtonLeft;
	private CornerButton cornerButtonRight;

	public override void DoEnterLogic(bool needReset)
	{
		// Using -1 makes the next Update see a change and call Switch, even when testIndexes is
		// already built from an earlier entry.
		lastTestIndex = -1;

		base.DoEnterLogic(needReset);
	}

	public override void DoExitLogic(bool needReset)
	{
		base.DoExitLogic(needReset);
	}

	public override void DoContinueLogic()
	{
		base.DoContinueLogic();
	}

	public override void DoGetCurrentQuestion()
	{
		base.DoGetCurrentQuestion();
	}

	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion();
	}

	public override void Awake()
	{
		base.Awake();

		//controller
		Component[] cornerButtons = FindObjectsOfType<CornerButton>();
		foreach (CornerButton cornerButton in cornerButtons)
		{
			// Matching is a case-sensitive substring test on the object name; a name containing
			// both words fills both fields.
			if (cornerButton.name.IndexOf("left") > -1) { cornerButtonLeft = cornerButton; }
			if (cornerButton.name.IndexOf("right") > -1) { cornerButtonRight = cornerButton; }
		}
	}

	public override void Start()
	{
		base.Start();
	}

	public virtual void GetTestIndexes()
	{
		int i = 0;
		testIndexes = new int[0];

		for (i = 0; i < data.Length; i++)
		{
			// Produces the identity order 0..data.Length-1 (three entries give {0,1,2}) before
			// shuffling.
			testIndexes = testIndexes.Concat(new int[] { i }).ToArray();
		}

		ShuffleIndexes(30);

		testIndex = testIndexes[0];
		// Seeding lastTestIndex with the first entry means the build itself triggers no Switch.
		lastTestIndex = testIndexes[0];
	}

	public virtual void ShuffleIndexes(int count)
	{
		int i = 0;
		int swap = 0;
		int r1 = 0;
		int r2 = 0;
		// Does count random pair swaps; a draw where r1 equals r2 is skipped, so fewer swaps can
		// happen.
		for (i = 0; i < count; i++)
		{
			r1 = UnityEngine.Random.Range(0, data.Length);
			r2 = UnityEngine.Random.Range(0, data.Length);
			if (r1 != r2)
			{
				swap = testIndexes[r1];
				testIndexes[r1] = testIndexes[r2];
				testIndexes[r2] = swap;
			}
		}
	}

	public override void Update()
	{
		base.Update();

		// Rebuilds the order whenever data holds more entries than the current order covers.
		if (testIndexes.Length < data.Length)
		{
			GetTestIndexes();
		}

		if (prev)
		{
			testIndexPointer -= 1;
			prev = false;
		}
		if (next)
		{
			testIndexPointer += 1;
			next = false;
		}

		//controller
		if (cornerButtonLeft != null) { cornerButtonLeft.visible = isActive; }
		if (cornerButtonRight != null) { cornerButtonRight.visible = isActive; }
		if (cornerButtonLeft != null && cornerButtonLeft.state)
		{
			testIndexPointer -= 1;
			cornerButtonLeft.state = false;
		}
		if (cornerButtonRight != null && cornerButtonRight.state)
		{
			testIndexPointer += 1;
			cornerButtonRight.state = false;
		}

		// Wraps around both ends: with four entries, -1 becomes 3 and 4 becomes 0.
		if (testIndexPointer < 0)
		{
			testIndexPointer = data.Length - 1;
		}
		if (testIndexPointer > data.Length - 1)
		{
			testIndexPointer = 0;
		}

		testIndex = testIndexes[testIndexPointer];

		if (lastTestIndex != testIndex)
		{
			Switch(testIndex);
			lastTestIndex = testIndex;
		}
	}

	public virtual void Switch(int testIndex)
	{
		// Every switch first hides the solution of the entry being left.
		SolutionOff();

		if (testIndex >= 0 && testIndex < data.Length)
		{
			if (data[testIndex] != null)
			{
				if (data[testIndex].camera)
				{
					DoSwitchCamera(data[testIndex].camera.name);
				}
			}
		}
	}

	public override void ResetLogic()
	{
		base.ResetLogic();
	}

	public override void ResetData()
	{
		base.ResetData();
	}

	public virtual void OnBeforeCameraChange(object _params)
	{
		// Text is hidden during the transition; OnCameraChange shows it again only if the solution
		// was on.
		SetTextVisibility(false);
	}

	public virtual void OnCameraChange(object _params)
	{
		SetTextVisibility(solution);
	}

	public virtual void SetTextVisibility(bool visible)
	{
		int i = 0;

		for (i = 0; i < data.Length; i++)
		{
			if (data[i] != null)
			{
				if (data[i].text)
				{
					// At most the current entry's text is visible.
					data[i].text.visible = visible && testIndex == i;
				}
			}
		}
	}

	public virtual void SolutionOn()
	{
		solution = true;

		SetTextVisibility(true);

		if (solutionActive)
		{
			solutionActive.StartEvent();
		}
	}

	public virtual void SolutionOff()
	{
		solution = false;

		SetTextVisibility(false);

		if (solutionInactive)
		{
			solutionInactive.StartEvent();
		}
	}

	public virtual void OnGUI()
	{
		int intButtonWidth = 50;
		int intButtonHeight = 25;
		Rect rectButtonLeft;
		Rect rectButtonRight;
		GUIStyle styleButton;

		// The drawn arrows are only a fallback when neither corner button was found.
		if (isActive && cornerButtonLeft == null && cornerButtonRight == null && k.screen)
		{
			if (leftButton && rightButton)
			{
				// Size follows the left texture: a 64-pixel width with skinSize 1.5 and buttonSize
				// 1 gives 96.
				intButtonWidth = Mathf.FloorToInt(leftButton.width * kGlobals.skinSize * buttonSize);
					intButtonHeight = Mathf.FloorToInt(leftButton.height * kGlobals.skinSize * buttonSize);
			}

			// Both buttons are centred vertically on the screen rectangle and inset by the scaled
			// padding.
			rectButtonLeft = new Rect((kScreen.rect.left) + buttonPadding * kGlobals.skinSize, (kScreen.rect.top + kScreen.rect.bottom) * 0.5f - intButtonHeight * 0.5f, intButtonWidth, intButtonHeight);
			rectButtonRight = new Rect((kScreen.rect.right) - intButtonWidth - buttonPadding * kGlobals.skinSize, (kScreen.rect.top + kScreen.rect.bottom) * 0.5f - intButtonHeight * 0.5f, intButtonWidth, intButtonHeight);

			styleButton = new GUIStyle();

			// ORing with the old value keeps a press pending until Update consumes it.
			prev = GUI.Button(rectButtonLeft, (leftButton) ? new GUIContent(leftButton) : new GUIContent("<<"), styleButton) || prev;
			next = GUI.Button(rectButtonRight, (rightButton) ? new GUIContent(rightButton) : new GUIContent(">>"), styleButton) || next;
		}
	}
}
