/*
 * Each tick, when IsOn is set, scans one team's infantry squads group by group and merges at most
 * one pair per group. A pair qualifies when neither squad is Active, their centers are within
 * MaxDistanceToAdd along x, their move targets are within MaxDistanceBetweenTargetToMove along x,
 * and the first squad accepts the second. The team is taken from the constructor and then follows
 * the controller's teamChanged event. The constructor also publishes the object through the static
 * Instance.
 */
using System;
using UnityEngine;

[Serializable]
public class AutoSquadsConnector : ITick {
    /// <summary>
    /// Assigned in the constructor, so the most recently constructed connector is the one exposed
    /// here.
    /// </summary>
    public static AutoSquadsConnector Instance { get; private set; }
    
    private bool team1;

    public bool IsOn { get; set; }

    public float MaxDistanceToAdd { get; set; }

    public float MaxDistanceBetweenTargetToMove { get; set; }

    private AllSquadsController allSquads;

    public AutoSquadsConnector(
        AllSquadsController allSquads,
        bool isOn, 
        bool team1, 
        float maxDistanceToAdd,
        float maxDistanceBetweenTargetToMove) {
        Instance = this;
        this.allSquads = allSquads;
        this.team1 = team1;
        IsOn = isOn;
        MaxDistanceToAdd = maxDistanceToAdd;
        MaxDistanceBetweenTargetToMove = maxDistanceBetweenTargetToMove;

        allSquads.teamChanged += OnTeamChanged;
    }

    private void OnTeamChanged(bool newTeamIs1) {
        team1 = newTeamIs1;
    }

    public void Tick() {
        if (IsOn)
            TryConnectSquads();
    }

    private void TryConnectSquads() {
        // Fetched again on every tick, so a team switch through OnTeamChanged takes effect on the
        // next Tick.
        var squads = allSquads.GetTeamInfantrySquads(team1);

        foreach (var squadsOfType in squads)
            TryConnectSquadsOfType(squadsOfType);
    }

    private void TryConnectSquadsOfType(SoldiersSquadInfo squads) {
        int count = squads.Count;
        if (count == 0)
            return;

        // Pairs are taken with j > i, so each unordered pair is tested once and the merge always
        // goes into the squad with the lower index.
        for (int i = 0; i < count; i++) {
            // начинаем проверять только с squad, у которых еще не установлена цель, чтобы не было закольцованности
            var s1 = squads[i];
            if (s1.IsActive == SquadActiveState.Active)
                continue;
            
            for (int j = i + 1; j < count; j++) {
                var s2 = squads[j];
                if (s2.IsActive == SquadActiveState.Active)
                    continue;
                
                // Only x distances are compared, and the comparisons are strict: centers at 10 and
                // 13 with MaxDistanceToAdd 5 pass because 3 < 5, but a gap of exactly 5 fails.
                if (DistanceBetweenSquads(s1, s2) < MaxDistanceToAdd &&
                    DistanceBetweenTargetToMove(s1, s2) < MaxDistanceBetweenTargetToMove &&
                    s1.CanAddSquad(s2)) {
                    s1.AddSquad(s2, false, true, true);
                    // The method stops after the first merge, so each group gets at most one merge
                    // per tick and other pairs wait for later ticks.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Absolute difference of the squads' center x values; y is ignored.
    /// </summary>
    public static float DistanceBetweenSquads(SquadScript squad1, SquadScript squad2) {
        return Mathf.Abs(squad1.ActualCenterOfSquadX() - squad2.ActualCenterOfSquadX());
    }

    /// <summary>
    /// Same x-only measure, applied to the squads' SquadTargetToMove points.
    /// </summary>
    public static float DistanceBetweenTargetToMove(SquadScript squad1, SquadScript squad2) {
        return Mathf.Abs(squad1.SquadTargetToMove.x - squad2.SquadTargetToMove.x);
    }
}
