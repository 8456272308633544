/// <summary>
/// Whether a squad is selected by the player. NotActive is 0.
/// </summary>
public enum SquadActiveState
{
    NotActive,
    Active
}
