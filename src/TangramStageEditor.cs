/*
 * Builds and captures tangram card layouts on a grid of cells, and does its work only while
 * playing. Inspector bool flags act as one-shot buttons that Update runs and then clears. Clicks
 * on a cell's rectangle or triangle colliders switch that cell between 0 and a shape number, and
 * each such change calls DoCopy so the TangramCopyTransforms mirrors refresh. A combination is a
 * digit string with one digit per cell; it comes from card file names, is generated at random or
 * is built from the cells. DoShoot runs a timed coroutine that hides the game layers, lays out a
 * combination, renders it to a texture and sends it on.
 */
using UnityEngine;
using System.IO;
using Linq = System.Linq.Enumerable;
using System.Collections;

#pragma warning disable 0168
#pragma warning disable 0219

[System.Serializable]
[ExecuteInEditMode]
public class TangramStageEditor : MonoBehaviour {

	[HideInInspector]
	public string
		additionalProperties = "";
	/// <summary>
	/// Layers that are cleared from each managed camera's culling mask while a shot is taken, and
	/// restored afterwards from the saved masks.
	/// </summary>
	public LayerMask
		gameLayerMask;

	public string
		currentCombination = "";
	public string[]
		combinationStrings = new string[0];
	public int
		combinationIndex = 0;
	/// <summary>
	/// Inspector toggles used as buttons: on the next played frame Update performs the action and
	/// sets the flag back to false.
	/// </summary>
	public bool
		printCombinationStrings = false,
		getCombinationStrings = false,
		getRandomCombination = false,
		prevIndex = false,
		nextIndex = false;
	public bool
		doShoot = false;
	public Texture2D
		shotTexture;

	public GameObject
		instancesParent;
	public GameObject[]
		sendObjects = new GameObject[0];
	public TangramCellManager[]
		cells = new TangramCellManager[0];
	public Camera
		renderCameraDouble,
		renderCameraQuad;
	public string
		imagePrefix = "card_",
		imagePostfixDouble = "_double",
		imagePostfixQuad = "_quad";

	/// <summary>
	/// Every TangramCopyTransforms in the scene, gathered once in Start and refreshed by DoCopy
	/// after a cell changes.
	/// </summary>
	private TangramCopyTransforms[]
		copies = new TangramCopyTransforms[0];
	private string
		lastCombination = "";
	/// <summary>
	/// True while the DoShoot coroutine runs; Update ignores cell clicks meanwhile.
	/// </summary>
	private bool
		shooting = false;
	private bool
		filled = false,
		clicked = false;
	/// <summary>
	/// Parallel arrays: cameraCullingMasks[i] is the mask cameras[i] had when ExcludeGameLayerMask
	/// first saw it, and ResetGameLayerMask writes it back.
	/// </summary>
	private Camera[]
		cameras = new Camera[0];
	private int[]
		cameraCullingMasks = new int[0];
	private CommonClickHandler
		commonClickHandler;
	/// <summary>
	/// Starts at -1 so that the first frame with a non-empty list differs from index 0 and loads
	/// that combination.
	/// </summary>
	private int
		lastCombinationIndex = -1;
	private Vector3
		tempPos1,
		tempPos2;
	private RaycastHit
		hit = new RaycastHit();
	private Ray
		ray = new Ray();
	private kInput
		input;

	#region Button Functions
	/// <summary>
	/// Reads the PNG files in a cards folder beside the project's data folder and parses their
	/// names.
	/// </summary>
	public virtual string[] GetCombinationStrings() {
		string[] fileNames = Directory.GetFiles((Application.dataPath + "/../cards"), "*.png");
		return GetCombinationStrings(fileNames);
	}

	/// <summary>
	/// For each name, the combination is the text between imagePrefix and the first postfix found,
	/// with the double postfix tested before the quad one; for example "card_012345012_quad.png"
	/// gives "012345012". A name without the prefix, or without either postfix, yields an empty
	/// string, which AddCombination drops, so the result holds unique non-empty combinations in
	/// file order.
	/// </summary>
	public virtual string[] GetCombinationStrings(string[] cardNames) {
		int i = 0;
		string[] thisCombinationStrings = new string[0];

		for(i=0; i<cardNames.Length; i++){
			string combination = "";
			string prefix = imagePrefix, postfixDouble = imagePostfixDouble, postfixQuad = imagePostfixQuad;
			int prefixIndex = cardNames[i].IndexOf(prefix);
			int postfixDoubleIndex = cardNames[i].IndexOf(postfixDouble);
			int postfixQuadIndex = cardNames[i].IndexOf(postfixQuad);
			if(prefixIndex>-1){
				if(postfixDoubleIndex>-1)
					combination = cardNames[i].Substring((prefixIndex+prefix.Length),(postfixDoubleIndex-(prefixIndex+prefix.Length)));
				else
				if(postfixQuadIndex>-1)
					combination = cardNames[i].Substring((prefixIndex+prefix.Length),(postfixQuadIndex-(prefixIndex+prefix.Length)));
			}
			thisCombinationStrings = AddCombination(combination,thisCombinationStrings);
		}

		return thisCombinationStrings;
	}

