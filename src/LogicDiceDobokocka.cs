/*
 * Runs five dice-throwing exercises that differ in how many dice are thrown and how results are
 * recorded. A start call or an inspector flag selects the game type and resets everything.
 * Entering the logic throws at once: DoStartGame draws random faces, shows matching die objects,
 * then a coroutine waits waitTime and calls DoGame. DoGame records the throw in the per-throw and
 * per-face arrays and hands them to the task window. A series holds ten throws, and the next throw
 * starts a fresh series.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LogicDiceDobokocka : Logic
{

	public float waitTime = 3f;
	public LogicDiceGameType type;
	
	// system
	private object[] arrayObjects = new object[0];
	private object[] arrayClicks = new object[0];
	/// <summary>
	/// Faces of the latest throw, each 1 to 6.
	/// </summary>
	private int randomNumber1 = 1;
	private int randomNumber2 = 1;
	private int randomNumber3 = 1;
	/// <summary>
	/// CUBE arrays hold one value per throw of the series; RESULT and the colour arrays count how
	/// often each face came up.
	/// </summary>
	private int[] CUBE_1 = new int[10];
	private int[] CUBE_2 = new int[10];
	private int[] CUBE_3 = new int[10];
	private int[] RESULT = new int[6];
	private int[] BLUECUBE = new int[6];
	private int[] GREENCUBE = new int[6];
	private int[] YELLOWCUBE = new int[6];


	//controller
	public kCameraControl gameCamera;
	public bool start1;
	public bool start2;
	public bool start3;
	public bool start4;
	public bool start5;
	public kCustomWindow windowFeladat;

	// specific
	private XMLNode randomNodes;
	/// <summary>
	/// Number of throws recorded in the current series, used as the next CUBE slot.
	/// </summary>
	private int level;
	
	public override void Awake()
	{
		base.Awake();

		if (type == LogicDiceGameType.None)
		{
			DoHaltGame();
		}
		else
		{
			DoBeforeStartGame();
		}
	}

	public virtual void StartGame(LogicDiceGameType _type)
	{
		// Every listed game type takes the same path and differs only in the stored type; None
		// halts instead.
		switch (_type)
		{
			case LogicDiceGameType.None:
				type = _type;
				DoHaltGame();
				return;

			case LogicDiceGameType.Game1:
				type = _type;
				DoBeforeStartGame();
				return;
				
			case LogicDiceGameType.Game2:
				type = _type;
				DoBeforeStartGame();
				return;
			case LogicDiceGameType.Game3:
				type = _type;
				DoBeforeStartGame();
				return;
			case LogicDiceGameType.Game4:
				type = _type;
				DoBeforeStartGame();
				return;
			case LogicDiceGameType.Game5:
				type = _type;
				DoBeforeStartGame();
				return;
				
		}
	}
	
	public virtual IEnumerator WaitForAnimG(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
				
		DoGame();
	}
	
	public virtual void DoHaltGame()
	{
		// DoHaltGame and DoBeforeStartGame run the same steps; only the caller's type differs.
		DoHideAllObjects();
		ResetGame();
		(windowFeladat as WindowFeladatDobokocka).ResetWindow(false);
		(windowFeladat as WindowFeladatDobokocka).ResetButton(true);
	}
	
	public virtual void DoBeforeStartGame()
	{
		
		DoHideAllObjects();

		ResetGame();
		
		(windowFeladat as WindowFeladatDobokocka).ResetWindow(false);
		(windowFeladat as WindowFeladatDobokocka).ResetButton(true);
	}

	public virtual void DoStartGame()
	{
		// Stops a pending delayed DoGame, so starting again does not record the earlier throw.
		StopAllCoroutines();

		if (level == 0)
			(windowFeladat as WindowFeladatDobokocka).ResetWindow(false);
		else
			(windowFeladat as WindowFeladatDobokocka).ResetWindow(true);

		DoHideAllObjects();
		
		// The integer overload excludes the upper bound, so each die gives 1 to 6.
		randomNumber1 = Random.Range(1, 7);
		randomNumber2 = Random.Range(1, 7);
		randomNumber3 = Random.Range(1, 7);
				
		switch (type)
		{
			case LogicDiceGameType.Game1:
				// The face number is appended to the object path, so only the model for the thrown
				// face is shown.
				k.objects.SetVisible("dobas/elso/elsodummy/kocka_elsokek_"+randomNumber1, true);	
				break;
			
			case LogicDiceGameType.Game2:
				k.objects.SetVisible("dobas/elso/elsodummy/kocka_elsokek_"+randomNumber1, true);
				k.objects.SetVisible("dobas/masodik/_dummy/masodikdummy/kocka_masodikkek_"+randomNumber2, true);
				break;
							
			case LogicDiceGameType.Game3:
				// Game3 uses two dice, shown at the second and third positions.
				k.objects.SetVisible("dobas/harmadik/_dummy2/harmadikdummy/kocka_sarga_"+randomNumber1, true);
				k.objects.SetVisible("dobas/masodik/_dummy/masodikdummy/kocka_zold_"+randomNumber2, true);
				break;
				
			case LogicDiceGameType.Game4:
				k.objects.SetVisible("dobas/elso/elsodummy/kocka_elsokek_"+randomNumber1, true);	
				k.objects.SetVisible("dobas/masodik/_dummy/masodikdummy/kocka_masodikkek_"+randomNumber2, true);
				k.objects.SetVisible("dobas/harmadik/_dummy2/harmadikdummy/kocka_harmadikkek_"+randomNumber3, true);
				break;
				
			case LogicDiceGameType.Game5:
				k.objects.SetVisible("dobas/elso/elsodummy/kocka_elsokek_"+randomNumber1, true);
				k.objects.SetVisible("dobas/masodik/_dummy/masodikdummy/kocka_zold_"+randomNumber2, true);
				k.objects.SetVisible("dobas/harmadik/_dummy2/harmadikdummy/kocka_sarga_"+randomNumber3, true);
				break;
				
		}
		
		// Started by name, so the StopAllCoroutines calls can cancel it before DoGame runs.
		StartCoroutine("WaitForAnimG", waitTime);
		
	}
	
	public virtual void DoGame()
	{
		(windowFeladat as WindowFeladatDobokocka).ResetWindow(true);

		if (type == LogicDiceGameType.Game1)
		{
			// The eleventh throw (level 10) clears the series and is recorded as the first throw
			// of a new one.
			if (level>9)
			{
				ResetGame ();
			}
			// Faces are 1-based, so a 3 increments RESULT[2].
			RESULT[randomNumber1-1]++;
			CUBE_1[level] = randomNumber1;
			(windowFeladat as WindowFeladatDobokocka).SetArrayGame124(CUBE_1,"Game1",RESULT);
			level++;
			
			
			return;
		}
		
		if (type == LogicDiceGameType.Game2)
		{
			if (level>9)
			{
				ResetGame ();
			}
			RESULT[randomNumber1-1]++;
			RESULT[randomNumber2-1]++;
			// Stores the sum of both dice, 2 to 12; a 4 and a 5 record 9, while RESULT counts each
			// face separately.
			CUBE_1[level] = randomNumber1 +randomNumber2;
			(windowFeladat as WindowFeladatDobokocka).SetArrayGame124(CUBE_1,"Game2",RESULT);
			level++;
			return;
		}
		
		if (type == LogicDiceGameType.Game3)
		{
			if (level>9)
			{
				ResetGame ();
			}
			RESULT[randomNumber1-1]++;
			YELLOWCUBE[randomNumber1-1]++;
			RESULT[randomNumber2-1]++;
			GREENCUBE[randomNumber2-1]++;
			// Game3 keeps each die's face in its own array instead of a sum.
			CUBE_1[level] = randomNumber1;
			CUBE_2[level] = randomNumber2;
			(windowFeladat as WindowFeladatDobokocka).SetArrayGame3(CUBE_1,CUBE_2,"Game3",RESULT,YELLOWCUBE,GREENCUBE);
			level++;
			return;
		}
		
		
		if (type == LogicDiceGameType.Game4)
		{
			if (level>9)
			{
				ResetGame ();
			}
			RESULT[randomNumber1-1]++;
			RESULT[randomNumber2-1]++;
			RESULT[randomNumber3-1]++;
			// Sum of three dice, 3 to 18.
			CUBE_1[level] = randomNumber1 +randomNumber2 +randomNumber3;
			(windowFeladat as WindowFeladatDobokocka).SetArrayGame124(CUBE_1,"Game4",RESULT);
			level++;
			return;
		}
		
		
		if (type == LogicDiceGameType.Game5)
		{
			if (level>9)
			{
				ResetGame ();
			}
			RESULT[randomNumber1-1]++;
			BLUECUBE[randomNumber1-1]++;
			RESULT[randomNumber2-1]++;
			GREENCUBE[randomNumber2-1]++;
			RESULT[randomNumber3-1]++;
			YELLOWCUBE[randomNumber3-1]++;
			// Game5 records each die separately and also counts faces per colour.
			CUBE_1[level] = randomNumber1;
			CUBE_2[level] = randomNumber2;
			CUBE_3[level] = randomNumber3;
			(windowFeladat as WindowFeladatDobokocka).SetArrayGame5(CUBE_1,CUBE_2,CUBE_3,"Game5",RESULT,BLUECUBE,GREENCUBE,YELLOWCUBE);
			level++;
			return;
		}
		
	}
	
	public virtual void DoHideAllObjects()
	{
		k.objects.SetVisible("@dobas", false);
	}
	
	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);

		// Entering goes straight into a first throw.
		DoContinueLogic();
	}

	public override void DoContinueLogic()
	{
		base.DoContinueLogic();

		DoStartGame();
	}

	public virtual void DoExitLogic()
	{
		DoHaltGame();
	}

	public override void DoGetCurrentQuestion()
	{
		base.DoGetCurrentQuestion();
	}

	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion();
	}

	public override void Update()
	{
		base.Update();

		// One-shot flags that start a game and are cleared once handled.
		if (start1)
		{
			StartGame(LogicDiceGameType.Game1);
			start1 = false;
		}

		if (start2)
		{
			StartGame(LogicDiceGameType.Game2);
			start2 = false;
		}

		if (start3)
		{
			StartGame(LogicDiceGameType.Game3);
			start3 = false;
		}

		if (start4)
		{
			StartGame(LogicDiceGameType.Game4);
			start4 = false;
		}

		if (start5)
		{
			StartGame(LogicDiceGameType.Game5);
			start5 = false;
		}
	}
	
	public virtual void ResetGame(object[] _params)
	{
		ResetGame();
	}

	public virtual void ResetGame()
	{
		// Also cancels any pending DoGame.
		StopAllCoroutines();

		level = 0;
		CUBE_1 = new int[10];
		CUBE_2 = new int[10];
		CUBE_3 = new int[10];
		RESULT = new int[6];
		BLUECUBE = new int[6];
		GREENCUBE = new int[6];
		YELLOWCUBE = new int[6];

		
		for (int i=0;i<6;i++)
		{
			
			RESULT[i] = 0;
		}
		
		for (int i=0;i<6;i++)
		{
			
			BLUECUBE[i] = 0;
		}
		
		for (int i=0;i<6;i++)
		{
			
			GREENCUBE[i] = 0;
		}
		
		for (int i=0;i<6;i++)
		{
			
			YELLOWCUBE[i] = 0;
		}

		(windowFeladat as WindowFeladatDobokocka).SetArrays(CUBE_1, CUBE_2, CUBE_3, RESULT, BLUECUBE, GREENCUBE, YELLOWCUBE);
	}
	
	public override void ResetLogic()
	{
		base.ResetLogic();

		ResetGame();
	}

	public override void ResetData()
	{
		base.ResetData();
	}
}
