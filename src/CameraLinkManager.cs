/*
 * Keeps, for each camera, lists of the target cameras it is linked to for each switch type (match
 * flight, reverse or linear mask, and several fades), and turns a switch request into one call on
 * either the CameraMovementManager or k.cameraManager. The data array is built from
 * k.cameraManager's camera list, either rebuilt by Initialize or extended by UpdateLinkData, and
 * edited through AddLink, RemoveLink, LinkNone, LinkAll and UpdateCameraGroupData. The
 * SwitchCamera overloads resolve a name or a camera to an index in data, and SwitchCamera(int)
 * reads its flags from the entry at currentCameraDataIndex. That index is shared state, moved by
 * SetCurrentCamera from Start, OnReady, OnCameraChanged, IsCameraMatching and SwitchCamera itself,
 * and GetFlyingSpeed depends on it being set first. Awake must have run before a view-fade match
 * switch, because that path calls the cached CameraMovementManager.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class CameraLinkManager : MonoBehaviour
{

	//-----------------------------------
	// DATA
	//-----------------------------------

	public CameraLinkManagerData[] data = new CameraLinkManagerData[]{};

	/// <summary>
	/// Each group lists cameras; the first camera's links are copied to the others by
	/// UpdateCameraGroupData, and the selfLink flags of the first group that holds a camera apply
	/// when that camera switches to itself.
	/// </summary>
	public CameraLinkManagerGroupData[] groupData = new CameraLinkManagerGroupData[]{};
	
	//-----------------------------------
	// ADDITIONAL PROPERTIES
	//-----------------------------------

	[HideInInspector]
	public string additionalProperties;

	//-----------------------------------
	// CONTROL PROPERTIES
	//-----------------------------------

	[HideInInspector]
	public CameraLinkManagerControl control = new CameraLinkManagerControl();

	//-----------------------------------
	// LINK PROPERTIES
	//-----------------------------------

	[HideInInspector]
	public bool initializedInEditor;

	//-----------------------------------
	// INFORMATION PROPERTIES
	//-----------------------------------
	
	[HideInInspector]
	public string cameraFlyingFrom;

	/// <summary>
	/// Set by OnBeforeCameraChange and cleared by OnCameraChanged; in edit mode Start sets this and
	/// cameraFlyingFrom to the current camera's name.
	/// </summary>
	[HideInInspector]
	public string cameraFlyingTo;

	/// <summary>
	/// Index into data of the camera treated as the current one, and the source of every link
	/// lookup in SwitchCamera, IsCameraMatching and GetFlyingSpeed; it starts at 0 and stays
	/// unchanged when SetCurrentCamera finds no matching name.
	/// </summary>
	private int currentCameraDataIndex;

	virtual public string GetCameraFlyingTo(  )
	{
		return this.cameraFlyingTo;
	}

	//-----------------------------------
	// PRIVATE
	//-----------------------------------

	private CameraMovementManager cameraMovementManager;

	/// <summary>
	/// True between OnBeforeCameraChange and OnCameraChanged.
	/// </summary>
	private bool cameraFlying;

	//-----------------------------------
	// DATA
	//-----------------------------------

	virtual public void Awake(  )
	{
		// component references
		this.cameraMovementManager = this.gameObject.GetComponent<CameraMovementManager>();
	}

	/// <summary>
	/// Moves the current index to the camera that k.cameraManager reports as current.
	/// </summary>
	virtual public void OnReady(  )
	{
        this.SetCurrentCamera(k.cameraManager.GetCurrentCamera().name);
	}

	virtual public void Start(  )
	{
		// In play mode, each camera in k.cameraManager.cameras is paired with its data entry, and
		// that entry stores the camera's position in the list; the entry for
		// k.cameraManager.cameraIndex also becomes current.
		if (Application.isPlaying)
		{

			// set camera indexes
			for (int i = 0; i < k.cameraManager.cameras.Length; i++)
			{

                for (int j = 0; j < this.data.Length; j++)
                {

					// camera match
					if (k.cameraManager.cameras[i] == this.data[j].camera)
					{

						// set camera index
                        this.data[j].SetCameraIndex(i);

						// switch current camera ?
						if (k.cameraManager.cameraIndex == i)
						{
							this.SetCurrentCamera(this.data[j].camera.name);
						}
						// Only the first data entry that holds a given camera receives its index.
						break;
					}
				}
			}
		}
		else
		{
			// In edit mode, new cameras are appended without touching links that already exist.
			this.UpdateLinkData();

            // k.cameraManager may be missing in the editor, and the stored index can point past a
            // list that has since shrunk or at an empty slot.
            if (k.cameraManager && k.cameraManager.cameraIndex < k.cameraManager.cameras.Length && k.cameraManager.cameras[k.cameraManager.cameraIndex] != null)
            {
                this.cameraFlyingFrom   = k.cameraManager.cameras[k.cameraManager.cameraIndex].name;
                this.cameraFlyingTo     = k.cameraManager.cameras[k.cameraManager.cameraIndex].name;
            }
		}
	}

	/// <summary>
	/// Runs only when a root object at "/Main Control" exists; it gives every entry the same
	/// reverseMaskSwitch list, holding the Camera of each managed camera whose kCameraControl has
	/// flyingReversed set.
	/// </summary>
	virtual public void InitializeReverseMaskSwitch(  )
	{
		if (GameObject.Find("/Main Control"))
		{
            kCameraManager cameraManager = k.cameraManager;
			if (cameraManager)
			{
				// run list
				for (int i = 0; i < this.data.Length; i++)
				{
					// Clearing first keeps repeated calls from piling up duplicates.
					this.data[i].reverseMaskSwitch = new UnityEngine.Camera[]{};

					// find cameras switching in reverse mode
					for (int j = 0; j < cameraManager.cameras.Length; j++)
					{
						if (cameraManager.cameras[j] && cameraManager.cameras[j].GetComponent<kCameraControl>())
						{
							if (cameraManager.cameras[j].GetComponent<kCameraControl>().flyingReversed)
							{
								this.data[i].reverseMaskSwitch = this.data[i].reverseMaskSwitch.Concat(new Camera[]{cameraManager.cameras[j].GetComponent<UnityEngine.Camera>()}).ToArray();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Appends an empty entry for each camera not yet in data, in the manager's order, and skips
	/// empty slots and cameras that render into a texture; for example, manager [A, B, C] with data
	/// [A] gives data [A, B, C], and A keeps its links.
	/// </summary>
	virtual public void UpdateLinkData(  )
	{
		int i = 0;
		int j = 0;
		bool found = false;

		// find camera control manager
        kCameraManager cameraManager = k.cameraManager;

		// manager found ?
		if (cameraManager)
		{

			// find cameras in our list that are not already there
			for (i = 0; i < cameraManager.cameras.Length; i++)
			{

				// ignore render texture cameras
				if (cameraManager.cameras[i] && cameraManager.cameras[i].GetComponent<UnityEngine.Camera>().targetTexture == null)
				{

					// reset
					if (cameraManager.cameras[i] && cameraManager.cameras[i].GetComponent<UnityEngine.Camera>())
					{
						// found must start false for each camera before the search below.
						found = false;
					}

					// find in our list
					for (j = 0; j < this.data.Length; j++)
					{


						// get existing
						if (this.data[j].camera == cameraManager.cameras[i].GetComponent<UnityEngine.Camera>())
						{
							found = true;
							break;
						}
					}
					
					// not found ?
					if (!found)
					{
						// create
						CameraLinkManagerData cameraLinkData = new CameraLinkManagerData();
						cameraLinkData.camera = cameraManager.cameras[i].GetComponent<UnityEngine.Camera>();
						cameraLinkData.matchWidth = new UnityEngine.Camera[]{};
						cameraLinkData.reverseMaskSwitch = new UnityEngine.Camera[]{};
						cameraLinkData.linearMaskSwitch = new UnityEngine.Camera[]{};
						// The entry is named after its camera.
						cameraLinkData.name = ""+cameraLinkData.camera.name+"";

						// append
						this.data = this.data.Concat(new CameraLinkManagerData[]{cameraLinkData}).ToArray();
					}
				}
			}

			// finish
			this.initializedInEditor = true;
		}
	}

	/// <summary>
	/// Discards every entry and its links and builds one empty entry per non-empty slot; the
	/// manager is found with FindObjectOfType, render-texture cameras are included, and
	/// linearMaskSwitch is not set here.
	/// </summary>
	virtual public void Initialize(  )
	{
		int i = 0;

		// find camera control manager
		kCameraManager cameraManager = FindObjectOfType<kCameraManager>();

		// manager found ?
		if (cameraManager)
		{
			// reset array
			this.data = new CameraLinkManagerData[]{};

			// add all cameras
			for (i = 0; i < cameraManager.cameras.Length; i++)
			{
				if (cameraManager.cameras[i])
				{
					// create
					CameraLinkManagerData cameraLinkData = new CameraLinkManagerData();
					cameraLinkData.camera = cameraManager.cameras[i].GetComponent<UnityEngine.Camera>();
					cameraLinkData.matchWidth = new UnityEngine.Camera[]{};
					cameraLinkData.reverseMaskSwitch = new UnityEngine.Camera[]{};
					cameraLinkData.name = ""+cameraLinkData.camera.name+"";
					
					// link
					this.data = this.data.Concat(new CameraLinkManagerData[]{cameraLinkData}).ToArray();
				}
			}

			// finish
			this.initializedInEditor = true;
		}
	}

	/// <summary>
	/// Only the first entry holding cam1 is asked; if cam1 has no entry the answer is false.
	/// </summary>
	virtual public bool AreCamerasLinked( UnityEngine.Camera cam1, UnityEngine.Camera cam2, CameraLinkManagerSwitchType type )
	{
		int i = 0;
		for (i = 0; i < this.data.Length; i++)
		{
			if (this.data[i].camera)
			{
                if (cam1 == this.data[i].camera)
				{
					return this.data[i].IsLinkedWith( cam2, type );
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Adds only when the link is absent, so repeated calls never duplicate it; nothing happens if
	/// cam1 has no entry.
	/// </summary>
	virtual public void AddLink( UnityEngine.Camera cam1, UnityEngine.Camera cam2, CameraLinkManagerSwitchType type )
	{
		int i = 0;
		for (i = 0; i < this.data.Length; i++)
		{
			if (this.data[i].camera)
			{
				if (cam1 == this.data[i].camera && !this.AreCamerasLinked( cam1, cam2, type ))
				{
					this.data[i].AddLink( cam2, type );
					break;
				}
			}
		}
	}

	/// <summary>
	/// Removes only when the link exists; nothing happens if cam1 has no entry.
	/// </summary>
	virtual public void RemoveLink( UnityEngine.Camera cam1, UnityEngine.Camera cam2, CameraLinkManagerSwitchType type )
	{
		int i = 0;
		for (i = 0; i < this.data.Length; i++)
		{
			if (this.data[i].camera)
			{
				if (cam1 == this.data[i].camera && this.AreCamerasLinked( cam1, cam2, type ))
				{
					this.data[i].RemoveLink( cam2, type );
					break;
				}
			}
		}
	}

	/// <summary>
	/// Replaces the list for this type with an empty array.
	/// </summary>
	virtual public void LinkNone( UnityEngine.Camera cam, CameraLinkManagerSwitchType type )
	{
		int i = 0;
		for (i = 0; i < this.data.Length; i++)
		{
			// search
			if (this.data[i].camera)
			{
				if (cam == this.data[i].camera)
				{
					// reset
					this.data[i].LinkCameras(new UnityEngine.Camera[]{}, type);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Links cam to every camera in data, including cam itself.
	/// </summary>
	virtual public void LinkAll( UnityEngine.Camera cam, CameraLinkManagerSwitchType type )
	{
		int i = 0;

		// find all
		UnityEngine.Camera[] allCameras = this.GetAllCameras();

		// search
		for (i = 0; i < this.data.Length; i++)
		{
			if (this.data[i].camera)
			{
				if (cam == this.data[i].camera)
				{
					// set all
					this.data[i].LinkCameras(allCameras, type);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Camera order follows data, and entries without a camera are skipped.
	/// </summary>
	virtual public UnityEngine.Camera[] GetAllCameras(  )
	{
		int i = 0;
		UnityEngine.Camera[] cameras = new Camera[]{};
		for (i = 0; i < this.data.Length; i++)
		{
			if (this.data[i].camera)
			{
				cameras = cameras.Concat(new Camera[]{this.data[i].camera}).ToArray();
			}
		}
		return cameras;
	}

	/// <summary>
	/// Returns the first group that contains cam, or -1 if no group does.
	/// </summary>
	virtual public int GetGroupIndex( UnityEngine.Camera cam )
	{
		int i = 0;
		int j = 0;
		for (i = 0; i < this.groupData.Length; i++)
		{
			for (j = 0; j < this.groupData[i].cameras.Length; j++)
			{
				if (this.groupData[i].cameras[j] == cam)
				{
					return i;
				}
			}
		}
		// default
		return -1;
	}

	// updates camera group links based on the cameras first link in the group
	virtual public void UpdateCameraGroupData(  )
	{
		int i = 0;
		int j = 0;
		for (i = 0; i < this.groupData.Length; i++)
		{
			// found
            if (this.groupData[i].cameras.Length > 0)
            {
                // The group's first camera is the source whose links the rest of the group takes.
                CameraLinkManagerData cameraData = this.GetCameraData(this.groupData[i].cameras[0]);
                if (cameraData != null)
                {
					// loop group
					for (j = 1; j < this.groupData[i].cameras.Length; j++)
					{
						// get group camera's data
						CameraLinkManagerData groupCameraData = this.GetCameraData(this.groupData[i].cameras[j]);
						if (groupCameraData == null)
						{
							continue;
						}

						// replace with camera's linked data
						groupCameraData.matchWidth = cameraData.matchWidth;
						groupCameraData.reverseMaskSwitch = cameraData.reverseMaskSwitch;
						groupCameraData.linearMaskSwitch = cameraData.linearMaskSwitch;
						groupCameraData.switchFade = cameraData.switchFade;
						groupCameraData.solidFade = cameraData.solidFade;
						groupCameraData.viewFade = cameraData.viewFade;
						groupCameraData.textureFade = cameraData.textureFade;
					}
				}
				// add camera
				if (cameraData != null)
				for (j = 0; j < this.data.Length; j++)
				{
					// For every entry, each list gets the whole group or none of it, depending on
					// whether it holds the source camera; for example, with group [A, B] a list
					// [A] becomes [A, B] and a list [B] becomes [].
					this.data[j].matchWidth					= this.AddCameraArray( this.data[j].matchWidth, cameraData.camera, this.groupData[i].cameras );
					this.data[j].reverseMaskSwitch 			= this.AddCameraArray( this.data[j].reverseMaskSwitch, cameraData.camera, this.groupData[i].cameras );
					this.data[j].linearMaskSwitch 			= this.AddCameraArray( this.data[j].linearMaskSwitch, cameraData.camera, this.groupData[i].cameras );
					this.data[j].switchFade		 			= this.AddCameraArray( this.data[j].switchFade, cameraData.camera, this.groupData[i].cameras );
					this.data[j].solidFade		 			= this.AddCameraArray( this.data[j].solidFade, cameraData.camera, this.groupData[i].cameras );
					this.data[j].viewFade		 			= this.AddCameraArray( this.data[j].viewFade, cameraData.camera, this.groupData[i].cameras );
					this.data[j].textureFade		 		= this.AddCameraArray( this.data[j].textureFade, cameraData.camera, this.groupData[i].cameras );
				}
			}
		}
	}

	/// <summary>
	/// If searchFor is in returnArray, each camera of addArray missing from it is appended;
	/// otherwise every camera of addArray is removed, and the order of those kept is preserved.
	/// </summary>
	virtual public UnityEngine.Camera[] AddCameraArray( UnityEngine.Camera[] returnArray, UnityEngine.Camera searchFor, Camera[] addArray )
	{
		int i = 0;
		// check if camera is in array
		if (this.IsCameraInArray(searchFor, returnArray))
		{
			// add all cameras if not in returning array
			for (i = 0; i < addArray.Length; i++)
			{
				if (!this.IsCameraInArray(addArray[i], returnArray))
				{
					// no duplicates !
					returnArray = returnArray.Concat(new Camera[]{addArray[i]}).ToArray();
				}
			}
		}
		else
		{
			// remove all cameras that are still in the array
			UnityEngine.Camera[] newArray = new UnityEngine.Camera[]{};
			for (i = 0; i < returnArray.Length; i++)
			{
				if (!this.IsCameraInArray(returnArray[i], addArray))
				{
					// keep cameras outside the group
					newArray = newArray.Concat(new Camera[]{returnArray[i]}).ToArray();
				}
			}
			// The filtered copy replaces the input, so the caller's array is not changed in place.
			returnArray = newArray;
		}
		return returnArray;
	}

	/// <summary>
	/// Uses Unity's == on objects, so a destroyed camera compares equal to null.
	/// </summary>
	virtual public bool IsCameraInArray( UnityEngine.Camera camera, UnityEngine.Camera[] array )
	{
		int i = 0;
		for (i = 0; i < array.Length; i++)
		{
			// search
			if (camera == array[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first entry for camera, or null; it is the stored object, so edits to it change
	/// data directly.
	/// </summary>
	virtual public CameraLinkManagerData GetCameraData( UnityEngine.Camera camera )
	{
		int i = 0;
		for (i = 0; i < this.data.Length; i++)
		{
			// search
			if (this.data[i].camera == camera)
			{
				return this.data[i];
			}
		}
		return null;
	}

    /// <summary>
    /// The first parameter is turned into a string and treated as a camera name.
    /// </summary>
    virtual public void SwitchCamera( object[] _params )
	{
		string toName = System.Convert.ToString (_params[0]);
		this.SwitchCamera( toName );
	}

    /// <summary>
    /// The first entry whose camera has this name is used; if none does, a message is printed and
    /// nothing switches.
    /// </summary>
    virtual public void SwitchCamera( string toName )
	{
		int i = 0;
		for (i = 0; i < this.data.Length; i++)
		{
			if (this.data[i].camera && this.data[i].camera.name == toName)
			{
				this.SwitchCamera(i);
				return;
			}
		}
		print ("camera not found :" + toName );
	}

    /// <summary>
    /// Matches by reference rather than by name.
    /// </summary>
    virtual public void SwitchCamera( UnityEngine.Camera to )
	{
		int i = 0;
		for (i = 0; i < this.data.Length; i++)
		{
			if (this.data[i].camera && this.data[i].camera == to)
			{
				this.SwitchCamera(i);
				return;
			}
		}
		print ("camera not found :" + to.name );
	}

	/// <summary>
	/// The current index is synced first because every flag and the flying speed are read from the
	/// current entry.
	/// </summary>
	virtual public void SwitchCamera( int index )
	{
		FlyingInterpolation interpolation = FlyingInterpolation.Linear;

		// update data index
		this.SetCurrentCamera(k.cameraManager.GetCurrentCamera().name);

		CameraLinkManagerData toData = this.data[index];

		// The target name is recorded in control before the switch is made.
		this.control.switchCameraTo = toData.camera.name;

		// default
		bool matchWidth = this.data[this.currentCameraDataIndex].IsLinkedWith( toData.camera, CameraLinkManagerSwitchType.Match );
		bool matchReverse = this.data[this.currentCameraDataIndex].IsLinkedWith( toData.camera, CameraLinkManagerSwitchType.ReverseMatch );
		bool matchLinear = this.data[this.currentCameraDataIndex].IsLinkedWith( toData.camera, CameraLinkManagerSwitchType.LinearMatch );
		bool fadeSolid = this.data[this.currentCameraDataIndex].IsLinkedWith( toData.camera, CameraLinkManagerSwitchType.SolidColorFade );
		bool fadeView = this.data[this.currentCameraDataIndex].IsLinkedWith( toData.camera, CameraLinkManagerSwitchType.ViewFade );
		bool fadeTexture = this.data[this.currentCameraDataIndex].IsLinkedWith( toData.camera, CameraLinkManagerSwitchType.TextureFade );

		// self link
		if (this.data[currentCameraDataIndex].camera == toData.camera)
		{
			// get link index
			var groupId = this.GetGroupIndex(toData.camera);
			if (groupId > -1)
			{
				// use self-linking data
				matchWidth = this.groupData[groupId].selfLink.matchWidth;
				matchReverse = this.groupData[groupId].selfLink.reverseMaskSwitch;
				matchLinear = this.groupData[groupId].selfLink.linearMaskSwitch;
				fadeSolid = this.groupData[groupId].selfLink.solidFade;
				fadeView = this.groupData[groupId].selfLink.viewFade;
				fadeTexture = this.groupData[groupId].selfLink.textureFade;
			}
		}

		// In split or VR with anaglyph active, a view fade or match becomes a solid-colour fade.
		if ( kGlobals.split || kGlobals.vr )
		{

			// disable camera view fading in split / vr
			if ( k.anaglyph.activated && ( fadeView || matchWidth ) )
			{
				fadeView = false;
				fadeSolid = true;
				matchWidth = false;
			}
		}

		// get flying speed
		var flyingSpeed = this.GetFlyingSpeed(toData.camera.name);

		// perform
		if ( matchWidth )
		{

			// match
			if ( matchLinear )
			{
				// A linear mask link gives linear interpolation and any other case gives
				// spherical; for example, a Match link with no LinearMatch link flies along a
				// spherical path.
				interpolation = FlyingInterpolation.Linear;
			}
			else
			{
				interpolation = FlyingInterpolation.Spherical;
			}

		  // use transition
		  if ( fadeView )
		  {
			// A view fade during a match goes through the CameraMovementManager, and a plain match
			// goes through k.cameraManager.Match.
			if ( flyingSpeed > -1 )
			{
				this.cameraMovementManager.SwitchCamera( toData.camera.name, interpolation, matchReverse, flyingSpeed);
			}
			else
			{
				this.cameraMovementManager.SwitchCamera( toData.camera.name, interpolation, matchReverse );
				
			}
		  }
		  else
		  {
				// make the switch
				if ( flyingSpeed > -1 )
				{
					k.cameraManager.Match( toData.camera.name, flyingSpeed, interpolation, matchReverse );
				}
				else
				{
					k.cameraManager.Match( toData.camera.name, interpolation, matchReverse );
				}
		  }

		}
		else if ( fadeSolid )
		{
			k.cameraManager.Switch( toData.camera.name, FadingMethod.SolidColor );
		}
		else if ( fadeView )
		{
		  k.cameraManager.Switch( toData.camera.name, FadingMethod.CameraView );
		}
		else if ( fadeTexture )
		{
			k.cameraManager.Switch( toData.camera.name, FadingMethod.Texture );
		}
		else
		{
			k.cameraManager.Switch( toData.camera.name, FadingMethod.None );
		}
	}

    /// <summary>
    /// As a side effect this moves the current index to _fromCamera, which changes what the next
    /// SwitchCamera(int) reads.
    /// </summary>
    virtual public bool IsCameraMatching( UnityEngine.Camera _fromCamera, UnityEngine.Camera _toCamera )
	{
		this.SetCurrentCamera(_fromCamera.name);

		return this.data[this.currentCameraDataIndex].IsLinkedWith( _toCamera, CameraLinkManagerSwitchType.Match );
	}

	/// <summary>
	/// Returns the current entry's single flyingSpeed when toCameraName appears in its flyingSpeed
	/// camera list, and -1 otherwise; names are compared, so any listed camera with that name
	/// counts.
	/// </summary>
	virtual public float GetFlyingSpeed( string toCameraName )
	{
		int j = 0;
		bool found = false;

		for (j = 0; j < this.data[this.currentCameraDataIndex].flyingSpeed.cameras.Length; j++)
		{
			if (this.data[this.currentCameraDataIndex].flyingSpeed.cameras[j].name == toCameraName)
			{
				found = true;
				break;
			}
		}

		if ( found )
		{
			return this.data[this.currentCameraDataIndex].flyingSpeed.flyingSpeed;
		}
		else
		{
			return -1f;
		}
	}

	virtual public void Update(  )
	{
	}

	/// <summary>
	/// The first entry whose camera has this name becomes current; with no match the index is left
	/// as it was.
	/// </summary>
	virtual public void SetCurrentCamera( string cameraName )
	{
		for (int i = 0; i < this.data.Length; i++)
		{
			if (this.data[i].camera && this.data[i].camera.name == cameraName)
			{
				this.currentCameraDataIndex = i;
				break;
			}
		}
	}

	virtual public void OnBeforeCameraChange( object[] _params )
	{
		this.cameraFlying = true;

        // _params[0] is the camera being left and _params[1] the camera being entered.
        this.cameraFlyingFrom 	= (_params[0] as kCameraControl).name;
        this.cameraFlyingTo 	= (_params[1] as kCameraControl).name;
	}

	virtual public void OnCameraChanged( object[] _params )
	{
		this.cameraFlying = false;

		this.cameraFlyingFrom = "";
		this.cameraFlyingTo = "";

        // The camera arrived at becomes current, so the next switch reads its links.
        this.SetCurrentCamera((_params[1] as kCameraControl).name);
	}
}
