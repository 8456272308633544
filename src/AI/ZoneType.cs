namespace AI
{
    /// <summary>
    /// Kinds of AiTargets zones. Where zones overlap, the higher value wins
    /// (AiTargets.TryGetCurrentZoneInPosition), so the dangers come last: a squad standing in fire
    /// inside the flag zone is sent out of the fire.
    /// </summary>
    public enum ZoneType
    {
        TeamBase,
        EnemyBase,
        CaptureFlag,
        Spikes,
        Fire,
        MassiveArtillery
    }
}
