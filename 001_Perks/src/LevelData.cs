using UnityEngine;

/// <summary>
/// What the player carries into a level: the side to start on and the general's skin for each
/// team. An asset, loaded from Resources on first use, so it lasts across scene loads.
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
                instance = Resources.Load<LevelData>("LevelData");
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
}
