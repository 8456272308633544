namespace MainMenu
{
    /// <summary>
    /// Kind of a level on the campaign map; LocalizationManager names each kind in the menu. Not the
    /// terrain type LevelSettings.LevelType.
    /// </summary>
    public enum LevelType
    {
        Training,
        Story,
        Level,
        Other
    }
}
