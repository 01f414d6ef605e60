/*
 * Scene components that switch objects, organs and camera projections. ObjectSwitchAgykamra
 * gathers the children of a parent into named data entries in the editor, and applies their state
 * at play time. OrganIser swaps renderer materials between stored originals and x-ray materials
 * for each organ. Those switches come from test flags, queued messages and camera changes, and
 * turning organs on relies on the table Prepare fills at start. OrbitSignManager scales sign
 * pivots with the active camera's zoom. OrthoSwitchData captures one camera's perspective and
 * orthographic settings and builds a projection matrix for each.
 */
using UnityEngine;
using System.Linq;
using System;

#region Serializable classes
[Serializable]
[ExecuteInEditMode]
public class ObjectSwitchAgykamra : MonoBehaviour{
	/// <summary>
	/// Each entry is a comma-separated list of objectData names. SwitchObject picks one entry by
	/// index.
	/// </summary>
	public string[] groups = new string[]{};
	public ObjectSwitchAgykamraData[] objectData = new ObjectSwitchAgykamraData[]{};
	[HideInInspector]
	public string additionalProperties;
	public GameObject objectsParent;
	/// <summary>
	/// A child whose name contains this text becomes the noshadow object of the entry named by the
	/// text before it. This test runs before xrayPostfix, so a name containing both lands here.
	/// </summary>
	public string noShadowPostfix = "_noshadow";
	public string xrayPostfix = "_off";
	public bool applyOnStart;
	/// <summary>
	/// One-shot editor flag: the next edit-mode Update rescans objectsParent and then clears it.
	/// </summary>
	public bool update;
	Component[] childrenTransform;
	GameObject[] children = new GameObject[]{};
	GameObject thisObject;
	ObjectSwitchAgykamraData newData;

	public virtual void Awake(){
		int i = 0;

		if(Application.isPlaying){
			for(i = 0; i < objectData.Length; i++){
				// With applyOnStart, every entry is applied once and its last state recorded.
				// Otherwise, entries whose state differs from the recorded one only get their last
				// state synced, without being applied.
				if(objectData[i].state != objectData[i].GetLastState() || applyOnStart){
					if(applyOnStart){
						objectData[i].Apply();
					}
					objectData[i].SetLastState(objectData[i].state);
				}
			}
		}
	}

