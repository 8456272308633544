using System.Collections.Generic;
using MainMenu;
using Perks;

/// <summary>
/// ChangeLevel's levels and perks: the level being played, the next one in its chain, and the
/// perks each team starts it with.
/// </summary>
public partial class ChangeLevel
{
    LevelInfo currentLevel;

    List<PerkScriptable> team1Perks = new List<PerkScriptable>();
    List<PerkScriptable> team2Perks = new List<PerkScriptable>();

    public void LoadLevel(LevelInfo levelInfo, float fadeTime)
    {
        if (loading)
            return;

        currentLevel = levelInfo;
        StartCoroutine(Load(levelInfo.LevelName, fadeTime));
    }

    /// <summary>
    /// Loads the level chained after the current one, to be recorded as completed in its turn, or
    /// the map when there is none.
    /// </summary>
    public void LoadNextLevel()
    {
        if (loading)
            return;

        LevelInfo nextLevel = currentLevel == null ? null : currentLevel.LoadLevelOnEnd;
        if (nextLevel == null)
        {
            LoadMainMenu(MainMenuStartPoint.Map, 1);
            return;
        }

        SaveNextLevelOnFinish(nextLevel.LevelIndex);
        LoadLevel(nextLevel, 1);
    }

    /// <summary>
    /// The lists are kept as given; the level's LevelSettings takes them in its Start.
    /// </summary>
    public void AddLevelPerks(List<PerkScriptable> team1LevelPerks, List<PerkScriptable> team2LevelPerks)
    {
        team1Perks = team1LevelPerks;
        team2Perks = team2LevelPerks;
    }

    public List<PerkScriptable> GetTeamPerks(bool team1)
    {
        return team1 ? team1Perks : team2Perks;
    }
}
