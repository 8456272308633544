/*
 * Removes its whole GameObject on the first Eliminate, whatever the sender or team. The flag skips
 * repeat calls made before Unity's deferred Destroy takes effect.
 */
using UnityEngine;

[SelectionBase]
public class DestroyableGroupOfSprites : Destroyable
{
    private bool _destroyed;

    [SerializeField]
    private bool setSortingOrder = true;

    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        if (!_destroyed)
        {
            Destroy(gameObject);
            _destroyed = true;
        }
    }

    private void Start()
    {
        if (setSortingOrder)
        {
            ForegroundTrees.SetChildsSortingOrder(GetComponent<Transform>(), setSortingOrder, 0.8f, 1f, true);
        }
    }
}
