/*
 * Gives a hanging soldier sprite a random look, shade and draw order, then waits for its parent
 * tree to report a state change before letting it drop. Start does all setup and disables the
 * component. The tree listener turns Update back on, and Update moves the soldier with growing
 * speed until it reaches its target, then shows the fallen sprite.
 */
using UnityEngine;

public class HangedSoldier : MonoBehaviour
{
    private TreeDestroy treeDestroy;
    private Vector3 targetPosition;
    private SpriteRenderer spriteRenderer;
    private float speed;

    private void Start()
    {
        treeDestroy = GetComponentInParent<TreeDestroy>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        spriteRenderer.sprite = GameManager.instance.GetRandomHangedSoldier();
		if(treeDestroy != null)
        {
            treeDestroy.OnTreeStateChanged.AddListener(OnTreeStateChanged);
            // Target keeps the current x and lands up to one unit above or below the tree's y;
            // sorting order comes from that landing y, not the current height.
            targetPosition = new Vector3(transform.position.x, treeDestroy.transform.position.y + Random.Range(-1f, 1f));
            spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(targetPosition.y);

        } else
        {
            spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(Random.Range(-7f , 3f));
        }

        float colorValue = Random.Range(0.6f, 1f);
        spriteRenderer.color = new Color(colorValue, colorValue, colorValue, 1);

        // Update stays off until the tree changes state, so a soldier with no parent tree never
        // moves.
        enabled = false;
    }

    private void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);
        // Speed starts at zero and grows by 12 per second, e.g. after half a second the step rate
        // is 6 units per second.
        speed += 12 * Time.deltaTime;

        if(transform.position == targetPosition)
        {
            enabled = false;
            spriteRenderer.sprite = GameManager.instance.GetHangedSoldierFalled();
        }
    }

    /// <summary>
    /// Unsubscribes first, so a later tree state change cannot restart the fall.
    /// </summary>
    private void OnTreeStateChanged(int newState)
    {
        treeDestroy.OnTreeStateChanged.RemoveListener(OnTreeStateChanged);
        enabled = true;
    }
}
