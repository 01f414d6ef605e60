/*
 * Plays footstep sounds for a first-person character controller and eases its camera's walk speed
 * according to the zone underfoot. Awake collects controllers that have a kCameraFirstPerson
 * child, binds every zone listed in footstepTypes to this handler with its type index, and sets
 * audio ranges. Each play-mode Update measures movement on the ground and calls DoStep once the
 * character has moved stepSize. DoStep places an AudioSource beside the feet, alternating sides,
 * and plays it. Update then calls SeekZone, which raycasts down and, through InZone, sets
 * soundZone (layer 0) and speedZone (layer 1); these drive the volume and the desired walk speed.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// One zone type, whose index in footstepTypes becomes the zoneTypeID of its zones. sounds and
/// soundOffsets pair up by index, and walkSpeed multiplies the camera's default walk speed.
/// </summary>
[Serializable]
public class FootStepTypeClass {
	public string name;
	public AudioSource[] sounds;
	public float[] soundOffsets;
	public GameObject[] zones;
	public float footstepsVolume = 1.0f;
	public float walkSpeed = 1.0f;
}

[Serializable]
[ExecuteInEditMode]
public class FootstepHandler : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public FootStepTypeClass[] footstepTypes;
	public float         stepSizeRatio = 0.85f;
	public float         footstepsVolume = 1.0f;
	public CharacterController FPSCharacter;
	[HideInInspector]public int soundZone = -1;
	[HideInInspector]public int speedZone = -1;
	/// <summary>
	/// One slot per zone layer: 0 is sound and 1 is speed.
	/// </summary>
	[HideInInspector]public int[]           currentZones = new int[2];
	[HideInInspector]public float           currentSpeed;
	/// <summary>
	/// Thresholds for per-frame displacement, not units per second; Update retunes them as it
	/// tracks peak movement.
	/// </summary>
	[HideInInspector]public float           minimumSpeed = 0.0001f;
	[HideInInspector]public float           maximumSpeed;
	[HideInInspector]public bool            walking;
	/// <summary>
	/// A new step may start only after this fraction of the previous clip has played: a 0.5 s clip
	/// at 0.4 allows the next step after 0.2 s.
	/// </summary>
	public float        soundOverlapScale = 0.4f;
	
	private float           stepSize = 0.001f;
	private float           lastStepSizeRatio;
	private float           currentSoundLength;
	private float           currentSoundStartTime = 0;
	private Vector3         lastPosition;
	private Vector3         lastCharacterPosition;
	private Vector3         currentStepPosition;
	private Vector3         lastStepPosition;
	private Vector3         heightOffsetVector;
	private bool            lastStepSideRight = false;
	private bool            lastFreeze;
	/// <summary>
	/// Filled together in Awake, so one index gives a controller, its camera and that camera's
	/// starting walk speed.
	/// </summary>
	private CharacterController[] FPSCharacters = new CharacterController[0];
	kCameraFirstPerson[] walkCameras = new kCameraFirstPerson[0];
	private kCameraFirstPerson compCamera;
	private float[]          defaultWalkSpeeds = new float[0];
	private int 		randomSoundIndex = 0;
	private float 		desiredWalkSpeed = 1.0f;
	private float defaultWalkSpeed = 0.0f;

	/// <summary>
	/// layer must be 0 or 1, because any other index throws on the two-slot currentZones.
	/// </summary>
	public virtual void InZone(int zone, int layer){
		currentZones[layer] = zone;

		if (layer == 0) {
			soundZone = zone;
		}
		if (layer == 1) {
			speedZone = zone;
		}
    }
    
    /// <summary>
    /// Every controller with a kCameraFirstPerson among its children, inactive ones included, is
    /// collected, except one with a specific GameObject name.
    /// </summary>
    public virtual void  Awake (){
        foreach (CharacterController FPlayer in Object.FindObjectsOfType<CharacterController>()) {
			if (FPlayer.gameObject.name != "OVRPlayerController") {
				kCameraFirstPerson cameraFirstPerson = (kCameraFirstPerson)FPlayer.gameObject.GetComponentInChildren(typeof(kCameraFirstPerson), true);
				if (cameraFirstPerson == null) { continue; }
				FPSCharacters = FPSCharacters.Concat(new CharacterController[]{FPlayer}).ToArray();
				walkCameras = walkCameras.Concat(new kCameraFirstPerson[]{cameraFirstPerson}).ToArray();
				defaultWalkSpeeds = defaultWalkSpeeds.Concat(new float[]{cameraFirstPerson.walkSpeed}).ToArray();
			}
		}

        // An FPSCharacter assigned in the Inspector is kept; otherwise the first collected
        // controller is used.
        if (FPSCharacters.Length != 0 && !FPSCharacter) {
        	FPSCharacter = FPSCharacters[0];
        }

        for (int i = 0; i < footstepTypes.Length; i++) {
            for (int z = 0; z < footstepTypes[i].zones.Length; z++) {
                // A zone GameObject that lacks a FootstepZone gets one. It is renamed from the
                // layer, "_zone_", the type name and an index from the second zone on: layer 1,
                // type grass and z = 1 give "1_zone_grass_1".
                var zone = footstepTypes[i].zones[z].GetComponent<FootstepZone>();
                if (!zone) {
                    footstepTypes[i].zones[z].AddComponent<FootstepZone>();
                    zone = footstepTypes[i].zones[z].GetComponent<FootstepZone>();
                }
                zone.handler = this;
                zone.zoneTypeID = i;
                zone.triggering = true;
                zone.zoneName = footstepTypes[i].name;
                footstepTypes[i].zones[z].name = zone.layer + "_zone_" + footstepTypes[i].name + (z > 0 ? "_" + z : "");
            }
            for (int s = 0; s < footstepTypes[i].sounds.Length; s++) {
                if (footstepTypes[i].sounds[s]) {
                    if (FPSCharacter != null) {
                        // Audio range scales with the character's height: a height of 2 gives
                        // minDistance 3 and maxDistance 20.
                        footstepTypes[i].sounds[s].minDistance = FPSCharacter.height * 1.5f;
                        footstepTypes[i].sounds[s].maxDistance = FPSCharacter.height * 10;
                    }
                    footstepTypes[i].sounds[s].rolloffMode = AudioRolloffMode.Linear;
                }
            }
        }
        if (FPSCharacter != null) {
        	// This is the offset from the transform down to the capsule bottom. A height of 2 with
        	// center.y 0 puts the feet 1 unit below the transform.
        	heightOffsetVector = new Vector3(0, FPSCharacter.height / 2 - FPSCharacter.center.y, 0);
        	lastStepPosition = FPSCharacter.transform.position - heightOffsetVector;

			// Without a character, compCamera stays unset and Update does nothing.
			compCamera = FPSCharacter.GetComponentInChildren<kCameraFirstPerson>();
			defaultWalkSpeed = compCamera.walkSpeed;
			desiredWalkSpeed = compCamera.walkSpeed;
		}
    }
    
    public virtual void  DoStep ( object volume  ){
    	Vector3 rotatedForwardVector = new Vector3(0,0,0);
    	Vector3 movingForwardVector = new Vector3(0,0,0);

    	// A step that arrives before the overlap time has passed is dropped entirely, including
    	// its side flip.
    	if (Time.time - currentSoundStartTime > (currentSoundLength * soundOverlapScale)) {
            // Three or more sounds pick at random. Exactly two alternate between left and right.
            // With one sound the index is 0.
            if (footstepTypes[soundZone].sounds.Length > 2) {
                randomSoundIndex = UnityEngine.Random.Range(0, footstepTypes[soundZone].sounds.Length);
            }
            else if (footstepTypes[soundZone].sounds.Length == 2) {
                if (lastStepSideRight) { randomSoundIndex = 0; } else { randomSoundIndex = 1; }
            }
            else {
                randomSoundIndex = 0;
            }
        	if (compCamera != null && FPSCharacter != null) {
		        // A step is placed only when the camera's x or z differs from the position
		        // GetOriginals reports.
		        Vector3 cameraOriginalPosition = compCamera.GetOriginals().cameraTransform.position;
		        if (compCamera.transform.position.x != cameraOriginalPosition.x || compCamera.transform.position.z != cameraOriginalPosition.z) {
		            Vector3 eulers = compCamera.transform.eulerAngles;
		            // The camera's yaw turned 90 degrees gives a sideways axis, and
		            // lastStepSideRight picks the sign, so the sound sits one capsule radius to
		            // either side.
		            if (lastStepSideRight) {
		                rotatedForwardVector = Quaternion.Euler(eulers.x, eulers.y + 90, eulers.z) * Vector3.forward * FPSCharacter.radius;
		            }
		            else {
		                rotatedForwardVector = Quaternion.Euler(eulers.x, eulers.y + 90, eulers.z) * Vector3.forward * -FPSCharacter.radius;
		            }
		            // Moves the sound half a step ahead along the direction travelled since the
		            // last frame.
		            movingForwardVector = Vector3.Normalize(FPSCharacter.transform.position - lastPosition);
		            movingForwardVector *= (stepSize * 0.5f);
		            lastStepPosition = currentStepPosition;

		        	if (footstepTypes[soundZone].sounds.Length > randomSoundIndex) {
                    	if (footstepTypes[soundZone].sounds[randomSoundIndex] != null) {
                    		footstepTypes[soundZone].sounds[randomSoundIndex].volume = Convert.ToSingle(volume);
		                	currentStepPosition = FPSCharacter.transform.position - heightOffsetVector + rotatedForwardVector + movingForwardVector;
		                    if (footstepTypes[soundZone].sounds[randomSoundIndex].transform.parent != FPSCharacter.transform) {
		                        footstepTypes[soundZone].sounds[randomSoundIndex].transform.parent = FPSCharacter.transform;
		                    }
                            footstepTypes[soundZone].sounds[randomSoundIndex].transform.position = currentStepPosition;
                            
		                    // The start offset is used only when one exists for this index and
		                    // lies within the clip.
		                    if (footstepTypes[soundZone].soundOffsets.Length > randomSoundIndex) {
		                        if (footstepTypes[soundZone].soundOffsets[randomSoundIndex] < footstepTypes[soundZone].sounds[randomSoundIndex].clip.length) {
		                            footstepTypes[soundZone].sounds[randomSoundIndex].time = footstepTypes[soundZone].soundOffsets[randomSoundIndex];
		                        }
		                    }
		                    footstepTypes[soundZone].sounds[randomSoundIndex].pitch = Random.Range(0.8f, 1.2f);
		                    footstepTypes[soundZone].sounds[randomSoundIndex].Play();
		                    // The stored clip length and start time drive the next overlap check.
		                    currentSoundLength = footstepTypes[soundZone].sounds[randomSoundIndex].clip.length;
		                    currentSoundStartTime = Time.time;
						}
					}
		            // The side flips even when no sound played.
		            lastStepSideRight = !lastStepSideRight;
		        }
		    }
		}
    }
    /// <summary>
    /// True when compCamera's Camera is enabled, or when k.anaglyph is activated and its reference
    /// camera's Camera is compCamera's Camera.
    /// </summary>
    public virtual bool  CharacterCameraEnabled (){
        var soundsEnabled = compCamera.GetComponent<Camera>().enabled;
        if (k.anaglyph.activated && compCamera && k.anaglyph.GetReferenceCamera() && compCamera.GetComponent<Camera>() == k.anaglyph.GetReferenceCamera().GetComponent<Camera>()) {
            soundsEnabled = true;
        }
        return soundsEnabled;
    }
    public virtual void  DrawDebugPosition ( Vector3 position , float size  ){
        Debug.DrawLine(position - Vector3.right * size, position + Vector3.right * size, Color.red);
        Debug.DrawLine(position - Vector3.forward * size, position + Vector3.forward * size, Color.red);
        Debug.DrawLine(position, position + Vector3.up * size * 2, Color.red);
    }
    public virtual void  Update (){
        if (Application.isPlaying && compCamera != null && FPSCharacter != null) {
            // A change in freeze state resets the reference point, so movement made while frozen
            // does not count toward a step.
            if (compCamera.freezed != lastFreeze) {
                lastCharacterPosition = FPSCharacter.transform.position;
            }
            if (FPSCharacter && CharacterCameraEnabled() && !compCamera.freezed) {
                if (stepSizeRatio != lastStepSizeRatio || compCamera.walkSpeed != defaultWalkSpeed) {
                    // With height 2, ratio 0.85 and walkSpeed at half the default, stepSize is 1.7
                    // × 0.625 = 1.0625. At 80% of the default or more, the factor is 1.
                    stepSize = (FPSCharacter.height * stepSizeRatio) * Mathf.Clamp(compCamera.walkSpeed * 1.25f / defaultWalkSpeed, 0, 1);
                    lastStepSizeRatio = stepSizeRatio;
                }
                if (soundZone > -1 && (FPSCharacter.collisionFlags & CollisionFlags.Below) != 0) {
                    // These checks use the previous frame's currentSpeed. A stop plays a quieter
                    // step at 40% volume if the last sound has ended, then resets the thresholds.
                    if (Vector3.Distance(FPSCharacter.transform.position, lastCharacterPosition) > stepSize && walking) {
                        DoStep(footstepsVolume);
                        lastCharacterPosition = FPSCharacter.transform.position;
                    }
                    else if (currentSpeed < minimumSpeed && walking && Vector3.Distance(lastCharacterPosition, FPSCharacter.transform.position) > 0.02f) {
                        if (footstepTypes[soundZone].sounds.Length > randomSoundIndex && footstepTypes[soundZone].sounds[randomSoundIndex] != null && !footstepTypes[soundZone].sounds[randomSoundIndex].isPlaying) {
                            DoStep(footstepsVolume * 0.4f);
                        }
                        walking = false;
                        maximumSpeed = 0.001f;
                        minimumSpeed = 0.0005f;
                    }
                    else if ((currentSpeed > minimumSpeed) && !walking) {
                        walking = true;
                    }
                }
                // A peak of 0.05 per frame makes 0.005 the stop threshold.
                currentSpeed = Vector3.Distance(FPSCharacter.transform.position, lastPosition);
                if (currentSpeed > minimumSpeed && walking && currentSpeed > maximumSpeed) {
                    maximumSpeed = currentSpeed;
                    minimumSpeed = maximumSpeed * 0.1f;
                }
				
				// clickSettings follows the already-eased value twenty times faster.
				compCamera.walkSpeed = Mathf.Lerp(compCamera.walkSpeed, desiredWalkSpeed, Time.deltaTime);
                compCamera.clickSettings.walkSpeed = Mathf.Lerp(compCamera.walkSpeed, desiredWalkSpeed, Time.deltaTime * 20);
                
                lastPosition = FPSCharacter.transform.position;
                SeekZone(FPSCharacter.transform.position);
            }
            // Several cameras may be enabled; in that case the last one wins, together with its
            // controller and default speed.
            if (!compCamera || (compCamera && !CharacterCameraEnabled())) {
                for (int i = 0; i < walkCameras.Length; i++) {
                    if (walkCameras[i].GetComponent<Camera>().enabled) {
                        compCamera = walkCameras[i];
                        FPSCharacter = FPSCharacters[i];
                        defaultWalkSpeed = defaultWalkSpeeds[i];
                    }
                }
            }
            lastFreeze = compCamera.freezed;
        }
    }
    
    /// <summary>
    /// Keeps, for each layer, the nearest downward hit on a FootstepCollider, taking the layer
    /// (clamped to 0–1) and type from the parent FootstepZone.
    /// </summary>
    public virtual void  SeekZone ( Vector3 stepPosition  ){
        if (FPSCharacter != null) {
            Ray ray = new Ray();
            ray.origin = stepPosition;
            ray.direction = new Vector3(0, -1, 0);
            Debug.DrawLine(ray.origin, ray.origin + ray.direction, Color.white);
            float[] shortestDistance = new float[currentZones.Length];
            int[] nearestZone = new int[currentZones.Length];
            int i = 0;
            for (;i < nearestZone.Length; i++) {
                nearestZone[i] = -1;
                shortestDistance[i] = Mathf.Infinity;
            }
            RaycastHit[] raycastResults = Physics.RaycastAll(ray, Mathf.Infinity);
            i = 0;
            for (;i < raycastResults.Length; i++) {
                if (raycastResults[i].collider.gameObject.GetComponent<FootstepCollider>()) {
                    int layer = Mathf.Clamp(raycastResults[i].collider.transform.parent.GetComponent<FootstepZone>().layer, 0, nearestZone.Length - 1);
                    // Of two layer-0 zones hit at 1.0 and 1.2, the one at 1.0 wins.
                    if (Vector3.Distance(FPSCharacter.transform.position, raycastResults[i].point) < shortestDistance[layer]) {
                        shortestDistance[layer] = Vector3.Distance(FPSCharacter.transform.position, raycastResults[i].point);
                        nearestZone[layer] = raycastResults[i].collider.transform.parent.GetComponent<FootstepZone>().zoneTypeID;
                    }
                }
            }
            i = 0;
            for (;i < nearestZone.Length; i++) {
                // A layer with no hit stays at -1 and is skipped, so its previous zone stays in
                // effect.
                if (nearestZone[i] > -1) {
                    InZone(nearestZone[i], i);
					if (i == 0) { // layer 0 = sound
						footstepsVolume = footstepTypes[nearestZone[i]].footstepsVolume;
					}
					if (i == 1) { // layer 1 = speed
						// A default of 4 with walkSpeed 0.5 gives 2, and a walkSpeed of 0 still
						// gives 0.4.
						desiredWalkSpeed = defaultWalkSpeed * Mathf.Clamp(footstepTypes[nearestZone[i]].walkSpeed, 0.1f, 1); // stay 10% above 0
					}
				}
            }
        }
    }
}
