/*
 * Runs a looping slideshow both in play mode and in the editor. A shuffled imageQueue sets the
 * order of the images, and imageQueueProgress, driven by an Animation clip or by movementSpeed,
 * counts how many slides have passed. Each frame Update turns that progress into previous, current
 * and next queue slots and rebinds the movement entries to those slots. It then sets the shared
 * cross-fade, spreads the image depths across the camera's range, and lets every image, the
 * transition and every movement update themselves. While playing, it also swaps in textures from
 * an ImageLoader whose file names match the materials' texture names.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class SlideshowManager : MonoBehaviour {
	public Vector2 screenSize = Vector2.zero;
	public SlideshowImageData[] imageData = new SlideshowImageData[0];
	public SlideshowMovementData[] movementData = new SlideshowMovementData[0];
	public int[] imageQueue = new int[0];
	public kCameraControl slideshowCamera = null;
	public SlideshowTransitionData transitionData = null;
	public int previousQueueIndex = 0;
	public int currentQueueIndex = 0;
	public int nextQueueIndex = 0;
	public int previousMovementIndex = 0;
	public int currentMovementIndex = 0;
	public int nextMovementIndex = 0;
	public float imageQueueProgress = 0;
	public float animatedImageQueueProgress = 0;
	[Range(0, 1)]
	public float imageQueueProgressOffset = 0;
	[Range(0, 1)]
	public float imageLeanWeight = 0.5f;
	[Range(0, 1)]
	public float transitionLength = 0.2f;
	public float movementSpeed = 0.1f;
	public float apparentSize = 0.8f;
	public kText2DGlobalSettings text2DGlobalSettings = null;

	public bool printTextXml = false;

	private float usedImageQueueProgress = 0;
	private float normalizedImageQueueProgress = 0;
	private float lastImageQueueProgress = 0;
	private int movementDirection = 1;
	private bool transitionTime = false;
	private float tanstionRemainder = 0;
	private float lastTanstionRemainder = 0;
	private bool transitionActiveSwitch = false;
	private ImageLoader imageLoader = null;
	private ImageLoader[] imageLoaders = new ImageLoader[0];
	private bool[] imagesYoinked = new bool[0];
	private string[] imagePathChunks = new string[0];

	[HideInInspector]
	public string additionalProperties = null;

	public virtual void Awake () {
		bool applicationIsPlaying = Application.isPlaying;

		// The loaders are found once here; UpdateImageLoader picks one of them every frame.
		imageLoaders = FindObjectsOfType<ImageLoader>();
	}

	/// <summary>
	/// Returns false while nothing is tracked yet, so loading keeps running until every tracked
	/// slot is marked.
	/// </summary>
	public virtual bool AllImagesYoinked () {
		int i = 0;
		if (imagesYoinked.Length != 0) {
			for (i = 0; i < imagesYoinked.Length; i++) {
				if (!imagesYoinked[i]) {
					return false;
				}
			}
			return true;
		}
		return false;
	}

	public virtual void UpdateImageLoader () {
		int i = 0;
		int q = 0;
		int r = 0;

		// A loader qualifies if it has at least as many entries as there are images. With more
		// than one candidate, the last one with exactly that many entries is preferred; otherwise
		// the last candidate found is kept.
		for (i = 0; i < imageLoaders.Length; i++) {
			if (imageLoaders[i].data.Length >= imageData.Length) {
				imageLoader = imageLoaders[i];
				r++;
			}
		}
		if (r > 1) {
			for (i = 0; i < imageLoaders.Length; i++) {
				if (imageLoaders[i].data.Length == imageData.Length) {
					imageLoader = imageLoaders[i];
				}
			}
		}
		if (!AllImagesYoinked() && (imageLoader != null) && (imageLoader.data.Length != 0)) {
			if (imagesYoinked.Length != imageLoader.data.Length) {
				imagesYoinked = new bool[imageLoader.data.Length];
			}
			imagePathChunks = new string[0];
			for (i = 0; i < imageLoader.data.Length; i++) {
				if (imageLoader.data[i].image != null) {
					// The part of the file name before its first dot is compared with the texture
					// name; for example, "images/slide03.png" gives "slide03".
					imagePathChunks = imageLoader.data[i].path.Split("/"[0]);
					if (imagePathChunks.Length != 0) {
						imagePathChunks = imagePathChunks[imagePathChunks.Length - 1].Split("."[0]);
						if (imagePathChunks.Length != 0) {
							for (q = 0; q < imageData.Length; q++) {
								// Each image is replaced at most once, and the loaded texture
								// takes the old name so it still matches by name.
								if (!imagesYoinked[q] && (imageData[q].material != null) && (imageData[q].material.mainTexture != null) && (imagePathChunks[0] == imageData[q].material.mainTexture.name) && (imageLoader.data[i].image != null)) {
									imageData[q].image = imageLoader.data[i].image as Texture2D;
									imageData[q].material.mainTexture = imageLoader.data[i].image;
									imageData[q].material.mainTexture.name = imagePathChunks[0];
									imagesYoinked[q] = true;
								}
							}
		 				}
					}
				}
			}
		}
	}

	/// <summary>
	/// For each image, adds four quads in the camera's background colour along the edges of its
	/// quad, each under a scaled pivot, so they move, turn and fade with the image and cover the
	/// area beyond it. slideshowCamera and every image renderer must be set before this is called.
	/// </summary>
	public virtual void CreateBorders () {
		int i = 0;
		GameObject pivotRight = null;
		GameObject quadRight = null;
		GameObject pivotLeft = null;
		GameObject quadLeft = null;
		GameObject pivotTop = null;
		GameObject quadTop = null;
		GameObject pivotBottom = null;
		GameObject quadBottom = null;

		for (i = 0; i < imageData.Length; i++) {
			pivotRight = new GameObject("pivotRight");
			pivotRight.transform.SetParent(imageData[i].renderer.transform);
			pivotRight.transform.localPosition = new Vector3(0.5f, 0, 0);
			pivotRight.transform.localEulerAngles = new Vector3(0, 0, 0);
			// The right pivot sits on the image's right edge and is stretched tenfold in x; its
			// quad, offset by half its width, runs from that edge outward for ten image widths.
			pivotRight.transform.localScale = new Vector3(10.0f, 1, 1);
			quadRight = GameObject.CreatePrimitive(PrimitiveType.Quad);
			quadRight.GetComponent<Renderer>().material = new Material(Shader.Find("SYDALIO | Transparent/Alphablend | Unlit/Color"));
			quadRight.GetComponent<Renderer>().material.color = slideshowCamera.GetComponent<Camera>().backgroundColor;
			(quadRight as Object).name = "quadRight";
			quadRight.transform.SetParent(pivotRight.transform);
			quadRight.transform.localPosition = new Vector3(0.5f, 0, 0);
			quadRight.transform.localEulerAngles = new Vector3(0, 0, 0);
			quadRight.transform.localScale = new Vector3(1.0f, 1, 1);

			pivotLeft = new GameObject("pivotLeft");
			pivotLeft.transform.SetParent(imageData[i].renderer.transform);
			pivotLeft.transform.localPosition = new Vector3(-0.5f, 0, 0);
			pivotLeft.transform.localEulerAngles = new Vector3(0, 0, 0);
			pivotLeft.transform.localScale = new Vector3(10.0f, 1, 1);
			quadLeft = GameObject.CreatePrimitive(PrimitiveType.Quad);
			quadLeft.GetComponent<Renderer>().material = new Material(Shader.Find("SYDALIO | Transparent/Alphablend | Unlit/Color"));
			quadLeft.GetComponent<Renderer>().material.color = slideshowCamera.GetComponent<Camera>().backgroundColor;
			(quadLeft as Object).name = "quadLeft";
			quadLeft.transform.SetParent(pivotLeft.transform);
			quadLeft.transform.localPosition = new Vector3(-0.5f, 0, 0);
			quadLeft.transform.localEulerAngles = new Vector3(0, 0, 0);
			quadLeft.transform.localScale = new Vector3(1.0f, 1, 1);

			pivotTop = new GameObject("pivotTop");
			pivotTop.transform.SetParent(imageData[i].renderer.transform);
			pivotTop.transform.localPosition = new Vector3(0, 0.5f, 0);
			pivotTop.transform.localEulerAngles = new Vector3(0, 0, 0);
			// The top and bottom pivots are 7 wide and 10 high, with quads 3 wide inside them, so
			// each covers 21 image widths across and 10 image heights beyond the edge.
			pivotTop.transform.localScale = new Vector3(7, 10, 1);
			quadTop = GameObject.CreatePrimitive(PrimitiveType.Quad);
			quadTop.GetComponent<Renderer>().material = new Material(Shader.Find("SYDALIO | Transparent/Alphablend | Unlit/Color"));
			quadTop.GetComponent<Renderer>().material.color = slideshowCamera.GetComponent<Camera>().backgroundColor;
			(quadTop as Object).name = "quadTop";
			quadTop.transform.SetParent(pivotTop.transform);
			quadTop.transform.localPosition = new Vector3(0, 0.5f, 0);
			quadTop.transform.localEulerAngles = new Vector3(0, 0, 0);
			quadTop.transform.localScale = new Vector3(3.0f, 1, 1);

			pivotBottom = new GameObject("pivotBottom");
			pivotBottom.transform.SetParent(imageData[i].renderer.transform);
			pivotBottom.transform.localPosition = new Vector3(0, -0.5f, 0);
			pivotBottom.transform.localEulerAngles = new Vector3(0, 0, 0);
			pivotBottom.transform.localScale = new Vector3(7, 10, 1);
			quadBottom = GameObject.CreatePrimitive(PrimitiveType.Quad);
			quadBottom.GetComponent<Renderer>().material = new Material(Shader.Find("SYDALIO | Transparent/Alphablend | Unlit/Color"));
			quadBottom.GetComponent<Renderer>().material.color = slideshowCamera.GetComponent<Camera>().backgroundColor;
			(quadBottom as Object).name = "quadBottom";
			quadBottom.transform.SetParent(pivotBottom.transform);
			quadBottom.transform.localPosition = new Vector3(0, -0.5f, 0);
			quadBottom.transform.localEulerAngles = new Vector3(0, 0, 0);
			quadBottom.transform.localScale = new Vector3(3.0f, 1, 1);

			// Registering the quads makes SetAlpha fade and hide them together with the image.
			imageData[i].AddRenderer(quadBottom.GetComponent<Renderer>());
			imageData[i].AddRenderer(quadTop.GetComponent<Renderer>());
			imageData[i].AddRenderer(quadLeft.GetComponent<Renderer>());
			imageData[i].AddRenderer(quadRight.GetComponent<Renderer>());
		}
	}

	public virtual void Start () {
		int i = 0;

		bool applicationIsPlaying = Application.isPlaying;

		for (i = 0; i < imageData.Length; i++) {
			// Update hands the camera over again every frame, so a camera changed later is still
			// picked up.
			imageData[i].SetSlideshowCamera(slideshowCamera);
		}
	}

	public virtual void UpdateImageQueueProgress () {
		int i = 0;

		// Progress 7.3 with offset 0 over 5 slots gives 2.3, so the current slot is 2, next is 3
		// and previous is 1; at slot 4 next wraps to 0, and at slot 0 previous wraps to 4.
		usedImageQueueProgress = ((imageQueueProgress + imageQueueProgressOffset) % imageQueue.Length);
		currentQueueIndex = Mathf.FloorToInt(usedImageQueueProgress);
		nextQueueIndex = currentQueueIndex + 1;
		previousQueueIndex = currentQueueIndex - 1;
		if (nextQueueIndex >= imageQueue.Length) {
			nextQueueIndex = 0;
		}
		if (previousQueueIndex < 0) {
			previousQueueIndex = imageQueue.Length - 1;
		}
		previousMovementIndex = -1;
		currentMovementIndex = -1;
		nextMovementIndex = -1;
		// Finds the movement entries bound to the images in the three slots; -1 means no entry is
		// bound, and UpdateMovementQueue fills that gap on the next frame.
		for (i = 0; i < movementData.Length; i++) {
			if ((previousQueueIndex > -1) && (previousQueueIndex < imageQueue.Length) && (movementData[i].index == imageQueue[previousQueueIndex])) {
				previousMovementIndex = i;
			}
			if ((currentQueueIndex > -1) && (currentQueueIndex < imageQueue.Length) && (movementData[i].index == imageQueue[currentQueueIndex])) {
				currentMovementIndex = i;
			}
			if ((nextQueueIndex < imageQueue.Length) && (nextQueueIndex > -1) && (movementData[i].index == imageQueue[nextQueueIndex])) {
				nextMovementIndex = i;
			}
		}
		if (currentMovementIndex > -1) {
			// compute normalized progress
			normalizedImageQueueProgress = usedImageQueueProgress - currentQueueIndex;
			movementData[currentMovementIndex].normalizedProgress = normalizedImageQueueProgress;
			// Each movement spans its own slide plus half a transition on each side, and end is
			// that total length.
			float end = 1 + (transitionLength * 1);

			if ((currentMovementIndex > -1) && (previousMovementIndex > -1) && (nextMovementIndex > -1)) {
				// if currentTransition is active override next and previous progress vars
				if (movementData[currentMovementIndex].normalizedProgress > 1 - (transitionLength * 0.5f)) {
					movementData[nextMovementIndex].progress = (movementData[currentMovementIndex].normalizedProgress - (1 - (transitionLength * 0.5f))) / end;
				} else if (movementData[currentMovementIndex].normalizedProgress < transitionLength * 0.5f) {
					movementData[previousMovementIndex].progress = (1 + movementData[currentMovementIndex].normalizedProgress + (transitionLength * 0.5f)) / end;
				}
				movementData[currentMovementIndex].progress = (movementData[currentMovementIndex].normalizedProgress + (transitionLength * 0.5f)) / end;
			}

			// The remainder is positive only in the last half-transition of a slide; for example,
			// normalized 0.95 with length 0.2 gives 0.05.
			tanstionRemainder = (normalizedImageQueueProgress - (1 - (transitionLength * 0.5f)));

			// The switch is true only on the frame the remainder turns positive, which starts a
			// cross-fade once per slide change.
			if ((tanstionRemainder > 0) && (lastTanstionRemainder <= 0)) {
				transitionActiveSwitch = true;
			} else {
				transitionActiveSwitch = false;
			}

			lastTanstionRemainder = tanstionRemainder;

			transitionTime = (tanstionRemainder > 0) || ((normalizedImageQueueProgress < transitionLength * 0.5f));
			// Outside the transition windows the cross-fade is off, and here it is switched on
			// only on that rising edge while moving forward.
			if (!transitionTime) {
				transitionData.active = false;
			} else if ((movementDirection > 0) && transitionActiveSwitch) {
				transitionData.active = true;
			}

			if (transitionData.active) {
				// Progress runs 0 to 0.5 over the end of the outgoing slide and 0.5 to 1 over the
				// start of the next; with length 0.2, normalized 0.95 gives 0.25 and normalized
				// 0.05 gives 0.75.
				if ((tanstionRemainder > 0) && (movementDirection > 0)) {
					transitionData.progress = tanstionRemainder / transitionLength;
				} else if ((normalizedImageQueueProgress < transitionLength * 0.5f) && (movementDirection > 0)) {
					transitionData.progress = 0.5f + (normalizedImageQueueProgress / transitionLength);
				} else {
					transitionData.progress = 0.5f;
				}
			} else {
				transitionData.progress = 0.0f;
			}
			// The from and to images are held fixed while a cross-fade runs, so slot changes in
			// the middle of a fade do not swap them.
			if (!transitionData.active) {
				transitionData.indexFrom = movementData[currentMovementIndex].index;
			}
		}
		if (nextMovementIndex > -1) {
			// The next image's movement stays at its start until a cross-fade has begun.
			if (transitionData.progress == 0) {
				movementData[nextMovementIndex].progress = 0;
			}
			if (!transitionData.active) {
				transitionData.indexTo = movementData[nextMovementIndex].index;
			}
		}
	}

	public virtual void InitializeImageQueue () {
		int i = 0;
		int j = 0;

		// Fills the queue with 0 to n-1, then makes ten passes, each swapping every position with
		// a random one.
		imageQueue = new int[imageData.Length];
		for (i = 0; i < imageData.Length; i++) {
			imageQueue[i] = i;
		}
		int index = 0;
		int temp = 0;
		for (j = 0; j < 10; j++) {
			for (i = 0; i < imageQueue.Length; i++) {
				index = Random.Range(0, imageQueue.Length);
				temp = imageQueue[index];
				imageQueue[index] = imageQueue[i];
				imageQueue[i] = temp;
			}
		}
	}

	public virtual bool IsMovementDataLinked (SlideshowMovementData movementData) {
		if ((previousMovementIndex > -1) && (this.movementData[previousMovementIndex] == movementData)) {
			return true;
		} else if ((currentMovementIndex > -1) && (this.movementData[currentMovementIndex] == movementData)) {
			return true;
		} else if ((nextMovementIndex > -1) && (this.movementData[nextMovementIndex] == movementData)) {
			return true;
		}
		return false;
	}

	public virtual SlideshowMovementData GetFirstFreeMovementData () {
		int i = 0;

		for (i = 0; i < movementData.Length; i++) {
			// Returns the first entry whose image is in none of the three slots, or null when
			// every entry shows one of them; the three queue slot indices must be valid.
			if ((movementData[i].index != imageQueue[previousQueueIndex]) && (movementData[i].index != imageQueue[currentQueueIndex]) && (movementData[i].index != imageQueue[nextQueueIndex])) {
				return movementData[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Update calls this before UpdateImageQueueProgress, so it works from the slot and movement
	/// indices left by the previous frame, giving spare entries to slots that had none.
	/// </summary>
	public virtual void UpdateMovementQueue () {
		SlideshowMovementData temp = null;

		if (previousMovementIndex == -1) {
			temp = GetFirstFreeMovementData();
			if (temp != null) {
				temp.index = imageQueue[previousQueueIndex];
			}
		}
		if (currentMovementIndex == -1) {
			temp = GetFirstFreeMovementData();
			if (temp != null) {
				temp.index = imageQueue[currentQueueIndex];
			}
		}
		if (nextMovementIndex == -1) {
			temp = GetFirstFreeMovementData();
			if (temp != null) {
				temp.index = imageQueue[nextQueueIndex];
			}
		}
	}

	/// <summary>
	/// In play mode only: during a cross-fade every image except its two is hidden; otherwise only
	/// the current movement's image is fully shown.
	/// </summary>
	public virtual void UpdateInactiveImages () {
		int i = 0;

		if (Application.isPlaying) {
			for (i = 0; i < imageData.Length; i++) {
				if (transitionData.active) {
					if ((i != transitionData.indexFrom) && (i != transitionData.indexTo)) {
						imageData[i].SetAlpha(0);
						imageData[i].text2D.textColor.a = 0;
					}
				} else if (currentMovementIndex > -1) {
					if (i == movementData[currentMovementIndex].index) {
						imageData[i].SetAlpha(1);
						imageData[i].text2D.textColor.a = 1;
					} else {
						imageData[i].SetAlpha(0);
						imageData[i].text2D.textColor.a = 0;
					}
				}
			}
		}
	}

	public virtual void UpdateImageDepth () {
		int i = 0;
		float depthOffset = 0;
		float depth = 0;

		if (slideshowCamera != null) {
			// Spreads images evenly with one step of space at each clip plane: near 0.3, far 1000
			// and 4 images give a step of about 199.94, and depths of about 200.2, 400.2, 600.1
			// and 800.1.
			depthOffset = (slideshowCamera.GetComponent<Camera>().farClipPlane - slideshowCamera.GetComponent<Camera>().nearClipPlane) / (imageData.Length + 1);
			depth = slideshowCamera.GetComponent<Camera>().nearClipPlane + depthOffset;
			for (i = 0; i < imageData.Length; i++) {
				imageData[i].depth = depth;
				depth += depthOffset;
			}
		}
	}

	public virtual void AddImage (Texture2D addImage) {
		if (addImage != null) {
			SlideshowImageData imageData = new SlideshowImageData();
			imageData.image = addImage;
			// The new entry has no renderer or material, and imageQueue is only built when empty,
			// so an image added later is not in the queue.
			this.imageData = this.imageData.Concat(new SlideshowImageData[] { imageData }).ToArray();
		}
	}

	public virtual void Update () {
		int i = 0;

		// Because of ExecuteInEditMode, the queue is also built in the editor on the first Update.
		if (imageQueue.Length == 0) {
			InitializeImageQueue();
		}
		if (Application.isPlaying) {
			if (GetComponent<Animation>() != null) {
				// With an Animation, progress follows the clip, so halfway through a clip with 8
				// images gives 4; otherwise progress grows by movementSpeed slides per second.
				imageQueueProgress = imageData.Length * (GetComponent<Animation>()[GetComponent<Animation>().clip.name].time / GetComponent<Animation>()[GetComponent<Animation>().clip.name].length);
			} else {
				imageQueueProgress += Time.deltaTime * movementSpeed;
			}
			// When progress is unchanged, the direction keeps its last value.
			if (imageQueueProgress > lastImageQueueProgress) {
				movementDirection = 1;
			}
			if (imageQueueProgress < lastImageQueueProgress) {
				movementDirection = -1;
			}
			lastImageQueueProgress = imageQueueProgress;
			UpdateImageLoader();
		}
		// Slide logic waits until progress is above 0: the last frame's state hides inactive
		// images, spare movements are rebound, and then slots, fades and depths are recomputed.
		if (imageQueueProgress > 0) {
			UpdateInactiveImages();
			UpdateMovementQueue();
			UpdateImageQueueProgress();
			UpdateImageDepth();
		}
		screenSize.x = Screen.width;
		screenSize.y = Screen.height;
		// Images resize themselves first; the transition then sets alphas and the movements set
		// positions and rotations on top of that.
		for (i = 0; i < imageData.Length; i++) {
			imageData[i].SetSlideshowCamera(slideshowCamera);
			imageData[i].Update();
		}
		transitionData.Update(this);
		for (i = 0; i < movementData.Length; i++) {
			movementData[i].Update(this);
		}
		bool applicationIsPlaying = Application.isPlaying;
	}

	/// <summary>
	/// Logs an XML outline with one text element per image, named after its image and numbered from
	/// 1.
	/// </summary>
	public virtual void PrintTextXml () {
		int i = 0;
		string ret = "<text[X] translation_id=\"text[X]\">\n";
		for (i = 0; i < imageData.Length; i++) {
			ret += "\t<text text=\"" + imageData[i].image.name + "\" translation_id=\"text[X].text_" + (i + 1) + "\"/>\n";
		}
		ret += "</text[X]>\n";
		Debug.Log(ret);
	}


}
