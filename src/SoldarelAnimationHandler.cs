/*
 * Lets the user click animated parts of several cars through whichever camera is current, and
 * builds the per-car data for that in the editor. In edit mode, Update imports a GameObject
 * dropped into addCarData or into a car's addDisconnectorData by matching child names, then clears
 * the slot. In play mode, OnCameraChanged calls UpdateIndex, which activates the cars whose camera
 * list holds the current camera and deactivates the rest. Each frame a left click is raycast, and
 * the nearest collider is matched against the selected car's pieces, which toggle their legacy
 * Animation clip, and its disconnectors, which swap a cover for an icon.
 * SoldarelClickColliderHandler holds the click colliders that Awake moves under the pieces.
 */
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
[System.Serializable]
public class SoldarelAnimationHandler : MonoBehaviour {

    /// <summary>
    /// Cars known to this handler; index selects the one that clicks and relayed events go to. Only
    /// AddCarData grows it, building a new array each time.
    /// </summary>
    public SoldarelAnimationHandlerCarData[] carData = new SoldarelAnimationHandlerCarData[0];
    /// <summary>
    /// Edit-time import slot. Assigning a car model here makes the next edit-mode Update build a
    /// car entry for it, and AddCarData then sets the slot back to null so the import runs once.
    /// </summary>
    public GameObject addCarData;

    /// <summary>
    /// Position in carData of the car tied to the current camera, or -1 when none matches. Readers
    /// check both bounds before using it.
    /// </summary>
    public int index;

    public GUIHierarchySoldarelClickGameManager guiHierarchySoldarelClickGameManager;
    public CameraMovementManager cameraMovementManager;
    public TemplateEvent interiorEvent;
    public TemplateEvent exteriorEvent;

    /// <summary>
    /// Created only in play mode by Awake, so UpdateClick must not run before Awake.
    /// </summary>
    protected CommonClickHandler commonClickHandler;

    /// <summary>
    /// Refreshed from k.cameraManager every play-mode frame, before UpdateClick builds its ray from
    /// it.
    /// </summary>
    protected kCameraControl currentCamera;
    protected TransitionStruct currentTransition;
    /// <summary>
    /// Scratch state for the latest click, kept as fields between calls.
    /// </summary>
    protected RaycastHit[] hits;
    protected float minDistance;
    protected int minIndex;

    /// <summary>
    /// Setup happens only in play mode. Both events are given this GameObject for their start
    /// callback, which pairs with StartEventCallback below. Colliders are moved under their pieces
    /// before any click can be tested.
    /// </summary>
    public virtual void Awake() {
        if ( Application.isPlaying ) {
            commonClickHandler = new CommonClickHandler( 10.0f, 0.025f );
            if ( interiorEvent != null ) {
                interiorEvent.SetStartEventCallbackObject( gameObject );
            }
            if ( exteriorEvent != null ) {
                exteriorEvent.SetStartEventCallbackObject( gameObject );
            }
            UpdateColliders();
            InitCameraMovementManager();
        }
    }

    /// <summary>
    /// Empty hook called at the end of Awake, for subclasses.
    /// </summary>
    public virtual void InitCameraMovementManager() {
    }

    public virtual void Start() {
        if ( Application.isPlaying ) {

        }
    }

    /// <summary>
    /// One method serves both modes because the class runs in edit mode. In the editor it only
    /// processes the import slots. In play mode it refreshes the camera state before handling
    /// clicks.
    /// </summary>
    public virtual void Update() {
        int i = 0;

        if ( Application.isPlaying ) {
            currentCamera = k.cameraManager.GetCurrentCamera();
            currentTransition = k.cameraManager.GetCurrentTransition();
            UpdateClick();
        } else {
            if ( addCarData != null ) {
                AddCarData( addCarData );
            }

            // Each car's own disconnector slot is checked on every editor update.
            // AddDisconnectorData clears the slot, so a dropped object is imported once.
            for ( i = 0; i < carData.Length; i++ ) {
                if ( carData[i].addDisconnectorData ) {
                    AddDisconnectorData( carData[i] );
                }
            }
        }
    }

