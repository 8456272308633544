/*
 * Tracks enemies inside a soldier's trigger box and switches the owning soldier in and out of
 * bayonet fighting. Start and Initialize set the collision layer from the parent's team tag. Start
 * also registers the component on the parent's GeneralSettings, and Initialize turns the box back
 * on one frame later. Entries fill the inherited closerEnemies list and the first one halts the
 * soldier; exits, and OnDead, clear the fight flag once the list is empty. The static helpers test
 * bayonet reach by squared distance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BayonetFight : CloserEnemies
{
    /// <summary>
    /// Squared distance, so 35 is a reach of roughly 5.92 units; comparing squares needs no square
    /// root.
    /// </summary>
    public const float MAX_DISTANCE_TO_HIT_BAYONET_SQR = 35f;

    public override Vector2 SearchSize => searchZone.size;

    private BoxCollider2D searchZone;

    private void Start()
    {
        if (transform.parent.CompareTag("Team1"))
        {
            gameObject.layer = LayerMask.NameToLayer("FindTeam2AndSoldier");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("FindTeam1AndSoldier");
        }

        var soldierObj = transform.parent.gameObject;
        soldier = soldierObj.GetComponent<GeneralSettings>();
        soldier.BayonetScript = this;

        searchZone = GetComponent<BoxCollider2D>();

        // A list that already exists keeps its contents; only its capacity is raised to 16.
        if (closerEnemies == null)
        {
            closerEnemies = new List<Killable>(16);
        }
        else
        {
            if (closerEnemies.Capacity < 16)
                closerEnemies.Capacity = 16;
        }
    }

    public override void AddEnemyToCloserEnemies(Killable enemy)
    {
        closerEnemies.Add(enemy);
        soldier.SetBayonetFight(true);

        // Only the change from no enemies to one stops the soldier; later arrivals just keep the
        // fight flag set.
        if (closerEnemies.Count == 1)
        {
            soldier.StopSoldier();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The Killable is read from the collider's parent, so the trigger collider hangs under the
        // enemy object.
        closerEnemies.Add(collision.transform.parent.GetComponent<Killable>());
        soldier.SetBayonetFight(true);

        if (closerEnemies.Count == 1)
        {
            soldier.StopSoldier();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        closerEnemies.Remove(collision.transform.parent.GetComponent<Killable>());

        if(closerEnemies.Count == 0)
        {
            soldier.SetBayonetFight(false);
        }
        else
        {
            soldier.SetBayonetFight(true);
        }
    }

    public override void Initialize()
    {
        if (transform.parent.CompareTag("Team1"))
        {
            gameObject.layer = LayerMask.NameToLayer("FindTeam2AndSoldier");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("FindTeam1AndSoldier");
        }

        StartCoroutine(ActivateZone());
    }

    private IEnumerator ActivateZone()
    {
        yield return null;
        searchZone.enabled = true;
    }

    public override void OnDead()
    {
        closerEnemies.Clear();
        soldier.SetBayonetFight(false);
        searchZone.enabled = false;
    }

    public static bool CanHitReachTarget(Vector2 position, Killable target)
    {
        return VectorExtentions.SqrDistanceBetweenLessThen(position, target.Position, MAX_DISTANCE_TO_HIT_BAYONET_SQR);
    }

    public static bool CanHitReachOneOfTargets(Vector2 position, List<Killable> targets)
    {
        // The count is read once into i; an empty list returns false.
        for (int i = targets.Count, j = 0; j < i; j++)
        {
            if (VectorExtentions.SqrDistanceBetweenLessThen(position, targets[j].Position, MAX_DISTANCE_TO_HIT_BAYONET_SQR))
                return true;
        }

        return false;
    }
}
