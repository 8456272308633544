using System;
using UnityEngine;

/// <summary>
/// What the player carries into a level: the side to start on and the general's skin for each
/// team. An asset, loaded from Resources on first use together with the saved skins, so it lasts
/// across scene loads.
/// </summary>
[CreateAssetMenu(fileName = "LevelData", menuName = "Managers/Level Data")]
public class LevelData : ScriptableObject
{
    private static LevelData instance;

    public static LevelData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<LevelData>("LevelData");
                instance.LoadSavedSkins();
            }
            return instance;
        }
    }

    [SerializeField] private bool startAsTeam1 = true;

    /// <summary>
    /// One (part index, colour) pair per skin slot; a part index of -1 leaves the slot empty.
    /// </summary>
    [Space]
    [SerializeField] private Vector2Int[] team1Skin = new Vector2Int[0];
    [SerializeField] private Vector2Int[] team2Skin = new Vector2Int[0];

    [Header("Army")]
    [SerializeField] private TeamArmy team1Army = new TeamArmy();
    [SerializeField] private TeamArmy team2Army = new TeamArmy();
    [SerializeField] private GeneralFieldCanonInfoGroup allFieldCanonInfoGroup;

    public bool StartAsTeam1 { get { return startAsTeam1; } }

    /// <summary>
    /// The team last shown in the skin selector, which opens on it again.
    /// </summary>
    public bool LastUsedSkinIsTeam1 { get; set; } = true;

    /// <summary>
    /// The array itself, not a copy: changes to it change the team's skin.
    /// </summary>
    public Vector2Int[] GetSkinDataOfTeam(bool team1)
    {
        return team1 ? team1Skin : team2Skin;
    }

    public void SetSkinData(bool team1, Vector2Int[] skinData)
    {
        if (team1)
            team1Skin = skinData;
        else
            team2Skin = skinData;
    }

    /// <summary>
    /// Both teams' skins and the last used team as the skin selector saved them. A team with
    /// nothing saved wears the default of its army's skin part group.
    /// </summary>
    private void LoadSavedSkins()
    {
        team1Skin = Skins.SkinGroupSelector.LoadSkinData(true, team1Army.skinParts);
        team2Skin = Skins.SkinGroupSelector.LoadSkinData(false, team2Army.skinParts);
        LastUsedSkinIsTeam1 = Skins.SkinGroupSelector.LoadLastUsedSkinTeam();
    }

    private TeamArmy ArmyOfTeam(bool team1) => team1 ? team1Army : team2Army;

    /// <summary>
    /// How many squad types, from the first in InfantrySquadType order, the team can hire.
    /// </summary>
    public int GetUsedSquadsCountOfTeam(bool team1) => ArmyOfTeam(team1).usedSquadsCount;

    /// <summary>
    /// Squads are listed in InfantrySquadType order, one for every type, used or not.
    /// </summary>
    public GeneralSquadInfo GetGeneralSquadInfoOfType(bool team1, InfantrySquadType type) => ArmyOfTeam(team1).squads[(int)type];

    public GeneralEngineerInfo GetEngineerInfoOfTeam(bool team1) => ArmyOfTeam(team1).engineer;

    public GeneralFieldCanonInfo GetFieldCanonInfoOfTeam(bool team1) => ArmyOfTeam(team1).fieldCanon;

    public GeneralFarCanonInfo GetFarCanonInfoOfTeam(bool team1) => ArmyOfTeam(team1).farCanon;

    public int GetUltraAttacksCountOfTeam(bool team1) => ArmyOfTeam(team1).ultraAttacks.Length;

    public GeneralUltraInfo GetUltraAttackInfoOfTeamByIndex(bool team1, int index) => ArmyOfTeam(team1).ultraAttacks[index];

    public Skins.SkinPartGroup GetSkinPartGroup(bool team1) => ArmyOfTeam(team1).skinParts;

    public GeneralFieldCanonInfoGroup GetAllFieldCanonInfoGroup() => allFieldCanonInfoGroup;

    public GeneralFieldCanonInfo GetFieldCanonInfoByEnum(FieldCanonType fieldCanonType) => allFieldCanonInfoGroup.GetInfoByEnum(fieldCanonType);

    /// <summary>
    /// The units one team takes into a level.
    /// </summary>
    [Serializable]
    private class TeamArmy
    {
        public GeneralSquadInfo[] squads = new GeneralSquadInfo[0];
        public int usedSquadsCount;
        public GeneralEngineerInfo engineer;
        public GeneralFieldCanonInfo fieldCanon;
        public GeneralFarCanonInfo farCanon;
        public GeneralUltraInfo[] ultraAttacks = new GeneralUltraInfo[0];
        public Skins.SkinPartGroup skinParts;
    }
}