	/// <summary>
	/// Returns a new, longer array when the combination is non-empty and not yet present; otherwise
	/// returns the same array unchanged.
	/// </summary>
	public virtual string[] AddCombination(string combination, string[] thisCombinationStrings){
		if(!string.IsNullOrEmpty(combination)){
			if(!IsStringInArray(combination,thisCombinationStrings)){
				thisCombinationStrings = Linq.ToArray(Linq.Concat(thisCombinationStrings,new string[] {combination}));
			}
		}

		return thisCombinationStrings;
	}

	public virtual bool IsStringInArray(string s, string[] array){
		int i = 0;

		for(i=0; i<array.Length; i++){
			if(s==array[i])
				return true;
		}

		return false;
	}

	/// <summary>
	/// Logs one tab-indented XML element line per stored combination, ready to paste into a
	/// question list.
	/// </summary>
	public virtual void PrintCombinationStrings(){
		int i = 0;
		string s = "";

		for(i=0; i<combinationStrings.Length; i++){
			s += "\t<kerdes nolang_id=\""+combinationStrings[i]+"\" nolang_difficulty=\"0\" />\n";
		}

		Debug.Log(s);
	}

	public virtual void PrevIndex(){
		combinationIndex--;
	}

	public virtual void NextIndex(){
		combinationIndex++;
	}

