/*
 * Compares this object with the character's head and body spheres by distance in a side view,
 * where world z is the horizontal axis and world y the vertical. The behaviour depends on
 * collisionType. A meteor that touches either sphere kills the character, shows its explosion and
 * pauses the game; once landed, it may spawn a fallen meteorite from the pool. Boxes and walls add
 * themselves to or remove themselves from the character's blocking lists every frame. A box also
 * fades its cinder and then itself over time. When isDestroyable becomes true, the object resets
 * its parts and deactivates so it can be reused.
 */
using System.Collections.Generic;
using UnityEngine;

public class TyrannoCollisionDetector : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Chooses the branch in both Start and Update; Start caches only the components its type
    /// needs.
    /// </summary>
    public enum CollisionType
    {
        Meteor,
        BoxColl,
        Wall
    }

    public CollisionType collisionType;

    public TyrannoCharacterController character;

    public float explosionVolume = 1f;

    /// <summary>
    /// When isLanded is true and isSpawning is false, one spawn attempt is made. isSpawning then
    /// latches until the meteor is reset.
    /// </summary>
    public bool isLanded;

    public bool isSpawning;

    public bool isDestroyable;

    public ParticleSystem meteorParticle;

    public GameObject cinder;

    private Collider _collider;

    private BoxCollider boxCollider;

    private bool isKilledPlayer;

    private TyrannoGameManager gameManager;

    private const string METEORTAG = "meteor";

    private const string BOXCOLL = "boxcoll";

    private const string WALL = "wall";

    private Vector2 this2DPosition;

    private Vector2 head2DPosition;

    private Vector2 body2DPosition;

    /// <summary>
    /// Computed once in Start as the collider radius times the x scale, so later scale changes are
    /// not picked up.
    /// </summary>
    private float headSize;

    private float bodySize;

    private float distanceFromHead;

    private float distanceFromBody;

    private float timeSinceSpawn;

    private Color dyingColor;

    private float animSpeed;

    private Color cinderCoolingColor;

    private Animation thisAnimation;

    private MeshRenderer thisMeshRenderer;

    private SpriteRenderer thisSpriteRenderer;

    private AnimateOwnSprite thisAos;

    private SpriteRenderer cinderSpriteRenderer;

    private AudioSource particleAudioSource;

    /// <summary>
    /// Pooled objects are re-enabled for reuse, so the flag is cleared on each activation.
    /// </summary>
    private void OnEnable()
    {
        isDestroyable = false;
    }

    private void Start()
    {
        character = FindObjectOfType<TyrannoCharacterController>();
        gameManager = TyrannoGameManager.current;
        this2DPosition = new Vector2(0f, 0f);
        head2DPosition = new Vector2(0f, 0f);
        body2DPosition = new Vector2(0f, 0f);
        if (collisionType == CollisionType.Meteor)
        {
            _collider = gameObject.GetComponent<MeshCollider>();
            // Random.Range with floats includes both ends, so a minimum of -0.2 and a maximum of
            // 0.3 give speeds from 0.8 to 1.3.
            animSpeed = 1 + Random.Range(gameManager.animSpeedModifierMin, gameManager.animSpeedModifierMax);
            foreach (AnimationState s in GetComponent<Animation>())
            {
                s.speed = animSpeed;
            }
            thisAnimation = GetComponent<Animation>();
            thisMeshRenderer = GetComponent<MeshRenderer>();
            particleAudioSource = meteorParticle.GetComponent<AudioSource>();
        }
        else if (collisionType == CollisionType.BoxColl)
        {
            boxCollider = gameObject.GetComponent<BoxCollider>();
            thisSpriteRenderer = GetComponent<SpriteRenderer>();
            thisAos = GetComponent<AnimateOwnSprite>();
            cinderSpriteRenderer = cinder.GetComponent<SpriteRenderer>();
        }
        else if (collisionType == CollisionType.Wall)
        {
            boxCollider = gameObject.GetComponent<BoxCollider>();
        }
        headSize = character.head.localScale.x * character.head.gameObject.GetComponent<SphereCollider>().radius;
        bodySize = character.body.localScale.x * character.body.gameObject.GetComponent<SphereCollider>().radius;
    }

    private void Update()
    {
        this2DPosition.x = transform.position.z;
        this2DPosition.y = transform.position.y;
        head2DPosition.x = character.head.position.z;
        head2DPosition.y = character.head.position.y;
        body2DPosition.x = character.body.position.z;
        body2DPosition.y = character.body.position.y;
        // Both distances are recomputed each frame before the type branch, and every type uses
        // them.
        distanceFromBody = Vector2.Distance(this2DPosition, body2DPosition);
        distanceFromHead = Vector2.Distance(this2DPosition, head2DPosition);
        if (collisionType == CollisionType.Meteor)
        {
            // Kills only while this collider is enabled and the character is alive, so after one
            // kill no other meteor fires again.
            if (_collider.enabled && !character.isDead && (distanceFromHead <= headSize || distanceFromBody <= bodySize))
            {
                thisAnimation.enabled = false;
                thisMeshRenderer.enabled = false;
                meteorParticle.gameObject.SetActive(true);
                particleAudioSource.volume = explosionVolume;
                character.isDead = true;
                isKilledPlayer = true;
                gameManager.PauseGameWhenPlayerDead();
            }
            if (isLanded && !isSpawning)
            {
                // Half the time, and only while the meteor is within one screen width beyond
                // either edge: with a width of 1080, its screen x must lie between -1080 and 2160.
                if (Random.Range(0f, 1f) > 0.5f && gameManager.camera.WorldToScreenPoint(transform.position).x > 0 - Screen.width && gameManager.camera.WorldToScreenPoint(transform.position).x < 2 * Screen.width)
                {
                    Spawn(transform.position);
                }
                // Set whether or not a meteorite was spawned, so each landing gets a single
                // chance.
                isSpawning = true;
            }
        }
        else if (collisionType == CollisionType.BoxColl)
        {
            if (boxCollider.enabled)
            {
                // Blocks moving right when the body is within reach, the foot is no higher than
                // the box's top (y plus y scale) and the body is at lower z. The head check below
                // compares the foot with the box's y alone.
                if (distanceFromBody <= bodySize + transform.localScale.z && character.foot.transform.position.y <= this2DPosition.y + transform.localScale.y && body2DPosition.x < this2DPosition.x)
                {
                    if (!character.blockingObjectsFromRight.Contains(gameObject))
                    {
                        character.blockingObjectsFromRight.Add(gameObject);
                    }
                }
                else if (distanceFromHead <= headSize + transform.localScale.z && character.foot.transform.position.y <= this2DPosition.y && head2DPosition.x < this2DPosition.x)
                {
                    if (!character.blockingObjectsFromRight.Contains(gameObject))
                    {
                        character.blockingObjectsFromRight.Add(gameObject);
                    }
                }
                else if (character.blockingObjectsFromRight.Contains(gameObject))
                {
                    character.blockingObjectsFromRight.Remove(gameObject);
                }
                if (distanceFromBody <= bodySize + transform.localScale.z && character.foot.transform.position.y <= this2DPosition.y + transform.localScale.y && body2DPosition.x > this2DPosition.x)
                {
                    if (!character.blockingObjectsFromLeft.Contains(gameObject))
                    {
                        character.blockingObjectsFromLeft.Add(gameObject);
                    }
                }
                else if (distanceFromHead <= headSize + transform.localScale.z && character.foot.transform.position.y <= this2DPosition.y && head2DPosition.x > this2DPosition.x)
                {
                    if (!character.blockingObjectsFromLeft.Contains(gameObject))
                    {
                        character.blockingObjectsFromLeft.Add(gameObject);
                    }
                }
                else if (character.blockingObjectsFromLeft.Contains(gameObject))
                {
                    character.blockingObjectsFromLeft.Remove(gameObject);
                }
                // Counts as ground when the foot is within y scale plus 1 vertically and within z
                // scale plus 1 on either side. A box at z 5 with z scale 1 covers foot z from 3 to
                // 7.
                if (Mathf.Abs(transform.position.y - character.foot.transform.position.y) <= transform.localScale.y + 1f && character.foot.transform.position.z >= transform.position.z - (transform.localScale.z + 1f) && character.foot.transform.position.z <= transform.position.z + (transform.localScale.z + 1f))
                {
                    if (!character.blockingObjectsFromBelow.Contains(gameObject))
                    {
                        character.blockingObjectsFromBelow.Add(gameObject);
                    }
                }
                else if (character.blockingObjectsFromBelow.Contains(gameObject))
                {
                    character.blockingObjectsFromBelow.Remove(gameObject);
                }
            }
            // Timers and fades advance only while playing, so a pause freezes them.
            if (gameManager.isPlaying)
            {
                dyingColor = thisSpriteRenderer.color;
                timeSinceSpawn += Time.deltaTime;
                // Alpha falls by frame time, so after meteoriteCoolsAfter the cinder fades from 1
                // to 0 in about one second.
                if (cinder != null && timeSinceSpawn >= gameManager.meteoriteCoolsAfter && cinderSpriteRenderer.color.a > 0f)
                {
                    cinderCoolingColor = cinderSpriteRenderer.color;
                    cinderCoolingColor.a -= Time.deltaTime;
                    cinderSpriteRenderer.color = cinderCoolingColor;
                }
                if (cinder != null && cinderSpriteRenderer.color.a <= 0f)
                {
                    cinder.SetActive(false);
                }
                // After meteoriteDiesAfter the sprite animation plays. Once it is done, the box
                // stops blocking and fades, and it is marked destroyable when alpha reaches 0.
                if (timeSinceSpawn >= gameManager.meteoriteDiesAfter)
                {
                    thisAos.enabled = true;
                    if (thisAos.isDone)
                    {
                        boxCollider.enabled = false;
                        ClearFromBlockingLists();
                        dyingColor.a -= Time.deltaTime;
                        thisSpriteRenderer.color = dyingColor;
                    }
                    if (dyingColor.a <= 0f)
                    {
                        isDestroyable = true;
                    }
                }
            }
        }
        else if (collisionType == CollisionType.Wall)
        {
            // Walls add the collider's x size to the reach and have no foot check, so they block
            // at any height within range and never act as ground.
            if (distanceFromBody <= bodySize + transform.localScale.z + boxCollider.size.x && body2DPosition.x < this2DPosition.x)
            {
                if (!character.blockingObjectsFromRight.Contains(gameObject))
                {
                    character.blockingObjectsFromRight.Add(gameObject);
                }
            }
            else if (distanceFromHead <= headSize + transform.localScale.z + boxCollider.size.x && head2DPosition.x < this2DPosition.x)
            {
                if (!character.blockingObjectsFromRight.Contains(gameObject))
                {
                    character.blockingObjectsFromRight.Add(gameObject);
                }
            }
            else if (character.blockingObjectsFromRight.Contains(gameObject))
            {
                character.blockingObjectsFromRight.Remove(gameObject);
            }
            if (distanceFromBody <= bodySize + transform.localScale.z + boxCollider.size.x && body2DPosition.x > this2DPosition.x)
            {
                if (!character.blockingObjectsFromLeft.Contains(gameObject))
                {
                    character.blockingObjectsFromLeft.Add(gameObject);
                }
            }
            else if (distanceFromHead <= headSize + transform.localScale.z + boxCollider.size.x && head2DPosition.x > this2DPosition.x)
            {
                if (!character.blockingObjectsFromLeft.Contains(gameObject))
                {
                    character.blockingObjectsFromLeft.Add(gameObject);
                }
            }
            else if (character.blockingObjectsFromLeft.Contains(gameObject))
            {
                character.blockingObjectsFromLeft.Remove(gameObject);
            }
        }
        // Only meteors set isKilledPlayer, so meteorParticle is read here only for them. The
        // meteor becomes destroyable when its explosion stops playing.
        if (isKilledPlayer && !meteorParticle.isPlaying)
        {
            isDestroyable = true;
        }
        if (isDestroyable)
        {
            // Deactivates the parent and restores mesh, animation, particle and volume, so the
            // pooled meteor starts fresh next time.
            if (collisionType == CollisionType.Meteor)
            {
                thisAnimation.Stop();
                transform.parent.gameObject.SetActive(false);
                thisAnimation.enabled = true;
                thisMeshRenderer.enabled = true;
                meteorParticle.gameObject.SetActive(false);
                particleAudioSource.volume = 0.15f;
                isKilledPlayer = false;
                isSpawning = false;
            }
            else if (collisionType == CollisionType.BoxColl)
            {
                // Restores timer, collider, sprite animation and cinder alpha before clearing this
                // box from the lists.
                gameObject.SetActive(false);
                timeSinceSpawn = 0f;
                boxCollider.enabled = true;
                thisAos.Reset();
                thisAos.enabled = false;
                if (cinder != null)
                {
                    cinderCoolingColor.a = 1f;
                    cinderSpriteRenderer.color = cinderCoolingColor;
                    cinder.SetActive(true);
                }
                ClearFromBlockingLists();
            }
            isDestroyable = false;
        }
        // thisAnimation is cached only for meteors. Their animation speed follows play state each
        // frame, and 0 freezes them during a pause.
        if (gameManager.isPlaying)
        {
            if (thisAnimation != null)
            {
                foreach (AnimationState s in GetComponent<Animation>())
                {
                    s.speed = animSpeed;
                }
            }
        }
        else if (thisAnimation != null)
        {
            foreach (AnimationState s in GetComponent<Animation>())
            {
                s.speed = 0f;
            }
        }
    }

    /// <summary>
    /// Adds elsewhere are guarded by Contains, so each list holds this object at most once, and a
    /// single Remove clears it.
    /// </summary>
    public void ClearFromBlockingLists()
    {
        if (character.blockingObjectsFromAbove.Contains(gameObject))
        {
            character.blockingObjectsFromAbove.Remove(gameObject);
        }
        if (character.blockingObjectsFromRight.Contains(gameObject))
        {
            character.blockingObjectsFromRight.Remove(gameObject);
        }
        if (character.blockingObjectsFromBelow.Contains(gameObject))
        {
            character.blockingObjectsFromBelow.Remove(gameObject);
        }
        if (character.blockingObjectsFromLeft.Contains(gameObject))
        {
            character.blockingObjectsFromLeft.Remove(gameObject);
        }
    }

    /// <summary>
    /// Returns without spawning when the pool has nothing free. Otherwise the meteorite gets the
    /// same x and z, a y of 1 and a -90 degree turn about y.
    /// </summary>
    public void Spawn(Vector3 spawnPosition)
    {
        GameObject thisMeteorite = ObjectPooler.current.GetPooledFallenMeteorite();
        if (thisMeteorite == null)
        {
            return;
        }
        Vector3 position = spawnPosition;
        position.y = 1f;
        Quaternion rotation = Quaternion.Euler(0f, -90f, 0f);
        thisMeteorite.transform.position = position;
        thisMeteorite.transform.rotation = rotation;
        thisMeteorite.SetActive(true);
    }
}
