/*
 * Each tick, records how far each team's front reaches along x, taking infantry squads, cannon
 * squads and a civilian squad that still has civilians. Team 1's front is the largest x, starting
 * from 0; team 2's front is the smallest x, starting from the level's CameraEndPose. The
 * constructor publishes the calculator through the static Instance, and readers get values cached
 * at the last Tick.
 */
using System;
using UnityEngine;

[Serializable]
public class SquadsMaxPositionCalculator : ITick {
    public static SquadsMaxPositionCalculator Instance { get; private set; }
    
    private float team1MaxPosition;
    private float team2MaxPosition;

    private AllSquadsController allSquads;

    public SquadsMaxPositionCalculator(AllSquadsController allSquads) {
        Instance = this;
        this.allSquads = allSquads;
    }

    public float GetTeamMaxPosition(bool team1) => team1 ? team1MaxPosition : team2MaxPosition;

    /// <summary>
    /// For enemy team 1, points left of its front plus the offset count as inside: with front 20
    /// and offset 2, position 21 is true. Team 2 is mirrored.
    /// </summary>
    public bool PositionInsideEnemyTerritory(float position, bool enemyTeamIs1, float additionalOffset = 0) {
        if (enemyTeamIs1)
            return position < team1MaxPosition + additionalOffset;
        else
            return position > team2MaxPosition - additionalOffset;
    }
    
    public void Tick() {
        CalculateTeamsMaxPosition();
    }

    private void CalculateTeamsMaxPosition() {
        team1MaxPosition = GetMaxPositionForTeam(true);
        team2MaxPosition = GetMaxPositionForTeam(false);
    }

    private float GetMaxPositionForTeam(bool team1) {
        var infantrySquads = allSquads.GetTeamInfantrySquads(team1);
        var canonSquads = allSquads.GetTeamCanonSquads(team1);
        var civilSquad = team1 ? allSquads.Team1CivilSquad : allSquads.Team2CivilSquad;

        // A team with no units keeps this starting value.
        float result = team1 ? 0 : LevelSettings.instance.CameraEndPose;
        
        foreach (var inf in infantrySquads)
        for (int i = inf.Count - 1; i >= 0; i--) {
            result = ComparePositionsByTeam(result, inf[i].ActualCenterOfSquadX(), team1);
        }
        
        for (int i = canonSquads.Count - 1; i >= 0; i--) {
            result = ComparePositionsByTeam(result, canonSquads[i].GetCanonPosition().x, team1);
        }

        if (civilSquad != null && civilSquad.civilians.Count > 0) {
            result = ComparePositionsByTeam(result, civilSquad.PositionX, team1);
        }

        return result;
    }

    /// <summary>
    /// Keeps whichever value lies further toward the enemy; ties keep the old value.
    /// </summary>
    private float ComparePositionsByTeam(float oldValue, float newValue, bool team1) {
        if (team1) {
            if (newValue > oldValue)
                return newValue;
        } else {
            if (newValue < oldValue)
                return newValue;
        }

        return oldValue;
    }
}
