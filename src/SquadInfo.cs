/// <summary>
/// Mutable record describing a squad: its type, unit count, three role flags and two endurance
/// values. Set overwrites every field, while the constructor leaves squadIconType at its default,
/// LineInf, until the first Set. SquadCivils keeps a single instance and rewrites it on each read.
/// </summary>
public class SquadInfo
{
    public SquadType squadType;
    public SquadType squadIconType;
    public int soldiersCount;
    public bool hasOfficer;
    public bool hasFlagMan;
    public bool hasFleitMan;
    public float enduranceNormalized;
    public bool enduranceIsLow;

    public SquadInfo(SquadType type, int count, bool hasOfficer = false, bool hasFlagMan = false, bool hasFleitMan = false, float enduranceNormalized = 1f, bool enduranceIsLow = false)
    {
        squadType = type;
        soldiersCount = count;
        this.hasOfficer = hasOfficer;
        this.hasFlagMan = hasFlagMan;
        this.hasFleitMan = hasFleitMan; 
        this.enduranceNormalized = enduranceNormalized;
        this.enduranceIsLow = enduranceIsLow;
    }

    public void Set(SquadType type, int count, bool hasOfficer, bool hasFlagMan, bool hasFleitMan, float enduranceNormalized, bool enduranceIsLow)
    {
        squadType = type;
        squadIconType = type;
        soldiersCount = count;
        this.hasOfficer = hasOfficer;
        this.hasFlagMan = hasFlagMan;
        this.hasFleitMan = hasFleitMan;
        this.enduranceNormalized = enduranceNormalized;
        this.enduranceIsLow = enduranceIsLow;
    }

    public enum SquadType
    {
        LineInf,
        Snipers,
        Grenadiers,
        Shotgun,
        Artillery,
        Canon,
        // Marks where the squads without officers start (SquadInformationUI); the values stay as they were.
        ForCBigCannon = Canon,
        /// <summary>
        /// Civils comes right after the alias, so it takes Canon + 1 = 6.
        /// </summary>
        Civils,
    }
}
