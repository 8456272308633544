/*
 * Shows a tiled sprite stretched between two points. It fades in from invisible white to a given
 * color, fades back out, then deactivates and sets Completed. The sprite sits at `to`, is widened
 * to the distance between the points and is turned toward `from`. One counter, t, and one
 * duration, timeToShow, serve both phases; fadingOut decides what reaching t = 1 means.
 */
using UnityEngine;

public class CanonShootTrail : IUpdateCompletable, IUpdate
{
    private readonly Transform transform;
    private readonly GameObject gameObject;
    private readonly SpriteRenderer spriteRenderer;

    private float outTime;
    private bool fadingOut;
    private float timeToShow;
    private float t;

    private Color startColor;
    private Color targetColor;
    public bool Completed {
        get; private set;
    }

    public bool Executing {
        get; set;
    }

    public CanonShootTrail(GameObject gameObject)
    {
        this.gameObject = gameObject;
        transform = gameObject.GetComponent<Transform>();
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        // Tiled mode makes the size change in Show lengthen the tiling instead of scaling the
        // texture.
        spriteRenderer.drawMode = SpriteDrawMode.Tiled;
    }

    public void Show(Vector2 from, Vector2 to, Color midColor, float inTime, float outTime)
    {
        transform.position = to;

        Vector2 fromToDir = (from - to).normalized;
        float angle = (Mathfs.DirToAng(fromToDir)) * Mathf.Rad2Deg;
        float distance = Vector2.Distance(from, to);
        spriteRenderer.size = new Vector2(distance, spriteRenderer.size.y);


        transform.localRotation = Quaternion.Euler(0, 0, angle);
        spriteRenderer.color = CachedColors.invisibleWhite;

        startColor = CachedColors.invisibleWhite;
        targetColor = midColor;

        var firstObjectOrder = CachedMath.GetSortingOrderByPosition(from.y);
        var secondObjectOrder = CachedMath.GetSortingOrderByPosition(to.y);
        // The lower of the two endpoints' sorting orders is used for the whole sprite.
        spriteRenderer.sortingOrder = Mathf.Min(firstObjectOrder, secondObjectOrder);

        timeToShow = inTime;
        this.outTime = outTime;
        fadingOut = false;
        t = 0;
        Completed = false;
        Executing = true;
        gameObject.SetActive(true);
    }

    public void Update(float deltaTime)
    {
        // With inTime 0.2 and 0.05 s frames, t reaches 1 after four frames, and the fade-out phase
        // starts.
        t += deltaTime / timeToShow;
        spriteRenderer.color = Color.Lerp(startColor, targetColor, t);

        if (t >= 1)
        {
            if (!fadingOut)
            {
                // Moves the reached color in as the new start and restarts t, so the next phase
                // runs over outTime back to invisible.
                fadingOut = true;
                startColor = targetColor;
                targetColor = CachedColors.invisibleWhite;
                timeToShow = outTime;
                t = 0;
            }
            else
            {
                gameObject.SetActive(false);
                Completed = true;
            }
        }

    }
}
