/// <summary>
/// The two sides of a battle, for scene-set fields of the background cannons.
/// </summary>
public enum Team
{
    Team1,
    Team2
}
