/// <summary>
/// Infantry kinds, used as indices 0..n-1 (team squad lists, UI buttons). Not SquadInfo.SquadType,
/// which also holds Canon and Civils.
/// </summary>
public enum InfantrySquadType
{
    LineInfantry,
    Snipers,
    Grenadiers,
    Shotgun,
    Artillery
}
