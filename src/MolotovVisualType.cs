/// <summary>
/// Look of a molotov burst. The value indexes ShootsManager's molotov controllers, so the order
/// must follow that array.
/// </summary>
public enum MolotovVisualType
{
    Bottom,
    Full
}
