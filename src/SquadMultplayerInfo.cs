/// <summary>
/// Packs a squad's team side, squad type and squad id into one ushort through BitCompressor and
/// unpacks it again. Compessed and Decompress are meant as a pair, so both must stay in step with
/// the same BitCompressor layout.
/// </summary>
[System.Serializable]
public struct SquadMultplayerInfo
{
    public bool inTeam1;
    public SquadInfo.SquadType squadType;
    public byte squadId;


    public SquadMultplayerInfo(bool inTeam1, SquadInfo.SquadType squadType, byte squadId)
    {
        this.inTeam1 = inTeam1;
        this.squadType = squadType;
        this.squadId = squadId;
    }

    public ushort Compessed
    {
        get { return BitCompressor.CompressSquadInfo(inTeam1, (byte)squadType, squadId); }
    }

    /// <summary>
    /// Assigns every field of the local struct before returning it, which C# requires when the
    /// struct is built without a constructor.
    /// </summary>
    public static SquadMultplayerInfo Decompress(ushort compressedInfo)
    {
        bool _inTeam1;
        byte _squadType, _squadId;
        BitCompressor.DecompressSquadInfo(compressedInfo, out _inTeam1, out _squadType, out _squadId);
        SquadMultplayerInfo squadInfo;
        squadInfo.inTeam1 = _inTeam1;
        squadInfo.squadType = (SquadInfo.SquadType)_squadType;
        squadInfo.squadId = _squadId;
        return squadInfo;
    }

    /// <summary>
    /// Casts the stored SquadType value straight to InfantrySquadType without any range check.
    /// </summary>
    public InfantrySquadType SquadTypeAsInfantry
    {
        get { return (InfantrySquadType)squadType; }
    }
}