	public virtual void Update(){
		int i = 0;
		int j = 0;

		if(Application.isPlaying){
			for(j = 0; j < objectData.Length; j++){
				// Last state is set before applying, so one edit fires once. After the changed
				// entry, every other entry is applied again too.
				if(objectData[j].state != objectData[j].GetLastState()){
					objectData[j].SetLastState(objectData[j].state);
					objectData[j].Apply();

					for(i = 0; i < objectData.Length; i++){
						if(j != i){
							objectData[i].Apply();
						}
					}
				}
			}
		} else {
			if(update){
				if(objectsParent){
					children = new GameObject[]{};

					// GetComponentsInChildren returns the whole hierarchy, including objectsParent
					// itself. The parent check below keeps only direct children.
					childrenTransform = objectsParent.GetComponentsInChildren<Transform>();

					foreach(Transform t in childrenTransform){
						if(t.parent == objectsParent.transform){

							string name = "";
							thisObject = t.gameObject;
							bool isExisting = false;

							newData = null;

							// With the default postfix, a child named "Liver_noshadow" gives the
							// name "Liver" and attaches to that entry, which is created if
							// missing. IndexOf finds the first occurrence, so the name is cut
							// there.
							if(thisObject.name.IndexOf(noShadowPostfix) > -1){
								// gebe noshadow only data
								// lies diesen als name
							 	name = thisObject.name.Substring(0, thisObject.name.IndexOf(noShadowPostfix));
							 	isExisting = false;
								for(j = 0; j < objectData.Length; j++){
									if(objectData[j].name == name){
										objectData[j].noshadowObject = thisObject;
										isExisting = true;
										break;
									}
								}
								if(!isExisting){
									newData = new ObjectSwitchAgykamraData();
									newData.noshadowObject = thisObject;
									newData.name = name;
									// Concat plus ToArray builds a new array, so objectData grows
									// by one entry for each unmatched name.
									objectData = objectData.Concat(new ObjectSwitchAgykamraData[]{newData}).ToArray();
								}
							} else if(thisObject.name.IndexOf(xrayPostfix) > -1){
								// gebe zugehöriges Object data
								// lies dieses als extragameobject
							 	name = thisObject.name.Substring(0, thisObject.name.IndexOf(xrayPostfix));
							 	isExisting = false;
								for(j = 0; j < objectData.Length; j++){
									if(objectData[j].name == name){
										objectData[j].xrayObject = thisObject;
										isExisting = true;
										break;
									}
								}
								if(!isExisting){
									newData = new ObjectSwitchAgykamraData();
									newData.xrayObject = thisObject;
									newData.name = name;
									objectData = objectData.Concat(new ObjectSwitchAgykamraData[]{newData}).ToArray();
								}
							} else {
								//gehe normale Object data
								name = thisObject.name;
							 	isExisting = false;
								for(j = 0; j < objectData.Length; j++){
									if(objectData[j].name == name){
										objectData[j].gameObject = thisObject;
										isExisting = true;
										break;
									}
								}
								if(!isExisting){
									newData = new ObjectSwitchAgykamraData();
									newData.gameObject = thisObject;
									newData.name = name;
									objectData = objectData.Concat(new ObjectSwitchAgykamraData[]{newData}).ToArray();
								}
							}
							children = children.Concat(new GameObject[]{thisObject}).ToArray();
						}
					}
					// Cleared only when objectsParent is set, so without a parent the flag stays
					// on.
					update = false;
				}
			}
		}
	}

	/// <summary>
	/// _params holds [g, o, state]. groups[o] is split on commas with no trimming, so "A, B" looks
	/// for " B". Each part sets and applies the first objectData entry with exactly that name. An o
	/// outside groups throws.
	/// </summary>
	public virtual void SwitchObject(object[] _params){
		int i = 0;
		int j = 0;

		int g = Convert.ToInt32(_params[0]);
		int o = Convert.ToInt32(_params[1]);
		bool _bool = Convert.ToBoolean(_params[2]);

		String[] _groups = groups[o].Split(',');

		int[] indizes = new int[]{};

		if(_groups != null){
			for(i = 0; i < _groups.Length; i++){
				for(j = 0; j < objectData.Length; j++){
					if(objectData[j].name == _groups[i]){
						indizes = indizes.Concat(new int[]{j}).ToArray();
						break;
					}
				}
			}
		}

		for(i = 0; i < indizes.Length; i++){
			objectData[indizes[i]].state = _bool;
			objectData[indizes[i]].Apply();
		}
	}
}

[Serializable]
public class oneshot_emitter_trigger : MonoBehaviour{
	public AudioClip shoot;
	[HideInInspector]
	public string additionalProperties;
	public virtual void oneshot_onoff(float onoff){
		ParticleSystem ps;

		if(onoff!=0){
			ps = GetComponent<ParticleSystem>();
			
			if(ps){
				ps.Play();
			}
			
			if(shoot){
				// Needs an AudioSource on the same object whenever shoot is assigned.
				GetComponent<AudioSource>().PlayOneShot(shoot);
			}
		}
	}
}

[Serializable]
public class OrbitSignManager : MonoBehaviour{
	public float scaleAtMinimumDistance = 2.0f;
	public float scaleAtMaximumDistance = 25.0f;
	public float currentMaximumScale = 1.0f;
	public float scaleUnit = 28.0f;
	public bool useMinimumDistances = true;
	public Renderer[] signs = new Renderer[]{};
	public string parentNamePostfix = "";
	/// <summary>
	/// Parallel arrays: index i of minimumDistances belongs to signParents[i].
	/// </summary>
	Transform[] signParents = new Transform[]{};
	float[] minimumDistances = new float[]{};
	