	/// <summary>
	/// Does nothing when the index lies outside combinationStrings, such as -1 for an empty list.
	/// </summary>
	public virtual void UseCombination(){
		if(combinationStrings.Length>combinationIndex && combinationIndex>-1){
			currentCombination = combinationStrings[combinationIndex];
			SetCellCombination();
		}
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so this yields nine digits from 0
	/// to 5, such as "305120045".
	/// </summary>
	public virtual string GetRandomCombination(){
		int i = 0;
		string s = "";

		for(i=0; i<9; i++){
			int rnd = Random.Range(0,6);
			s += rnd;
		}

		return s;
	}

	public virtual void SetCellCombination() {
		SetCellCombination(currentCombination);
	}

	/// <summary>
	/// Cell i takes the digit at position i, so the string needs at least cells.Length characters,
	/// each a decimal digit, or the conversion throws.
	/// </summary>
	public virtual void SetCellCombination(string combination) {
		int i = 0;

		for(i = 0; i < cells.Length; i++) {
			cells[i].SetCombinationNumber(System.Convert.ToInt32(combination[i].ToString()));
		}

		DoCopy();
	}

	/// <summary>
	/// Concatenates each cell's number in cell order, the inverse of SetCellCombination.
	/// </summary>
	public virtual void UpdateCurrentCombination() {
		int i = 0;
		currentCombination = "";

		for(i = 0; i < cells.Length; i++) {
			currentCombination += cells[i].GetCombinationNumber();
		}
	}
	#endregion

	/// <summary>
	/// The copies and the click handler are created only in play mode, which matches Update, since
	/// Update uses them only then.
	/// </summary>
	public virtual void Start () {
		if(Application.isPlaying){
			copies = (TangramCopyTransforms[]) FindObjectsOfType(typeof(TangramCopyTransforms));
			commonClickHandler = new CommonClickHandler(10f,0.025f);
		}
	}
	
	public virtual void Update () {
		int i = 0;
		hit = new RaycastHit();

		// Looked up every frame until found, in edit mode as well.
		if(!input)
			input = (kInput) FindObjectOfType(typeof(kInput));

		if(Application.isPlaying){
			if(getCombinationStrings){
				combinationStrings = GetCombinationStrings();
				getCombinationStrings = false;
			}

			if(printCombinationStrings){
				PrintCombinationStrings();
				printCombinationStrings = false;
			}

			if(prevIndex){
				PrevIndex();
				prevIndex = false;
			}

			if(nextIndex){
				NextIndex();
				nextIndex = false;
			}

			if(doShoot){
				DoShoot();
				doShoot = false;
			}

			if(getRandomCombination){
				currentCombination = GetRandomCombination();
				getRandomCombination = false;
			}

			// With an empty list, Mathf.Clamp(index, 0, -1) gives -1, which equals the initial
			// lastCombinationIndex, so nothing is loaded.
			combinationIndex = Mathf.Clamp(combinationIndex,0,combinationStrings.Length-1);
			if(combinationIndex!=lastCombinationIndex){
				UseCombination();
				lastCombinationIndex = combinationIndex;
			}

			commonClickHandler.Update();
			clicked = commonClickHandler.leftButton.click;

			if(k.cameraManager.GetCurrentCamera().GetComponent<Camera>()) {
				ray = k.cameraManager.GetCurrentCamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
				bool isHit = Physics.Raycast(ray, out hit, Mathf.Infinity);
				// Ghost previews are cleared every frame before the hover test, so a preview lasts
				// only while the pointer stays over that collider.
				for(i = 0; i < cells.Length; i++) {
					cells[i].ResetGhostNumber();
				}
				// The rectangle maps to 5 and the triangles at 0, 90, 180 and 270 degrees map to 1
				// through 4. Hovering an empty cell shows that number as a ghost, and a click
				// toggles filled, storing the number or 0. Clearing clicked after the first toggle
				// keeps one click from changing more than one cell.
				if(isHit && !shooting && input.IsMouseFree() && input.IsTouchFree()) {
					foreach(TangramCellManager cell in cells) {
						if(hit.collider == cell.colliders.rectangle) {
							if(!cell.filled)
								cell.SetGhostNumber(5);
							if(clicked) {
								cell.filled = !cell.filled;
								clicked = false;
								cell.SetCombinationNumber(cell.filled ? 5 : 0);
								DoCopy();
							}
						} else if(hit.collider == cell.colliders.triangle0) {
							if(!cell.filled)
								cell.SetGhostNumber(1);
							if(clicked) {
								cell.filled = !cell.filled;
								clicked = false;
								cell.SetCombinationNumber(cell.filled ? 1 : 0);
								DoCopy();
							}
						} else if(hit.collider == cell.colliders.triangle90) {
							if(!cell.filled)
								cell.SetGhostNumber(2);
							if(clicked) {
							cell.filled = !cell.filled;
							clicked = false;
							cell.SetCombinationNumber(cell.filled ? 2 : 0);
							DoCopy();
						}
						} else if(hit.collider == cell.colliders.triangle180) {
							if(!cell.filled)
								cell.SetGhostNumber(3);
							if(clicked) {
							cell.filled = !cell.filled;
							clicked = false;
							cell.SetCombinationNumber(cell.filled ? 3 : 0);
							DoCopy();
						}
						} else if(hit.collider == cell.colliders.triangle270) {
							if(!cell.filled)
								cell.SetGhostNumber(4);
							if(clicked) {
							cell.filled = !cell.filled;
							clicked = false;
							cell.SetCombinationNumber(cell.filled ? 4 : 0);
							DoCopy();
						}
						}
					}
				}
				// Drops a click that hit no cell, so it cannot carry into the next frame.
				clicked = false;
			}

			// Reads the handler directly rather than the cleared local flag, so every left click
			// sends the combination, whether or not it toggled a cell.
			if(commonClickHandler.leftButton.click){
				SendCurrentCombination();
			}

			commonClickHandler.Reset();
		}
	}

	public virtual string GetCurrentCombination() {
		return currentCombination;
	}

	/// <summary>
	/// Rebuilds currentCombination from the cells first, so receivers get the layout as clicked and
	/// not the last loaded string.
	/// </summary>
	public virtual void SendCurrentCombination() {
		int i = 0;
		UpdateCurrentCombination();
		for (i = 0; i < sendObjects.Length; i++) {
			sendObjects[i].SendMessage("SetCurrentCombination",new string[]{currentCombination,null});
		}
	}

	public virtual void SendCombinationExample() {
		int i = 0;
		for (i = 0; i < sendObjects.Length; i++) {
			sendObjects[i].SendMessage("SendCombinationExample", new object[]{currentCombination,shotTexture,null});
		}
	}

	public virtual void DoCopy() {
		foreach(TangramCopyTransforms copy in copies)
			copy.Refresh();
	}

	public virtual void SetLayer(int layer) {
		int i = 0;
		for(i = 0; i < cells.Length; i++) {
			cells[i].SetLayer(layer);
		}

		for(i = 0; i < copies.Length; i++) {
			copies[i].SetLayer(layer);
		}
	}

	public virtual void ResetTable() {
		int i = 0;
		for(i = 0; i < cells.Length; i++) {
			cells[i].SetCombinationNumber(0);
		}

		DoCopy();
	}

	public virtual void DoShoot() {
		StartCoroutine(DoShoot(currentCombination,LogicTangramRenderAlign.Normal,LogicTangramType.Quad));
	}

	/// <summary>
	/// Steps are spaced a quarter second apart so that each change to the camera angle, layers,
	/// cells and copies is in place before the next one. The texture is read only after all of them
	/// are set; then the table is cleared and the masks restored.
	/// </summary>
	public virtual IEnumerator DoShoot(string combination, LogicTangramRenderAlign align, LogicTangramType type){
		shooting = true;
		shotTexture = null;
		SetCameraAlign(align);
		currentCombination = combination;
		yield return new WaitForSeconds(0.25f);
		ExcludeGameLayerMask();
		SetCellCombination(combination);
		yield return new WaitForSeconds(0.25f);
		DoCopy();
		yield return new WaitForSeconds(0.25f);
		Shoot(type);
		yield return new WaitForSeconds(0.25f);
		SendCombinationExample();
		ResetTable();
		ResetGameLayerMask();
		shooting = false;
	}

	/// <summary>
	/// A camera and its mask are saved only on first sight, so later calls, made while masks are
	/// already reduced, don't overwrite the stored originals. Each bit j set in gameLayerMask is
	/// cleared: with layer 8 in the mask, cullingMask becomes cullingMask &amp; ~256.
	/// </summary>
	public virtual void ExcludeGameLayerMask(){
		int i;
		int j;
		for(i=0; i<k.cameraManager.cameras.Length; i++){
			Camera c = k.cameraManager.cameras[i].GetComponent<Camera>();
			if(c && !IsCameraInArray(c,cameras)){
				cameras = Linq.ToArray(Linq.Concat(cameras,new Camera[] {c}));
				cameraCullingMasks = Linq.ToArray(Linq.Concat(cameraCullingMasks,new int[] {c.cullingMask}));
			}

			for(j=0; j<32; j++){
				if(IsLayerOnLayerMask(j,gameLayerMask)!=0)
					c.cullingMask = c.cullingMask & ~(1 << j);
			}
		}
	}

	public virtual bool IsCameraInArray(Camera cam, Camera[] array){
		int i;
		for(i=0; i<array.Length; i++){
			if(cam==array[i])
				return true;
		}

		return false;
	}

	/// <summary>
	/// Makes the chosen render camera's target texture active so that ReadPixels copies it into a
	/// new RGB24 texture of the same size, then clears the active target.
	/// </summary>
	public virtual void Shoot(LogicTangramType type){
		RenderTexture rt = null;

		if(type==LogicTangramType.Quad)
			rt = renderCameraQuad.targetTexture;
		else
		if(type==LogicTangramType.Double)
			rt = renderCameraDouble.targetTexture;

		RenderTexture.active = rt;
		shotTexture = new Texture2D (rt.width, rt.height, TextureFormat.RGB24, false);
		shotTexture.ReadPixels(new Rect (0, 0, rt.width, rt.height), 0, 0);
		shotTexture.Apply ();
		RenderTexture.active = null;
	}

	/// <summary>
	/// Every camera changed by ExcludeGameLayerMask gets its stored mask back.
	/// </summary>
	public virtual void ResetGameLayerMask(){
		int i;
		Camera c = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();
		for(i=0; i<cameras.Length; i++){
			if(cameras[i]){
				cameras[i].cullingMask = cameraCullingMasks[i];
			}
		}
	}

	/// <summary>
	/// Returns the mask bit for the layer, which is nonzero when set: layer 3 with mask value 12
	/// gives 8.
	/// </summary>
	public virtual int IsLayerOnLayerMask(int layer,LayerMask layerMask){
		return layerMask.value & 1<<layer;
	}

	/// <summary>
	/// Normal alignment turns both camera parents to 0 degrees about Y with orthographic size 10.5;
	/// any other value turns them to 45 degrees and widens the size to 15. Nothing changes unless
	/// both cameras are assigned.
	/// </summary>
	public virtual void SetCameraAlign(LogicTangramRenderAlign align){
		if(renderCameraDouble && renderCameraQuad){
			tempPos1 = renderCameraDouble.transform.parent.localEulerAngles;
			tempPos2 = renderCameraQuad.transform.parent.localEulerAngles;
			if(align==LogicTangramRenderAlign.Normal){
				tempPos1.y = 0;
				tempPos2.y = 0;
				renderCameraDouble.orthographicSize = 10.5f;
				renderCameraQuad.orthographicSize = 10.5f;
			} else {
				tempPos1.y = 45;
				tempPos2.y = 45;
				renderCameraDouble.orthographicSize = 15f;
				renderCameraQuad.orthographicSize = 15f;
			}
			renderCameraDouble.transform.parent.localEulerAngles = tempPos1;
			renderCameraQuad.transform.parent.localEulerAngles = tempPos2;
		}
	}
}
