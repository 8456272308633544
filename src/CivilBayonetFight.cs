/*
 * Tracks Killables whose child colliders touch this trigger and tells the Civilian whether it is
 * in a bayonet fight. Each entering enemy may be struck at random and makes the civilian head for
 * a target, while TryRemoveUnusedEnemies prunes far or inactive entries.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class CivilBayonetFight : MonoBehaviour
{
    [SerializeField]
    [Range(2f, 20f)]
    private int maxRandomToKillValue = 5; 
    private Civilian CivilsScript;
    public List<Killable> EnemysVeryNear;
    public void Initialize(Civilian civil)
    {
        CivilsScript = civil;
    }
    public void TryRemoveUnusedEnemies()
    {
        Vector2 thisPosition = transform.position;
        for (int i = EnemysVeryNear.Count - 1; i >= 0; i--)
        {
            Killable enemy = EnemysVeryNear[i];

            // The reverse loop keeps RemoveAt from skipping entries; enemies beyond 9 units, or
            // inactive in the hierarchy, are dropped.
            if (enemy.Position.Distance2D(thisPosition) > 9 || !enemy.gameObject.activeInHierarchy)
            {
                EnemysVeryNear.RemoveAt(i);
            }
        }
        if (EnemysVeryNear.Count == 0) CivilsScript.SetBayonetFight(false);
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        Killable killable = collision.transform.parent.GetComponent<Killable>();
        if (killable == null || killable.IgnoreBayonet) return;

        // Each entering collider adds one entry, so a Killable with two such colliders stays
        // listed until both have exited.
        EnemysVeryNear.Add(killable);
        // The integer upper bound is exclusive: with 5 the values run 0 to 4, a one in five
        // chance, and the hit lands only while the civilian is alive and moving.
        if (Random.Range(0, maxRandomToKillValue) == 1)
        {
            if (CivilsScript.IsAlive && CivilsScript.IsMoving)
            {
                killable.BayonetHited(LevelSettings.instance.IsMainPlayer);
            }
        }
        CivilsScript.SetBayonetFight(true);
        CivilsScript.GoToTargetToKill();
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        Killable killable = collision.transform.parent.GetComponent<Killable>();
        if (killable == null || killable.IgnoreBayonet) return;

        EnemysVeryNear.Remove(killable);
        if (EnemysVeryNear.Count == 0) CivilsScript.SetBayonetFight(false);
        else CivilsScript.SetBayonetFight(true);
    }
    public void SetBayonetFight()
    {
        if (CivilsScript)
        {
            if (EnemysVeryNear.Count == 0) CivilsScript.SetBayonetFight(false);
            else CivilsScript.SetBayonetFight(true);
        }
    }
}