	float zoomPositionMinimum;
	float zoomPositionMaximum;
	[HideInInspector]
	public string additionalProperties;
	
	kCameraControl activeCamera;
	kCameraOrbit activeCameraOrbit;
	
	public virtual void Start(){
		int i = 0;
		int j = 0;
		
		bool usedAsParents = false;
		
		// With no signs assigned, every child renderer is collected. If none of them sits directly
		// under this object, the pivot pass is skipped and signParents stays empty, so Update
		// scales nothing.
		if(signs.Length == 0){
			usedAsParents = true;
			foreach(Renderer r in gameObject.GetComponentsInChildren<Renderer>()){
				signs = signs.Concat(new Renderer[]{r}).ToArray();
				if(r.transform.parent == transform){
					usedAsParents = false;
				}
			}
		}
		
		if(!usedAsParents){
		
			for(i = 0; i < signs.Length; i++){
				GameObject pivot;
				string pivotName = "pivot_" + signs[i].name + parentNamePostfix;
				
				// A pivot found by name is reused. GameObject.Find searches the whole scene for
				// active objects.
				pivot = GameObject.Find(pivotName);
				
				if(!pivot){
					pivot = new GameObject(pivotName);
				} else {
					signs[i].transform.parent = transform;
				}
				pivot.transform.parent = transform;
				// The pivot sits at the sign's bounds center. Setting transform.parent keeps world
				// placement, so the sign scales around its visual center without moving.
				pivot.transform.position = signs[i].bounds.center;
				pivot.transform.rotation = signs[i].transform.rotation;
	
				signs[i].transform.parent = pivot.transform;
				
				signParents = signParents.Concat(new Transform[]{pivot.transform}).ToArray();
			}
		}
		// Each pivot's entry is its distance to the nearest other pivot. With a single pivot it
		// stays Infinity, which leaves the cap in Update without effect.
		minimumDistances = new float[]{};
		for(i = 0; i < signParents.Length; i ++){
			float minimumDistance = Mathf.Infinity;

			for(j = 0; j < signParents.Length; j ++){
				if(i != j){
					minimumDistance = Mathf.Min(minimumDistance, Vector3.Distance(signParents[i].position, signParents[j].position));
				}
			}
			
			minimumDistances = minimumDistances.Concat(new float[]{minimumDistance}).ToArray(); 
		}
	}
	
	public virtual void Update(){
		int i = 0;
		
		activeCamera = k.cameraManager.GetCurrentCamera();
		
		if(activeCamera && activeCamera.target){
			activeCameraOrbit = activeCamera.GetComponent<kCameraOrbit>();
			
			if(activeCameraOrbit){
				// Zoom limits are copied from the camera's kCameraOrbit while either of them is
				// still zero.
				if(zoomPositionMinimum == 0 || zoomPositionMaximum == 0 && activeCameraOrbit){
					zoomPositionMaximum = activeCameraOrbit.zoomPositionMaximum;
					zoomPositionMinimum = activeCameraOrbit.zoomPositionMinimum;
				}
			}

			float distance = Vector3.Distance(activeCamera.transform.position, activeCamera.target.position);
			// With limits 2 and 10 and a distance of 6, t is 0.5, which gives Lerp(2, 25, 0.5) =
			// 13.5 with the defaults. Mathf.Lerp clamps t to 0..1, so distances outside the range
			// give the end scales.
			float t = (distance - zoomPositionMinimum) / (zoomPositionMaximum - zoomPositionMinimum);

			currentMaximumScale = Mathf.Lerp(scaleAtMinimumDistance, scaleAtMaximumDistance, t);

			for(i = 0; i < signParents.Length; i ++){
				// Uniform scale is the smaller of that value and scaleUnit times the
				// nearest-neighbour distance. For example, a neighbour 0.3 away caps it at 28 ×
				// 0.3 = 8.4. Without useMinimumDistances the cap is scaleUnit itself.
				signParents[i].localScale = Vector3.one * Mathf.Min(currentMaximumScale, scaleUnit * (useMinimumDistances ? minimumDistances[i] : 1));
			}
		}
	}
}

