/// <summary>
/// What a grenadier throws. The value indexes the environment's grenade sprites, so the order must
/// follow that array.
/// </summary>
public enum GrenadeType
{
    Grenade,
    Molotov
}
