/*
 * Tracks the enemies inside a bayonet zone around one squad soldier, putting the soldier into
 * bayonet-fight state and stopping it only when the first enemy of a pass appears. Each pass
 * starts with ClearCloserEnemies, fills the list through AddEnemyToCloserEnemies, and keeps the
 * previous pass's enemies in a second list. While the squad rushes, only enemies not seen in the
 * previous pass may be killed outright by a percentage roll. Start must run first, because it
 * wires the soldier and squad references that every other method uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class BayonetFightSquad : CloserEnemies
{
    [Space]
    [SerializeField]
    private Vector2 bayonetZoneSize = new(4, 2);
    [SerializeField]
    private int chanceToKillOnCharge = 10;

    private SquadScript squad;
    private SquadSoldier squadSoldier;

    /// <summary>
    /// Holds the enemies from the previous pass; it swaps roles with closerEnemies, so neither list
    /// is reallocated.
    /// </summary>
    private List<Killable> oldEnemies = new(16);

    private bool initialized;

    // RNG
    private static readonly System.Random randomChanceGenerator = new();

    public override Vector2 SearchSize => bayonetZoneSize;
    public int ChanceToKillOnCharge { get { return chanceToKillOnCharge; } set { chanceToKillOnCharge = value; } }

    private void Start()
    {
        // On this first call initialized is still false, so nothing is cleared; later calls clear
        // both lists and end the fight.
        Initialize();
        soldier = GetComponent<GeneralSettings>();
        squadSoldier = soldier as SquadSoldier;
        squad = squadSoldier.HeadSquadScript;

        soldier.BayonetScript = this;
        soldier.hasBayonetScript = true;

        if (closerEnemies == null)
            closerEnemies = new List<Killable>(16);
        else if (closerEnemies.Capacity < 16)
            closerEnemies.Capacity = 16;

        if (oldEnemies == null)
            oldEnemies = new List<Killable>(16);
        else if (oldEnemies.Capacity < 16)
            oldEnemies.Capacity = 16;

        initialized = true;
    }

    public override void ClearCloserEnemies()
    {
        // Swapping moves the last pass into oldEnemies and reuses that pass's old list, now
        // cleared, for the new pass.
        var temp = oldEnemies;
        oldEnemies = closerEnemies;
        closerEnemies = temp;
        closerEnemies.Clear();
    }

    public override void AddEnemyToCloserEnemies(Killable enemy)
    {
        closerEnemies.Add(enemy);
        soldier.SetBayonetFight(true);

        // A count of 1 means this is the first enemy of the pass, so the soldier is stopped once
        // and not again for each enemy.
        if (closerEnemies.Count == 1)
            soldier.StopSoldier();

        if (ChanceToKillOnCharge > 0 && squad.isRushing && squadSoldier.IsMoving && squadSoldier.IsAlive)
        {
            // Remove both tests and consumes the entry, so an enemy already met in the previous
            // pass gets no roll. Next(0, 100) yields 0 to 99, so a chance of 10 kills on 10 of 100
            // values.
            var removed = oldEnemies.Remove(enemy);

            var randomNumber = randomChanceGenerator.Next(0, 100);
            if (!removed && randomNumber < ChanceToKillOnCharge)
                enemy.GetComponent<Killable>().BayonetHited(LevelSettings.instance.IsMainPlayer);
        }
    }

    public override void TryFindCloserEnemies()
    {
        // The earlier count lets the soldier be stopped only when it goes from no enemies to some.
        var countBefore = closerEnemies.Count;

        closerEnemies.Clear();

        squad.FindCloserEnemiesToSodlier(closerEnemies, squadSoldier.Position, bayonetZoneSize);

        if (closerEnemies.Count > 0)
        {
            soldier.SetBayonetFight(true);
            if (countBefore == 0)
                soldier.StopSoldier();
        }
        else
            soldier.SetBayonetFight(false);
    }

    public override void Initialize()
    {
        if (initialized)
            OnDead();
    }

    public override void OnDead()
    {
        closerEnemies.Clear();
        oldEnemies.Clear();
        soldier.SetBayonetFight(false);
    }
}
