/*
 * Keeps a list of one-dimensional danger zones along the x axis and answers the AI's questions
 * about them. Each zone is an interval centred on a position, and may expire after a time. Spike
 * counts pile up in one shared Spikes zone per area and are taken off again in the same way. The
 * rush queries scan every zone and pick the nearest blocking one to the right or left of a
 * position. The containment query picks the zone with the highest type among those that overlap a
 * position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AI {
[Serializable]
public sealed class AiTargets
{
    /// <summary>
    /// Half-width of a Spikes zone made when no Spikes zone holds the spikes yet; spikes at 20 give
    /// an interval of 14 to 26.
    /// </summary>
    private const float SpikesSearchRadius = 6;
    
    /// <summary>
    /// The aliveTime of -1 leaves HasAliveTime false, so UpdateZoneAliveTime never removes this
    /// zone.
    /// </summary>
    public Zone AddZone(float xPosition, float radius, ZoneType type)
    {
        var zone = new Zone(xPosition, radius, type, -1);
        zones.Add(zone);
        return zone;
    }

    /// <summary>
    /// An aliveTime of zero or below also gives a zone that never expires.
    /// </summary>
    public Zone AddZone(float xPosition, float radius, ZoneType type, float aliveTime)
    {
        var zone = new Zone(xPosition, radius, type, aliveTime);
        zones.Add(zone);
        return zone;
    }

    /// <summary>
    /// Both bounds are strict, so spikes lying exactly on a zone edge start a new zone. Only the
    /// first matching Spikes zone in list order gets the count.
    /// </summary>
    public Zone AddSpikesToZone(float spikesPosition, int spikesCount)
    {
        var count = zones.Count;
        for (var i = 0; i < count; i++)
        {
            var zone = zones[i];
            if (spikesPosition > zone.LeftPosition &&
                spikesPosition < zone.RightPosition &&
                zone.Type == ZoneType.Spikes)
            {
                zone.DangerAmount += spikesCount;
                return zone;
            }
        }

        var newZone = AddZone(spikesPosition, SpikesSearchRadius, ZoneType.Spikes);
        // DangerAmount starts at 0, so the new zone's danger equals spikesCount.
        newZone.DangerAmount += spikesCount;
        return newZone;
    }

    /// <summary>
    /// Returns true whenever a Spikes zone holds the position, even when that zone is then removed.
    /// Returns false if no such zone exists.
    /// </summary>
    public bool ReduceSpikesInZone(float spikesPosition, int spikesCount)
    {
        var zonesCount = zones.Count;
        for (var i = 0; i < zonesCount; i++)
        {
            var zone = zones[i];
            if (spikesPosition > zone.LeftPosition &&
                spikesPosition < zone.RightPosition &&
                zone.Type == ZoneType.Spikes)
            {
                zone.DangerAmount -= spikesCount;
                if (zone.DangerAmount <= 0)
                {
                    // Removing inside the loop is fine here only because the method returns right
                    // after.
                    zones.RemoveAt(i);
                }

                return true;
            }
        }

        return false;
    }

    public void UpdateZoneAliveTime(float deltaTime)
    {
        // The loop runs backwards so that RemoveAt does not shift a zone that has not been visited
        // yet into the current index.
        for (var i = zones.Count - 1; i >= 0; i--)
        {
            var zone = zones[i];
            if (zone.HasAliveTime)
            {
                zone.UpdateAliveTime(deltaTime);

                if (zone.AliveTime <= 0)
                {
                    zones.RemoveAt(i);
                }
            }
        }
    }

    public bool RemoveZone(Zone zone)
    {
        return zones.Remove(zone);
    }

    /// <summary>
    /// Matches on exact float equality, so the values must be the same ones passed to AddZone. Only
    /// the first match is removed.
    /// </summary>
    public bool RemoveZone(float xPosition, float radius, ZoneType type)
    {
        var count = zones.Count;
        for (var i = 0; i < count; i++)
        {
            var zone = zones[i];
            if (zone.PositionX == xPosition && zone.Radius == radius && zone.Type == type)
            {
                zones.RemoveAt(i);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Team 1 looks for a zone ahead to the right and the other team looks to the left. Returns
    /// null when no zone qualifies.
    /// </summary>
    public Zone TryGetRushZoneByTeam(float currentPosition, bool byTeam1, bool ignoreTeamBase, int dangerPassingPower)
    {
        if (byTeam1)
        {
            return TryGetClosestRightZone(currentPosition, ignoreTeamBase, dangerPassingPower);
        }else
        {
            return TryGetClosestLeftZone(currentPosition, ignoreTeamBase, dangerPassingPower);
        }
    }

    /// <summary>
    /// The search is bounded by LevelSettings.instance.CameraEndPose, so zones that begin past it
    /// are never chosen.
    /// </summary>
    public Zone TryGetClosestRightZone(float currentPosition, bool ignoreTeamBase, int dangerPassingPower)
    {
        var rightBorder = LevelSettings.instance.CameraEndPose;
        Zone closestZone = null;
        var count = zones.Count;
        for (var i = 0; i < count; i++)
        {
            var zone = zones[i];
            if (ignoreTeamBase && zone.Type == ZoneType.TeamBase)
                continue;

            // A zone whose danger is at or below dangerPassingPower can be passed, so it is
            // skipped.
            if (zone.DangerAmount <= dangerPassingPower)
                continue;
            
            var leftPosition = zone.LeftPosition;
            var rightPosition = zone.RightPosition;
            if (leftPosition > currentPosition && leftPosition < rightBorder)
            {
                rightBorder = leftPosition;
                closestZone = zone;
            }else if (rightPosition > currentPosition && rightPosition < rightBorder)
            {
                rightBorder = leftPosition;
                closestZone = zone;
            }
        }

        return closestZone;
    }

    public Zone TryGetClosestLeftZone(float currentPosition, bool ignoreTeamBase, int dangerPassingPower)
    {
        // Zones that lie wholly at or left of x = 0 are never chosen.
        const float leftBorder = 0;
        var closestZone = default(Zone);
        var count = zones.Count;
        var currentLeftBorder = leftBorder;
        for (var i = 0; i < count; i++)
        {
            var zone = zones[i];
            if (ignoreTeamBase && zone.Type == ZoneType.TeamBase)
                continue;

            if (zone.DangerAmount <= dangerPassingPower)
                continue;
            
            var rightPosition = zone.RightPosition;
            var leftPosition = zone.LeftPosition;
            if (rightPosition < currentPosition && rightPosition > currentLeftBorder)
            {
                currentLeftBorder = rightPosition;
                closestZone = zone;
            }else if (leftPosition < currentPosition && leftPosition > currentLeftBorder)
            {
                currentLeftBorder = rightPosition;
                closestZone = zone;
            }
        }

        return closestZone;
    }

    /// <summary>
    /// Among overlapping zones the one with the larger ZoneType value wins, so the enum order sets
    /// priority. On a tie the earlier zone in the list is kept.
    /// </summary>
    public Zone TryGetCurrentZoneInPosition(float currentPosition)
    {
        Zone zone = null;
        var count = zones.Count;
        for (var i = 0; i < count; i++)
        {
            var newZone = zones[i];
            if (currentPosition > newZone.LeftPosition && currentPosition < newZone.RightPosition)
            {
                if(zone == null || newZone.Type > zone.Type)
                    zone = newZone;
            }
        }

        return zone;
    }

    [Serializable]
    public sealed class Zone
    {
        private float xPosition;
        private float radius;

        private float leftPosition;
        private float rightPosition;

        private ZoneType type;
        
        private bool hasAliveTime;
        private float aliveTime;

        public ZoneType Type => type;
        public int DangerAmount { get; set; }

        public float PositionX => xPosition;
        public float Radius => radius;
        
        public float LeftPosition => leftPosition;
        public float RightPosition => rightPosition;

        public bool HasAliveTime => hasAliveTime;
        public float AliveTime => aliveTime;

        /// <summary>
        /// The bounds are fixed here, so xPosition 10 with radius 6 covers 4 to 16.
        /// </summary>
        public Zone(float xPosition, float radius, ZoneType type, float aliveTime)
        {
            this.xPosition = xPosition;
            this.radius = radius;
            this.type = type;
            
            leftPosition = xPosition - radius;
            rightPosition = xPosition + radius;

            this.aliveTime = aliveTime;
            hasAliveTime = aliveTime > 0;
        }

        public void UpdateAliveTime(float deltaTime)
        {
            aliveTime -= deltaTime;
        }

        /// <summary>
        /// Gives the near edge of the zone for the rushing team: the left edge for team 1, which
        /// searches rightward, and the right edge otherwise.
        /// </summary>
        public float GetRushBoundPosition(bool byTeam1)
        {
            return byTeam1 ? leftPosition : rightPosition;
        }
    }

    private List<Zone> zones = new List<Zone>(32);
}
}
