/*
 * Adds an outline highlight to a draggable object, shows a drag icon that follows the pointer, and
 * exports mesh data when a drag ends outside the window. Awake caches child renderer materials so
 * Highlight and MouseExit can set the "_DragOutlineColor" alpha to 1 or 0. While no icon exists,
 * MouseDrag disables camera control and creates "dragIkon"; after that it only moves the icon.
 * MouseUp destroys the icon, restores the camera and may call SendDrags.
 */
using UnityEngine;
using System;

[Serializable]
public class DragComponent : MonoBehaviour
{
	public ColliderPlace colliderPlace = ColliderPlace.Renderers;
	public ColliderType colliderType = ColliderType.Box;
	public float colliderScale = 0.8f;

	[HideInInspector]
	public Texture2D dragIkon;

	[HideInInspector]
	public bool highlighted;

	kCameraControl tempCamera;

	GameObject fo;
	Vector3 tmpMousePos;
	float outline;

	Material[,] tempMaterials;
	float tempTime;
	bool timeMode;
	object[] temp;

	public virtual void Awake (){

		Renderer[] rends = GetComponentsInChildren<Renderer>();

		if(rends != null){

			// Each renderer gets a row of 20 slots; slots past its material count stay null, which
			// is why the loops below test each material.
			tempMaterials = new Material[rends.Length,20];

			for (int i = 0; i<rends.Length; i++) {
				for (int a = 0; a<rends[i].materials.Length; a++) {
					tempMaterials[i,a] = rends[i].materials[a];
				}
			}

		}
	}

	/// <summary>
	/// Every pair of vertices at the same position gets the normalized sum of their normals: (1, 0,
	/// 0) and (0, 1, 0) both become about (0.71, 0.71, 0). All pairs are compared, so cost grows
	/// with the square of the vertex count.
	/// </summary>
	public virtual void SmoothNormals () { 
		
		Component[] filters = GetComponentsInChildren<MeshFilter>(); 

		if (filters!=null) { 

			foreach (MeshFilter filter in filters) { 

				Vector3[] meshVertices = filter.mesh.vertices; 
				Vector3[] meshNormals = filter.mesh.normals; 

				for (int i = 0;i<meshVertices.Length;i++) { 
					for (int a =i; a < meshVertices.Length; a++) {
						
						if (meshVertices[i] == meshVertices[a]) { 
							
							meshNormals[i] = Vector3.Normalize(meshNormals[i] + meshNormals[a]); 

							meshNormals[a] = meshNormals[i]; 

						} 
					} 
				}

				filter.mesh.normals = meshNormals;

			} 
		} 
	} 

	public virtual void MouseExit(){
		
		// A GameObject named "Export Manager" must exist, since Find's result is used directly.
		ExportManager export = GameObject.Find("Export Manager").GetComponent<ExportManager>();
		highlighted = false;
		Color col;

		if (export && tempMaterials != null){

			foreach(Material mat in tempMaterials){

				col = export.outlineColor;
				col.a = 0;

				if (mat){
					mat.SetColor("_DragOutlineColor", col);
				}

			}
		}
	}

	public virtual void MouseDrag(){

		if(enabled){
			//Dragging GUI stuff here

			if( GameObject.Find("dragIkon") && fo){

				// The icon sits 9 pixels right of and 17 below the pointer: pointer (100, 200)
				// with a 32 by 32 icon gives an inset at (109, 151).
				fo.GetComponent<GUITexture>().pixelInset = new Rect (Input.mousePosition.x + 9, Input.mousePosition.y - dragIkon.height -17, dragIkon.width, dragIkon.height);

			}else{

				tmpMousePos = Input.mousePosition;

				k.telriLiaJsonInspector.AddStartDragFunction();
				k.service.SendMsgToTelriLia();

				//Disable camera control
				tempCamera = k.cameraManager.GetCurrentCamera();
				tempCamera.enabled = false;
				k.cameraManager.enabled = false;

				//Set the drag Ikon
				fo = new GameObject("dragIkon");
				fo.layer = this.gameObject.layer;

				fo.AddComponent<GUITexture>();
				// Zero x and y scale at the origin leaves pixelInset alone to place the GUITexture
				// in screen pixels.
				fo.transform.localScale = new Vector3(0,0,1);
				fo.transform.position = new Vector3(0,0,0);
				fo.GetComponent<GUITexture>().texture = dragIkon;
				fo.GetComponent<GUITexture>().pixelInset = new Rect (Input.mousePosition.x, Input.mousePosition.y - dragIkon.height, dragIkon.width, dragIkon.height);
			}
		}
	}

	public virtual void MouseUp(){

		if( enabled && GameObject.Find("dragIkon")){

			DestroyImmediate(fo);   

			//Change camera
			tempCamera = k.cameraManager.GetCurrentCamera();
			tempCamera.enabled=true;
			k.cameraManager.enabled = true;

			// Export needs the pointer to have moved since the drag began and to be released at x
			// or y of 0 or less, or at the screen width or height or more.
			if(tmpMousePos != Input.mousePosition ){
				if(Input.mousePosition.x<=0 || Input.mousePosition.y<=0 || Input.mousePosition.x>=Screen.width || Input.mousePosition.y>=Screen.height){
					tempTime = Time.realtimeSinceStartup;

					SendDrags ();
					Debug.Log("Export finished. Export time: " + (Time.realtimeSinceStartup-tempTime) + " seconds." + "\n" + this.gameObject.name + " exported.");
				}
			}
			k.telriLiaJsonInspector.AddStopDragFunction();
			k.service.SendMsgToTelriLia();
		}
	}

	public virtual void Highlight(){

		ExportManager export = GameObject.Find("Export Manager").GetComponent<ExportManager>();
		highlighted = true;
		Color col;

		if (export && tempMaterials != null){

			foreach(Material mat in tempMaterials){

				col = export.outlineColor;
				col.a = 1;

				if (mat){
					mat.SetColor("_DragOutlineColor", col);
				}

			}
		}
	}

	public virtual void SendDrags () {

		TextAsset path = Resources.Load("Drags/" + gameObject.name + "/1") as TextAsset;

		if (path) {

			int i = int.Parse(path.text);

			Debug.Log (i);

			// Resource 1 holds a count n, and resources 2 to 2n + 1 hold the texts: n = 3 loads
			// resources 2 to 7.
			string[] m = new string[i*2];

			for (int a = 0; a < m.Length; a++) {
				path = Resources.Load("Drags/" + gameObject.name + "/" + (a + 2) ) as TextAsset;
				m[a] = path.text;
			}

			k.telriLiaJsonInspector.AddMeshDropFunction(m);
			k.service.SendMsgToTelriLia();
			Debug.Log (gameObject.name + " exported.");

		} else {

			// The first call without resources builds temp, which GameObjectoMeshToFile sends
			// itself. Later calls send its entries from index 2 on again.
			if (temp == null) {
				temp = DragExporter.GameObjectoMeshToFile(gameObject);
			} else {

				string[] m = new string[temp.Length - 2];

				for (int i = 0; i < m.Length; i++) {
					m[i] = (string) temp[i+2];
				}

				k.telriLiaJsonInspector.AddMeshDropFunction(m);
				k.service.SendMsgToTelriLia();
			}
		}

		highlighted = false;
	}
}
