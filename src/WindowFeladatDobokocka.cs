/*
 * Shows a dice-roll table in a draggable window and drives the roll button under it.
 * SetArrayGame124, SetArrayGame3 and SetArrayGame5 supply the roll and result arrays and the game
 * type, and set hasArray and refreshData. Each Update reloads the labels from the language XML,
 * pushes the arrays and labels to the GUIHierarchyWindowQuizDobokocka, and maps gameType to a
 * table index. Content draws the table with GUILayout: ten roll rows, a label row, then six result
 * rows, with one colour column extra for Game3 and Game5 and another for Game5, mirrored for
 * right-to-left languages; on Repaint it resizes the window to fit. The footer button advances the
 * shared LogicControl, plays the "dobas" animation and hides itself until WaitForAnimW shows it
 * again after waitTime seconds.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class WindowFeladatDobokocka : kWindow
{
	/// <summary>
	/// Fixed height of every table row in Content; OnSkinChanged recomputes it from origLineHeight.
	/// </summary>
	public int lineHeight = 16;
	/// <summary>
	/// Captured in Awake so skin scaling always starts from the unscaled height and repeated skin
	/// changes do not compound.
	/// </summary>
	private int origLineHeight;
	/// <summary>
	/// Seconds passed to WaitForAnimW before the roll button is shown again.
	/// </summary>
	public int waitTime = 1;
	
	int scoreRight;
	int scoreWrong;
	int current;
	int maxQuestion;
	Rect currentRect;
	
	// struct data
	private int[] CUBE_1 = new int[10];
	/// <summary>
	/// The CUBE arrays hold one value per roll and are read at indexes 0 to 9 by Content, so arrays
	/// passed in need at least ten entries; only values above zero are drawn, anything else leaves
	/// a blank cell.
	/// </summary>
	private int[] CUBE_2 = new int[10];
	private int[] CUBE_3 = new int[10];
	/// <summary>
	/// RESULT and the colour arrays are read at indexes 0 to 5 by the six result rows, so they need
	/// at least six entries.
	/// </summary>
	private int[] RESULT = new int[6];
	private int[] BLUECUBE = new int[6];
	private int[] GREENCUBE = new int[6];
	private int[] YELLOWCUBE = new int[6];


	/// <summary>
	/// Found by scene path in Awake; DobasButtonClick advances its current logic entry.
	/// </summary>
	LogicControl logic;

	// Labels
	private string dobasLabel;
	/// <summary>
	/// Labels come from the CHILDNUM node: child 0 holds dobas, szam, szumma and dobasGomb, child 1
	/// holds kek, sarga and zold, child 2 holds osszeg, and child 3 holds the title.
	/// </summary>
	private string szamLabel;
	private string szummaLabel;
	private string kekLabel;
	private string sargaLabel;
	private string zoldLabel;
	private string osszegLabel;
	
	public int CHILDNUM;
	
	// game settings
	private string dobasGombLabel;
	/// <summary>
	/// One of "Game1" to "Game5"; Game3 adds the zold and sarga columns, Game5 also adds kek, and
	/// any other value draws like Game1.
	/// </summary>
	private string gameType;
	
	/// <summary>
	/// Shown or hidden by DobasButtonClick, WaitForAnimW and ResetButton; Footer only draws the
	/// button while this is true.
	/// </summary>
	private bool buttonVisible;
	private bool resetWindow;
	/// <summary>
	/// Content draws no table until a SetArrayGame call sets this.
	/// </summary>
	private bool hasArray;
	private bool isRTL;
	private bool isNonlatin;

	/// <summary>
	/// Lazily cast from the base guiHierarchyWindow in Update; stays null until that cast happens.
	/// </summary>
	private GUIHierarchyWindowQuizDobokocka guiHierarchyWindowQuizDobokocka;

	/// <summary>
	/// Remembers the title last sent, so SetTitle is called only when the title changes.
	/// </summary>
	private string lastTitle;
	/// <summary>
	/// One-shot flag that makes the next Update call RefreshData after the new arrays are pushed.
	/// </summary>
	private bool refreshData;

	private XMLNode node;

	/// <summary>
	/// Sets the title only when the CHILDNUM node has at least four children; otherwise title stays
	/// empty and Update and Content keep retrying. For right-to-left languages title gets the
	/// converted text while rawTitle keeps the XML value.
	/// </summary>
	protected virtual void LoadTitle()
	{
		XMLNode node = kData.language.dataXML;

		if (node.children[CHILDNUM].children.Length >= 4)
		{
			rawTitle = node.children[CHILDNUM].children[3].attributes["cim"];
			if (k.data.IsRightToLeft())
			{
				title = kConverter.TextToRTL (rawTitle);
				return;
			}
			title = rawTitle;
		}		
	}

	/// <summary>
	/// Runs every frame, and each frame hands the current array references and labels to the
	/// hierarchy window again, so replacing an array through a setter shows up on the next frame.
	/// </summary>
	public override void Update()
	{
		base.Update();

		if(kUtils.StringEmpty(title))
		{
			LoadTitle();
		}

		// The title is forwarded only once the hierarchy window exists and reports that it is
		// initialized.
		if(lastTitle != title && title != "" && guiHierarchyWindowQuizDobokocka && guiHierarchyWindowQuizDobokocka.IsInitialized())
		{
			guiHierarchyWindowQuizDobokocka.SetTitle(title, rawTitle);
			lastTitle = title;
		}

		// load labels
		node = kData.language.dataXML;

		if(node != null)
		{
			dobasLabel = kConverter.SimpleText(node.children[CHILDNUM].children[0].attributes["dobas"]);
			szamLabel = kConverter.SimpleText(node.children[CHILDNUM].children[0].attributes["szam"]);
			szummaLabel = kConverter.SimpleText(node.children[CHILDNUM].children[0].attributes["szumma"]); 

			kekLabel = kConverter.SimpleText(node.children[CHILDNUM].children[1].attributes["kek"]);
			sargaLabel = kConverter.SimpleText(node.children[CHILDNUM].children[1].attributes["sarga"]);
			zoldLabel = kConverter.SimpleText(node.children[CHILDNUM].children[1].attributes["zold"]);

			osszegLabel = kConverter.SimpleText(node.children[CHILDNUM].children[2].attributes["osszeg"]);
		}
		
		// On the first frame this cast happens and the method returns early, so the pushes below
		// start one frame later.
		if (guiHierarchyWindowQuizDobokocka == null)
		{
			guiHierarchyWindowQuizDobokocka = (GUIHierarchyWindowQuizDobokocka)guiHierarchyWindow;
			return;
		}

		guiHierarchyWindowQuizDobokocka.SetCube1(CUBE_1);
		guiHierarchyWindowQuizDobokocka.SetCube2(CUBE_2);
		guiHierarchyWindowQuizDobokocka.SetCube3(CUBE_3);

		guiHierarchyWindowQuizDobokocka.SetResult(RESULT);

		guiHierarchyWindowQuizDobokocka.SetBlue(BLUECUBE);
		guiHierarchyWindowQuizDobokocka.SetGreen(GREENCUBE);
		guiHierarchyWindowQuizDobokocka.SetYellow(YELLOWCUBE);

		guiHierarchyWindowQuizDobokocka.SetDobasLabel(dobasLabel);
		guiHierarchyWindowQuizDobokocka.SetSzamLabel(szamLabel);
		guiHierarchyWindowQuizDobokocka.SetSzummaLabel(szummaLabel);
		
		guiHierarchyWindowQuizDobokocka.SetKekLabel(kekLabel);
		guiHierarchyWindowQuizDobokocka.SetSargaLabel(sargaLabel);
		guiHierarchyWindowQuizDobokocka.SetZoldLabel(zoldLabel);

		guiHierarchyWindowQuizDobokocka.SetOsszegLabel(osszegLabel);

		// Runs after the arrays and labels are set, so the refresh sees the data from the latest
		// SetArrayGame call.
		if(refreshData)
		{
			guiHierarchyWindowQuizDobokocka.RefreshData();
			refreshData = false;
		}

		switch (gameType)
		{
			case "Game1":
				guiHierarchyWindowQuizDobokocka.SetTableIndex(0);
				break;
			case "Game2":
				guiHierarchyWindowQuizDobokocka.SetTableIndex(1);
				break;
			case "Game3":
				guiHierarchyWindowQuizDobokocka.SetTableIndex(2);
				break;
			case "Game4":
				guiHierarchyWindowQuizDobokocka.SetTableIndex(3);
				break;
			case "Game5":
				guiHierarchyWindowQuizDobokocka.SetTableIndex(4);
				break;
			default:
				guiHierarchyWindowQuizDobokocka.SetTableIndex(-1);
				break;
		}
	}
	
	
	
	
	/// <summary>
	/// Draws the table for the current game type and, on Repaint, resizes the window to the
	/// measured width and the height of the drawn group.
	/// </summary>
	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		float firstColumnWidth = 0f;
		float lastColumnWidth = 0f;
		float colColorWidth = 0f;

		if(kUtils.StringEmpty(title))
		{
			LoadTitle();
		}

		GUI.skin = k.skinManager.GetCurrentGUISkin();

		XMLNode node = kData.language.dataXML;
		
		int i = 0;
			
		Rect lastRect = new Rect();

		GUIStyle emptySeparator = new GUIStyle("Panel Window Separator");
		GUIStyle firstColumn = new GUIStyle("Label");
		GUIStyle standardStyle = new GUIStyle("Label");

		Texture2D emptySeparatorColor = GUI.skin.GetStyle("Text Game Button Selected").normal.background;

		// The label alignment belongs to the shared skin, so it is saved here and put back after
		// drawing to keep other labels unaffected.
		TextAnchor origAlign = GUI.skin.label.alignment;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;

		firstColumn.normal.background = emptySeparatorColor;
		firstColumn.margin.top = 0;
		firstColumn.margin.bottom = 0;
		firstColumn.fixedHeight = lineHeight;

		standardStyle.margin.top = 0;
		standardStyle.margin.bottom = 0;
		standardStyle.fixedHeight = lineHeight;
		
		// DRAWING CUBES
		if (node != null && hasArray)
		{
			// Word wrap is switched off so CalcSize returns single-line widths. For example, label
			// widths of 40 and 55 with 4 pixels of padding on each side give firstColumnWidth = 55
			// + 4 + 4 = 63.
			bool origWordWrap = firstColumn.wordWrap;
			firstColumn.wordWrap = false;


			firstColumnWidth = Mathf.Max(firstColumn.CalcSize(new GUIContent(dobasLabel)).x, firstColumn.CalcSize(new GUIContent(szamLabel)).x) + firstColumn.padding.left + firstColumn.padding.right;

			colColorWidth = Mathf.Max(new []{firstColumn.CalcSize(new GUIContent(kekLabel)).x, firstColumn.CalcSize(new GUIContent(sargaLabel)).x, firstColumn.CalcSize(new GUIContent(zoldLabel)).x}) + 
									firstColumn.padding.left + firstColumn.padding.right;
			lastColumnWidth = Mathf.Max(firstColumn.CalcSize(new GUIContent(szummaLabel)).x, firstColumn.CalcSize(new GUIContent(osszegLabel)).x) + 
									firstColumn.padding.left + firstColumn.padding.right;

			firstColumn.wordWrap = origWordWrap;

			// Column order follows the language data, not the isRTL argument.
			bool shouldBeRTL = k.data.IsRightToLeft();

			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal(GUILayout.Height(lineHeight));
			
			// First row - labels

			if (shouldBeRTL)
			{
				// In right-to-left order the columns are the reverse of the else branch. In Game3
				// and Game5 this header is blank because the roll rows leave that column empty.
				GUILayout.Label((gameType == "Game3" || gameType == "Game5") ? "" : osszegLabel, firstColumn, GUILayout.MinWidth(lastColumnWidth));

				if (gameType == "Game3" || gameType == "Game5")
				{
					GUILayout.Label(sargaLabel, firstColumn, GUILayout.MinWidth(colColorWidth));
					GUILayout.Label(zoldLabel, firstColumn, GUILayout.MinWidth(colColorWidth));
					if(gameType == "Game5")
					{
						GUILayout.Label(kekLabel, firstColumn, GUILayout.MinWidth(colColorWidth));
					}
				}
				
				GUILayout.Label(dobasLabel, firstColumn, GUILayout.MinWidth(firstColumnWidth));
			}
			else
			{
				// Left-to-right Game5 order is dobas, kek, zold, sarga, blank, so CUBE_1, CUBE_2
				// and CUBE_3 fall under kek, zold and sarga; in Game3 CUBE_2 falls under zold and
				// CUBE_1 under sarga.
				GUILayout.Label(dobasLabel, firstColumn, GUILayout.MinWidth(firstColumnWidth));
				
				if (gameType == "Game3" || gameType == "Game5")
				{
					if(gameType == "Game5")
					{
						GUILayout.Label(kekLabel, firstColumn, GUILayout.MinWidth(colColorWidth));
					}
					GUILayout.Label(zoldLabel, firstColumn, GUILayout.MinWidth(colColorWidth));
					GUILayout.Label(sargaLabel, firstColumn, GUILayout.MinWidth(colColorWidth));
				}

				GUILayout.Label((gameType == "Game3" || gameType == "Game5") ? "" : osszegLabel, firstColumn, GUILayout.MinWidth(lastColumnWidth));
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Box(emptySeparatorColor, emptySeparator);
			GUILayout.EndHorizontal();

			// Cubes data - 10 rows
			for (i = 1; i <= 10; i++) 
			{
				GUILayout.BeginHorizontal(GUILayout.Height(lineHeight));

				if (shouldBeRTL)
				{
					if (gameType == "Game3" || gameType == "Game5")
					{
						GUILayout.Label("", standardStyle, GUILayout.MinWidth(lastColumnWidth));
					}

					if (gameType == "Game5"  )
					{
						// A roll of zero or less gets an empty label of the same width, so the
						// columns stay aligned.
						if(CUBE_3[i - 1] > 0)
						{
							GUILayout.Label(kConverter.TextToRTL(CUBE_3[i - 1].ToString()), standardStyle, GUILayout.MinWidth(colColorWidth));
						}
						else
						{
							GUILayout.Label("", standardStyle, GUILayout.MinWidth(colColorWidth));
						}

						if(CUBE_2[i - 1] > 0)
						{
							GUILayout.Label(kConverter.TextToRTL(CUBE_2[i - 1].ToString()), standardStyle, GUILayout.MinWidth(colColorWidth));
						}
						else
						{
							GUILayout.Label("", standardStyle, GUILayout.MinWidth(colColorWidth));
						}
					}
					
					if(CUBE_1[i - 1] > 0)
					{
						// With no colour columns, the single roll cell takes the last column's
						// width in right-to-left order; in left-to-right order it uses
						// colColorWidth.
						GUILayout.Label(kConverter.TextToRTL(CUBE_1[i - 1].ToString()), standardStyle, GUILayout.MinWidth(gameType == "Game3" || gameType == "Game5" ? colColorWidth : lastColumnWidth));
					}
					else 
					{
						GUILayout.Label("", standardStyle, GUILayout.MinWidth(gameType == "Game3" || gameType == "Game5" ? colColorWidth : lastColumnWidth));
					}

					if(gameType == "Game3")
					{
						if(CUBE_2[i - 1] > 0)
						{
							GUILayout.Label(kConverter.TextToRTL(CUBE_2[i - 1].ToString()), standardStyle, GUILayout.MinWidth(gameType == "Game3" || gameType == "Game5" ? colColorWidth : lastColumnWidth));
						}
						else
						{
							GUILayout.Label("", standardStyle, GUILayout.MinWidth(gameType == "Game3" || gameType == "Game5" ? colColorWidth : lastColumnWidth));
						}
					}

					// With HasArabNumbers the dot is placed before the converted number, otherwise
					// after it.
					GUILayout.Label((k.data.HasArabNumbers() ? "." + kConverter.TextToRTL(i.ToString()) : kConverter.TextToRTL(i.ToString()) + "."), standardStyle, GUILayout.MinWidth(firstColumnWidth));
				}
				else 
				{
					GUILayout.Label(kConverter.TextToRTL(i.ToString()) + ".", standardStyle, GUILayout.MinWidth(firstColumnWidth));

					if(gameType == "Game3")
					{
						if(CUBE_2[i - 1] > 0)
						{
							GUILayout.Label(kConverter.TextToRTL(CUBE_2[i - 1].ToString()), standardStyle, GUILayout.MinWidth(colColorWidth));
						}
						else
						{
							GUILayout.Label("", standardStyle, GUILayout.MinWidth(colColorWidth));
						}
					}

					if(CUBE_1[i - 1] > 0)
					{
						GUILayout.Label(kConverter.TextToRTL(CUBE_1[i - 1].ToString()), standardStyle, GUILayout.MinWidth(colColorWidth));
					}
					else 
					{
						GUILayout.Label("", standardStyle, GUILayout.MinWidth(colColorWidth));
					}
					
					if (gameType == "Game5")
					{
						if(CUBE_2[i - 1] > 0)
						{
							GUILayout.Label(kConverter.TextToRTL(CUBE_2[i - 1].ToString()), standardStyle, GUILayout.MinWidth(colColorWidth));
						}
						else
						{
							GUILayout.Label("", standardStyle, GUILayout.MinWidth(colColorWidth));
						}

						if(CUBE_3[i - 1] > 0)
						{
							GUILayout.Label(kConverter.TextToRTL(CUBE_3[i - 1].ToString()), standardStyle, GUILayout.MinWidth(colColorWidth));
						}
						else
						{
							GUILayout.Label("", standardStyle, GUILayout.MinWidth(colColorWidth));
						}
					}

					if (gameType == "Game3" || gameType == "Game5")
					{
						GUILayout.Label("", standardStyle, GUILayout.MinWidth(lastColumnWidth));
					}
				}
				

				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				GUILayout.Box(emptySeparatorColor, emptySeparator);
				GUILayout.EndHorizontal(); //horizontal end
			}
			
			// Last row
			GUILayout.BeginHorizontal(GUILayout.Height(lineHeight));
			if (shouldBeRTL)
			{
				GUILayout.Label(szummaLabel, firstColumn, GUILayout.MinWidth(lastColumnWidth));

				if (gameType == "Game3" || gameType == "Game5")
				{
					GUILayout.Label(sargaLabel, firstColumn, GUILayout.MinWidth(colColorWidth));
					GUILayout.Label(zoldLabel, firstColumn, GUILayout.MinWidth(colColorWidth));
					
					if(gameType == "Game5")
					{
						GUILayout.Label(kekLabel, firstColumn, GUILayout.MinWidth(colColorWidth));
					}
				}				

				GUILayout.Label(szamLabel, firstColumn, GUILayout.MinWidth(firstColumnWidth));
			}
			else
			{
				GUILayout.Label(szamLabel, firstColumn, GUILayout.MinWidth(firstColumnWidth));
				
				if (gameType == "Game3" || gameType == "Game5")
				{
					if(gameType == "Game5")
					{
						GUILayout.Label(kekLabel, firstColumn, GUILayout.MinWidth(colColorWidth));
					}
					GUILayout.Label(zoldLabel, firstColumn, GUILayout.MinWidth(colColorWidth));
					GUILayout.Label(sargaLabel, firstColumn, GUILayout.MinWidth(colColorWidth));
				}

				GUILayout.Label(szummaLabel, firstColumn, GUILayout.MinWidth(lastColumnWidth));
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Box(emptySeparatorColor, emptySeparator);
			GUILayout.EndHorizontal();
			
			// RESULTS - 6 rows
			for (i = 1; i <= 6; i++) 
			{
				GUILayout.BeginHorizontal(GUILayout.Height(lineHeight));
				
				if (shouldBeRTL)
				{
					// Results are drawn in the last column, under the szumma label of the row
					// above.
					if (RESULT != null)
					{
						GUILayout.Label(kConverter.TextToRTL(RESULT[i - 1].ToString()), standardStyle, GUILayout.MinWidth(lastColumnWidth));
					}
					
					if (gameType == "Game3" || gameType == "Game5")
					{
						GUILayout.Label(kConverter.TextToRTL(YELLOWCUBE[i - 1].ToString()), standardStyle, GUILayout.MinWidth(colColorWidth));
						GUILayout.Label(kConverter.TextToRTL(GREENCUBE[i - 1].ToString()), standardStyle, GUILayout.MinWidth(colColorWidth));
						
						if(gameType == "Game5")
						{
							GUILayout.Label(kConverter.TextToRTL(BLUECUBE[i - 1].ToString()), standardStyle, GUILayout.MinWidth(colColorWidth));
						}
					}
					GUILayout.Label((k.data.HasArabNumbers() ? ":" + kConverter.TextToRTL(i.ToString()) : kConverter.TextToRTL(i.ToString()) + ":"), standardStyle, GUILayout.MinWidth(firstColumnWidth));
				}
				else
				{
					GUILayout.Label(kConverter.TextToRTL(i.ToString()) + ":", standardStyle, GUILayout.MinWidth(firstColumnWidth));

					if (gameType == "Game3" || gameType == "Game5")
					{
						if(gameType == "Game5")
						{
							GUILayout.Label(kConverter.TextToRTL(BLUECUBE[i - 1].ToString()), standardStyle, GUILayout.MinWidth(colColorWidth));
						}
						GUILayout.Label(kConverter.TextToRTL(GREENCUBE[i - 1].ToString()), standardStyle, GUILayout.MinWidth(colColorWidth));
						GUILayout.Label(kConverter.TextToRTL(YELLOWCUBE[i - 1].ToString()), standardStyle, GUILayout.MinWidth(colColorWidth));
					}
					
					if (RESULT != null)
					{
						GUILayout.Label(kConverter.TextToRTL(RESULT[i - 1].ToString()), standardStyle, GUILayout.MinWidth(lastColumnWidth));
					}				
				}
				

				GUILayout.EndHorizontal();

				// Separators are drawn only between result rows, so none follows the sixth.
				if (i < 6)
				{
					GUILayout.BeginHorizontal();
					GUILayout.Box(emptySeparatorColor, emptySeparator);
					GUILayout.EndHorizontal();
				}
			}

			GUILayout.EndVertical();

			// The rect of the whole vertical group; its height becomes the window height. It stays
			// empty when no table was drawn.
			lastRect = GUILayoutUtility.GetLastRect();

		}

		

		GUI.skin.label.alignment = origAlign;

		// Every event other than Layout and Repaint is marked used, so later GUI code in this pass
		// sees it as used.
		if (Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint)
		{
			Event.current.Use();
		}
		
		
		// window sizing
		if (eventReference.type == EventType.Repaint)
		{
			// Width is the sum of the column widths. For example, Game5 with widths 63, 40 and 50
			// gives 63 + 3 × 40 + 50 = 233.
			if (gameType == "Game1" || gameType == "Game2" || gameType == "Game4")
			{
				width = Mathf.FloorToInt(firstColumnWidth + lastColumnWidth);
			}
			else if (gameType == "Game3")
			{
				width = Mathf.FloorToInt(firstColumnWidth + (colColorWidth * 2) + lastColumnWidth);
			}
			else if (gameType == "Game5")
			{
				width = Mathf.FloorToInt(firstColumnWidth + (colColorWidth * 3) + lastColumnWidth);
			}
			else
			{
				width = Mathf.FloorToInt(firstColumnWidth + lastColumnWidth);
			}

			// dobasGombLabel is set in Footer, so the width uses the label read by the latest
			// Footer call.
			float minimumWidth = GUI.skin.GetStyle("Button").CalcSize(new GUIContent(dobasGombLabel)).x;

			if (width < minimumWidth)
			{
				width = Mathf.FloorToInt(minimumWidth);
			}
			ResizeToContentSize(width, Mathf.FloorToInt(lastRect.height));
		}
	}		

	
	/// <summary>
	/// Lets the whole header area drag the window when draggable is set.
	/// </summary>
	protected override void Header(Rect rect, bool isRTL, Event eventReference)
	{
		base.Header(rect, isRTL, eventReference);

		if (draggable)
		{
			GUI.DragWindow(rect);
		}
	}
	
	
	/// <summary>
	/// Reads the roll-button label and draws the button centred in the footer rect. For example, a
	/// 200×40 footer and an 80×20 button give a button at (60, 10).
	/// </summary>
	protected override void Footer(Rect rect, bool isRTL, Event eventReference)
	{
		base.Footer(rect, isRTL, eventReference);

		float width = rect.width;
		float height = rect.height;

		XMLNode node = kData.language.dataXML;
		
		if(node != null)
		{
			dobasGombLabel = kConverter.SimpleText(node.children[CHILDNUM].children[0].attributes["dobasGomb"]);
			
			Vector2 dobasSize = GUI.skin.GetStyle("Button").CalcSize(new GUIContent(dobasGombLabel));

			if (buttonVisible)
			{
				if (GUI.Button(new Rect((width / 2) - (dobasSize.x / 2), (height / 2) - (dobasSize.y / 2), dobasSize.x, dobasSize.y), dobasGombLabel))
				{
					DobasButtonClick();
				}
			}
		}
	}
	
	
	public virtual bool IsNextButtonVisible()
	{
		return buttonVisible;
	}
	/// <summary>
	/// Advances the current logic entry, restarts the "dobas" animation from the beginning and
	/// hides the button. It then stops this component's coroutines so an earlier timer cannot show
	/// the button early, and starts a new WaitForAnimW.
	/// </summary>
	public virtual void DobasButtonClick()
	{
		Debug.Log( this.gameObject.name  +" - DobasButtonClick" );
		logic.logics[logic.logicIndex].DoContinueLogic();
		
		// animate itt
		k.animations.Rewind("dobas");
		k.animations.Play("dobas");	
		
		buttonVisible = false;
		StopAllCoroutines();
		StartCoroutine("WaitForAnimW", waitTime);
	}
	
	
	/// <summary>
	/// Stores the unscaled line height before any skin change. If the scene path is not found, Find
	/// returns null and the GetComponent call throws.
	/// </summary>
	public override void Awake()
	{
		origLineHeight = lineHeight;
		logic = GameObject.Find("Main Template/logicControl").GetComponent<LogicControl>();		
	}
	
	public virtual void SetWindowSize(int newWidth, int newHeight)
	{
		currentRect.width = newWidth;
		currentRect.height = newHeight;
	}
	

	// single param
	public virtual void SetGameTpye(object[] _params)
	{
		// The first parameter must be a string, or the cast throws InvalidCastException.
		string _gameType = (string)_params[0];
		SetGameTpye(_gameType);	
	}
	// single param
	public virtual void SetGameTpye(string _gameType)
	{
		gameType = _gameType;
	}
	
	
	public virtual void SetScores(int _scoreRight, int _scoreWrong, int _current, int _maxQuestion)
	{
		scoreRight = _scoreRight;
		scoreWrong = _scoreWrong;
		current = _current;
		maxQuestion = _maxQuestion;
	}
	
	/// <summary>
	/// Replaces all seven references but sets neither hasArray nor refreshData, so the table
	/// appears only after a SetArrayGame call.
	/// </summary>
	public virtual void SetArrays(int[] _CUBE_1, int[] _CUBE_2, int[] _CUBE_3, int[] _RESULT, int[] _BLUECUBE, int[] _GREENCUBE, int[] _YELLOWCUBE)
	{
		CUBE_1 = _CUBE_1;
		CUBE_2 = _CUBE_2;
		CUBE_3 = _CUBE_3;
		
		RESULT = _RESULT;
		BLUECUBE = _BLUECUBE;
		GREENCUBE = _GREENCUBE;
		YELLOWCUBE = _YELLOWCUBE;
	}
	
	/// <summary>
	/// For Game1, Game2 and Game4 only CUBE_1 and RESULT are replaced; the other arrays keep their
	/// previous references.
	/// </summary>
	public virtual void SetArrayGame124(int[] _CUBE_1, string _gameType, int[] _RESULT)
	{
		CUBE_1 = _CUBE_1;
		gameType = _gameType;
		RESULT = _RESULT;

		hasArray = true;
		refreshData = true;
	}
	
	/// <summary>
	/// For Game3 the blue array and CUBE_3 keep their previous references, since that layout never
	/// reads them.
	/// </summary>
	public virtual void SetArrayGame3(int[] _CUBE_1, int[] _CUBE_2, string _gameType, int[] _RESULT, int[] _YELLOWCUBE, int[] _GREENCUBE)
	{
		CUBE_1 = _CUBE_1;
		CUBE_2 = _CUBE_2;
		gameType = _gameType;
		RESULT = _RESULT;
		YELLOWCUBE = _YELLOWCUBE;
		GREENCUBE = _GREENCUBE;

		hasArray = true;
		refreshData = true;
	}
	
	/// <summary>
	/// Game5 replaces every array, because its layout reads all three cubes and all three colours.
	/// </summary>
	public virtual void SetArrayGame5(int[] _CUBE_1, int[] _CUBE_2, int[] _CUBE_3, string _gameType, int[] _RESULT, int[] _BLUECUBE, int[] _GREENCUBE, int[] _YELLOWCUBE)
	{
		CUBE_1 = _CUBE_1;
		CUBE_2 = _CUBE_2;
		CUBE_3 = _CUBE_3;
		gameType = _gameType;		
		RESULT = _RESULT;
		BLUECUBE = _BLUECUBE;
		GREENCUBE = _GREENCUBE;
		YELLOWCUBE = _YELLOWCUBE;

		hasArray = true;
		refreshData = true;
	}

	
	/// <summary>
	/// Runs by name from DobasButtonClick and shows the roll button again after the given number of
	/// seconds.
	/// </summary>
	public virtual IEnumerator WaitForAnimW(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		buttonVisible = true;
	}
	
	// single param
	public virtual void ResetWindow(bool _resetWindow)
	{
		resetWindow = _resetWindow;	
	}
	// single param
	public virtual void ResetButton(bool _buttonVisible)
	{
		buttonVisible = _buttonVisible;
	}

	
	/// <summary>
	/// Scales from the stored original height. For example, 16 at skin size 1.5 gives
	/// FloorToInt(24) = 24.
	/// </summary>
	public virtual void OnSkinChanged(object[] _params)
	{
		lineHeight = Mathf.FloorToInt(origLineHeight * kGlobals.skinSize);
	}

	/// <summary>
	/// Only the title is reloaded here; Update reads the labels again every frame.
	/// </summary>
	public override void OnLanguageChanged(object[] _params)
	{
		LoadTitle();		
	}

    /// <summary>
    /// Reports GUIHierarchyWindowQuizDobokocka, the type Update casts guiHierarchyWindow to.
    /// </summary>
    public override Type GetGUIHierarchyWindowType()
    {
		return typeof(GUIHierarchyWindowQuizDobokocka);
    }
}
