/*
 * Keeps the list of enemy units close to a cannon from 2D trigger events and sets the cannon's
 * bayonet state from it. Initialize must run first: it stores the owning CanonInSquad and its team
 * tag, and puts this object on the detection layer of the opposite team. Only colliders tagged
 * ActiveZone count. On enter or exit, the Killable on their parent is added or removed unless it
 * shares the cannon's tag or has IgnoreBayonet set.
 */
using System.Collections.Generic;
using UnityEngine;

public class CanonBayonetFight : MonoBehaviour
{
    private string canonParentTag;

    private CanonInSquad CanonScript;

    public List<Killable> EnemysVeryNear;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.CompareTag("ActiveZone")) return;

        var parent = collision.transform.parent.GetComponent<Killable>();

        if (!(parent.CompareTag(canonParentTag) || parent.IgnoreBayonet))
        {
            EnemysVeryNear.Add(parent);

            CanonScript.SetBayonetFight(true);

            // A count of 1 means this is the first enemy of the fight, so the squad is asked to
            // stop only once per engagement.
            if (EnemysVeryNear.Count == 1)
            {
                CanonScript.GoToTargetToKill();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!collision.CompareTag("ActiveZone")) return;

        var parent = collision.transform.parent.GetComponent<Killable>();

        if (!(parent.CompareTag(canonParentTag) || parent.IgnoreBayonet))
        {
            EnemysVeryNear.Remove(parent);

            if (EnemysVeryNear.Count == 0)
            {
                CanonScript.SetBayonetFight(false);
            }
            else
            {
                CanonScript.SetBayonetFight(true);
            }
        }
    }

    public void SetBayonetFight()
    {
        if (EnemysVeryNear.Count == 0)
        {
            CanonScript.SetBayonetFight(false);
        }
        else
        {
            CanonScript.SetBayonetFight(true);
        }
    }

    public void Initialize(CanonInSquad canonScript, string parentTag)
    {
        this.CanonScript = canonScript;
        this.canonParentTag = parentTag;
        if(parentTag == "Team1")
        {
            gameObject.layer = LayerMask.NameToLayer("FindTeam2AndSoldier");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("FindTeam1AndSoldier");
        }
    }
}
