/// <summary>
/// Packs squad info into a ushort for network messages and unpacks it; also unpacks the engineer bag
/// byte of a network message.
/// </summary>
public static class BitCompressor
{
    // Squad info in a ushort: bit 15 team 1, bits 8..14 squad type, bits 0..7 squad id.
    private const int TEAM_BIT = 0x8000;
    private const int TYPE_SHIFT = 8;
    private const int TYPE_MASK = 0x7F;

    // Engineer bag in a byte: bit 7 team 1, bits 0..6 resource count.
    private const int BAG_TEAM_BIT = 0x80;
    private const int BAG_COUNT_MASK = 0x7F;

    public static ushort CompressSquadInfo(bool inTeam1, byte squadType, byte squadId)
    {
        int result = squadId | ((squadType & TYPE_MASK) << TYPE_SHIFT);

        if (inTeam1)
            result |= TEAM_BIT;

        return (ushort)result;
    }

    public static void DecompressSquadInfo(ushort compressedInfo, out bool inTeam1, out byte squadType, out byte squadId)
    {
        inTeam1 = (compressedInfo & TEAM_BIT) != 0;
        squadType = (byte)((compressedInfo >> TYPE_SHIFT) & TYPE_MASK);
        squadId = (byte)compressedInfo;
    }

    public static void DecompressRecourceInBagAndTeam(byte compressed, out int recourceCount, out bool isTeam1)
    {
        recourceCount = compressed & BAG_COUNT_MASK;
        isTeam1 = (compressed & BAG_TEAM_BIT) != 0;
    }
}
