/*
 * Runs a click-on-the-map quiz in one of two modes. After waiting for currentNode, LoadXML builds
 * index-aligned collider and renderer arrays from each child's nolang_click name. In Info mode,
 * the hovered region sets infoId, and a click loads and shows its content through
 * xmlDataConverter. In Game mode, GetInfo picks a random index not yet asked and loads its content
 * without showing it. A click then calls DoRight or DoWrong, flashes the target green and any
 * wrongly clicked region red, and blocks further clicks until continue.
 */
using System.Collections;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class LogicNemzetiParkok : LogicQuiz {
	// Variables
	public LogicNemzetiParkokGameType type;
	
	/// <summary>
	/// Index i here and in the renderer arrays refer to the same XML child only when both named
	/// objects exist for every child.
	/// </summary>
	public Collider[] clicks = new Collider[]{};
	public float lowAlpha = 0.8f;
	public float highAlpha = 1;
	public TemplateEvent clickEvent;
	public kCameraControl infoCamera;
	
	public WindowInfo windowInfo;
	public XMLDataConverter xmlDataConverter;
	
	public GameObject colliderParent;
	public GameObject rendererParent;
	
	/// <summary>
	/// clickRenderers, clickRendererColors, clickRendererFlashColors and clickRendererFlashing are
	/// parallel arrays filled together in LoadXML.
	/// </summary>
	public Renderer[] clickRenderers = new Renderer[]{};
	public Color[] clickRendererColors = new Color[]{};
	public Color[] clickRendererFlashColors = new Color[]{};
	public bool[] clickRendererFlashing = new bool[]{};
	
	/// <summary>
	/// -1 means no region is selected. Info mode sets it from the hover each frame, and Game mode
	/// sets it in GetInfo.
	/// </summary>
	public int infoId = -1;
	/// <summary>
	/// Indices already asked in Game mode; cleared on each enter.
	/// </summary>
	public int[] infoIdHistory;
	
	// Protected
	protected Component[] allColliders = new Component[]{};
	protected Component[] allRenderers = new Component[]{};
	/// <summary>
	/// Alpha each renderer had at load; UpdateAlpha restores it on regions that are not selected.
	/// </summary>
	protected float[] clickRendererAlphas = new float[]{};
	/// <summary>
	/// Allows one answer per question: cleared after a click, and set again by DoContinueLogic or
	/// after loading.
	/// </summary>
	protected bool clickable;
	/// <summary>
	/// Set when the window is hidden to switch content; Update reloads the content once the window
	/// is disabled.
	/// </summary>
	protected bool hideAndShow;
	protected CommonClickHandler commonClickHandler;
	
	// Private variables
	private Color tempColor = new Color();

	// Public Methods
	
	public override void DoEnterLogic(bool needReset) {
		base.DoEnterLogic(needReset);

		// XML loading waits for the current node; GetInfo runs only once the arrays are filled.
		infoIdHistory = new int[]{};
		StartCoroutine(LoadXMLAndGetInfo());
	}
	
	private IEnumerator LoadXMLAndGetInfo() {
		yield return StartCoroutine(LoadXML());
		
		GetInfo();
		clickable = true;

		ResetColors();
	}
	
	public override void DoExitLogic (bool needReset) {
		base.DoExitLogic(needReset);
		clickable = false;

		ResetColors();
	}

	public override void DoContinueLogic() {
		base.DoContinueLogic();
		GetInfo();
		clickable = true;

		ResetColors();
	}
	
	public override void DoGetCurrentQuestion() {
		base.DoGetCurrentQuestion();
	}
	
	public override void DoStartCurrentQuestion() {
		base.DoStartCurrentQuestion();
	}
	
	public virtual void ResetColors() {
		int i = 0;

		// A fresh all-false array stops all flashing before the load-time colours are restored.
		clickRendererFlashing = new bool[clicks.Length];
		
		for (i = 0; i < clickRenderers.Length; i++) {
			clickRenderers[i].material.color = clickRendererColors[i];
		}
	}
	
	public override void Awake() {
		base.Awake();

		commonClickHandler = new CommonClickHandler(10, 0.025f);
		
		if (colliderParent) {
			allColliders = colliderParent.GetComponentsInChildren(typeof(Collider), true);
			allRenderers = rendererParent.GetComponentsInChildren(typeof(Renderer), true);
		}
	}
	
	public override void Start() {
		base.Start();
	}
	
	public virtual IEnumerator LoadXML () {
		int i = 0;

		// Polls every half second until currentNode exists.
		while (currentNode == null) {
			yield return new WaitForSeconds(0.5f);
			Debug.Log("!currentNode");
		}
		
		// Rebuilt from empty so that entering again does not append to the previous lists.
		clicks = new Collider[]{};
		clickRenderers = new Renderer[]{};
		clickRendererAlphas = new float[]{};
		clickRendererColors = new Color[]{};
		clickRendererFlashColors = new Color[]{};
		clickRendererFlashing = new bool[]{};

		string click = null;
		
		for (i = 0; i < allNodes.children.Length; i++) {
			if (allNodes.children[i].HasAttribute("nolang_click")) {
				click = allNodes.children[i].attributes["nolang_click"];
			}
			
			// Objects are looked up by prefixed name: a value of "x" looks for "click_x" here and
			// "park_x" below.
			Collider coll = GetCollider("click_"+click);
			
			if (coll) {
				clicks = clicks.Concat(new Collider[]{coll}).ToArray();
			}
		}
		
		for (i = 0; i < allNodes.children.Length; i++) {
			if (allNodes.children[i].HasAttribute("nolang_click")) {
				click = allNodes.children[i].attributes["nolang_click"];
			}

			Renderer rend = GetRenderer("park_"+click);
			
			if (rend) {
				clickRenderers = clickRenderers.Concat(new Renderer[]{rend.gameObject.GetComponent<Renderer>()}).ToArray();
				// Alpha and colour are captured at load so later resets can return to them;
				// flashing starts off with a clear flash colour.
				clickRendererAlphas = clickRendererAlphas.Concat(new float[]{rend.gameObject.GetComponent<Renderer>().material.color.a}).ToArray();
				clickRendererColors = clickRendererColors.Concat(new Color[]{rend.gameObject.GetComponent<Renderer>().material.color}).ToArray();
				clickRendererFlashColors = clickRendererFlashColors.Concat(new Color[]{Color.clear}).ToArray();
				clickRendererFlashing = clickRendererFlashing.Concat(new bool[1]).ToArray();
			}
		}
	}
	
	public virtual Collider GetCollider(string objName) {
		foreach (Collider coll in allColliders) {
			if (coll.name == objName) {
				return coll;
			}
		}
		return null;
	}
	
	public virtual Renderer GetRenderer(string objName) {
		foreach (Renderer rend in allRenderers) {
			if (rend.name == objName) {
				return rend;
			}
		}
		return null;
	}
	
	public override void Update() {
		int i = 0;
		base.Update();
		
		// Check
		if (isActive) {
			commonClickHandler.Update();
			
			// Get open info
			kCameraControl cameraControl = k.cameraManager.GetCurrentCamera();
			RaycastHit[] hit = null;
			
			// Camera ray
			hit = Physics.RaycastAll(cameraControl.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, cameraControl.GetComponent<Camera>().cullingMask);
			
			// Iterate
			float distance = Mathf.Infinity;
			int hitId = -1;
			for (i = 0; i < hit.Length; i++) {
				RaycastHit h = hit[i];
				
				if (h.collider && h.distance < distance) {
					distance = h.distance;
					hitId = i;
				}
			}
			
			// A hit on a collider that is not in clicks also gives -1.
			if (type == LogicNemzetiParkokGameType.Info) {
				if (hitId > -1) {
					infoId = GetInfoId(hit[hitId].collider);
				} else {
					infoId = -1;
				}
			}
			
			if (infoId > -1) {
				// Alpha
				UpdateAlpha();
				
				if (commonClickHandler.leftButton.click) {
					if (type == LogicNemzetiParkokGameType.Info) {
						SwitchContent(true);
					} else if (clickable) {
					
						// Get open quiz
						if (hitId > -1 && hit.Length > hitId && hit[hitId].collider) {
							
							// The target always flashes green; a wrongly clicked region that is
							// part of clicks also flashes red.
							if (hit[hitId].collider == clicks[infoId]) {
								DoRight();
								clickRendererFlashColors[infoId] = Color.green;
								clickRendererFlashing[infoId] = true;
							} else {
								DoWrong();
								clickRendererFlashColors[infoId] = Color.green;
								clickRendererFlashing[infoId] = true;
								int isId = GetClickedId(hit[hitId].collider);
								if (isId > -1) {
									clickRendererFlashColors[isId] = Color.red;
									clickRendererFlashing[isId] = true;
								}
							}
							
							clickable = false;
						}
					}
				}
			}
			
			commonClickHandler.Reset();
			
			// Completes a hide started by SwitchContent: once the window is disabled, new content
			// is loaded, and it is shown only in Info mode.
			if (windowInfo && hideAndShow && infoId > -1 && !windowInfo.enabled) {
				SwitchContent(type == LogicNemzetiParkokGameType.Info);
				hideAndShow = false;
			}
			
			// Update answers
			if (windowInfo && !windowInfo.enabled) {
				windowInfo.UpdateImages();
			}
		}
		
		// Runs even while inactive, so answer flashes keep going.
		UpdateFlashing();
	}
	
	public virtual int GetClickedId(Collider c) {
		int i = 0;

		for (i = 0; i < clicks.Length; i++) {
			if (clicks[i] == c) {
				return i;
			}
		}
		return -1;
	}
	
	public virtual void UpdateFlashing() {
		int i = 0;

		for (i = 0; i < clickRendererFlashing.Length; i++) {
			// PingPong(Time.time, 0.8) moves between 0 and 0.8, so t ranges from 0.1 to 0.9. At t
			// 0.5 the colour sits at half the flash colour's alpha.
			float t = Mathf.PingPong(Time.time, 0.8f) + 0.1f;
			if (clickRendererFlashing[i]) {
				clickRenderers[i].material.color = Color.Lerp(new Color(clickRendererFlashColors[i].r, clickRendererFlashColors[i].g, clickRendererFlashColors[i].b, 0), clickRendererFlashColors[i], t);
			}
		}
	}
	
	/// <summary>
	/// The selected region gets highAlpha, and every other region gets back its load-time alpha.
	/// </summary>
	public virtual void UpdateAlpha() {
		int i = 0;

		for (i = 0; i < clickRenderers.Length; i++) {
			if (clickRenderers[i]) {
				if (i == infoId) {
					tempColor = clickRenderers[i].material.color;
					tempColor.a = highAlpha;
					clickRenderers[i].material.color = tempColor;
				} else {
					tempColor = clickRenderers[i].material.color;
					tempColor.a = clickRendererAlphas[i];
					clickRenderers[i].material.color = tempColor;
				}
			}
		}
	}
	
	public virtual void SwitchContent() {
		SwitchContent(true);
	}
	
	/// <summary>
	/// With the window closed, the converter is pointed at xmlChildIndex and infoId and builds the
	/// content, then optionally fires clickEvent and shows the window. With the window open on
	/// other content, it hides the window and sets hideAndShow. In Game mode this hide happens even
	/// when showInfoWindow is false.
	/// </summary>
	public virtual void SwitchContent(bool showInfoWindow) {
		if (xmlDataConverter && windowInfo) {
			// You load the window first
			if (!windowInfo.enabled) {
				xmlDataConverter.xmlChildIndex = xmlChildIndex;
				xmlDataConverter.contentIndex = infoId;
				xmlDataConverter.create = true;
				xmlDataConverter.Update();
				
				if (showInfoWindow) {
					if (clickEvent) {
						clickEvent.StartEvent();
					}
					windowInfo.Show();
				}
			
			} else {
				// You look at another
				if (xmlDataConverter.contentIndex != infoId) {
					if (showInfoWindow || type == LogicNemzetiParkokGameType.Game) {
						windowInfo.Hide();
						hideAndShow = true;
					}
				}
			}
		}
	}
	
	public virtual void GetInfo() {
		int newId = 0;

		if (type == LogicNemzetiParkokGameType.Game) {
			// Get new id
			int suspension = 100;
			// The first draw is forced when the history is empty; later draws stop at an unused
			// index or after 100 tries. If every index was already used, the last draw is kept.
			for (int i = 0; (infoIdHistory.Length == 0 || IsIntInArray(newId, infoIdHistory)) && i < suspension; i++) {
				newId = Random.Range(0, clicks.Length);
			}
			
			infoId = newId;
			infoIdHistory = infoIdHistory.Concat(new int[]{infoId}).ToArray();
			
			// Loads the question's content without opening the window.
			SwitchContent(false);
		}
	}
	
	public override bool IsIntInArray(int i, int[] array) {
		foreach (int item in array) {
			if (item == i) {
				return true;
			}
		}
		return false;
	}
	
	public virtual int GetInfoId(Collider c) {
		int i = 0;

		for (i = 0; i < clicks.Length; i++) {
			if (clicks[i] == c) {
				return i;
			}
		}
		return -1;
	}
	
	public override void ResetLogic() {
		base.ResetLogic();
	}
	
	public override void ResetData() {
		base.ResetData();
	}
	
	public override void ResetWindows() {
		base.ResetWindows();
	}
}
