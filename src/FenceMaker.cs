/*
 * Builds a fence outline from straight and diagonal segment objects when the scene starts, and
 * gives segments their destroyed sprites on request. SetFenceTypeAndSize sets the style and the
 * counts that Start reads, so it only shapes the layout if it is called before Start. Start calls
 * SetFenceType to fetch one matching set of four sprites from EnviormentManager, then lays the
 * segments as children along a slanted closed loop. Each FenceDestroy segment later calls
 * GetDestroyedSprite on its parent maker, so that method has sprites to return only after Start
 * has run.
 */
using UnityEngine;

public class FenceMaker : MonoBehaviour
{
    /// <summary>
    /// These are per-segment offsets in world units. Both fields are static, so a change made by
    /// SetFencesSize applies to every FenceMaker at once.
    /// </summary>
    [SerializeField] private static Vector2 FenceSize45 = new Vector2(0.748878f, 0.952f);
    [SerializeField] private static Vector2 FenceSize0 = new Vector2(1.6f, 0.8181818f);
    /// <summary>
    /// x is the number of straight segments in each horizontal run, and y is the number of diagonal
    /// segments on the right side.
    /// </summary>
    [SerializeField] private Vector2Int CountOfFences;
    [SerializeField] private GameObject Fence45DegPrefab, Fence0DegPrefab;
    public FenceMaker.FenceType fenceType;
    private Sprite Fence0DegSprite, Fence45DegSprite;
    private Sprite Fence0DegDestroed, Fence45DegDestroyed;

    /// <summary>
    /// Sets Fence Type and X and Y dimensions for the level editor.
    /// </summary>
    /// <param name="index">The index of fence.</param>
    /// <param name="xSize">X size of fence group</param>
    /// <param name="ySize">Y size of fence group</param>
    public void SetFenceTypeAndSize(int index, int xSize, int ySize)
    {
        // SetFenceType handles every index other than 0, 1 or 2 in its default branch, which picks
        // a random style.
        fenceType = (FenceMaker.FenceType) index;
        CountOfFences.x = xSize;
        CountOfFences.y = ySize;
    }

    private void Start()
    {
        // Loop 2 makes only x - 1 copies, starting one straight width to the right. The object in
        // Fence0DegPrefab is styled in step 1 and fills the slot at local x = 0.
        Vector3 localPosition = new Vector3(FenceSize0.x, 0);

        SetFenceType();

        //1.
        GameObject actual = Fence0DegPrefab;
        actual.GetComponent<SpriteRenderer>().sprite = Fence0DegSprite;
        actual.GetComponent<SpriteRenderer>().sortingOrder = CachedMath.GetSortingOrderByPosition(actual.transform.position.y);

        Fence45DegPrefab.GetComponent<SpriteRenderer>().sprite = Fence45DegSprite;
        Fence45DegPrefab.GetComponent<SpriteRenderer>().sortingOrder = CachedMath.GetSortingOrderByPosition(actual.transform.position.y);

        //2.
        for (int i = 1; i < CountOfFences.x; i++)
        {
            actual = Instantiate(Fence0DegPrefab, transform);
            actual.transform.localPosition = localPosition;
            localPosition.x += FenceSize0.x;
            actual.GetComponent<SpriteRenderer>().sprite = Fence0DegSprite;
            actual.GetComponent<SpriteRenderer>().sortingOrder = CachedMath.GetSortingOrderByPosition(actual.transform.position.y);
        }

        //3.
        for (int i = 0; i < CountOfFences.y; i++)
        {
            // Worked example with CountOfFences = (3, 2). Step 2 places straights at x 1.6 and 3.2
            // and leaves x at 4.8. Step 3 then places diagonals at (4.8, 0) and (5.549, -0.952),
            // each one a step down and to the right.
            actual = Instantiate(Fence45DegPrefab, transform);
            actual.transform.localPosition = localPosition;
            localPosition.x += FenceSize45.x;
            localPosition.y -= FenceSize45.y;
            actual.GetComponent<SpriteRenderer>().sprite = Fence45DegSprite;
            actual.GetComponent<SpriteRenderer>().sortingOrder = CachedMath.GetSortingOrderByPosition(actual.transform.position.y);
            actual.GetComponent<FenceDestroy>().Is45Deg = true;
        }

        //4.
        localPosition = new Vector3(FenceSize45.x, -FenceSize45.y);
        for (int i = 1; i < CountOfFences.y; i++)
        {
            actual = Instantiate(Fence45DegPrefab, transform);
            actual.transform.localPosition = localPosition;
            localPosition.x += FenceSize45.x;
            localPosition.y -= FenceSize45.y;
            actual.GetComponent<SpriteRenderer>().sprite = Fence45DegSprite;
            actual.GetComponent<SpriteRenderer>().sortingOrder = CachedMath.GetSortingOrderByPosition(actual.transform.position.y);
            actual.GetComponent<FenceDestroy>().Is45Deg = true;
        }

        //5.
        for (int i = 0; i < CountOfFences.x; i++)
        {
            // The bottom run continues from where the left side stopped. With x = 3 its straights
            // sit at x 1.498, 3.098 and 4.698 on y = -1.904, which closes the outline.
            actual = Instantiate(Fence0DegPrefab, transform);
            actual.transform.localPosition = localPosition;
            localPosition.x += FenceSize0.x;
            actual.GetComponent<SpriteRenderer>().sprite = Fence0DegSprite;
            actual.GetComponent<SpriteRenderer>().sortingOrder = CachedMath.GetSortingOrderByPosition(actual.transform.position.y);
        }
    }

