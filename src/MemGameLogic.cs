/*
 * Runs a memory card game on the child renderers of this object and reports a finished game as a
 * right answer. Each card has a target y rotation in rots, where 180 marks a turned card and 0 a
 * card turned back. Update eases every card toward its target each frame. A click flips the hit
 * card through CheckCards, which first settles any pair already turned: matching pictures are
 * hidden and counted, and every card turns back. CheckTimer settles a pair once timeOut passes
 * after the last click.
 */
using UnityEngine;

[System.Serializable]
public class CreateMemGame : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
}

[System.Serializable]
public class MemGameLogic : LogicQuiz
{
	public bool miniGameEnabled;
	
	public Texture[] pics;
	public float rotationSpeed = 5.0f;
	
	private Renderer[]cards = new Renderer[0];
	private float[]rots;

	private int clicks;

	private float timer;
	private float timeOut = 1.0f;
	/// <summary>
	/// Holds the two turned cards that CheckCards compares.
	/// </summary>
	private GameObject[] tempCards = new GameObject[2];

	/// <summary>
	/// Counts hidden cards, two per matched pair. The game ends when this reaches the number of
	/// cards.
	/// </summary>
	private int flippedTotal;
	
	private Vector3 tempPos;

	private Ray ray;
	private RaycastHit hit;

	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);
		ResetWindowQuiz();
		StartMiniGame();
	}

	public override void DoExitLogic(bool needReset)
	{
		base.DoExitLogic(needReset);
	}

	public override void Awake()
	{
		base.Awake();

		cards = gameObject.GetComponentsInChildren<Renderer>();
		rots = new float[cards.Length];

		miniGameEnabled = false;

		PrepareCards();

		RandomizeCards();
	}

	public override void Update()
	{
		ray = new Ray();
		hit = new RaycastHit();

		base.Update();

		if (miniGameEnabled)
		{
			int touches = Input.touchCount;
			bool mouse = false;
			mouse = Input.GetButtonDown("Fire1");

			// Reacts to a Fire1 press or to a single touch lifting off.
			if (mouse || (touches == 1 && Input.GetTouch(0).phase == TouchPhase.Ended))
			{
				if (mouse)
					ray = k.cameraManager.GetCurrentCamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
				else
					ray = k.cameraManager.GetCurrentCamera().GetComponent<Camera>().ScreenPointToRay(Input.GetTouch(0).position);

				int lastCard = 0;
				foreach (Renderer card in cards) {

					// Only visible cards whose collider is hit within 120 units count. Restarting
					// the timer keeps a pair turned for timeOut seconds after the last click.
					if (card.gameObject.GetComponent<Collider>().Raycast(ray, out hit, 120.0f) && card.gameObject.GetComponent<Renderer>().enabled)
					{
						CheckCards(lastCard);
						timer = Time.time;
					}
					lastCard++;
				}


			}

			RotateCards();

			CheckTimer();
		}
	}

	public virtual void RandomizeCards()
	{
		// A fresh zeroed array sets every target to 0, and ResetCards snaps all cards there at
		// once instead of easing them.
		rots = new float[cards.Length];
	

		ResetCards();

		if (pics == null || pics.Length == 0)
			return;

		int x, y, z, w;

		// Shuffles the pictures, then gives each one to two consecutive cards, so pics needs at
		// least half as many entries as there are cards.
		for (x = 0; x < Random.Range(100,1000); x++)
		{
			int r1 = Random.Range(0, pics.Length);
			int r2 = Random.Range(0, pics.Length);

			Texture tempPic = pics[r1];

			pics[r1] = pics[r2];
			pics[r2] = tempPic;
		}
		
		y = 0;
		z = 0;
		
		foreach (Renderer card in cards)
		{
			card.GetComponent<Renderer>().material.mainTexture = pics[z];
			y++;
			
			if (y == 2)
			{
				y = 0;
				z++;
			}
		}
		
		
		// Swaps card textures at random so each pair is not left side by side.
		for (w = 0; w < 100; w++)
		{
			int r1 = Random.Range(0, cards.Length);
			int r2 = Random.Range(0, cards.Length);

			Texture tempPic = cards[r1].GetComponent<Renderer>().material.mainTexture;

			cards[r1].GetComponent<Renderer>().material.mainTexture = cards[r2].GetComponent<Renderer>().material.mainTexture;
			cards[r2].GetComponent<Renderer>().material.mainTexture = tempPic;
		}
	}

	public virtual void StartMiniGame()
	{
		miniGameEnabled = true;
		flippedTotal = 0;

		foreach (Renderer card in cards)
		{
			// The collider is needed because clicks are found by raycasting against each card's
			// collider.
			card.enabled = this.enabled;

			if (!card.gameObject.GetComponent<Collider>())
				card.gameObject.AddComponent<BoxCollider>();
		}

		RandomizeCards();

	}

	public virtual void ResetCards()
	{
		int r = 0;
		foreach (Renderer card in cards)
		{
			tempPos = card.transform.localEulerAngles;
			tempPos.y = rots[r];
			
			card.transform.localEulerAngles = tempPos;
			r++;
		}
	}

	public virtual void RotateCards()
	{
		int r = 0;
		foreach (Renderer card in cards)
		{
			tempPos = card.transform.localEulerAngles;
			// Moves a fraction of the remaining angle each frame, so the turn slows as the card
			// nears its target.
			tempPos.y = Mathf.Lerp(card.transform.localEulerAngles.y, rots[r], Time.deltaTime*rotationSpeed);
			card.transform.localEulerAngles = tempPos;
			r++;
		}
	}

	public virtual void CheckCards(int cc)
	{
		int r = 0;
		clicks = 0;
		int x = 0;

		foreach (Renderer card in cards)
		{
			if (rots[r] == 180.0F)
			{
				tempCards[x] = card.gameObject;
				x++;
			}

			r++;
		}

		
		if (x > 1)
		{
			r = 0;

			// A match hides both cards and adds two to the count. Turned cards go back either way.
			if (tempCards[0].GetComponent<Renderer>().material.mainTexture == tempCards[1].GetComponent<Renderer>().material.mainTexture)
			{
				tempCards[0].GetComponent<Renderer>().enabled = false;
				tempCards[1].GetComponent<Renderer>().enabled = false;
				flippedTotal++;
				flippedTotal++;
			}
			
			foreach (Renderer card in cards)
			{
				rots[r] = 0.0F;
				r++;
			}
		}

		// The timer passes -1, which settles a pair without turning a new card.
		if (cc >= 0)
			rots[cc] = 180.0F;
		
		
		if (flippedTotal >= cards.Length)
		{
			flippedTotal = 0;
			miniGameEnabled = false;
			DoEndGame();
		}

	}

	public virtual void DoEndGame()
	{
		DoRight();
	}

	public virtual void CheckTimer()
	{
		if (Time.time - timeOut > timer)
		{
			CheckCards(-1);
		}
	}

	public virtual void PrepareCards()
	{
		int r = 0;
		foreach (Renderer card in cards)
		{
			rots[r] = 0.0F;
			r++;
		}
		
		RandomizeCards();
	}
}