[Serializable]
public class SwitchOrgansMessageData{
	public int g;
	public int o;
	public bool state;
	
	/// <summary>
	/// Same [group, organ, state] layout that OrganIser.SwitchOrgans takes. Convert accepts boxed
	/// numbers, numeric strings and booleans.
	/// </summary>
	public SwitchOrgansMessageData (object[] _params) {
		g = Convert.ToInt32(_params[0]);
		o = Convert.ToInt32(_params[1]);
		state = Convert.ToBoolean(_params[2]);
	}
}

[Serializable]
public class OrganGroupRenderers{
	public Renderer[] renderers = new Renderer[]{};
	public kText2D[] texts = new kText2D[]{}; // apply state also to kText2D
	/// <summary>
	/// Prepare fills this as [renderer index, material slot] with the original materials. Unity
	/// does not serialize multidimensional arrays, so it exists only at run time.
	/// </summary>
	public Material[,] tempMaterials;
	[HideInInspector]
	public string name;
}

[Serializable]
public class OrganGroup{
	[HideInInspector]
	public bool groupState = true;
	public string name;
	/// <summary>
	/// Indexed by a renderer's position within an organ. Renderers past the end of the array use
	/// element 0.
	/// </summary>
	public Material[] xrayMaterials;
	public OrganGroupRenderers[] organStruct = new OrganGroupRenderers[]{};
	/// <summary>
	/// A camera change to any of these turns this group back on after all organs go to x-ray.
	/// </summary>
	public Camera[] cameras = new Camera[]{};
}

/// <summary>
/// Inspector flags polled by OrganIser.Update. Each set flag triggers one switch and is then
/// cleared.
/// </summary>
[Serializable]
public class TestMode{
	[HideInInspector]
	public bool printEventGUIXML;
	public int groupIndex;
	public int organIndex;
	public bool switchGroupOn;
	public bool switchGroupOff;
	public bool switchOrganOn;
	public bool switchOrganOff;
	public bool switchAllOn;
	public bool switchAllOff;
}

[Serializable]
[ExecuteInEditMode]
public class OrganIser : MonoBehaviour{
	public OrganGroup[] organGroups;
	public TestMode testMode;
	public GameObject fadeHandler;
	[HideInInspector]
	public string additionalProperties;
	
	kCameraControl flyingFrom;
	kCameraControl flyingTo;
	/// <summary>
	/// Set by OnReady. Until then, play-time Update handles no test flags and no queued messages.
	/// </summary>
	bool ready;

	SwitchOrgansMessageData[] switchOrgansMessageData = new SwitchOrgansMessageData[]{
	};
	
	/// <summary>
	/// Queue length seen on the previous ready Update. The queue is flushed only after one Update
	/// passes without it growing.
	/// </summary>
	int switchOrgansMessageDataCount;

	public virtual void Start(){
		if(Application.isPlaying){
			// store all renderer materials so we can restore them later
			Prepare();
		}
	}

	public virtual void OnReady(){
		ready = true;
	}

	public virtual void Update(){
		if(Application.isPlaying){
			if(ready){
				if(testMode.switchOrganOn){
					SwitchOrgans(testMode.groupIndex, testMode.organIndex, true);
					testMode.switchOrganOn = false;
				}
				
				if(testMode.switchOrganOff){
					SwitchOrgans(testMode.groupIndex, testMode.organIndex, false);
					testMode.switchOrganOff = false;
				}
				
				if(testMode.switchGroupOn){
					SwitchOrgans(testMode.groupIndex, true);
					testMode.switchGroupOn = false;
				}
				
				if(testMode.switchGroupOff){
					SwitchOrgans(testMode.groupIndex, false);
					testMode.switchGroupOff = false;
				}
				
				if(testMode.switchAllOn){
					SwitchOrgans(true);
					testMode.switchAllOn = false;
				}
				
				if(testMode.switchAllOff){
					SwitchOrgans(false);
					testMode.switchAllOff = false;
				}
				
				UpdateSwitchOrgansMessageData();
			}
		} else {
			if(testMode.printEventGUIXML){
				PrintEventGUIXML();
				testMode.printEventGUIXML = false;
			}
		}
	}

