/// <summary>
/// Team ultra abilities. The HUD button index is cast straight to this enum (0 to 7), so the order
/// follows the ultra buttons, with None last.
/// </summary>
public enum UltraType
{
    MassiveArtillery,
    Smoke,
    Fire,
    ExplosiveBarrels,
    Spikes,
    Mines,
    Unmine,
    None
}
