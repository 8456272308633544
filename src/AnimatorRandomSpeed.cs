/*
 * At Start, gives any Animator and any SpriteAnimator on this object a random speed between min
 * and max. If setSortingOrder is set, it also takes the sorting order from the vertical position.
 * It then removes only this component, so all of this happens once.
 */
using UnityEngine;

internal class AnimatorRandomSpeed : MonoBehaviour
{
    [SerializeField, Range(0.1f, 2)] private float min = 0.7f;
    [SerializeField, Range(0.1f, 2)] private float max = 1.3f;

    [SerializeField] private bool setSortingOrder = false;

    private void Start()
    {
        Animator anim = GetComponent<Animator>();
        if (anim != null)
            anim.speed = UnityEngine.Random.Range(min, max);

        var spriteAnim = GetComponent<SpriteAnimator>();
        if (spriteAnim != null)
            spriteAnim.Speed = UnityEngine.Random.Range(min, max);

        if (setSortingOrder)
            GetComponent<SpriteRenderer>().sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);

        Destroy(this);
    }
}