    /// <summary>
    /// Based on this.fenceType, sets appropriate sprites for fence 0Deg, 0Deg destroyed, 45Deg and 45Deg destroyed from EnviormentManager.
    /// Also works with fenceType random.
    /// </summary>
    private void SetFenceType()
    {
        // One index is chosen for all four sprites, so intact and destroyed sprites of both angles
        // always come from the same style.
        int index = 0;
        switch (fenceType)
        {
            case FenceMaker.FenceType.Simple:
                index = 0;
                break;
            case FenceMaker.FenceType.Big:
                index = 1;
                break;
            case FenceMaker.FenceType.Horizontal:
                index = 2;
                break;
            default:
                // Random.Range with int arguments excludes the maximum, so this branch yields 0, 1
                // or 2.
                index = Random.Range(0, 3);
                break;
        }

        Fence0DegSprite = EnviormentManager.instance.Get0DegFence(index);
        Fence0DegDestroed = EnviormentManager.instance.GetDestroyed0DegFence(index);
        Fence45DegSprite = EnviormentManager.instance.Get45DegFence(index);
        Fence45DegDestroyed = EnviormentManager.instance.GetDestroyed45DegFence(index);
    }

    /// <summary>
    /// Returns Sprite based on bool deg45.
    /// </summary>
    public Sprite GetDestroyedSprite(bool deg45)
    {
        // Both destroyed-sprite fields stay null until Start has run SetFenceType.
        if (deg45) { return Fence45DegDestroyed; }
        return Fence0DegDestroed;
    }

    /// <summary>
    /// Unused.
    /// Sets Fiels to their size in units, fence needs.
    /// </summary>
    private void SetFencesSize()
    {
        // Reads the rendered bounds of each prefab into the static offsets that Start uses for
        // spacing.
        SpriteRenderer spriteRenderer = Fence45DegPrefab.GetComponent<SpriteRenderer>();
        FenceSize45.x = spriteRenderer.bounds.size.x;
        FenceSize45.y = spriteRenderer.bounds.size.y;

        spriteRenderer = Fence0DegPrefab.GetComponent<SpriteRenderer>();
        FenceSize0.x = spriteRenderer.bounds.size.x;
        FenceSize0.y = spriteRenderer.bounds.size.y;
    }

    public enum FenceType
    {
        Simple,
        Big,
        Horizontal,
        Random
    }
}
