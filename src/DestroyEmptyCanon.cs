/*
 * Turns any elimination, whatever the sender position or team, into a Destroy call on the parent
 * EmptyCanon.
 */
using UnityEngine;

public class DestroyEmptyCanon : Destroyable
{
    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        GetComponentInParent<EmptyCanon>().Destroy();
    }
}
