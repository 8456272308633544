/*
 * Periodically tests whether any unit of the current team stands within this building's horizontal
 * span and reports the result to the parent's FadeBuildings under this building's index. The span
 * comes from a BoxCollider2D read once in Start and then destroyed. Infantry, cannons, civilians
 * and engineers are checked in turn, stopping at the first hit, while a First building for team 1,
 * or a Last building for the other team, counts as occupied without any check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class FindSoldiersBuilding : MonoBehaviour
{
    public enum BuildingStatus
    {
        First,
        Middle,
        Last
    }
    /// <summary>
    /// Slot this building reports under in FadeBuildings.SetHasSoldiers.
    /// </summary>
    public int index;
    public BuildingStatus buildingStatus = BuildingStatus.Middle;

    /// <summary>
    /// Each building holds its own reference; each Start assigns its own parent's
    /// FadeBuildings to it.
    /// </summary>
    private FadeBuildings fade;
    private RepeatingAction checkSoldiersInside;

    private float size;

    private Vector2 position;
    private float leftPosition;
    private float rightPosition;
    private void Start()
    {
        fade = transform.parent.GetComponent<FadeBuildings>();
        // Each building draws its own interval between 1 and 1.5 for this RepeatingAction, which
        // Update drives.
        checkSoldiersInside = new RepeatingAction(Random.Range(1, 1.5f), CheckSoldiersInside);

        BoxCollider2D thisCollider = GetComponent<BoxCollider2D>();
        size = thisCollider.size.x;
        Vector2 offset = thisCollider.offset;

        // The collider's offset is added so the span is centered on the box, not on the pivot.
        position = (Vector2)transform.position + offset;

        // Example: a center x of 10 and a width of 4 give a span from 8 to 12.
        leftPosition = position.x - size / 2;
        rightPosition = position.x + size / 2;

        // The bounds are cached, so the collider is removed after they are read.
        Destroy(thisCollider);
    }
    private void Update()
    {
        checkSoldiersInside.Update(Time.deltaTime);
    }
    private void CheckSoldiersInside()
    {
        AllSquadsController squads = AllSquadsController.instance;

        bool hasSoldiers = false;

        bool team1 = squads.CurrentTeamIs1;
        SquadCivils civils = squads.GetCivilSquadByTeam1(team1);
        SquadEngineer engineers = SquadEngineer.GetSquadByTeam(team1);

        // && binds before ||, so this reads (team 1 and First) or (not team 1 and Last).
        if (team1 && buildingStatus == BuildingStatus.First ||
            !team1 && buildingStatus == BuildingStatus.Last)
        {
            hasSoldiers = true;
        }

        else if (HasSoldiersBehind(squads.currentTeamInfantrySquads) ||
            HasCanonBehind(squads.GetTeamCanonSquads(team1)) ||
            (civils != null && HasCivilsBehind(civils)) ||
            (engineers != null && HasEngineersBehind(engineers)))
        {
            hasSoldiers = true;
        }
        fade.SetHasSoldiers(index, hasSoldiers);
    }
    private bool HasSoldiersBehind(SoldiersSquadInfo[] allInfantrySquads)
    {
        for (int i = 0; i < allInfantrySquads.Length; i++)
        {
            SoldiersSquadInfo squad = allInfantrySquads[i];

            for (int k = squad.Count - 1; k >= 0; k--)
            {
                SquadScript currentSquad = squad[k];
                if (currentSquad == null) continue;

                if (currentSquad.initializationFinished)
                {
                    // Coarse filter on the squad center before each member is tested; only squads
                    // whose initialization has finished are examined.
                    if (CachedMath.PositionInBounds(currentSquad.ActualCenterOfSquadX(), position.x, size * 2))
                    {
                        int soldiersCount = currentSquad.Soldiers.Count;

                        for (int j = 0; j < soldiersCount; j++)
                        {
                            if (PositionInsideFadeZone(currentSquad.Soldiers[j].PositionX)) return true;
                        }

                        if (currentSquad.officer)
                        {
                            if (PositionInsideFadeZone(currentSquad.officer.PositionX)) return true;
                        }

                        if (currentSquad.flagman)
                        {
                            if (PositionInsideFadeZone(currentSquad.flagman.PositionX)) return true;
                        }

                        if (currentSquad.fleitman)
                        {
                            if (PositionInsideFadeZone(currentSquad.fleitman.PositionX)) return true;
                        }
                    }

                }

            }
        }
        return false;
    }
    public bool HasEngineersBehind(SquadEngineer squad)
    {
        int engineersCount = squad.EngineersCount;
        List<Engineer> engineers = squad.Engineers;

        for (int i = 0; i < engineersCount; i++)
        {
            Engineer engineer = engineers[i];
            if (engineer == null) continue;
            float positionX = engineer.transform.localPosition.x;

            // Compares the engineer's local x first against a band of four building widths, then
            // against the exact span.
            if (CachedMath.PositionInBounds(positionX, position.x, size * 4))
            {
                if (PositionInsideFadeZone(positionX)) return true;
            }
        }

        return false;
    }
    private bool HasCivilsBehind(SquadCivils civils)
    {
        for (int i = 0, civilsCount = civils.civilians.Count; i < civilsCount; i++)
        {
            Civilian civilian = civils.civilians[i];
            if (civilian == null) continue;
            float positionX = civilian.transform.localPosition.x;

            if (CachedMath.PositionInBounds(positionX, position.x, size * 4))
            {
                if (PositionInsideFadeZone(positionX)) return true;
            }
        }

        return false;
    }
    private bool HasCanonBehind(CanonSquadsInfo canons)
    {
        // Cannons are tested directly against the span, with no coarse filter.
        for (int i = canons.Count - 1; i >= 0; i--)
        {
            CanonSquad canon = canons[i];
            if (canon == null) continue;

            if (PositionInsideFadeZone(canon.GetCanonPosition().x)) return true;
        }
        return false;
    }
    /// <summary>
    /// Both edges are inclusive: with a span of 8 to 12, x = 12 counts as inside.
    /// </summary>
    private bool PositionInsideFadeZone(float targetPosition)
    {
        return leftPosition <= targetPosition && targetPosition <= rightPosition;
    }
}