	/// <summary>
	/// Logs menu markup built from the group and organ names. Each group gets one &lt;switchN&gt;
	/// element numbered by its index, and each organ one button that uses its name for both
	/// attributes.
	/// </summary>
	public virtual void PrintEventGUIXML(){
		int i = 0;
		int j = 0;
		String result = "";
		string n = "\n";
		string t = "\t";
		
		result += "<switch>" + n;
		for(i = 0; i < organGroups.Length; i++){
			result += t + "<switch"+i+" title=\""+organGroups[i].name+"\" >" + n;
			for(j = 0; j < organGroups[i].organStruct.Length; j++){
				string buttonName = organGroups[i].organStruct[j].name;
				result += t + t + "<button button=\"" + buttonName + "\" nolang_id=\"" + buttonName + "\" />" + n;
			}
			result += t + "</switch"+i+">" + n;
		}
		result += "</switch>" + n;
		
		Debug.Log(result);
	}

	/// <summary>
	/// The Convert calls throw on malformed params before anything is queued. The switch itself
	/// waits for UpdateSwitchOrgansMessageData.
	/// </summary>
	public virtual void SwitchOrgansMessage(object[] _params){

		int g = Convert.ToInt32(_params[0]);
		int o = Convert.ToInt32(_params[1]);
		bool _bool = Convert.ToBoolean(_params[2]);

		// collect the request, it is applied in Update once ready
		switchOrgansMessageData = switchOrgansMessageData.Concat(new SwitchOrgansMessageData[]{new SwitchOrgansMessageData(_params)}).ToArray();
	}
	
	public virtual void UpdateSwitchOrgansMessageData(){
		int i = 0;
		// If 2 requests are queued and the next Update still sees 2, both are applied in order and
		// the fade handler is told once. Requests arriving every frame keep postponing the flush.
		if(switchOrgansMessageData.Length != 0 && switchOrgansMessageData.Length == switchOrgansMessageDataCount){
			for(i = 0; i < switchOrgansMessageData.Length; i++){
				SwitchOrgans(switchOrgansMessageData[i].g, switchOrgansMessageData[i].o, switchOrgansMessageData[i].state);
			}
			
			// update texts after switching
			if(fadeHandler){
				fadeHandler.SendMessage("UpdateFadeObjects", new System.Object[]{});
			}
			
			switchOrgansMessageData = new SwitchOrgansMessageData[]{};
			switchOrgansMessageDataCount = 0;
		} else {
			switchOrgansMessageDataCount = switchOrgansMessageData.Length;
		}
	}
	
	public virtual void SwitchOrgans(int g, int o, bool state){
		SwitchOrgans (g, o, state, false);
	}

	/// <summary>
	/// Texts follow the state, along with each non-null line of every text. Turning on restores the
	/// materials Prepare stored for each slot. Turning off puts one x-ray material on every slot of
	/// a renderer.
	/// </summary>
	public virtual void SwitchOrgans(int g, int o, bool state, bool fadeIn){
		int i;
		for(i = 0; i < organGroups[g].organStruct[o].texts.Length; i ++){
			organGroups[g].organStruct[o].texts[i].visible = state;
			for(int z = 0; z < organGroups[g].organStruct[o].texts[i].lines.Length; z ++){
				if(organGroups[g].organStruct[o].texts[i].lines[z]){
					organGroups[g].organStruct[o].texts[i].lines[z].visible = state;
				}
			}
		}
		int d; 

		for(d = 0; d < organGroups[g].organStruct[o].renderers.Length; d++){
			// A missing renderer is skipped, as in Prepare.
			if(!organGroups[g].organStruct[o].renderers[d]){
				continue;
			}
			// Renderer.materials returns a copy of the array. Slots are changed in that copy and
			// written back below.
			Material[] materials = organGroups[g].organStruct[o].renderers[d].materials;

			for(int j = 0; j < organGroups[g].organStruct[o].renderers[d].materials.Length; j++){

				if(state){
					materials[j] = organGroups[g].organStruct[o].tempMaterials[d,j];
				} else {
					// With two x-ray materials, renderers 0 and 1 get their own and renderer 2
					// onward gets element 0. Switching off needs at least one x-ray material.
					if(organGroups[g].xrayMaterials.Length <= d){
						materials[j] = organGroups[g].xrayMaterials[0];
					} else {
						materials[j] = organGroups[g].xrayMaterials[d];
					}
				}
			}
			organGroups[g].organStruct[o].renderers[d].materials = materials;
		}

		// When reached through the group or all-organs overloads, this notifies the fade handler
		// once per organ.
		if(fadeIn && fadeHandler){
			fadeHandler.SendMessage("UpdateFadeObjects", new System.Object[]{});
		}
	}
	
