/*
 * Runs a puzzle in which the player turns a textured object until it lines up, moving between an
 * idle demo spin, an active round and a solved state. Entering or continuing the logic starts the
 * demo and shows the difficulty window. Its callback sets the difficulty and raises gameIsOn, and
 * Update reacts by calling Reset, which picks a mesh of that difficulty and starts loading a
 * matching image. During a round the player drags the object until two rays cast from it hit the
 * two aim targets. That starts a short countdown which ends the round and shows the next button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using System.Linq;

[Serializable]
public class BlueprintLogic : Logic {

	public bool demoMode;
	public Vector3[] demoRotationVectors;
	private Vector3 demoRotationVector;
	public float test = 0.001f;
	public bool changeDemoDirectionVector = true;
	public float demoRotateSpeed = 0.2f;
	public float demoRotateEndSpeed = 5;
	public GUISkin skin;
	public Texture2D[] images = new Texture2D[0];
	public Texture2D textureNextButton;
	public BlueprintGameClickHandlerClass clickHandler = new BlueprintGameClickHandlerClass();
	public BlueprintControlClass controls = new BlueprintControlClass();
	public Camera gameCamera;
	public GameObject item;
	public Texture2D image;
	public GameObject aimTarget;
	public GameObject aimTargetUpward;
	public bool gameIsOn;
	public bool lastGameIsOn;
	public float dampening = 8;
	public float zAxisCorrectionSpeed = 10;
	public BlueprintTextureClass[] textures;
	public BlueprintMeshClass[] meshes;
	public Mesh planeMesh;
	public int difficulty;
	public GameObject backgroundObject;
	public bool countDownStarted;
	public int sphereImageCount;
	public int wideImageCount;
	public int normalImageCount;
	public string currentImageType = "";
	/// <summary>
	/// GetMesh redraws an image pick whose name matches an entry here.
	/// </summary>
	public string[] seenImages = new string[0];
	public bool help;
	public int XMLChildNum;
	/// <summary>
	/// Found in Start and may be null, in which case showing and hiding the window are skipped.
	/// </summary>
	private WindowDifficulty windowSzint;
	public VirtualScreenRect rect;
	public float lerpY;
	private Vector3 tempPos;

	/* StartGameWindow callback functions */
	public virtual void SetDifficulty (object[] _params)
	{
		// Both overloads take the difficulty from the first element and start a round; this form
		// converts any convertible value, so a boxed "2" also works.
		this.difficulty = Convert.ToInt32(_params[0]);
		DoStartGame();
	}

	public virtual void SetDifficulty (int[] _params)
	{
		this.difficulty = _params[0];
		DoStartGame();
	}
	
	/* callback functions */

	public override void DoEnterLogic (bool needReset)
	{
		base.DoEnterLogic(needReset);

		// No round starts here; it waits for SetDifficulty to be called.
		StartGame();
	}

	public override void DoExitLogic (bool needReset)
	{
		base.DoExitLogic(needReset);
	}

	public override void DoContinueLogic ()
	{
		base.DoContinueLogic();

		StartGame();
	}

	public override void DoStartCurrentQuestion ()
	{
		base.DoStartCurrentQuestion();
	}

	public override void ResetLogic ()
	{
		base.ResetLogic();
	}
	
	public override void ResetData ()
	{
		base.ResetData();
	}
	
	public override void ResetWindows ()
	{
		base.ResetWindows();
	}

	/* custom functions */
	public float helpSize = 1;
	public float helpSizePx = 255;
	public float helpGap = 10;
	private float lerpedHelpY = -1000;
	/// <summary>
	/// Records the button state for this frame. When the mouse and touch input are free and the
	/// pointer is not over a GUI element, it also stores in hit the hit nearest the current camera
	/// along the pointer ray. Otherwise hit keeps its old value, which Update still uses while
	/// dragging.
	/// </summary>
	public virtual void ClickHandler ()
	{
		clickHandler.buttonDown = Input.GetButton("Fire1");
		
		Camera cam = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();
		
		if (cam != null && k.input.IsMouseFree() == true && k.input.IsTouchFree() == true && k.input.IsMouseOverGUIElement() == false) {
			RaycastHit[] hits = Physics.RaycastAll(cam.ScreenPointToRay(Input.mousePosition), float.PositiveInfinity);
			int closestHit = -1;
			
			if (hits.Length != 0) {
				float closestHitDist = float.PositiveInfinity;
				// RaycastAll returns hits in no set order, so the nearest one is found by
				// measuring each hit's distance to the camera.
				for (int i = 0; i < hits.Length; i++) {
					hit = hits[i];
					
					float hitDist = Vector3.Distance(hit.point, cam.transform.position);
					if (closestHitDist > hitDist) {
						closestHitDist = hitDist;
						closestHit = i;
					}
				}
				hit = hits[closestHit];
			}
		}
	}

	public virtual void StartGame ()
	{
		// The demo goes first because StartDemo calls Reset, which hides the difficulty window;
		// showing it afterwards leaves it visible.
		StartDemo();

		if (windowSzint != null) {
			windowSzint.Show();
		}
	}

	public virtual void StartDemo ()
	{
		Reset();
		demoMode = true;
		lerpedDemoRotateEndSpeed = 0;
		gameIsOn = false;
		item.transform.rotation = Quaternion.Euler(-90, 0, 0);
		// Random.Range with int bounds excludes the upper bound, so the index stays in
		// 0..Length-1.
		demoRotationVector = demoRotationVectors[Mathf.FloorToInt(UnityEngine.Random.Range(0, demoRotationVectors.Length))];
		lerpedDemoRotationVector = demoRotationVector;
		// The speed target must start positive; Update then flips its sign so the spin swings back
		// and forth.
		demoRotateEndSpeed = Mathf.Abs(demoRotateEndSpeed);
	}
	
	protected virtual void LoadButtonTextures () {
		// While this texture stays null, OnGUI falls back to a plain text button.
		string btnNextURL = kSkinManager.skin.prefix + "GUI Button Next";
		if (kService.data.IsRightToLeft()) {
			this.textureNextButton = k.skinManager.LoadAsset(btnNextURL + " RTL", typeof(Texture2D)) as Texture2D;
		} else {
			this.textureNextButton = k.skinManager.LoadAsset(btnNextURL + " LTR", typeof(Texture2D)) as Texture2D;
		}
	}

	/* default functions */

	public override void Start ()
	{
		base.Start();
		
		windowSzint = FindObjectOfType(typeof(WindowDifficulty)) as WindowDifficulty;
		seenImages = new String[0];
	}

	public virtual void OnDataLoaded () {
		StartDemo();
	}

	public virtual void OnSkinLoaded () {
		LoadButtonTextures();
	}
	
	public virtual void OnSkinChanged () {
		LoadButtonTextures();
	}

	public virtual void Reset ()
	{
		if (windowSzint != null) {
			windowSzint.Hide();
		}
		// GetMesh hides the renderer again at once; it reappears only when Update applies the
		// newly loaded image.
		item.GetComponent<Renderer>().enabled = true;
		GetMesh();
		buttonNextVisible = false;
	}

	public virtual void UpdateBackground ()
	{
		if (backgroundObject != null) {
			if (gameCamera != null) {

			}
		}
	}

	/// <summary>
	/// Target rotation for the parent; while it is identity, as set in Awake, Update does not
	/// rotate the parent.
	/// </summary>
	private Quaternion desiredRotation;
	private Quaternion originalDesiredRotation;
	/// <summary>
	/// Nearest pointer hit from ClickHandler, kept between frames.
	/// </summary>
	private RaycastHit hit;
	private Ray aimRay;
	/// <summary>
	/// Result of the ray along the item's local up axis; aimHitUpward holds the result of the ray
	/// along its local forward axis.
	/// </summary>
	private RaycastHit aimHit;
	private RaycastHit aimHitUpward;
	/// <summary>
	/// The camera eases toward this value: 25 or 35 during a round and 35 or 45 after a solve, the
	/// larger value for wide images.
	/// </summary>
	private float desiredFieldOfView;
	private bool buttonNextVisible;
	private bool buttonNextMouseDown;
	/// <summary>
	/// Current demo spin speed in degrees per second, eased toward demoRotateEndSpeed every frame.
	/// </summary>
	private float lerpedDemoRotateEndSpeed;
	private Vector3 lerpedDemoRotationVector;
	public override void Awake ()
	{
		base.Awake();

		desiredRotation = Quaternion.Euler(0, 0, 0);
		originalDesiredRotation = Quaternion.Euler(0, 0, 0);

		lerpedDemoRotateEndSpeed = 0;
		demoRotateEndSpeed = Mathf.Abs(demoRotateEndSpeed);

		aimRay = new Ray();
		// Only the ray's direction is updated later, so both aim rays start from where the item
		// was at Awake.
		aimRay.origin = item.transform.position;
	}

	public Color selectedColor;
	public Color lerpedColor;
	private float lerpedRotationSpeed;
	/// <summary>
	/// Set to 1 when the demo speed rose this frame and -1 otherwise; lastDirection keeps the
	/// previous frame's value.
	/// </summary>
	public int thisDirection;
	public int lastDirection;
	private Color debugColor;
	private float lastLerpedSpeed;
	public override void Update ()
	{
		base.Update();

		debugColor = Color.white;

		// Lerp to normal or crazy speed for demomode
		lastLerpedSpeed = lerpedDemoRotateEndSpeed;
		lerpedDemoRotateEndSpeed = Mathf.Lerp(lerpedDemoRotateEndSpeed, demoRotateEndSpeed, Time.deltaTime * demoRotateSpeed);
		lastDirection = thisDirection;
		if (lastLerpedSpeed < lerpedDemoRotateEndSpeed) {
			thisDirection = 1;
		} else {
			thisDirection = -1;
		}
		// The spin axis is eased as well, so a newly drawn vector turns the axis gradually.
		lerpedDemoRotationVector = Vector3.Lerp(lerpedDemoRotationVector, demoRotationVector, Time.deltaTime * demoRotateSpeed);

		// Check controls
		if (controls.play == true) {
			StartGame();
			controls.play = false;
		}
		if (controls.stop == true) {
			// Stop skips StartDemo, so the current demo speed and spin axis carry on.
			Reset();
			demoMode = true;
			gameIsOn = false;
			controls.stop = false;
		}
		// Acts once per change of gameIsOn. A change from false to true starts a round with a new
		// mesh and image, a zoom target and a random orientation.
		if (lastGameIsOn != gameIsOn) {
			if (gameIsOn == true) {
				Reset();
				if (currentImageType == "wide") {
					desiredFieldOfView = 35;
				} else {
					desiredFieldOfView = 25;
				}
				if (item != null) {
					item.transform.rotation = Quaternion.Euler(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), 0);
				}
			}
			lastGameIsOn = gameIsOn;
		}

		// Check state
		if (gameIsOn == true) {

			// Check aim
			if (aimTarget != null && aimTargetUpward != null) {
				// The countdown runs only while the up ray hits aimTarget and the forward ray hits
				// aimTargetUpward; losing either one stops it.
				aimRay.direction = item.transform.rotation * Vector3.up;
				bool aimed = Physics.Raycast(aimRay, out aimHit);
				aimRay.direction = item.transform.rotation * Vector3.forward;
				bool aimedUpward = Physics.Raycast(aimRay, out aimHitUpward);

				if (aimed == true) {
					if (aimHit.collider.gameObject == aimTarget) {			
						debugColor = Color.red;
						if (aimedUpward == true && aimHitUpward.collider.gameObject == aimTargetUpward) {
							debugColor = Color.blue;
							if (countDownStarted == false) {
								// It is started by name so that StopCoroutine with the same name
								// can cancel it; the coroutine sets the countdown flag itself.
								StartCoroutine("StartCountdown", 0.5f);
							}
						} else if (countDownStarted) {
							StopCoroutine("StartCountdown");
							countDownStarted = false;
						}
					} else {
						if (countDownStarted) {
							StopCoroutine("StartCountdown");
							countDownStarted = false;
						}
						debugColor = Color.white;
					}
				} else {
					if (countDownStarted) {
						StopCoroutine("StartCountdown");
						countDownStarted = false;
					}
					debugColor = Color.white;
				}
			}

			// Scene-view debug lines: white for no alignment, red for the first ray on target,
			// blue for both.
			Debug.DrawLine(item.transform.position, item.transform.rotation * Vector3.up, debugColor);
			Debug.DrawLine(item.transform.position, item.transform.rotation * Vector3.forward, debugColor);
			
			// Get new rotation
			ClickHandler();
			if (clickHandler.buttonDown == true) {
				if (clickHandler.lastButtonDown == false) {
					// On the first frame of a press, the parent turns to face the hit point and
					// the item's world rotation is then restored, so turning the parent does not
					// make the item jump.
					Vector3 originalItemEulerAngles = item.transform.eulerAngles;
					item.transform.parent.rotation = Quaternion.LookRotation(hit.point - item.transform.position);
					item.transform.rotation = Quaternion.Euler(originalItemEulerAngles);
				}
				// While the button is held the target tracks the pointer; after release it keeps
				// the last direction and the parent goes on easing toward it.
				originalDesiredRotation = Quaternion.LookRotation(hit.point - item.transform.position);
				clickHandler.lastButtonDown = true;
			} else {
				clickHandler.lastButtonDown = false;
			}

			desiredRotation = originalDesiredRotation;
			
			// Rotate sphere z axis correction
			if (desiredRotation != Quaternion.Euler(0, 0, 0)) {
				// At dampening 8 and 60 fps, each step covers about 13% of the remaining angle.
				item.transform.parent.rotation = Quaternion. Lerp(item.transform.parent.rotation, desiredRotation, Time.deltaTime * dampening);
				
				// The item's local +x and -x axes make equal angles with world up only when that
				// axis is level. While the button is held, the difference drives a roll scaled by
				// its size, so the roll slows as the two angles meet.
				float leftAngle = Vector3.Angle(item.transform.rotation * new Vector3(1, 0, 0), Vector3.up);
				float rightAngle = Vector3.Angle(item.transform.rotation * new Vector3(-1, 0, 0), Vector3.up);
				if (Mathf.Abs(leftAngle - rightAngle) > 0 && clickHandler.buttonDown) {						
					item.transform.RotateAround(item.transform.position, item.transform.position + (leftAngle > rightAngle ? new Vector3(0, 0, 1) : new Vector3(0, 0, -1)), (Time.deltaTime * zAxisCorrectionSpeed) * Mathf.Abs(leftAngle - rightAngle));
				}
			}
		} else if (demoMode) {
			// A new axis is drawn in the frame after the target flips to positive, so about once
			// per full swing, and only if changeDemoDirectionVector is set.
			if (demoRotateEndSpeed == Mathf.Abs(demoRotateEndSpeed) && lastDirection != thisDirection && changeDemoDirectionVector == true) {
				demoRotationVector = demoRotationVectors[Mathf.FloorToInt(UnityEngine.Random.Range(0, demoRotationVectors.Length))];
			}
			// With demoRotateEndSpeed 5, the speed swings between about +5 and -5, flipping its
			// target each time it comes within 0.1.
			if (Mathf.Abs(Mathf.Abs(lerpedDemoRotateEndSpeed) - Mathf.Abs(demoRotateEndSpeed)) < 0.1f) {
				demoRotateEndSpeed *= -1;
			}
			item.transform.Rotate(lerpedDemoRotationVector, Time.deltaTime * lerpedDemoRotateEndSpeed);
		} else {
			// When neither a round nor the demo is running, as after a solve, the item eases to
			// its rest rotation at twice the drag rate.
			item.transform.rotation = Quaternion.Lerp(item.transform.rotation, Quaternion.Euler(-90, 0, 0), Time.deltaTime * dampening * 2);
		}

		// Move camera
		if (gameCamera != null) {
			float position = 0.1f;
			// Widening runs at full dampening; narrowing runs at a tenth of it.
			if (desiredFieldOfView > gameCamera.fieldOfView) {
				position = 1;
			}
			gameCamera.fieldOfView = Mathf.Lerp(gameCamera.fieldOfView, desiredFieldOfView, Time.deltaTime * dampening * position);
			// Once the view is above the target or within 1 degree below it, the target returns to
			// the round value. After a solve on a wide image, the view widens to about 44 and then
			// slowly settles to 35.
			if (gameCamera.fieldOfView > desiredFieldOfView - 1) {
				if (currentImageType == "wide") {
					desiredFieldOfView = 35;
				} else {
					desiredFieldOfView = 25;
				}
			}
		}

		// Background Color
		selectedColor = base.gameObject.GetComponent<MatchBackgroundColorBlueprint>().avgColor;
		// The blend factor grows with time since startup and reaches 1 after 2000 seconds, after
		// which the colour follows avgColor at once.
		lerpedColor = Color.Lerp(lerpedColor, selectedColor,  Time.time * 0.0005f);
		if (backgroundObject != null) {
			backgroundObject.GetComponent<Renderer>().material.SetColor("_Color", lerpedColor);
			backgroundObject.GetComponent<Renderer>().material.SetColor("_Emission", lerpedColor);
		}

		// Check texture
		if (image != null && image != item.GetComponent<Renderer>().material.mainTexture) {
			// Runs once per new image. Spheres keep x at 1, wide images use half the aspect ratio
			// (2048x512 gives 2), and others use the full ratio (1024x768 gives about 1.33).
			item.GetComponent<Renderer>().material.mainTexture = image;
			if (currentImageType == "sphere") {
				tempPos = item.transform.localScale;
				tempPos.x = 1;
				item.transform.localScale = tempPos;
			} else if (currentImageType == "wide") {
				tempPos = item.transform.localScale;
				// Adding 0f makes the division floating point, so the fraction is kept.
				tempPos.x = (image.width + 0f) / image.height * 0.5f;
				item.transform.localScale = tempPos;
			} else {
				tempPos = item.transform.localScale;
				tempPos.x = (image.width + 0f) / image.height;
				item.transform.localScale = tempPos;
			}
			GetNewBackgroundColor();
			item.GetComponent<Renderer>().enabled = true;
		}
	}

	/// <summary>
	/// Sets avgColor to white and raises matchColor on the sibling component, if there is one;
	/// Update keeps blending toward whatever avgColor holds.
	/// </summary>
	public virtual void GetNewBackgroundColor ()
	{
		if (base.gameObject.GetComponent<MatchBackgroundColorBlueprint>() != null) {
			base.gameObject.GetComponent<MatchBackgroundColorBlueprint>().avgColor = Color.white;

			base.gameObject.GetComponent<MatchBackgroundColorBlueprint>().matchColor = true;
		}
	}

	/// <summary>
	/// Ends the round after the delay: it swaps in the chosen model's plane mesh, shows the next
	/// button and widens the view.
	/// </summary>
	public virtual IEnumerator StartCountdown (float time)
	{
		countDownStarted = true;
		yield return new WaitForSeconds(time);
		gameIsOn = false;
		item.gameObject.GetComponent<MeshFilter>().mesh = planeMesh;
		buttonNextVisible = true;
		if (currentImageType == "wide") {
			desiredFieldOfView = 45;
		} else {
			desiredFieldOfView = 35;
		}
	}

	/// <summary>
	/// Picks a random model of the current difficulty that differs from the one in place, then a
	/// random image of that model's texture type, and starts loading it.
	/// </summary>
	public virtual void GetMesh ()
	{
		int index = 0;
		int imageNum = 0;

		item.GetComponent<Renderer>().enabled = false;
		item.GetComponent<Renderer>().material.mainTexture = null;
		Mesh keepMesh = item.GetComponent<MeshFilter>().mesh;
		image = null;
		// The loop always runs at least once, because on entry the mesh still equals keepMesh.
		while (keepMesh == item.GetComponent<MeshFilter>().mesh || difficulty != meshes[index].difficulty) {
			index = UnityEngine.Random.Range(0, meshes.Length);
			item.GetComponent<MeshFilter>().mesh = meshes[index].mesh;
			planeMesh = meshes[index].planeMesh;
		}
		string imageType = null;
		int imageCount = 0;
		currentImageType = meshes[index].textureType;
		if (meshes[index].textureType == "wide") {
			imageType = "long_";
			imageCount = wideImageCount;
		} else if (meshes[index].textureType == "sphere") {
			imageType = "sherical_";
			imageCount = sphereImageCount;
		} else {
			imageType = "normal_";
			imageCount = normalImageCount;
		}

		int seenCount = 0;
		// Three quarters of the smallest of the three counts, rounded down: counts of 12, 8 and 10
		// give 6 attempts.
		int halfCount = Mathf.FloorToInt((Mathf.Min(wideImageCount, Mathf.Min(normalImageCount, sphereImageCount)) * 0.75f));
		string imageIDX = "";
		for (seenCount = 0; seenCount < halfCount; seenCount++) {
			bool seenImage = false;
			imageNum = UnityEngine.Random.Range(0, imageCount) + 1;
			// Pads to two digits: 7 becomes "07" and 12 stays "12", giving names such as long_07.
			imageIDX = (imageNum > 9 ? "" + imageNum : "0" + imageNum);
			for (int i = 0; i < seenImages.Length; i++) {
				if (seenImages[i] == imageType + imageIDX) {
					seenImage = true;
					break;
				}
			}
			// If every attempt draws a seen name, the last draw is used; if the limit is 0, no
			// draw is made and the name is the prefix alone.
			if (!seenImage) {
				break;
			} else {
				print("seen " + seenCount + " -> " + halfCount);
			}
		}
		
		StartCoroutine(LoadImageTexture(imageType + imageIDX));
	}

	/// <summary>
	/// Checks images first, then the data source. If nothing is found, image stays null and the
	/// item stays hidden.
	/// </summary>
	public virtual IEnumerator LoadImageTexture (string imageFile)
	{
		bool imageFound = false;		
		for (int i = 0; i < this.images.Length; i++) {
			if (this.images[i].name == imageFile) {
				image = images[i];
				imageFound = true;
				break;
			}
		}
		
		if (!imageFound) {
			if (k.dataSource.accessMode == DataAccessMode.External) {
				image = null;

				kExternal temp = FindObjectOfType(typeof(kExternal)) as kExternal;
				// Requests images/<name>.png, waits a fixed 2 seconds in quarter-second steps, and
				// takes the texture only if the loader reports it as loaded.
				temp.LoadTexture(imageFile, "images/" + imageFile + ".png");
				float waitTillTime = 2;
				float waitTillTimeEnd = Time.time + waitTillTime;
				while (Time.time < waitTillTimeEnd) {
					yield return new WaitForSeconds(0.25f);
				}
				if (temp.IsLoaded(imageFile) == true && kExternal.files[imageFile] != null && kExternal.files[imageFile].texture != null) {
					this.image = kExternal.files[imageFile].texture;
				}		
				temp = null;
			} else if (k.dataSource.accessMode == DataAccessMode.Internal) {
				Texture2D tempImage = null;
				string[] splitTexture = imageFile.Split(new char[]{'/'});
				// Keeps the last path segment up to its first dot: a/long_07.png gives long_07.
				string checkImage = splitTexture[splitTexture.Length - 1].Split(new char[]{'.'})[0];
				tempImage = k.dataSource.internalFiles.GetImage(checkImage);
				Debug.Log(imageFile + " " + checkImage + (tempImage != null ? (" " + tempImage.width + "x" + tempImage.height) : " ?x?"));
				image = tempImage;
			}
		}
	}

	public virtual void DoNext ()
	{
		// Update sees gameIsOn turn true and calls Reset; the field of view drops to 10, so the
		// camera widens back to the round value.
		gameIsOn = true;
		image = null;
		item.GetComponent<Renderer>().material.mainTexture = null;
		buttonNextVisible = false;
		gameCamera.fieldOfView = 10;
	}

	public virtual void DoStartGame ()
	{
		// Leaves the demo as well, so Update's change check starts the round.
		demoMode = false;
		gameIsOn = true;
		image = null;
		item.GetComponent<Renderer>().material.mainTexture = null;
	}
	
	/* node manipulations */
	public override void DoGetCurrentQuestion ()
	{
		// The current node is the whole node set rather than a single question.
		currentNode = allNodes;
	}

	public override void DoGetQuestions ()
	{
		gotNodes = true;
		
	}

	public virtual void OnGUI()
	{
		rect = kScreen.rect;

		if (skin != null)
		{
			GUI.skin = skin;
		}

		if (buttonNextVisible == true) {
			if (textureNextButton != null) {
				// Centred horizontally, with the button's bottom a quarter of its height above
				// kScreen.rect.bottom; a 100-pixel button sits 125 pixels above that edge.
				Rect btn = new Rect(Screen.width * 0.5f - textureNextButton.width * 0.5f, Screen.height - (textureNextButton.height * 1.25f) - (Screen.height - kScreen.rect.bottom), textureNextButton.width, textureNextButton.height);
				GUI.DrawTexture(btn, textureNextButton);
				// A click counts only when both the press and the release land inside the button;
				// moving outside clears the press.
				if (Event.current.type == EventType.MouseDown && btn.Contains(Event.current.mousePosition)) {
					buttonNextMouseDown = true;
				}
				if (Event.current.type == EventType.MouseUp && buttonNextMouseDown == true && btn.Contains(Event.current.mousePosition)) {
					buttonNextMouseDown = false;
					DoNext();
					// Consumes the release so other GUI code does not act on it.
					Event.current.Use();
				}
				if (btn.Contains(Event.current.mousePosition) == false) {
					buttonNextMouseDown = false;
				}
			} else {
				// Text button near the bottom-right of the virtual screen, used while the texture
				// is missing.
				if (GUI.Button(new Rect(Screen.width - 150, Screen.height - 35 - (Screen.height - kScreen.rect.bottom), 140, 25), ">>>")) {
					DoNext();
				}
			}
		}

		if (item.GetComponent<Renderer>().material.mainTexture != null) {
			if (helpSizePx != 0) {
				// Scales the hint to helpSizePx pixels wide: 255 over a 1024-pixel-wide texture
				// gives about 0.25.
				helpSize = helpSizePx / item.GetComponent<Renderer>().material.mainTexture.width;
			}
			// While help is on during a round, the hint sits helpGap below the top; otherwise it
			// sits its scaled height above the top, out of view.
			lerpY = (help == true && gameIsOn) ? (0 + helpGap + kScreen.rect.top) : (-1 * (item.GetComponent<Renderer>().material.mainTexture.height * helpSize + helpGap + kScreen.rect.top));

			// The hint slides in slowly during a round and away ten times faster otherwise; from
			// its start of -1000 it enters from above.
			lerpedHelpY = Mathf.Lerp(lerpedHelpY, lerpY, Time.deltaTime * (gameIsOn ? 1 : 10));
			
			GUI.DrawTexture(new Rect(Screen.width - item.GetComponent<Renderer>().material.mainTexture.width * helpSize - helpGap, helpGap + lerpedHelpY, item.GetComponent<Renderer>().material.mainTexture.width * helpSize, item.GetComponent<Renderer>().material.mainTexture.height * helpSize), item.GetComponent<Renderer>().material.mainTexture);
		}
	}
}
