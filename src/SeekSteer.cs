/*
 * Moves an object through a list of waypoint transforms, steering toward each in turn and
 * optionally turning to face it. Update splits by mode: play mode moves the object, while in edit
 * mode ticking addWaypoint in the inspector appends a copy of the last waypoint and renames them
 * all. Each play-mode frame, IsBlocked checks the blockObjects entries and halts movement while
 * any of them is close. OnBlocked and OnWaypointReached go out through SendMessage, and the stand
 * or move clip is crossfaded. OnDrawGizmos draws the waypoints and the path between them.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class SeekSteer : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// In degrees. Above this angle, turning is sped up by angleRotationSpeed.
    /// </summary>
    public float angleThreshold = 130f;

    public float angleRotationSpeed = 2.5f;

    /// <summary>
    /// Checked in order every frame; an empty array means never blocked.
    /// </summary>
    public BlockObjectSpec[] blockObjects = new BlockObjectSpec[0];

    public bool faceHeading = true;

    /// <summary>
    /// After the last waypoint, movement restarts at the first, and the gizmo path closes back to
    /// the first.
    /// </summary>
    public bool loop = true;

    public float rotationSpeed = 1.5f;

    /// <summary>
    /// World units per second toward the current waypoint.
    /// </summary>
    public float speed = 20f;

    public Transform[] waypoints = new Transform[0];

    /// <summary>
    /// Arrival radius, also used as the radius of the gizmo spheres.
    /// </summary>
    public float waypointMagnitude = 1f;

    public AnimationClip animationStand;

    public AnimationClip animationMove;

    public float delayAtStart;

    /// <summary>
    /// Inspector switch: UpdateEditMode adds a waypoint and then clears it.
    /// </summary>
    public bool addWaypoint;

    private bool isMoving = true;

    private int currentWaypoint;

    /// <summary>
    /// Index of the entry that caused the last block, read when OnBlocked is sent.
    /// </summary>
    private int currentBlockObjectNum = -1;

    /// <summary>
    /// Set once OnBlocked is sent, so it is not repeated every blocked frame. nextMessageTime
    /// measures how long movement has resumed before the flag clears.
    /// </summary>
    private bool blockedMessage;

    private float nextMessageTime;

    private Color tempColor;
    
    /// <summary>
    /// Play mode starts the delay coroutine; edit mode calls StartEditMode instead.
    /// </summary>
    public virtual void Start()
    {
        if (Application.isPlaying)
        {
            StartCoroutine(this.StartPlayMode());
        }
        else
        {
            this.StartEditMode();
        }
    }

    public virtual void Update()
    {
        if (Application.isPlaying)
        {
            this.UpdatePlayMode();
        }
        else
        {
            this.UpdateEditMode();
        }
    }

    public virtual void StartEditMode()
    {
    }

    /// <summary>
    /// Disabling the component stops Update, so nothing moves during the delay. The coroutine keeps
    /// running on the disabled behaviour and re-enables it after delayAtStart seconds.
    /// </summary>
    public virtual IEnumerator StartPlayMode()
    {
        if (this.delayAtStart > 0f)
        {
            this.isMoving = false;
            this.enabled = false;
            yield return new WaitForSeconds(this.delayAtStart);
            this.enabled = true;
            this.isMoving = true;
        }
        yield break;
    }

    /// <summary>
    /// Renames waypoints to wp_ plus the index, padded to two digits below 10: index 3 gives wp_03
    /// and index 12 gives wp_12.
    /// </summary>
    public virtual void SetupWaypoints()
    {
        for (int i = 0; i < this.waypoints.Length; i++)
        {
            string indexText = "" + i;
            if (i < 10)
            {
                indexText = "0" + indexText;
            }
            this.waypoints[i].gameObject.name = "wp_" + indexText;
        }
    }

    /// <summary>
    /// Copies the last waypoint under the same parent. With two or more waypoints, the copy is
    /// pushed further along the last segment by twice its x scale: the last two at (0,0,0) and
    /// (0,0,4) with x scale 0.5 give (0,0,5). With one waypoint the copy sits on top of it; with
    /// none, only a message is logged.
    /// </summary>
    public virtual void AddWaypoint()
    {
        if (this.waypoints.Length > 0)
        {
            GameObject newWaypoint = UnityEngine.Object.Instantiate(
                this.waypoints[this.waypoints.Length - 1].gameObject);
            newWaypoint.transform.parent = this.waypoints[this.waypoints.Length - 1].parent;
            if (this.waypoints.Length > 1)
            {
                newWaypoint.transform.position = newWaypoint.transform.position + (this.waypoints[this.waypoints.Length - 1].position - this.waypoints[this.waypoints.Length - 2].position).normalized * newWaypoint.transform.localScale.x * 2f;
            }
            this.waypoints = this.waypoints.Concat(new[]
            {
                newWaypoint.transform
            }).ToArray<Transform>();
        }
        else
        {
            Debug.Log("waypoints: minimum 1 pont kell");
        }
    }

    /// <summary>
    /// Renaming after the add keeps the names in order, and clearing the flag makes each tick act
    /// once.
    /// </summary>
    public virtual void UpdateEditMode()
    {
        if (this.addWaypoint)
        {
            this.AddWaypoint();
            this.SetupWaypoints();
            this.addWaypoint = false;
        }
    }

    /// <summary>
    /// Waypoints without a renderer and material are skipped. Each drawn waypoint gets a
    /// half-transparent sphere in its material color, then an opaque line to the next waypoint, or
    /// back to the first when it is last and loop is set.
    /// </summary>
    public virtual void OnDrawGizmos()
    {
        for (int i = 0; i < this.waypoints.Length; i++)
        {
            if (this.waypoints[i] && this.waypoints[i].GetComponent<Renderer>() && this.waypoints[i].GetComponent<Renderer>().sharedMaterial)
            {
                Gizmos.color = this.waypoints[i].GetComponent<Renderer>().sharedMaterial.color;
                this.tempColor = Gizmos.color;
                this.tempColor.a = 0.5f;
                Gizmos.color = this.tempColor;
                Gizmos.DrawWireSphere(this.waypoints[i].position, this.waypointMagnitude);
                this.tempColor = Gizmos.color;
                this.tempColor.a = 1f;
                Gizmos.color = this.tempColor;
                if (i + 1 < this.waypoints.Length && this.waypoints[i + 1])
                {
                    Gizmos.DrawLine(this.waypoints[i].position, this.waypoints[i + 1].position);
                }
                else if (this.loop)
                {
                    Gizmos.DrawLine(this.waypoints[i].position, this.waypoints[0].position);
                }
            }
        }
    }

    public virtual void UpdatePlayMode()
    {
        // The blocked state is recomputed from scratch every frame.
        if (this.blockObjects.Length > 0)
        {
            this.isMoving = !this.IsBlocked();
            // OnBlocked is sent to this object's scripts once per blocked spell, carrying the
            // blocking transform.
            if (!this.isMoving && !this.blockedMessage)
            {
                this.SendMessage("OnBlocked", this.blockObjects[this.currentBlockObjectNum].transform, SendMessageOptions.DontRequireReceiver);
                this.blockedMessage = true;
                this.nextMessageTime = 0f;
            }
        }
        else
        {
            this.isMoving = true;
        }
        if (this.isMoving)
        {
            // The flag clears only after more than 0.5 s of continuous movement, because the timer
            // is zeroed while blocked.
            if (this.blockedMessage && this.nextMessageTime > 0.5f)
            {
                this.blockedMessage = false;
                this.nextMessageTime = 0f;
            }
            else
            {
                this.nextMessageTime += Time.deltaTime;
            }
            Vector3 step = Vector3.zero;
            if (this.currentWaypoint < this.waypoints.Length)
            {
                // Offset to the current target; its length decides arrival.
                Vector3 toWaypoint = this.waypoints[this.currentWaypoint].position - base.transform.position;
                if (this.faceHeading)
                {
                    Quaternion targetRotation = Quaternion.LookRotation(toWaypoint, Vector3.up);
                    // Compares against the waypoint's own rotation, not the direction to it.
                    // Beyond the threshold, the Slerp rate is multiplied by angleRotationSpeed.
                    if (Quaternion.Angle(base.transform.rotation, this.waypoints[this.currentWaypoint].rotation) > this.angleThreshold)
                    {
                        base.transform.rotation = Quaternion.Slerp(base.transform.rotation, targetRotation, Time.deltaTime * this.angleRotationSpeed * this.rotationSpeed);
                    }
                    else
                    {
                        base.transform.rotation = Quaternion.Slerp(base.transform.rotation, targetRotation, Time.deltaTime * this.rotationSpeed);
                    }
                }
                // Within the radius, the waypoint is reported and the index advances; no step is
                // taken that frame.
                if (toWaypoint.magnitude < this.waypointMagnitude)
                {
                    this.SendMessage("OnWaypointReached", this.waypoints[this.currentWaypoint], SendMessageOptions.DontRequireReceiver);
                    this.currentWaypoint++;
                }
                else
                {
                    // Example: speed 20 and deltaTime 0.02 move 0.4 units toward the waypoint.
                    step = toWaypoint.normalized * Time.deltaTime * this.speed;
                }
            }
            else if (this.loop)
            {
                // Past the last waypoint with loop on, movement restarts at index 0 without moving
                // this frame.
                this.currentWaypoint = 0;
            }
            else
            {
                // Without loop the object stays put, though the move clip is still crossfaded
                // below.
                step = Vector3.zero;
            }
            // Crossfades only when the Animation component exists and has a state for that clip.
            if (this.animationMove && (bool)base.GetComponent<Animation>() && (bool)base.GetComponent<Animation>()[this.animationMove.name])
            {
                base.GetComponent<Animation>().CrossFade(this.animationMove.name);
            }
            base.transform.position = base.transform.position + step;
        }
        else
        {
            // Keeps the resume timer at zero while blocked.
            this.nextMessageTime = 0f;
            if (this.animationStand && (bool)base.GetComponent<Animation>() && (bool)base.GetComponent<Animation>()[this.animationStand.name])
            {
                base.GetComponent<Animation>().CrossFade(this.animationStand.name);
            }
        }
    }

    /// <summary>
    /// Returns true at the first entry whose transform lies within its distance; with
    /// ignoreYDistance, only the horizontal distance counts. An entry whose transform carries a
    /// disabled Camera never blocks, and entries with no transform are skipped. Example: distance
    /// 2, positions (0,5,0) and (1,0,1) with ignoreYDistance give about 1.41, so blocked.
    /// </summary>
    private bool IsBlocked()
    {
        bool blocked = false;
        for (int i = 0; i < this.blockObjects.Length; i++)
        {
            if (this.blockObjects[i].transform)
            {
                Vector3 blockPosition = this.blockObjects[i].transform.position;
                Vector3 ownPosition = base.transform.position;
                if (this.blockObjects[i].ignoreYDistance)
                {
                    blockPosition.y = 0f;
                    ownPosition.y = 0f;
                }
                blocked = (Vector3.Distance(ownPosition, blockPosition) <= this.blockObjects[i].distance);
                if (this.blockObjects[i].transform.GetComponent<Camera>() && !this.blockObjects[i].transform.GetComponent<Camera>().enabled)
                {
                    blocked = false;
                }
                if (blocked)
                {
                    this.currentBlockObjectNum = i;
                    break;
                }
            }
        }
        return blocked;
    }

    
}