	public virtual void SwitchOrgans(int g, bool state){
		SwitchOrgans (g, state, false);
	}

	public virtual void SwitchOrgans(int g, bool state, bool fadeIn){
		int i = 0;
		for(i = 0; i < organGroups[g].organStruct.Length; i++){
			SwitchOrgans (g, i, state, fadeIn);
		}
	}
	
	public virtual void SwitchOrgans(bool state){
		SwitchOrgans (state, false);
	}

	public virtual void SwitchOrgans(bool state, bool fadeIn){
		int i = 0;
		for(i = 0; i < organGroups.Length; i++){
			SwitchOrgans(i, state, fadeIn);
		}
	}
	
	/// <summary>
	/// Must run before any organ is turned on. It snapshots each renderer's materials into a fresh
	/// 20 by 10 table, so an organ can hold at most 20 renderers of 10 materials each. Missing
	/// renderers are logged and leave their row null. Running it while organs show x-ray would
	/// store the x-ray materials as originals.
	/// </summary>
	public virtual void Prepare(){
		foreach(OrganGroup organGroup in organGroups){
			for(int i = 0; i < organGroup.organStruct.Length; i++){
				
				organGroup.organStruct[i].tempMaterials = new Material[20,10];
				
				for(int j = 0; j < organGroup.organStruct[i].renderers.Length; j++){
					
					if(!organGroup.organStruct[i].renderers[j]){
						Debug.Log("missing renderer - " + organGroup.organStruct[i].name);
						continue;
					}
					
					for(int k = 0; k < organGroup.organStruct[i].renderers[j].materials.Length; k++){
						organGroup.organStruct[i].tempMaterials[j,k] = organGroup.organStruct[i].renderers[j].materials[k];
					}
				}
			}
		}
	}
	
	/// <summary>
	/// For groups whose groupState is true, every slot gets its stored material back. Other groups
	/// have their current materials written back unchanged.
	/// </summary>
	public virtual void ReEnableOrgans(){
		for(int i = 0; i < organGroups.Length; i++){
			for(int j = 0; j < organGroups[i].organStruct.Length; j++){
				for(int k = 0; k < organGroups[i].organStruct[j].renderers.Length; k++){
					
					Material[] materials = organGroups[i].organStruct[j].renderers[k].materials;
					for(int l = 0; l < organGroups[i].organStruct[j].renderers[k].materials.Length; l++){
						if(organGroups[i].groupState){
							materials[l] = organGroups[i].organStruct[j].tempMaterials[k,l];
						}
					}
					
					organGroups[i].organStruct[j].renderers[k].materials = materials;

				}
			}
		}
	}
	
	// cameraChange handling
	public virtual void OnBeforeCameraChange(object[] _params){
		
		// _params holds [from, to]. An entry that is not a kCameraControl becomes null through as.
		kCameraControl cameraFrom = _params[0] as kCameraControl;
		kCameraControl cameraTo = _params[1] as kCameraControl;
		
		flyingFrom = cameraFrom;
		flyingTo = cameraTo;
		
		// The organ switch happens here, before the change completes.
		SwitchOrgansByCameraChange(flyingFrom, flyingTo, true);
	}
	
