/*
 * Records each orbit camera's zoom speed when the camera is added and flags cameras whose zoom
 * speed was later changed in the editor. In play mode it tells only the flagged cameras to apply
 * their zoom speed settings. Initialize gathers cameras from the camera manager through AddCamera.
 * Because of ExecuteInEditMode, Start also runs outside play, and Application.isPlaying decides
 * whether it runs the edit-mode scan or the apply pass. Both passes work on the serialized
 * cameraData array.
 */
using UnityEngine;
using System.Linq;

[System.Serializable()]
public class CameraZoomSpeedManagerData {
	
    public kCameraOrbit cameraOrbit;
    public float originalZoomSpeed;
    public bool apply;
    
    public CameraZoomSpeedManagerData( kCameraOrbit _cameraOrbit ) {
    	
        cameraOrbit = _cameraOrbit;
		// The snapshot is taken once, at construction, and SearchForModifications compares the
		// live zoom speed against it.
		originalZoomSpeed = cameraOrbit.zoomSpeed;
		
	} // CameraZoomSpeedManagerData

} // CameraZoomSpeedManagerData

[System.Serializable()]
[ExecuteInEditMode()]
public class CameraZoomSpeedManager : MonoBehaviour {

	public CameraZoomSpeedManagerData[] cameraData = new CameraZoomSpeedManagerData[0];
	[HideInInspector]
	public string additionalProperties;
	
	public virtual void Start () {
		
		if( Application.isPlaying ) {
			
			AllowZoomSpeeds();
			
		}
		else {
			
			SearchForModifications();
			
		}
		
	} // Start
		
	public virtual void Update () {
	    
	} // Update

	public virtual void SearchForModifications() {
	
		for( int i = 0; i < cameraData.Length; i++ ) {
			
			// Entries that are already flagged are skipped, so apply never goes back to false,
			// even if the speed is set back to the snapshot value.
			if( !cameraData[i].apply && cameraData[i].cameraOrbit != null ) {
				
				if( cameraData[i].cameraOrbit.zoomSpeed != cameraData[i].originalZoomSpeed ) {
				
					cameraData[i].apply = true;
					
				}
				
			}
			
		}
	    
	} // SearchForModifications
	
	public virtual void AllowZoomSpeeds() {
	    
	    for( int i = 0; i < cameraData.Length; i++ ) {
			
			if( cameraData[i].apply && cameraData[i].cameraOrbit != null ) {
				
				cameraData[i].cameraOrbit.ApplyZoomSpeedSettings();
				
			}
			
		}
		
	} // AllowZoomSpeeds
	
	public virtual void AddCamera( kCameraControl cameraControl ) {
		
		if( cameraControl != null ) {
			
			kCameraOrbit orbit = cameraControl.gameObject.GetComponent<kCameraOrbit>();
			
			if( orbit != null ) {
				
				bool found = false;
				
				for( int i = 0; i < cameraData.Length; i++ ) {
					
					if( cameraData[i].cameraOrbit != null ) {
						
						// Entries are matched by component reference, so an orbit is listed only
						// once however often Initialize runs.
						if( cameraData[i].cameraOrbit == orbit ) {
						
							found = true;
							break;
							
						}
	
					}
					
				}
				
				if( !found ) {
					
				    // A new array is built on each add, and existing entries keep their snapshots.
				    cameraData = cameraData.Concat( new CameraZoomSpeedManagerData[] { new CameraZoomSpeedManagerData( orbit ) } ).ToArray<CameraZoomSpeedManagerData>();
	
				}
				
			}
		
		}
		
	} // AddCamera
	
	public virtual void Initialize() {
		
		if( k.cameraManager == null ) {
			
			k.cameraManager = FindObjectOfType( typeof( kCameraManager ) ) as kCameraManager;
			
		}
		
		if( k.cameraManager != null ) {
			
			for( int i = 0; i < k.cameraManager.cameras.Length; i++ ) {
				
				AddCamera( k.cameraManager.cameras[i] );
				
			}
			
		}
		
	} // Initialize

} // CameraZoomSpeedManager
