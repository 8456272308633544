/*
 * Gives a wrecked cannon a depth sorting order from its height at start; DestroyAnimation removes
 * its Animator and then this component.
 */
using UnityEngine;

public class DestroyedCanon : MonoBehaviour
{
    void Start()
    {
        GetComponent<SpriteRenderer>().sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);
    }
    public void DestroyAnimation()
    {
        Destroy(GetComponent<Animator>());
        Destroy(this);
    }
}
