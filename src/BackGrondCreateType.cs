/// <summary>
/// How a level's background hills are made: placed in the scene, or scattered at start by
/// BackGroundHills.
/// </summary>
public enum BackGrondCreateType
{
    Static,
    Dinamic
}
