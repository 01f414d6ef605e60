/*
 * Detects walking steps from a character's foot bones and turns them into forward motion, footstep
 * sounds and particles. Awake collects every child transform as a bone, resolves the foot indices,
 * and clones one left and one right AudioSource for each footstep type of a FootstepHandler found
 * in the scene. In each play-mode frame, Update treats the lower foot as planted. When the planted
 * foot switches, SeekZone raycasts down to pick the ground zone and StepSound plays that zone's
 * sound and emits its particles. The planted foot's horizontal drift, smoothed into stepMagnitude,
 * pushes the moved transform forward, and when no feet are assigned RealTimeSetup picks them each
 * frame from bone names and lowest heights.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class CharacterWalk : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Filled in Awake from this object's own Animation when left empty.
    /// </summary>
    public Animation anim;

    /// <summary>
    /// Target of the volume ramp in Update; at each step it is multiplied with the zone volume.
    /// </summary>
    public float footstepVolume = 0.5f;

    /// <summary>
    /// When either foot is left empty, Awake switches to RealTimeSetup, which chooses both feet
    /// from the bones.
    /// </summary>
    public GameObject leftFoot;

    public GameObject rightFoot;

    /// <summary>
    /// Any other enabled animation state silences steps. Defaults to the Animation's default clip.
    /// </summary>
    public AnimationClip walkClip;

    /// <summary>
    /// Rate factor for smoothing stepMagnitude; larger values follow the planted foot's drift
    /// faster.
    /// </summary>
    public float stepDampening = 8f;

    /// <summary>
    /// Smoothed horizontal drift, in world units per frame, by which the moved transform is pushed
    /// forward.
    /// </summary>
    private float stepMagnitude;

    private bool realTimeSetup;

    /// <summary>
    /// 0 when the left foot is lower and 1 when the right foot is. lastStep holds the previous
    /// value, and -1 makes the next frame count as a new step.
    /// </summary>
    private int step = -1;

    private int lastStep = -1;

    /// <summary>
    /// Index of the foot in bones, or -1 while unknown.
    /// </summary>
    private int leftFootId = -1;

    /// <summary>
    /// Lowest recorded height of the currently chosen left bone; it only ever decreases.
    /// </summary>
    private float leftLowestY = float.PositiveInfinity;

    private int rightFootId = -1;

    private float rightLowestY = float.PositiveInfinity;

    /// <summary>
    /// Every transform under this object, this object included, in GetComponentsInChildren order.
    /// boneLowestYs runs parallel to it.
    /// </summary>
    private GameObject[] bones = new GameObject[0];

    private float[] boneLowestYs = new float[0];

    /// <summary>
    /// The foot taken as planted this frame. anchorStartPosition holds its position from the end of
    /// the previous frame, or from the start of the step.
    /// </summary>
    private GameObject anchorObject;

    private Vector3 anchorStartPosition;

    /// <summary>
    /// Located by type name in Awake. Without it no sounds are cloned and StepSound does nothing.
    /// </summary>
    private FootstepHandler compFootstepHandler;

    /// <summary>
    /// Volume of the current zone's footstep type, set by SeekZone.
    /// </summary>
    private float footstepsVolume = 1f;

    /// <summary>
    /// Footstep type id of the ground under the last step. lastZone starts at -1, so the first
    /// SeekZone call always gathers particles.
    /// </summary>
    private int currentZone;

    private int lastZone = -1;

    /// <summary>
    /// Ramps toward footstepVolume and drops to 0 while another animation plays.
    /// </summary>
    private float volumeScale = 0.5f;

    private AudioSource leftFootSound;

    private AudioSource rightFootSound;

    /// <summary>
    /// One source per footstep type, indexed by zone type id. Entries stay null for types that have
    /// no sounds.
    /// </summary>
    private AudioSource[] leftFootSounds = new AudioSource[0];

    private AudioSource[] rightFootSounds = new AudioSource[0];

    /// <summary>
    /// Playback start times, in seconds, for each footstep type.
    /// </summary>
    private float[] leftFootSoundOffsets = new float[0];

    private float[] rightFootSoundOffsets = new float[0];

    /// <summary>
    /// Particle systems under the current zone's sound objects, rebuilt whenever the zone changes.
    /// </summary>
    private ParticleSystem[] leftFootParticles = new ParticleSystem[0];

    private ParticleSystem[] rightFootParticles = new ParticleSystem[0];

    private CharacterPathManager characterPathManager;

    private Component[] particleComponents;

    private ParticleSystem particleComponent;

    private bool moveCharacter = true;

    /// <summary>
    /// Substrings, spaces included, that mark a bone name as left or right side.
    /// </summary>
    private string leftToken = " L ";

    private string rightToken = " R ";

    private AudioManager audioManager;

    /// <summary>
    /// Shared loop counter. RealTimeSetup, Awake, Update and SeekZone each reset it before looping.
    /// </summary>
    private int i;

    private Vector3 tempVec3;

    /// <summary>
    /// The transform that gets moved: the path manager's characterTransform if present, otherwise
    /// this one.
    /// </summary>
    private Transform usedTransform;

    private Vector3 differenceVector;
    
    /// <summary>
    /// Runs every play-mode frame when the feet were not assigned. The first pass lowers each
    /// bone's recorded minimum height to its current height. The second pass picks, among bones
    /// whose name holds the left or right token, any bone whose minimum beats the best seen so far.
    /// Example: with "Hip L Thigh" at 0.9 and "Hip L Foot" at 0.05, the foot wins and leftFootId
    /// points to it. Feet are assigned only once both sides have a candidate, which then lets
    /// Update's step logic run.
    /// </summary>
    public virtual void RealTimeSetup()
    {
        float lowestY = 0f;
        this.i = 0;
        while (this.i < this.bones.Length && this.i < this.boneLowestYs.Length)
        {
            float y = this.bones[this.i].transform.position.y;
            if (this.boneLowestYs[this.i] > y)
            {
                this.boneLowestYs[this.i] = y;
            }
            this.i++;
        }
        this.i = 0;
        while (this.i < this.bones.Length && this.i < this.boneLowestYs.Length)
        {
            lowestY = this.boneLowestYs[this.i];
            if (this.bones[this.i].name.IndexOf(this.leftToken) > -1 && lowestY < this.leftLowestY)
            {
                this.leftLowestY = lowestY;
                this.leftFootId = this.i;
            }
            if (this.bones[this.i].name.IndexOf(this.rightToken) > -1 && lowestY < this.rightLowestY)
            {
                this.rightLowestY = lowestY;
                this.rightFootId = this.i;
            }
            this.i++;
        }
        if (this.leftFootId > -1 && this.rightFootId > -1)
        {
            if (this.leftFootId > -1)
            {
                this.leftFoot = this.bones[this.leftFootId];
            }
            if (this.rightFootId > -1)
            {
                this.rightFoot = this.bones[this.rightFootId];
            }
        }
    }

    /// <summary>
    /// Because of ExecuteInEditMode this also runs in the editor, but bones and audio are gathered
    /// only in play mode.
    /// </summary>
    public virtual void Awake()
    {
        this.characterPathManager = base.GetComponent<CharacterPathManager>();
        this.audioManager = UnityEngine.Object.FindObjectOfType<AudioManager>();
        if (!this.anim && base.GetComponent<Animation>())
        {
            this.anim = base.GetComponent<Animation>();
        }
        if (!this.walkClip && this.anim && this.anim.clip)
        {
            this.walkClip = this.anim.clip;
        }
        if (Application.isPlaying)
        {
            // Rebuilds bones from scratch and notes the index of each assigned foot as its bone is
            // appended.
            Transform[] componentsInChildren = base.gameObject.GetComponentsInChildren<Transform>();
            this.bones = new GameObject[0];
            foreach (Transform child in componentsInChildren)
            {
                this.bones = this.bones.Concat(new[]
                {
                    child.gameObject
                }).ToArray<GameObject>();
                if (this.bones[this.bones.Length - 1] == this.leftFoot)
                {
                    this.leftFootId = this.bones.Length - 1;
                }
                if (this.bones[this.bones.Length - 1] == this.rightFoot)
                {
                    this.rightFootId = this.bones.Length - 1;
                }
            }
            // Missing feet switch to per-frame detection, which needs every bone's minimum height
            // to start at infinity.
            if (!this.leftFoot || !this.rightFoot)
            {
                this.realTimeSetup = true;
            }
            if (this.realTimeSetup)
            {
                this.leftLowestY = float.PositiveInfinity;
                this.rightLowestY = float.PositiveInfinity;
                this.boneLowestYs = new float[this.bones.Length];
                this.i = 0;
                while (this.i < this.boneLowestYs.Length)
                {
                    this.boneLowestYs[this.i] = float.PositiveInfinity;
                    this.i++;
                }
            }
            // Resolves the handler type by name; when no such type exists, the lookup is skipped.
            Type type = Type.GetType("FootstepHandler");
            if (type != null)
            {
                this.compFootstepHandler = (UnityEngine.Object.FindObjectOfType(type) as FootstepHandler);
            }
            if (this.compFootstepHandler)
            {
                // Arrays are sized to the number of footstep types, so a zone type id indexes them
                // directly.
                this.leftFootSounds = new AudioSource[this.compFootstepHandler.footstepTypes.Length];
                this.rightFootSounds = new AudioSource[this.compFootstepHandler.footstepTypes.Length];
                this.leftFootSoundOffsets = new float[this.compFootstepHandler.footstepTypes.Length];
                this.rightFootSoundOffsets = new float[this.compFootstepHandler.footstepTypes.Length];
                for (this.i = 0; this.i < this.compFootstepHandler.footstepTypes.Length; this.i++)
                {
                    if (this.compFootstepHandler.footstepTypes[this.i].sounds.Length > 0)
                    {
                        // Gets the source from AudioManager.GetClone when a manager exists;
                        // otherwise it instantiates a copy and names it.
                        if (this.audioManager != null)
                        {
                            this.leftFootSounds[this.i] = this.audioManager.GetClone(
                                this.compFootstepHandler.footstepTypes[this.i].sounds[0],
                                "footstep_L_" + this.i);
                        }
                        else
                        {
                            this.leftFootSounds[this.i] = UnityEngine.Object.Instantiate(
                                this.compFootstepHandler.footstepTypes[this.i].sounds[0]);
                            this.leftFootSounds[this.i].gameObject.name = "footstep_L_" + this.i;
                        }
                        // The left offset is the first entry. The right offset uses the second
                        // entry when present, else the first. With no offsets, both stay 0.
                        if (this.compFootstepHandler.footstepTypes[this.i].soundOffsets.Length > 0)
                        {
                            this.leftFootSoundOffsets[this.i] = this.compFootstepHandler.footstepTypes[this.i].soundOffsets[0];
                            if (this.compFootstepHandler.footstepTypes[this.i].soundOffsets.Length > 1)
                            {
                                this.rightFootSoundOffsets[this.i] = this.compFootstepHandler.footstepTypes[this.i].soundOffsets[1];
                            }
                            else
                            {
                                this.rightFootSoundOffsets[this.i] = this.compFootstepHandler.footstepTypes[this.i].soundOffsets[0];
                            }
                        }
                        // The right foot uses the second sound when one is given, otherwise a copy
                        // of the left foot's source.
                        if (this.compFootstepHandler.footstepTypes[this.i].sounds.Length > 1)
                        {
                            if (this.audioManager != null)
                            {
                                this.rightFootSounds[this.i] = this.audioManager.GetClone(
                                    this.compFootstepHandler.footstepTypes[this.i].sounds[1],
                                    "footstep_R_" + this.i);
                            }
                            else
                            {
                                this.rightFootSounds[this.i] = UnityEngine.Object.Instantiate(
                                    this.compFootstepHandler.footstepTypes[this.i].sounds[1]);
                                this.rightFootSounds[this.i].gameObject.name = "footstep_R_" + this.i;
                            }
                        }
                        else if (this.audioManager != null)
                        {
                            this.rightFootSounds[this.i] = this.audioManager.GetClone(
                                this.leftFootSounds[this.i],
                                "footstep_R_" + this.i);
                        }
                        else
                        {
                            this.rightFootSounds[this.i] = UnityEngine.Object.Instantiate(
                                this.leftFootSounds[this.i]);
                            this.rightFootSounds[this.i].gameObject.name = "footstep_R_" + this.i;
                        }
                        // Parents the sources to the character. StepSound then moves them to the
                        // foot on each step.
                        this.leftFootSounds[this.i].transform.parent = base.transform;
                        this.leftFootSounds[this.i].transform.localPosition = Vector3.zero;
                        this.rightFootSounds[this.i].transform.parent = base.transform;
                        this.rightFootSounds[this.i].transform.localPosition = Vector3.zero;
                    }
                }
            }
        }
    }

    public virtual void AddBlockObject(Transform objectReference, float distance, bool ignoreYDistance)
    {
    }

    /// <summary>
    /// Returns true at the first element equal to clip; an empty array gives false.
    /// </summary>
    public virtual bool IsClipInArray(AnimationClip clip, AnimationClip[] array)
    {
        foreach (AnimationClip animationClip in array)
        {
            if (animationClip == clip)
            {
                return true;
            }
        }
        return false;
    }

    public virtual void Update()
    {
        this.usedTransform = null;
        if (this.characterPathManager)
        {
            this.usedTransform = this.characterPathManager.characterTransform;
        }
        else
        {
            this.usedTransform = base.transform;
        }
        if (Application.isPlaying)
        {
            // Foot detection runs before the step logic, so newly found feet are used in the same
            // frame.
            if (this.realTimeSetup)
            {
                this.RealTimeSetup();
            }
            this.i = 0;
            // Draws a line from each bone to its parent as a debug skeleton, skipping this object
            // itself.
            while (this.i < this.bones.Length)
            {
                if (this.bones[this.i].transform.parent && this.bones[this.i] != base.gameObject)
                {
                    Debug.DrawLine(this.bones[this.i].transform.position, this.bones[this.i].transform.parent.position, new Color(1f, 1f, 1f, 0.5f));
                }
                this.i++;
            }
            // On finding any enabled state other than the walk clip, resets the step and silences
            // the volume; the ramp then climbs back from 0 below.
            if (this.anim && this.walkClip)
            {
                foreach (AnimationState animationState in this.anim)
                {
                    if (animationState.name != this.walkClip.name && animationState.enabled)
                    {
                        this.lastStep = -1;
                        this.volumeScale = 0f;
                        break;
                    }
                }
            }
            if (this.leftFoot && this.rightFoot)
            {
                // Lerp by deltaTime closes a fraction of the gap each frame. With volumeScale 0,
                // footstepVolume 0.5 and deltaTime 0.02, it becomes 0.01.
                this.volumeScale = Mathf.Lerp(this.volumeScale, this.footstepVolume, Time.deltaTime);
                // The lower foot is taken as planted; on a tie, the right foot is used.
                if (this.bones[this.leftFootId].transform.position.y < this.bones[this.rightFootId].transform.position.y)
                {
                    this.step = 0;
                    this.anchorObject = this.leftFoot;
                }
                else
                {
                    this.step = 1;
                    this.anchorObject = this.rightFoot;
                }
                // A timeScale of 0 freezes step detection and movement.
                if (this.anchorObject && Time.timeScale > 0f)
                {
                    // A change of planted foot counts as a new step. The start position is reset,
                    // then the ground zone is sampled, then the sound plays. This order lets
                    // StepSound use the new zone's source and volume.
                    if (this.lastStep != this.step)
                    {
                        this.anchorStartPosition = this.anchorObject.transform.position;
                        this.lastStep = this.step;
                        this.SeekZone(this.anchorObject.transform.position);
                        this.StepSound(this.anchorObject);
                    }
                    // Only the horizontal drift since the previous frame counts.
                    this.differenceVector = this.anchorObject.transform.position - this.anchorStartPosition;
                    this.differenceVector.y = 0f;
                    // Example: stepMagnitude 0, drift 0.1, deltaTime 0.02 and stepDampening 8 give
                    // Lerp(0, 0.1, 0.16) = 0.016.
                    this.stepMagnitude = Mathf.Lerp(this.stepMagnitude, this.differenceVector.magnitude, Time.deltaTime * this.stepDampening);
                    if (this.moveCharacter)
                    {
                        // Pushes along the moved transform's own forward axis, whatever direction
                        // the drift had.
                        this.usedTransform.position = this.usedTransform.position + this.usedTransform.forward * this.stepMagnitude;
                    }
                    // When the moved transform is this object's parent, this object's world
                    // rotation is reduced to yaw only, dropping inherited pitch and roll.
                    if (this.characterPathManager && this.characterPathManager.characterTransform != base.transform && this.characterPathManager.characterTransform == base.transform.parent)
                    {
                        base.transform.localEulerAngles = Vector3.zero;
                        this.tempVec3 = new Vector3(0f, base.transform.eulerAngles.y, 0f);
                        base.transform.eulerAngles = this.tempVec3;
                    }
                    // Stored so that the next frame's drift is measured from here.
                    this.anchorStartPosition = this.anchorObject.transform.position;
                    // Red shows the raw drift and blue the smoothed value, both scaled by 100 to
                    // be visible.
                    Debug.DrawLine(this.usedTransform.position, this.usedTransform.position + this.usedTransform.forward * this.differenceVector.magnitude * 100f, Color.red);
                    Debug.DrawLine(this.usedTransform.position, this.usedTransform.position + this.usedTransform.forward * this.stepMagnitude * 100f, Color.blue);
                }
            }
        }
    }

    /// <summary>
    /// Casts a ray straight down from the step position and collects every hit. Hits on objects
    /// with a FootstepCollider are grouped by the layer of their parent's FootstepZone, keeping the
    /// nearest zone type id for each layer. Only layer 0 sets currentZone and footstepsVolume;
    /// without a layer-0 hit, the previous zone stays. The zone then selects the left and right
    /// sources, and a zone change regathers their particle systems.
    /// </summary>
    public virtual void SeekZone(Vector3 stepPosition)
    {
        Ray ray = default(Ray);
        ray.origin = stepPosition;
        ray.direction = new Vector3(0f, -1f, 0f);
        // Ten slots, one per layer. -1 and infinity mark a layer with no hit yet.
        float[] closestHitDistances = new float[10];
        int[] closestZoneTypeIds = new int[10];
        this.i = 0;
        while (this.i < closestZoneTypeIds.Length)
        {
            closestZoneTypeIds[this.i] = -1;
            closestHitDistances[this.i] = float.PositiveInfinity;
            this.i++;
        }
        RaycastHit[] hits = Physics.RaycastAll(ray, float.PositiveInfinity);
        this.i = 0;
        while (this.i < hits.Length)
        {
            if (hits[this.i].collider.gameObject.GetComponent<FootstepCollider>())
            {
                // The clamp keeps the layer within the last slot of the 10-element arrays.
                int zoneLayer = Mathf.Clamp(hits[this.i].collider.transform.parent.GetComponent<FootstepZone>().layer, 0, closestZoneTypeIds.Length - 1);
                // When several colliders share a layer, the nearer hit is kept.
                if (Vector3.Distance(ray.origin, hits[this.i].point) < closestHitDistances[zoneLayer])
                {
                    closestHitDistances[zoneLayer] = Vector3.Distance(ray.origin, hits[this.i].point);
                    closestZoneTypeIds[zoneLayer] = hits[this.i].collider.transform.parent.GetComponent<FootstepZone>().zoneTypeID;
                }
            }
            this.i++;
        }
        if (this.compFootstepHandler)
        {
            this.i = 0;
            while (this.i < closestZoneTypeIds.Length)
            {
                // Only slot 0 passes this test, so results for other layers are not read here.
                if (closestZoneTypeIds[this.i] > -1 && this.i == 0)
                {
                    this.currentZone = closestZoneTypeIds[this.i];
                    this.footstepsVolume = this.compFootstepHandler.footstepTypes[closestZoneTypeIds[this.i]].footstepsVolume;
                }
                this.i++;
            }
        }
        // Ids with no matching source array entry leave the previously selected sources unchanged.
        if (this.currentZone > -1 && this.currentZone < this.leftFootSounds.Length)
        {
            this.leftFootSound = this.leftFootSounds[this.currentZone];
        }
        if (this.currentZone > -1 && this.currentZone < this.rightFootSounds.Length)
        {
            this.rightFootSound = this.rightFootSounds[this.currentZone];
        }
        // Particle lists change only when the zone does. GetComponentsInChildren also returns
        // systems on the sound object itself.
        if (this.currentZone != this.lastZone)
        {
            Component[] particleSystems;
            if (this.leftFootSound != null)
            {
                particleSystems = this.leftFootSound.gameObject.GetComponentsInChildren<ParticleSystem>();
                this.particleComponents = particleSystems;
                this.leftFootParticles = new ParticleSystem[0];
                foreach (Component particleSystemComponent in this.particleComponents)
                {
                    this.leftFootParticles = this.leftFootParticles.Concat(new[]
                    {
                        particleSystemComponent as ParticleSystem
                    }).ToArray<ParticleSystem>();
                }
            }
            if (this.rightFootSound != null)
            {
                particleSystems = this.rightFootSound.gameObject.GetComponentsInChildren<ParticleSystem>();
                this.particleComponents = particleSystems;
                this.rightFootParticles = new ParticleSystem[0];
                foreach (Component particleSystemComponent in this.particleComponents)
                {
                    this.rightFootParticles = this.rightFootParticles.Concat(new[]
                    {
                        particleSystemComponent as ParticleSystem
                    }).ToArray<ParticleSystem>();
                }
            }
        }
        this.lastZone = this.currentZone;
    }

    /// <summary>
    /// Plays the step for the anchor foot; anything other than the left foot counts as right. The
    /// source is moved to the foot and its volume set to the zone volume times the ramp (0.8 × 0.5
    /// = 0.4). Playback starts at the zone's offset, and each particle system emits one particle.
    /// Does nothing without a FootstepHandler.
    /// </summary>
    public virtual void StepSound(GameObject anchorObject)
    {
        int j = 0;
        if (this.compFootstepHandler)
        {
            if (anchorObject == this.leftFoot)
            {
                // A source without a clip is skipped, but that foot's particles still emit.
                if (this.leftFootSound && this.leftFootSound.clip)
                {
                    this.leftFootSound.transform.parent = base.transform;
                    this.leftFootSound.transform.position = this.leftFoot.transform.position;
                    this.leftFootSound.volume = this.footstepsVolume * this.volumeScale;
                    this.leftFootSound.time = this.leftFootSoundOffsets[this.currentZone];
                    this.leftFootSound.Play();
                }
                for (j = 0; j < this.leftFootParticles.Length; j++)
                {
                    this.leftFootParticles[j].Emit(1);
                }
            }
            else
            {
                if (this.rightFootSound && this.rightFootSound.clip)
                {
                    this.rightFootSound.transform.parent = base.transform;
                    this.rightFootSound.transform.position = this.rightFoot.transform.position;
                    this.rightFootSound.volume = this.footstepsVolume * this.volumeScale;
                    this.rightFootSound.time = this.rightFootSoundOffsets[this.currentZone];
                    this.rightFootSound.Play();
                }
                for (j = 0; j < this.rightFootParticles.Length; j++)
                {
                    this.rightFootParticles[j].Emit(1);
                }
            }
        }
    }

    /// <summary>
    /// Turns off only the forward push. Step detection, sounds and particles keep running.
    /// </summary>
    public virtual void SetMoveCharacter(bool _moveCharacter)
    {
        this.moveCharacter = _moveCharacter;
    }
}
