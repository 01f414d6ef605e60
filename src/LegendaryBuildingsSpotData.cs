/*
 * Builds the data for one clickable spot from a transform in the scene. The constructor climbs the
 * hierarchy to find the spot's root and name. It places a named anchor at the transform's pose
 * under spotParent and finds the matching book object inside the animation's hierarchy. It then
 * wires the root's collider so that clicks send "DoClick" to the manager with the collider's
 * object.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class LegendaryBuildingsSpotData {

	[HideInInspector]
	public string name;
	public Transform anchor;
	public Transform root;
 	public GameObject bookObject;
 	public float distance;
 	public float scale;
 	public float lerpedScale;
 	public Collider collider;
 	public ColliderClickHandler colliderClickHandler;
 	public Material materialA;
 	public Material materialB;

	public CameraOrbitControlStateData cameraOrbitControlStateData;
	public bool setCameraOrbitControlStateData;
	public bool useCameraOrbitControlStateData;

 	public kText2D text;

 	private GameObject anchorObj;
	private Component[] allChildren;
	private ColliderClickHandlerMessageData colliderClickHandlerMessageData;

	/// <summary>
	/// Copies the current state of the given orbit camera into the stored state data.
	/// </summary>
	public virtual void SetCameraOrbitControlStateData( kCameraOrbit cameraOrbit ) {
		cameraOrbitControlStateData.Set( cameraOrbit );
	}

	public LegendaryBuildingsSpotData ( Transform _transform, Transform spotParent, Animation bookObjectAnimation, LegendaryBuildingsSpotManager manager  ) {

		// Ancestors named "arnyek_plane" are skipped. Each "sugar" ancestor becomes root, and its
		// parent's name becomes the spot name, so a higher "sugar" overrides a lower one. The
		// first ancestor with any other name stops the climb.
		for( Transform t = _transform.parent; t != null; t = t.parent ) {

			if( t.name != "arnyek_plane" ) {

				if ( t.name != "sugar" ) {
					break;
				}

				root 	= t;
				name 	= t.parent.name;

			}

		}

		anchorObj 	= GameObject.Find( name + "_anchor" );

		// An existing "<name>_anchor" is reused only when it already sits under spotParent.
		// Otherwise a new object with the same name is created.
		if (anchorObj != null && anchorObj.transform.parent == spotParent) {
		    anchor 	= anchorObj.transform;
		} else {
		    anchor 	= new GameObject( name + "_anchor" ).transform;
		}

		anchor.transform.position = _transform.position;
		anchor.transform.rotation = _transform.rotation;
		// SetParent keeps the world pose by default, so the pose copied above survives the
		// reparenting.
		anchor.transform.SetParent( spotParent );

		if ( bookObject == null ) {

			// The true argument includes inactive children, so book pieces that are hidden at this
			// point are still found.
			allChildren = bookObjectAnimation.gameObject.GetComponentsInChildren(typeof(Transform), true);

			foreach ( Transform t in allChildren ) {

				// The match is a transform named after the spot whose parent is "pivot_rotate". If
				// several match, the last one in traversal order is kept.
				if ( t.name == root.parent.name && t.parent.name == "pivot_rotate" ) {

					bookObject = t.gameObject;

				}

			}

		}

		collider 	= root.gameObject.GetComponentInChildren<Collider>();

		if ( collider != null && colliderClickHandler == null ) {

			// An existing click handler is reused and one is added only if absent. Concat appends
			// the new message, so events already on the handler are kept.
			colliderClickHandler 			= collider.gameObject.GetComponent<ColliderClickHandler>();

			if ( colliderClickHandler == null ) {
				colliderClickHandler 			= collider.gameObject.AddComponent<ColliderClickHandler>();
			}

			colliderClickHandlerMessageData = new ColliderClickHandlerMessageData();
			colliderClickHandlerMessageData.gameObject = manager.gameObject;
			colliderClickHandlerMessageData.functionName = "DoClick";
			colliderClickHandlerMessageData.gameObjectParameters = colliderClickHandlerMessageData.gameObjectParameters.Concat( new GameObject[1] { collider.gameObject } ).ToArray();
			colliderClickHandler.onClickEvents = colliderClickHandler.onClickEvents.Concat( new ColliderClickHandlerMessageData[1] { colliderClickHandlerMessageData } ).ToArray();

		}

	}
}
