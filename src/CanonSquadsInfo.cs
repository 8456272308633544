/*
 * Tracks one team's cannon squads against a cap and hands out byte multiplayer ids.
 * HasSpaceForNewCanons counts both live squads and empty cannons toward maxCount. AddSquad assigns
 * the next unused id before listing the squad, and RemoveSquad lowers the count only when the
 * squad was actually listed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CanonSquadsInfo
{
    readonly int maxCount;
    int currentCount;
    int emptyCanonsCount;
    public List<CanonSquad> squads = new List<CanonSquad>(10);
    public int MaxCount => maxCount;
    public int CurrentCanonsAndEmptyCount => currentCount;
    /// <summary>
    /// Example: with max 5, 3 squads and 1 empty cannon leave room; a second empty cannon fills it.
    /// </summary>
    public bool HasSpaceForNewCanons => maxCount > currentCount + emptyCanonsCount;
    public int Count => squads.Count;

    const byte MAXSQUADINDEX = 255;
    byte currentSquadIndex;

    public CanonSquadsInfo(int maxCount)
    {
        this.maxCount = maxCount;
    }

    public CanonSquad this[int index]
    {
        get => squads[index];
    }

    public CanonSquad GetRandomSquad()
    {
        if (squads.Count > 0)
        {
            return squads[Random.Range(0, squads.Count)];
        }
        return null;
    }

    public CanonSquad TryGetSquadBySquadIndex(byte index)
    {
        for (int i = squads.Count - 1; i >= 0; i--)
        {
            if (squads[i].MultiplayerSquadId == index)
            {
                return squads[i];
            }
        }
        return null;
    }

    public void AddSquad(CanonSquad squad)
    {
        squad.MultiplayerSquadId = GetNewEmptyIndex();
        squads.Add(squad);
        currentCount++;
    }

    public bool RemoveSquad(CanonSquad squad)
    {
        bool result = squads.Remove(squad);
        if (result)
        {
            currentCount--;
        }
        return result;
    }

    public void AddEmptyCanon()
    {
        emptyCanonsCount++;
    }

    public void RemoveEmptyCanon()
    {
        emptyCanonsCount--;
    }

    public void SetNewSquadMultiplayerId(byte id)
    {
        currentSquadIndex = id;
    }

    byte GetNewEmptyIndex()
    {
        // Ids advance from the last one given, or the one set by SetNewSquadMultiplayerId, and
        // skip any in use; from 255 the scan restarts and tries 1 next.
        if (currentSquadIndex >= MAXSQUADINDEX)
        {
            currentSquadIndex = 0;
        }

        bool canGetId = false;

        while (!canGetId)
        {
            // Byte arithmetic: the increment wraps past 255, so the scan keeps cycling.
            currentSquadIndex++;
            canGetId = IsSquadIndexFree(currentSquadIndex);
        }

        return currentSquadIndex;
    }

    bool IsSquadIndexFree(byte index)
    {
        for (int i = squads.Count - 1; i >= 0; i--)
        {
            if (index == squads[i].MultiplayerSquadId)
            {
                return false;
            }
        }
        return true;
    }
}
