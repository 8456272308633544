/// <summary>
/// Kinds of death a unit can be immune to, combined as flags (GeneralSquadInfo.IgnoreDeathFlags).
/// </summary>
[System.Flags]
public enum DeathType
{
    None = 0,
    Spikes = 1
}