    public virtual void UpdateColliders() {
        for ( int i = 0; i < carData.Length; i++ ) {
            UpdateColliders( carData[i] );

        }
    }

    /// <summary>
    /// Compares transforms, so a camera counts only if it is one of the exact objects listed in
    /// this car's cameras. Expects currentCamera to be non-null, which UpdateIndex checks first.
    /// </summary>
    public virtual bool IsCurrentGameCamera( int index ) {
        for ( int j = 0; j < carData[index].cameras.Length; j++ ) {
            if ( currentCamera.transform == carData[index].cameras[j].transform ) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// If two cars list the same camera, both become active and index keeps the later one. With no
    /// current camera, index stays -1 and no car's state is touched.
    /// </summary>
    public virtual void UpdateIndex() {
        index = -1;
        for ( int i = 0; i < carData.Length; i++ ) {
            if ( currentCamera != null ) {
                if ( IsCurrentGameCamera( i ) ) {
                    index = i;
                    carData[i].SetActive( true );
                } else {
                    carData[i].SetActive( false );
                }
            }
        }
    }

    public virtual void UpdateClick() {
        commonClickHandler.Update();
        if ( commonClickHandler.leftButton.click ) {
            // The ray only hits layers the current camera renders, which is why AddCollider and
            // AddDisconnector copy a layer onto each collider.
            hits = Physics.RaycastAll( currentCamera.GetComponent<Camera>().ScreenPointToRay( Input.mousePosition ), Mathf.Infinity, currentCamera.GetComponent<Camera>().cullingMask );

            // RaycastAll returns hits in no set order, so the nearest hit with a collider is
            // searched for. For hits at 4.2 and 1.3 units, minIndex ends on the 1.3 one; it stays
            // -1 when nothing was hit.
            minDistance = Mathf.Infinity;
            minIndex = -1;
            for ( int i = 0; i < hits.Length; i++ ) {
                if ( hits[i].collider && ( hits[i].distance < minDistance ) ) {
                    minDistance = hits[i].distance;
                    minIndex = i;
                }
            }

            if ( minIndex > -1 ) {
                CheckClick( hits[minIndex].collider );
            }
        }
        // Called after every Update of the click handler, whether or not a click was seen.
        commonClickHandler.Reset();
    }

    /// <summary>
    /// Clicks are ignored while no car is selected.
    /// </summary>
    public virtual void CheckClick( Collider collider ) {
        Debug.Log( name + " - CheckClick " + collider.name );
        if ( index > -1 && index < carData.Length ) {
            CheckClick( collider, carData[index] );
        }
    }

    /// <summary>
    /// Every piece whose collider is the clicked one is toggled. A piece with no collider never
    /// matches, because the ray always returns a real collider. Disconnectors are checked
    /// afterwards, and only the first whose transform matches is opened.
    /// </summary>
    public virtual void CheckClick( Collider collider, SoldarelAnimationHandlerCarData carData ) {
        if ( collider == carData.trunkDoor.collider ) {
            CheckClick( carData.trunkDoor );
        }
        if ( collider == carData.trunkDoor.collider ) {
            CheckClick( carData.trunkDoor );
        }
        if ( collider == carData.engineDoor.collider ) {
            CheckClick( carData.engineDoor );
        }
        if ( collider == carData.leftFrontDoor.collider ) {
            CheckClick( carData.leftFrontDoor );
        }
        if ( collider == carData.rightFrontDoor.collider ) {
            CheckClick( carData.rightFrontDoor );
        }
        if ( collider == carData.leftBackDoor.collider ) {
            CheckClick( carData.leftBackDoor );
        }
        if ( collider == carData.rightBackDoor.collider ) {
            CheckClick( carData.rightBackDoor );
        }
        if ( collider == carData.leftFuelDoor.collider ) {
            CheckClick( carData.leftFuelDoor );
        }
        if ( collider == carData.rightFuelDoor.collider ) {
            CheckClick( carData.rightFuelDoor );
        }
        if ( collider == carData.frontLeftFuelDoor.collider ) {
            CheckClick( carData.frontLeftFuelDoor );
        }
        if ( collider == carData.gloveDoor.collider ) {
            CheckClick( carData.gloveDoor );
        }

        for ( int i = 0; i < carData.disconnectors.Length; i++ ) {
            if ( carData.disconnectors[i].collider != null && carData.disconnectors[i].collider.transform == collider.transform ) {
                carData.disconnectors[i].OpenUp();
                return;
            }
        }
    }

    public virtual void CheckClick( SoldarelAnimationHandlerCarPieceData carPieceData ) {
        Debug.Log( name + " - CheckClick " + carPieceData.transform.name );
        carPieceData.PlayAnimation();
    }

    /// <summary>
    /// Without a colliderHandler, the car keeps the colliders GetCollider found at import.
    /// </summary>
    public virtual void UpdateColliders( SoldarelAnimationHandlerCarData carData ) {
        if ( carData.colliderHandler != null ) {
            AddCollider( carData.colliderHandler.trunkDoor, carData.trunkDoor );
            AddCollider( carData.colliderHandler.engineDoor, carData.engineDoor );
            AddCollider( carData.colliderHandler.leftFrontDoor, carData.leftFrontDoor );
            AddCollider( carData.colliderHandler.rightFrontDoor, carData.rightFrontDoor );
            AddCollider( carData.colliderHandler.leftBackDoor, carData.leftBackDoor );
            AddCollider( carData.colliderHandler.rightBackDoor, carData.rightBackDoor );
            AddCollider( carData.colliderHandler.leftFuelDoor, carData.leftFuelDoor );
            AddCollider( carData.colliderHandler.rightFuelDoor, carData.rightFuelDoor );
            AddCollider( carData.colliderHandler.frontLeftFuelDoor, carData.frontLeftFuelDoor );
            AddCollider( carData.colliderHandler.gloveDoor, carData.gloveDoor );
        }
    }

    /// <summary>
    /// A null collider leaves the piece alone. If the piece has a transform, the collider is
    /// reparented under it so it follows the animated part, and takes its layer so the masked
    /// raycast reaches it. If the piece has no transform, the spare collider's GameObject is
    /// switched off so it cannot catch clicks.
    /// </summary>
    public virtual void AddCollider( Collider collider, SoldarelAnimationHandlerCarPieceData carPieceData ) {
        if ( collider == null ) {
            return;
        }
        if ( carPieceData.transform != null ) {
            carPieceData.collider = collider;
            carPieceData.collider.transform.SetParent( carPieceData.transform );
            carPieceData.collider.gameObject.layer = carPieceData.transform.gameObject.layer;
        } else {
            collider.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Builds a car entry under this object from a model. GetComponentsInChildren includes the
    /// model itself and, by default, only active children. Each child whose name equals one of the
    /// fixed names fills the matching piece, and a later child with the same name overwrites an
    /// earlier one. leftFuelDoor and frontLeftFuelDoor are not filled here.
    /// </summary>
    public virtual void AddCarData( GameObject go ) {
        GameObject g = new GameObject( go.name );
        SoldarelAnimationHandlerCarData c = g.AddComponent<SoldarelAnimationHandlerCarData>();
        c.transform.SetParent( transform );
        c.id = go.name;
        Transform[] gos = go.GetComponentsInChildren<Transform>();
        for ( int i = 0; i < gos.Length; i++ ) {
            // When several children carry a collider handler, the last one found is kept.
            if ( gos[i].gameObject.GetComponent<SoldarelClickColliderHandler>() != null ) {
                c.colliderHandler = gos[i].gameObject.GetComponent<SoldarelClickColliderHandler>();
            }
            if ( gos[i].name == "csomagtarto" ) {
                c.trunkDoor.transform = gos[i];
                c.trunkDoor.animation = GetAnimation( gos[i].gameObject );
                c.trunkDoor.collider = GetCollider( gos[i].gameObject );
            }
            if ( gos[i].name == "Tankfedel" ) {
                c.rightFuelDoor.transform = gos[i];
                c.rightFuelDoor.animation = GetAnimation( gos[i].gameObject );
                c.rightFuelDoor.collider = GetCollider( gos[i].gameObject );
            }
            if ( gos[i].name == "Motorhazteto" ) {
                c.engineDoor.transform = gos[i];
                c.engineDoor.animation = GetAnimation( gos[i].gameObject );
                c.engineDoor.collider = GetCollider( gos[i].gameObject );
            }
            if ( gos[i].name == "Ajto_hatso_bal" ) {
                c.leftBackDoor.transform = gos[i];
                c.leftBackDoor.animation = GetAnimation( gos[i].gameObject );
                c.leftBackDoor.collider = GetCollider( gos[i].gameObject );
            }
            if ( gos[i].name == "Ajto_elso_bal" ) {
                c.leftFrontDoor.transform = gos[i];
                c.leftFrontDoor.animation = GetAnimation( gos[i].gameObject );
                c.leftFrontDoor.collider = GetCollider( gos[i].gameObject );
            }
            if ( gos[i].name == "Ajto_hatso_jobb" ) {
                c.rightBackDoor.transform = gos[i];
                c.rightBackDoor.animation = GetAnimation( gos[i].gameObject );
                c.rightBackDoor.collider = GetCollider( gos[i].gameObject );
            }
            if ( gos[i].name == "Ajto_elso_jobb" ) {
                c.rightFrontDoor.transform = gos[i];
                c.rightFrontDoor.animation = GetAnimation( gos[i].gameObject );
                c.rightFrontDoor.collider = GetCollider( gos[i].gameObject );
            }
            if ( gos[i].name == "kesztyutarto" ) {
                c.gloveDoor.transform = gos[i];
                c.gloveDoor.animation = GetAnimation( gos[i].gameObject );
                c.gloveDoor.collider = GetCollider( gos[i].gameObject );
            }
        }

        // Each car gets its own click game manager as a child, sharing this handler's GUI
        // hierarchy reference.
        GameObject g2 = new GameObject( "clickGameManager_" + c.id );
        c.clickGameManager = g2.AddComponent<SoldarelClickGameManager>();
        c.clickGameManager.guiHierarchySoldarelClickGameManager = guiHierarchySoldarelClickGameManager;
        c.clickGameManager.transform.SetParent( c.transform );

        // Clearing addCarData stops the next edit-mode Update from importing the same model again.
        carData = carData.Concat( new SoldarelAnimationHandlerCarData[1] { c } ).ToArray();
        addCarData = null;
    }

    /// <summary>
    /// Any descendant whose name contains either cover marker becomes the cover, a later match
    /// replacing an earlier one. The box collider is made only for the first cover that has a
    /// Renderer, through colliderHandler, which must then be assigned. The collider, null if no
    /// cover was found, is handed to the click game manager before the entry is appended.
    /// </summary>
    public virtual void AddDisconnectorData( SoldarelAnimationHandlerCarData carData ) {
        SoldarelAnimationHandlerDisconnectorData c = new SoldarelAnimationHandlerDisconnectorData();
        // The name is read here, before the slot is cleared at the end.
        c.id = carData.addDisconnectorData.name;
        Transform[] gos = carData.addDisconnectorData.GetComponentsInChildren<Transform>();
        for ( int i = 0; i < gos.Length; i++ ) {
            if ( gos[i].name.IndexOf( "_dobozteto" ) > -1 || gos[i].name.IndexOf( "_fedel" ) > -1 ) {
                c.cover = gos[i].GetComponent<Renderer>();
                if ( c.cover != null && c.collider == null ) {
                    c.collider = carData.colliderHandler.AddDisconnector( c.cover.gameObject );
                }
            }
            if ( gos[i].name.IndexOf( "jelolo" ) > -1 ) {
                c.icon = gos[i].GetComponent<Renderer>();
            }
        }

        if ( carData.clickGameManager != null ) {
            carData.clickGameManager.AddClickObject( c.collider );
        }

        carData.disconnectors = carData.disconnectors.Concat( new SoldarelAnimationHandlerDisconnectorData[1] { c } ).ToArray();
        carData.addDisconnectorData = null;
    }

    /// <summary>
    /// Walks from go up through its parents to the scene root and returns the first Animation, so a
    /// piece can use one placed higher in the model. Returns null if none is found.
    /// </summary>
    public virtual Animation GetAnimation( GameObject go ) {
        for ( Transform t = go.transform; t != null; t = t.parent ) {
            if ( t.gameObject.GetComponent<Animation>() != null ) {
                return t.gameObject.GetComponent<Animation>();
            }
        }
        return null;
    }

    /// <summary>
    /// Same upward search as GetAnimation, for the click collider.
    /// </summary>
    public virtual Collider GetCollider( GameObject go ) {
        for ( Transform t = go.transform; t != null; t = t.parent ) {
            if ( t.gameObject.GetComponent<Collider>() != null ) {
                return t.gameObject.GetComponent<Collider>();
            }
        }
        return null;
    }

    /// <summary>
    /// Only re-selects the car; the parameters are not read.
    /// </summary>
    public virtual void OnCameraChanged( object[] _params ) {
        Debug.Log( name + " - OnCameraChanged" ?? "" );
        UpdateIndex();
    }

    /// <summary>
    /// Relays a top-level event to the selected car. The exterior event starts that car's
    /// cameraExteriorEvent, and the interior event its cameraInteriorEvent, if set. _params[0] must
    /// be the TemplateEvent that started, and its name is logged even when no car is selected.
    /// </summary>
    public virtual void StartEventCallback( object[] _params ) {
        TemplateEvent e = ( TemplateEvent ) _params[0];

        if ( index > -1 && index < carData.Length ) {
            if ( e == exteriorEvent && carData[index].cameraExteriorEvent != null ) {
                carData[index].cameraExteriorEvent.StartEvent();
            }
            if ( e == interiorEvent && carData[index].cameraInteriorEvent != null ) {
                carData[index].cameraInteriorEvent.StartEvent();
            }
        }

        Debug.Log( name + " - StartEventCallback " + e.name );
    }
}

/// <summary>
/// One clickable box on a car. Reset shows the cover and hides the icon, OpenUp does the reverse,
/// and either renderer may be null.
/// </summary>
[System.Serializable]
public class SoldarelAnimationHandlerDisconnectorData {
    public string id;

    public Renderer cover;
    public Renderer icon;

    public Collider collider;

    public virtual void Reset() {
        if ( cover != null ) {
            cover.enabled = true;
        }
        if ( icon != null ) {
            icon.enabled = false;
        }
    }

    public virtual void OpenUp() {
        if ( cover != null ) {
            cover.enabled = false;
        }
        if ( icon != null ) {
            icon.enabled = true;
        }
    }
}

/// <summary>
/// One animated part of a car, driven through the state of its Animation's default clip, whose time
/// tells open from closed.
/// </summary>
[System.Serializable]
public class SoldarelAnimationHandlerCarPieceData {
    public Transform transform;
    public Animation animation;
    public Collider collider;

    /// <summary>
    /// Toggles by clip time. With a 1.5 s clip, time 0 plays it forward and time 1.5 or more plays
    /// it backward. Time 0.7 means the clip is mid-run, so the click is ignored.
    /// </summary>
    public virtual void PlayAnimation() {
        if ( animation != null && animation.clip != null ) {
            if ( animation[animation.clip.name].time <= 0.0f ) {
                PlayForwardAnimation();
            } else {
                if ( animation[animation.clip.name].time >= animation[animation.clip.name].length ) {
                    PlayBackwardAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Needs animation.clip to be set, which PlayAnimation checks before calling.
    /// </summary>
    public virtual void PlayForwardAnimation() {
        if ( animation != null ) {
            animation[animation.clip.name].speed = 1.0f;
            animation[animation.clip.name].time = 0.0f;
            animation[animation.clip.name].enabled = true;
            animation.Play();
        }
    }

    /// <summary>
    /// Runs the clip in reverse at speed -1, from its last frame back towards time 0.
    /// </summary>
    public virtual void PlayBackwardAnimation() {
        if ( animation != null ) {
            animation[animation.clip.name].speed = -1.0f;
            animation[animation.clip.name].time = animation[animation.clip.name].length;
            animation[animation.clip.name].enabled = true;
            animation.Play();
        }
    }

    /// <summary>
    /// Unlike PlayBackwardAnimation, this starts at time 0 rather than at the clip length. Time 0
    /// is what PlayAnimation reads as closed, so the next click plays the part forward.
    /// </summary>
    public virtual void ResetAnimation() {
        if ( animation != null && animation.clip != null ) {
            animation[animation.clip.name].speed = -1.0f;
            animation[animation.clip.name].time = 0.0f;
            animation[animation.clip.name].enabled = true;
            animation.Play();
        }
    }
}

/// <summary>
/// One component per car, created by AddCarData. It holds the cameras that select it, the camera
/// events relayed to it, ten animated pieces and its disconnectors.
/// </summary>
[System.Serializable]
public class SoldarelAnimationHandlerCarData : MonoBehaviour {
    public string id;

    public bool isActive;

    public SoldarelClickGameManager clickGameManager;

    public SoldarelClickColliderHandler colliderHandler;

    public kCameraControl[] cameras;

    public TemplateEvent cameraInteriorEvent;
    public TemplateEvent cameraExteriorEvent;

    public SoldarelAnimationHandlerCarPieceData trunkDoor = new SoldarelAnimationHandlerCarPieceData();
    public SoldarelAnimationHandlerCarPieceData engineDoor = new SoldarelAnimationHandlerCarPieceData();
    public SoldarelAnimationHandlerCarPieceData leftFrontDoor = new SoldarelAnimationHandlerCarPieceData();
    public SoldarelAnimationHandlerCarPieceData rightFrontDoor = new SoldarelAnimationHandlerCarPieceData();
    public SoldarelAnimationHandlerCarPieceData leftBackDoor = new SoldarelAnimationHandlerCarPieceData();
    public SoldarelAnimationHandlerCarPieceData rightBackDoor = new SoldarelAnimationHandlerCarPieceData();
    public SoldarelAnimationHandlerCarPieceData leftFuelDoor = new SoldarelAnimationHandlerCarPieceData();
    public SoldarelAnimationHandlerCarPieceData rightFuelDoor = new SoldarelAnimationHandlerCarPieceData();
    public SoldarelAnimationHandlerCarPieceData frontLeftFuelDoor = new SoldarelAnimationHandlerCarPieceData();
    public SoldarelAnimationHandlerCarPieceData gloveDoor = new SoldarelAnimationHandlerCarPieceData();

    public SoldarelAnimationHandlerDisconnectorData[] disconnectors = new SoldarelAnimationHandlerDisconnectorData[0];

    public GameObject addDisconnectorData;

    /// <summary>
    /// Private and unserialized, so it starts false. A new car's first SetActive(true) therefore
    /// resets it, while SetActive(false) only passes the flag on.
    /// </summary>
    private bool lastActive;
    
    /// <summary>
    /// UpdateIndex calls this on every car at each camera change, so the reset runs only on a real
    /// change. A car that stays active keeps its open doors. A car switching on or off has its
    /// pieces, disconnectors and click game manager reset. The click game manager's isActive
    /// follows on every call.
    /// </summary>
    public virtual void SetActive( bool _active ) {
        isActive = _active;

        if ( lastActive != isActive ) {
            ResetAnimations();
            if ( clickGameManager != null ) {
                clickGameManager.Reset();
            }
            lastActive = isActive;
        }

        if ( clickGameManager != null ) {
            clickGameManager.isActive = isActive;
        }
    }

    /// <summary>
    /// Puts all pieces and disconnectors back to their start state when the car loads.
    /// </summary>
    public virtual void Awake() {
        ResetAnimations();
    }

    public virtual void ResetAnimations() {
        Debug.Log( name + " - ResetAnimations isActive: " + isActive.ToString() );
        trunkDoor.ResetAnimation();
        engineDoor.ResetAnimation();
        leftFrontDoor.ResetAnimation();
        rightFrontDoor.ResetAnimation();
        leftBackDoor.ResetAnimation();
        rightBackDoor.ResetAnimation();
        leftFuelDoor.ResetAnimation();
        rightFuelDoor.ResetAnimation();
        frontLeftFuelDoor.ResetAnimation();
        gloveDoor.ResetAnimation();

        for ( int i = 0; i < disconnectors.Length; i++ ) {
            disconnectors[i].Reset();
        }
    }
}

/// <summary>
/// Holds the click colliders for one car model, which UpdateColliders reads. In edit mode it turns
/// an object dropped into addDisconnector into a new box collider and then clears the slot.
/// </summary>
[ExecuteInEditMode]
[System.Serializable]
public class SoldarelClickColliderHandler : MonoBehaviour {
    public Collider trunkDoor;
    public Collider engineDoor;
    public Collider leftFrontDoor;
    public Collider rightFrontDoor;
    public Collider leftBackDoor;
    public Collider rightBackDoor;
    public Collider leftFuelDoor;
    public Collider rightFuelDoor;
    public Collider frontLeftFuelDoor;
    public Collider gloveDoor;

    public Collider[] disconnectors = new Collider[0];
    public GameObject addDisconnector;

    public virtual void Start() {

    }

    public virtual void Update() {
        if ( addDisconnector ) {
            AddDisconnector( addDisconnector );
            addDisconnector = null;
        }
    }

    /// <summary>
    /// Names the collider with the current count, so the first is disconnector_0. It is placed
    /// under go with zero local position and rotation and a local scale of 1.75 by 2.15 by 1, then
    /// moved under this handler. SetParent keeps world pose by default, so the box stays on go. It
    /// takes go's layer for the masked raycast.
    /// </summary>
    public virtual Collider AddDisconnector( GameObject go ) {
        Collider a = new GameObject( "disconnector_" + disconnectors.Length ).AddComponent<BoxCollider>();
        a.transform.SetParent( go.transform );
        a.transform.localPosition = Vector3.zero;
        a.transform.localEulerAngles = Vector3.zero;
        a.transform.localScale = new Vector3( 1.75f, 2.15f, 1.0f );
        a.transform.SetParent( transform );
        a.gameObject.layer = go.layer;

        disconnectors = disconnectors.Concat( new Collider[1] { a } ).ToArray();

        return a;
    }
}

/// <summary>
/// An active flag paired with a collider list; the constructor starts the list empty rather than
/// null.
/// </summary>
[System.Serializable]
public class SoldarelClickGameManagerItem {
    public bool active;
    public Collider[] colliders;

    public SoldarelClickGameManagerItem() {
        colliders = new Collider[0];
    }
}
