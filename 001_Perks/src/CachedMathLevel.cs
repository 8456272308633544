/// <summary>
/// The CachedMath rules that read the level, kept apart so the camera rules build without it.
/// </summary>
public static partial class CachedMath
{
    /// <summary>
    /// Where x lies on the map, in percent from team 1's base (0) to team 2's base (the level's
    /// CameraEndPose, 100).
    /// </summary>
    public static float WorldPositionToMapLenght(float positionX)
    {
        return positionX / LevelSettings.instance.CameraEndPose * 100f;
    }
}
