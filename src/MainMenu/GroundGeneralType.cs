namespace MainMenu
{
    /// <summary>
    /// Ground material under the menu general; it picks his footstep sounds.
    /// </summary>
    public enum GroundGeneralType { Mud, Bricks, Wood, Glass, Gravel, GlassAndGravel }
}
