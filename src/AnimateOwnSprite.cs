/*
 * Plays a one-shot flipbook on the object's SpriteRenderer. Start splits duration evenly across
 * the sprites. FixedUpdate steps through them, holds the last one and raises isDone. Reset returns
 * to the first sprite and the colour captured in Start, so Start must have run before Reset.
 */
using UnityEngine;

public class AnimateOwnSprite : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public Sprite[] sprites;
    public float duration;
    public bool isDone;

    private SpriteRenderer spriteRenderer;
    private float timeBetweenSprites;
    private int currentSprite;
    private float timeSpent;
    private Color originalColor;

    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        originalColor = spriteRenderer.color;

        // Example: duration 1 with 4 sprites gives 0.25 s per sprite, so the last sprite appears
        // after three intervals, at 0.75 s.
        timeBetweenSprites = duration / sprites.Length;
    }

    // FixedUpdate is called at the fixed physics timestep
    void FixedUpdate()
    {
        // The timer only advances while a later sprite exists, so once the last index is reached
        // the frame stays put.
        if(currentSprite < sprites.Length - 1)
        {
            timeSpent += Time.deltaTime;

            if (timeSpent >= timeBetweenSprites)
            {
                // Setting the timer to zero instead of subtracting the interval drops any
                // overshoot, so each step lasts at least one interval.
                timeSpent = 0;
                currentSprite += 1;
            }
        }

        if(currentSprite == sprites.Length - 1)
        {
            isDone = true;
        }

        spriteRenderer.sprite = sprites[currentSprite];
    }

    public void Reset()
    {
        currentSprite = 0;
        spriteRenderer.sprite = sprites[0];
        spriteRenderer.color = originalColor;
        timeSpent = 0;
        isDone = false;
    }
}
