/*
 * Sets up a placed tree once in Start and then removes the component. It randomizes flip, a grey
 * tint from 0.6 to 1 and the animation speed, and sorts by y. It fetches the animator controller
 * for its type and, if it has a child, the shadow sprite from the environment manager.
 */
using UnityEngine;

public class Tree : MonoBehaviour
{
    public TreeType treeType;
    public enum TreeType
    {
        Oak,
        Pine,
        Birch,
        Walnut,
        TallPine,
    }

    public void SetTreeType(int index)
    {
        // The int is cast unchecked, so it must be 0 to 4 to name a defined type.
        treeType = (TreeType)index;
    }

    private void Start()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.flipX = Random.Range(0, 2) == 0;

        spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);

        float colorValue = Random.Range(0.6f, 1f);
        spriteRenderer.color = new Color(colorValue, colorValue, colorValue);

        SpriteAnimator spriteAnimator = GetComponent<SpriteAnimator>();
        int treeTypeIndex = (int)treeType;
        transform.name = treeType.ToString();

        spriteAnimator.Controller = EnviormentManager.instance.GetTreeController(treeTypeIndex);
        GetComponent<TreeDestroy>().TreeType = treeType;

        if (transform.childCount >= 1)
        {
            transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = EnviormentManager.instance.GetTreeShadowSprite(treeType,-1);
        }

        spriteAnimator.Speed = Random.Range(0.8f, 1.2f);
        Destroy(GetComponent<Tree>());
    }
}
