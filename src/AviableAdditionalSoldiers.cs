/// <summary>
/// Extra soldiers a squad type may take beside its privates.
/// </summary>
[System.Flags]
public enum AviableAdditionalSoldiers
{
    None = 0,
    Officer = 1,
    Flagman = 2,
    Music = 4
}