	// cameraChange handling
	
	public virtual void OnCameraChanged(object[] _params){
		kCameraControl cameraFrom = _params[0] as kCameraControl;
		kCameraControl cameraTo = _params[1] as kCameraControl;
	}
	
	public virtual void SwitchOrgansByCameraChange(kCameraControl thisCameraFrom, kCameraControl thisCameraTo){
		SwitchOrgansByCameraChange(thisCameraFrom, thisCameraTo, false);
	}

	/// <summary>
	/// If any group lists the target camera, all organs go to x-ray and each such group is switched
	/// back on. A target listed by no group leaves organs unchanged. Either way, the fade handler
	/// is updated afterwards.
	/// </summary>
	public virtual void SwitchOrgansByCameraChange(kCameraControl thisCameraFrom, kCameraControl thisCameraTo, bool fadeIn){
		int i = 0;
		int j = 0;

		bool fromTo = false;

		for(i = 0; i < organGroups.Length; i++){
			for(j = 0; j < organGroups[i].cameras.Length; j++){
				if(thisCameraTo.GetComponent<Camera>() == organGroups[i].cameras[j]){
					fromTo = true;
					break;
				}
			}
		}

		if(fromTo){
			SwitchOrgans(false);

			for(i = 0; i < organGroups.Length; i++){
				for(j = 0; j < organGroups[i].cameras.Length; j++){
					if(thisCameraTo.GetComponent<Camera>() == organGroups[i].cameras[j]){
						SwitchOrgans(i, true);
						break;
					}
				}
			}
		}
		
		// update texts after switching
		if(fadeHandler){
			fadeHandler.SendMessage("UpdateFadeObjects", new System.Object[]{});
		}
	}
}

#endregion

#region OrthoSwitch classes

[Serializable]
public class OrthoSwitchData{
	public string name;
	public Camera camera;
	public float fieldOfView;
	public float nearClipPlane;
	public float farClipPlane;
	public Matrix4x4 projectionMatrixPerspective;
	public Matrix4x4 projectionMatrixOrtho;
	public float orthographicSize;
	public ZoomMethod zoomMethod;
	public Vector3 cameraPosition;
	public OrthoSwitchState state;
	public float switchStartTime;
	
	/// <summary>
	/// After reading the camera and copying kCameraOrbit's zoom method, CreateProjectionMatrix
	/// writes derived values back to the camera.
	/// </summary>
	public OrthoSwitchData(Camera _camera){
		name = _camera.name;
		camera = _camera;
		fieldOfView = _camera.fieldOfView;
		nearClipPlane = _camera.nearClipPlane;
		farClipPlane = _camera.farClipPlane;
		orthographicSize = _camera.orthographicSize;
		
		kCameraOrbit kCO = camera.GetComponent<kCameraOrbit>();
		
		if(kCO){
			zoomMethod = kCO.zoomMethod;
		}

		CreateProjectionMatrix();
	}
	
	/// <summary>
	/// Reads the mode the camera is in and derives the other mode's value from it. An orthographic
	/// camera yields a zoom; a perspective camera yields an orthographic size.
	/// </summary>
	public virtual void UpdateCameraData(bool setCamera){
		nearClipPlane = camera.nearClipPlane;
		farClipPlane = camera.farClipPlane;
		
		if(camera.orthographic){
			orthographicSize = camera.orthographicSize;
			state = OrthoSwitchState.Ortho;
			CalculateCameraZoom (setCamera);
		} else {
			fieldOfView = camera.fieldOfView;
			state = OrthoSwitchState.Perspective;
			CalculateOrthographicSize (setCamera);
		}
	}
	
