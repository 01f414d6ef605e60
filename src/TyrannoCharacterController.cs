/*
 * Moves a character along its local z axis from keyboard keys or Lean touch gestures, and runs a
 * timed jump that rises and then falls until it reaches y zero or something below stops it. The
 * touch handlers are attached by AllowLean(true) at the end of a frame. A drag on one half of the
 * screen becomes a direction string, and a press on the other half becomes a pending jump. Update
 * reads those flags each frame while the game manager reports play. Four blocking lists, filled
 * and emptied by TyrannoCollisionDetector, stop movement in their direction. Setting isDead
 * switches Update to a death path that ignores input and only lets the character fall.
 */
using System.Collections;
using System.Collections.Generic;
using Lean;
using UnityEngine;

public class TyrannoCharacterController : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public float speed = 10.0f;

    /// <summary>
    /// Holds "none", "left" or "right". The drag handler sets it and Update reads it. It is reset
    /// to "none" on finger up, pause, death and Reset.
    /// </summary>
    private string direction = "none";

    public bool isDead = false;

    public GameObject foot;

    public Transform head;

    public Transform body;

    /// <summary>
    /// While a list holds any entry, Update skips the step in that direction: left stops negative z
    /// and right stops positive z. Below ends a fall, and above stops a rise.
    /// </summary>
    public List<GameObject> blockingObjectsFromLeft;

    public List<GameObject> blockingObjectsFromRight;

    public List<GameObject> blockingObjectsFromAbove;

    public List<GameObject> blockingObjectsFromBelow;

    /// <summary>
    /// Units per second, used for both the rise and the fall; jumpDuration is the number of seconds
    /// spent rising.
    /// </summary>
    public float jumpForce;

    public float jumpDuration;

    private TyrannoGameManager gameManager;

    private Transform thisTransform;

    private Vector3 localScale;

    /// <summary>
    /// The target local position, built during Update and written once at its end; jump and fall
    /// code change only its y.
    /// </summary>
    private Vector3 movement;

    private Animator animator;

    private BoxCollider boxCollider;

    private bool isJumping = false;

    private bool isFalling = false;

    /// <summary>
    /// Start screen position of the finger that steers. An x of -1 means no finger is steering, and
    /// only a finger with exactly this start position counts as the steering finger.
    /// </summary>
    private Vector2 movementStartingPoint = new Vector2(0f, 0f);

    private Vector2 jumpStartingPoint = new Vector2(0f, 0f);

    private bool isJumpPressed = false;

    /// <summary>
    /// Compares the finger's current x with the steering start x. For example, a start of 800 and a
    /// drag to 820 sets "right"; an equal x leaves direction unchanged. The x &gt; 0 check rejects
    /// the -1 free marker.
    /// </summary>
    private void OnFingerDrag(LeanFinger finger)
    {
        if (direction != null && gameManager.isPlaying)
        {
            Vector2 dragPoint = finger.ScreenPosition;
            if (finger.StartScreenPosition == movementStartingPoint)
            {
                if (dragPoint.x > movementStartingPoint.x && movementStartingPoint.x > 0f)
                {
                    direction = "right";
                }
                if (dragPoint.x < movementStartingPoint.x && movementStartingPoint.x > 0f)
                {
                    direction = "left";
                }
            }
        }

    }

    private void OnFingerDown(LeanFinger finger)
    {
        // Ignores presses made while more than two fingers are down, or in the top tenth of the
        // screen. For a right-handed player the right half steers and the left half jumps;
        // left-handed players get the mirror.
        if (gameManager.isPlaying && LeanTouch.Fingers.Count <= 2 && finger.ScreenPosition.y < Screen.height * 0.9f)
        {
            // Screen.width / 2 is integer division, so on a 1080-wide screen x 700 is past 540. A
            // press exactly at 540 matches neither branch and is ignored.
            if ((!gameManager.isPlayerLeftHanded && finger.StartScreenPosition.x > Screen.width / 2) || (gameManager.isPlayerLeftHanded && finger.StartScreenPosition.x < Screen.width / 2))
            {
                // Claims the steering slot only when it is free, so a second finger on the same
                // half does not replace the first.
                if (movementStartingPoint.x == -1f)
                {
                    movementStartingPoint = finger.StartScreenPosition;
                }
            }
            else if ((!gameManager.isPlayerLeftHanded && finger.StartScreenPosition.x < Screen.width / 2) || (gameManager.isPlayerLeftHanded && finger.StartScreenPosition.x > Screen.width / 2))
            {
                jumpStartingPoint = finger.StartScreenPosition;
                // A jump is queued only from the ground; mid-air presses just record the start
                // point.
                if (!isJumping && !isFalling)
                {
                    isJumpPressed = true;
                }
            }
        }
    }

    private void OnFingerUp(LeanFinger finger)
    {
        if (gameManager.isPlaying && finger.StartScreenPosition == movementStartingPoint)
        {
            direction = "none";
            movementStartingPoint.x = -1f;
        }
    }

    private void OnFingerTap(LeanFinger finger)
    {
        if (gameManager.isPlaying && finger.StartScreenPosition == jumpStartingPoint)
        {
        }
    }

    private void OnFingerHeld(LeanFinger finger)
    {
        if (gameManager.isPlaying && finger.StartScreenPosition == jumpStartingPoint && !isJumping && !isFalling)
        {
            isJumpPressed = true;
        }
    }

    private void Start()
    {
        gameManager = TyrannoGameManager.current;
        thisTransform = gameObject.GetComponent<Transform>();
        // Copied once, and only its z is rewritten later, so x and y scale go back to these start
        // values on every turn.
        localScale = thisTransform.localScale;
        animator = gameObject.GetComponent<Animator>();
        boxCollider = gameObject.GetComponent<BoxCollider>();
        movementStartingPoint.x = -1f;
    }

    private void Update()
    {
        if (!isDead)
        {
            // The dead parameter is reset every frame while alive.
            animator.SetInteger("dead", 0);
            if (gameManager.isPlaying)
            {
                if (Input.GetKey("d") || direction == "right")
                {
                    animator.SetFloat("speed", 1.0f);
                    // Forces z scale negative to face right, so 2 becomes -2 and -2 stays -2; the
                    // left branch forces it positive.
                    localScale.z = thisTransform.localScale.z > 0 ? thisTransform.localScale.z * -1 : thisTransform.localScale.z;
                    thisTransform.localScale = localScale;
                    // When blocked, movement keeps its value from the previous frame's write, so z
                    // does not advance.
                    if (blockingObjectsFromRight.Count == 0)
                    {
                        // The step is speed times frame time, so speed 10 at 0.02 s moves 0.2
                        // units.
                        movement = new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, thisTransform.localPosition.z + Time.deltaTime * speed);
                    }
                }
                else if (Input.GetKey("a") || direction == "left")
                {
                    animator.SetFloat("speed", 1.0f);
                    localScale.z = thisTransform.localScale.z < 0 ? thisTransform.localScale.z * -1 : thisTransform.localScale.z;
                    thisTransform.localScale = localScale;
                    if (blockingObjectsFromLeft.Count == 0)
                    {
                        movement = new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, thisTransform.localPosition.z + Time.deltaTime * -1 * speed);
                    }
                }
                else
                {
                    animator.SetFloat("speed", 0f);
                    movement = transform.localPosition;
                }

                if (Input.GetKey("space") || isJumpPressed)
                {
                    if (!isJumping && !isFalling)
                    {
                        StartCoroutine("DoJump");
                    }
                }

                // If something is above during a rise, the third branch starts a fall at once,
                // before jumpDuration ends.
                if (isJumping && blockingObjectsFromAbove.Count == 0)
                {
                    movement.y += (jumpForce * Time.deltaTime);
                }
                else if (isFalling)
                {
                    movement.y -= (jumpForce * Time.deltaTime);
                    TryLand();
                }
                else if (transform.localPosition.y != 0f && !isFalling && blockingObjectsFromBelow.Count == 0)
                {
                    isFalling = true;
                }
                else
                {
                    movement.y = transform.localPosition.y;
                }

                thisTransform.localPosition = movement;
            }
            else
            {
                // Clears steering while not playing, so a finger held through a pause does not
                // resume movement.
                direction = "none";
                movementStartingPoint.x = -1f;
            }
        }
        else
        {
            // On the death path only falling moves the character; its z stays where it was.
            DoDie();
            if (isFalling)
            {
                movement.y -= (jumpForce * Time.deltaTime);
                TryLand();
            }
            thisTransform.localPosition = movement;
        }
    }

    /// <summary>
    /// Clears the pending flag so that one press starts one jump, rises for jumpDuration seconds,
    /// then hands over to falling. TryLand resets the jump parameter.
    /// </summary>
    private IEnumerator DoJump()
    {
        animator.SetInteger("jump", 1);
        isJumpPressed = false;
        isJumping = true;
        yield return new WaitForSeconds(jumpDuration);
        isJumping = false;
        isFalling = true;
        StopCoroutine("DoJump");
    }

    /// <summary>
    /// Clamps to the ground at 0: a y of 0.05 minus a 0.3 step gives -0.25, which becomes 0.
    /// Otherwise the fall stops at the current height if anything is below.
    /// </summary>
    private void TryLand()
    {
        if (movement.y <= 0f)
        {
            movement.y = 0f;
            isFalling = false;
            animator.SetInteger("jump", 0);
        }
        else
        {
            if (blockingObjectsFromBelow.Count != 0)
            {
                isFalling = false;
                animator.SetInteger("jump", 0);
            }
        }
    }

    private void DoDie()
    {
        animator.SetInteger("dead", 1);
        animator.SetFloat("speed", 0f);
        direction = "none";
        movementStartingPoint.x = -1f;
        // Uses world y, unlike Update's local y. At y 0 this starts a fall that TryLand ends in
        // the same frame.
        if (transform.position.y >= 0f && blockingObjectsFromBelow.Count == 0)
        {
            isFalling = true;
        }
    }

    /// <summary>
    /// Subscription changes wait for the end of the frame. Each call with true adds the handlers
    /// again, so calls should alternate.
    /// </summary>
    public void AllowLean(bool allow)
    {
        if (allow)
        {
            StartCoroutine("LeanYes");
            return;
        }
        movementStartingPoint.x = -1f;
        StartCoroutine("LeanNo");
    }

    private IEnumerator LeanYes()
    {
        yield return new WaitForEndOfFrame();
        LeanTouch.OnFingerDrag += OnFingerDrag;
        LeanTouch.OnFingerDown += OnFingerDown;
        LeanTouch.OnFingerUp += OnFingerUp;
        LeanTouch.OnFingerTap += OnFingerTap;
        LeanTouch.OnFingerHeldSet += OnFingerHeld;
        StopCoroutine("LeanYes");
    }

    private IEnumerator LeanNo()
    {
        yield return new WaitForEndOfFrame();
        LeanTouch.OnFingerDrag -= OnFingerDrag;
        LeanTouch.OnFingerDown -= OnFingerDown;
        LeanTouch.OnFingerUp -= OnFingerUp;
        LeanTouch.OnFingerTap -= OnFingerTap;
        LeanTouch.OnFingerHeldSet -= OnFingerHeld;
        StopCoroutine("LeanNo");
    }

    /// <summary>
    /// The four lists are emptied at the end of the current frame, not at once.
    /// </summary>
    public void ClearBlockingLists()
    {
        StartCoroutine("ClearYes");
    }

    private IEnumerator ClearYes()
    {
        yield return new WaitForEndOfFrame();
        blockingObjectsFromAbove.Clear();
        blockingObjectsFromRight.Clear();
        blockingObjectsFromBelow.Clear();
        blockingObjectsFromLeft.Clear();
        StopCoroutine("ClearYes");
    }

    /// <summary>
    /// Clears steering and animator parameters only; isDead, jump state and position are left
    /// unchanged.
    /// </summary>
    public void Reset()
    {
        direction = "none";
        movementStartingPoint.x = -1f;
        animator.SetFloat("speed", 0f);
        animator.SetInteger("dead", 0);
        animator.SetInteger("jump", 0);
    }
}
