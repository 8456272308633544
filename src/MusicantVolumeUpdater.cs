/*
 * Runs each frame from the caller's deltaTime over both teams' squads, skipping shotgun and
 * artillery lists. It fades out every living, playing fleitman and finds the one nearest the
 * camera along x. Only that one then gains volume.
 */
using UnityEngine;

public class MusicantVolumeUpdater : IUpdate
{
    private AllSquadsController allSquads;

    private const float timeToSilent = 2f;
    private const float timeToUnsilent = 0.5f;

    public MusicantVolumeUpdater(AllSquadsController allSquads)
    {
        this.allSquads = allSquads;
    }

    public void Update(float deltaTime)
    {
        UpdateFleitMansVolume(deltaTime);
    }

    private void UpdateFleitMansVolume(float deltaTime)
    {
        float cameraPositoinX = CachedMath.CameraPositionX;
        DynamicSource closestFleitman = null;
        float minimalDistance = float.MaxValue;

        void SearchInSquads(SoldiersSquadInfo[] allInfantrySquads)
        {
            for (int i = 0; i < allInfantrySquads.Length; i++)
            {
                var squads = allInfantrySquads[i];

                if (squads.type == InfantrySquadType.Shotgun || squads.type == InfantrySquadType.Artillery)
                    continue;

                for (int j = 0, count = squads.Count; j < count; j++)
                {
                    var squad = squads[j];
                    if (squad.HasFleitMan)
                    {
                        var fleitman = squad.fleitman;

                        if (fleitman.IsAlive && fleitman.IsPlaying)
                        {
                            var audioSource = fleitman.DynamicAudioSource;

                            float volume = audioSource.Volume;
                            // Every candidate, including the eventual closest, first loses
                            // deltaTime/2 of volume, so a full volume falls silent in 2 seconds.
                            volume -= deltaTime / timeToSilent;

                            if (volume < 0f)
                                volume = 0f;

                            audioSource.Volume = volume;

                            // Only horizontal distance counts, and the sign is dropped by hand.
                            float distanceBetweenFleitManAndCamera = fleitman.PositionX - cameraPositoinX;
                            if (distanceBetweenFleitManAndCamera < 0)
                                distanceBetweenFleitManAndCamera = -distanceBetweenFleitManAndCamera;

                            // Strict less-than keeps the first one found on ties, and team 1 is
                            // searched first.
                            if (distanceBetweenFleitManAndCamera < minimalDistance)
                            {
                                minimalDistance = distanceBetweenFleitManAndCamera;
                                closestFleitman = audioSource;
                            }
                        }
                    }
                }
            }
        }

        SearchInSquads(allSquads.GetTeamInfantrySquads(team1: true));
        SearchInSquads(allSquads.GetTeamInfantrySquads(team1: false));

        if (closestFleitman != null)
        {
            // The closest reads back its already lowered volume and gains both terms, a net
            // +deltaTime/0.5. Example at deltaTime 0.02: −0.01, then +0.01 and +0.04, so +0.04 per
            // frame, rising from 0 to 1 in 0.5 seconds.
            float volume = closestFleitman.Volume;
            volume += deltaTime / timeToSilent;
            volume += deltaTime / timeToUnsilent;

            if (volume > 1)
                volume = 1;

            closestFleitman.Volume = volume;
        }
    }
}