	public virtual void CalculateCameraZoom(bool setCamera){
		kCameraOrbit kCO = camera.GetComponent<kCameraOrbit>();
		
		if (kCO){
			if(zoomMethod == ZoomMethod.Position){
			    // This is the distance at which the perspective half-height equals
			    // orthographicSize. Size 5 with fov 60 gives 5 / tan 30° ≈ 8.66, and the camera is
			    // placed that far back from the target along its forward.
			    float _distance = camera.orthographicSize / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				cameraPosition = kCO.target.position - (kCO.transform.rotation * Vector3.forward * _distance);
				if(setCamera) kCO.transform.position = cameraPosition;
			} else if (zoomMethod == ZoomMethod.FieldOfView){
				fieldOfView = Mathf.Atan ((camera.orthographicSize / Vector3.Distance (kCO.transform.position, kCO.target.position))) * 180.0f / (Mathf.PI * 0.5f);
				if(setCamera) camera.fieldOfView = fieldOfView;
			}
			
			if(setCamera){
				kCO.UpdateDesiredVariables();
			}
		}
	}

	public virtual void CalculateOrthographicSize(bool setCamera){
		kCameraOrbit kCO = camera.GetComponent<kCameraOrbit>();

		if(kCO){
			// A fov of 60 at distance 10 gives 2 × tan 30° × 10 × 0.5 ≈ 5.77. That is the
			// half-height of the view at the target, which is what orthographicSize measures.
			orthographicSize = CalculateOrthographicSize (fieldOfView, Vector3.Distance(kCO.transform.position, kCO.target.position) );
			if(setCamera){
				camera.orthographicSize = orthographicSize;
				// In the editor, the orbit's orthographic zoom limits are derived from its
				// position limits with the same formula.
				if(!Application.isPlaying){
					kCO.zoomOrthographicMinimum = CalculateOrthographicSize(fieldOfView, kCO.zoomPositionMinimum);
					kCO.zoomOrthographicMaximum = CalculateOrthographicSize(fieldOfView, kCO.zoomPositionMaximum);
				}
			}

			if(setCamera && Application.isPlaying){
				kCO.UpdateDesiredVariables();
			}
		}
	}

	public virtual float CalculateOrthographicSize(float fieldOfView, float distance){
		return 2.0f * Mathf.Tan (fieldOfView * 0.5f * Mathf.Deg2Rad) * distance * 0.5f; 
	}

	public virtual void CreateProjectionMatrix(){
		CreateProjectionMatrix(true);
	}
	
	public virtual void CreateProjectionMatrix(bool setCamera){

		UpdateCameraData(setCamera);

		float aspectRatio = (float)Screen.width /(float)Screen.height;

		// The box is centered on the camera in depth: far 100 spans -50..50. Its half-width is
		// orthographicSize times the screen aspect.
		projectionMatrixOrtho = Matrix4x4.Ortho(-orthographicSize * aspectRatio, orthographicSize * aspectRatio, -orthographicSize, orthographicSize, farClipPlane * -0.5f, farClipPlane * 0.5f);
		projectionMatrixPerspective = Matrix4x4.Perspective(fieldOfView, aspectRatio, nearClipPlane, farClipPlane);
	}

	/// <summary>
	/// Refreshes the stored values without touching the camera. It then records the switch
	/// direction from the current mode and its start time, and disables orbit zoom.
	/// </summary>
	public virtual void SetOrthographic(){
		CreateProjectionMatrix (false);

		if(camera.orthographic){
			state = OrthoSwitchState.OrthoToPerspective;
		} else {
			state = OrthoSwitchState.PerspectiveToOrtho;
		}

		switchStartTime = Time.time;
		
		kCameraOrbit kCO = camera.GetComponent<kCameraOrbit>();
		if(kCO){
			kCO.zoom = false;
		}
	}

	public virtual void SetCameraMatrix(Matrix4x4 _projectionMatrix){
		camera.projectionMatrix = _projectionMatrix;
	}

	public virtual void ResetCamera(){
		// Returns the camera to the projection Unity derives from its own settings, discarding any
		// matrix set through SetCameraMatrix.
		camera.ResetProjectionMatrix();
	}
}

#endregion
