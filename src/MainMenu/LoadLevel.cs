/*
 * Turns a clicked menu object into a level launch. A click first makes both perk arrays non-null.
 * Story levels then save the next level, add their start perks and load at once, while other level
 * types open the perk chooser. LevelInfo is built lazily on first read and cached, and its on-end
 * level comes from the linked LoadLevel's own LevelInfo, so linked objects build their infos in a
 * chain.
 */
using UnityEngine;

namespace MainMenu
{
    [SelectionBase]
    public class LoadLevel : MonoBehaviour, IClickable
    {
        [SerializeField] LevelType levelType = LevelType.Level;
        [Space]
        [SerializeField] private string levelName = default;
        [SerializeField] private int levelIndex = default;
        [Space]
        [SerializeField] LoadLevel loadLevelOnEnd = default;

        [Space]
        [SerializeField] Perks.PerkScriptable[] team1StartPerks = default;
        [SerializeField] Perks.PerkScriptable[] team2StartPerks = default;

        [SerializeField] private int[] openLevels = new int[1];
        [Space]
        [SerializeField] private int clickPriority;

        LevelInfo levelInfo;

        public int LevelIndex { get { return levelIndex; } set { levelIndex = value; } }
        public int[] OpenLevels { get { return openLevels; } set { openLevels = value; } }
        public int ClickPriority { get { return clickPriority; } }

        public Vector2 Position { get { return transform.position; } }

        /// <summary>
        /// Cached after the first read, so later changes through the LevelIndex or OpenLevels
        /// setters do not reach an already built LevelInfo.
        /// </summary>
        public LevelInfo LevelInfo { get { if (levelInfo == null) { levelInfo = CreateLevelInfo(); } return levelInfo; } }

        void IClickable.OnClick(ClickState clickState)
        {
            // Must run before the arrays are copied below, because the List constructor throws on
            // a null collection.
            CheckPerks();
            if (levelType == LevelType.Story)
            {
                ChangeLevel.instance.SaveNextLevelOnFinish(levelIndex);
                ChangeLevel.instance.AddLevelPerks(new System.Collections.Generic.List<Perks.PerkScriptable>(team1StartPerks), new System.Collections.Generic.List<Perks.PerkScriptable>(team2StartPerks));
                ChangeLevel.instance.LoadLevel(LevelInfo, 1);
            }
            else
            {
                PerkChooser.instance.OpenMenu(LevelInfo, team1StartPerks, team2StartPerks);
            }       
        }

        void CheckPerks()
        {
            if (team1StartPerks == null)
                team1StartPerks = new Perks.PerkScriptable[0];
            if (team2StartPerks == null)
                team2StartPerks = new Perks.PerkScriptable[0];
        }

        LevelInfo CreateLevelInfo()
        {
            // The links must not form a cycle: levelInfo is stored only after this returns, so
            // each linked info is built in full first.
            LevelInfo levelOnEnd = null;

            if (loadLevelOnEnd != null)
                levelOnEnd = loadLevelOnEnd.LevelInfo;

            return new LevelInfo(levelType, levelName, levelIndex, levelOnEnd, openLevels);
        }
    }

    public class LevelInfo
    {
        LevelType levelType;
        string levelName;
        int levelIndex;

        string levelMenuName;

        LevelInfo loadLevelOnEnd;

        Perks.PerkScriptable[] team1StartPerks;
        Perks.PerkScriptable[] team2StartPerks;

        int[] openLevels = new int[1];

        public LevelInfo(LevelType type, string name, int index, LevelInfo levelOnEnd, int[] openLevels)
        {
            levelType = type;
            levelName = name;
            levelIndex = index;
            loadLevelOnEnd = levelOnEnd;
            this.openLevels = openLevels;
            // Example: a Story type with index 3 gives the string GetLevelNameType returns for
            // Story, then a space, then 3.
            levelMenuName = LocalizationManager.GetLevelNameType(type) + " " + levelIndex;
        }

        /// <summary>
        /// The shorter constructors pass no on-end level and a null openLevels. The name-only form
        /// uses index -1, so its menu name ends in " -1".
        /// </summary>
        public LevelInfo(LevelType type, string name, int index) : this(type, name, index, null, null) { }
        public LevelInfo(LevelType type, string name) : this(type, name, -1) { }

        public LevelType LevelType { get { return levelType; } }
        public int LevelIndex { get { return levelIndex; } }
        public string LevelName { get { return levelName; } }
        public string LevelMenuName { get { return levelMenuName; } }
        public LevelInfo LoadLevelOnEnd { get { return loadLevelOnEnd; } }

    }
}
