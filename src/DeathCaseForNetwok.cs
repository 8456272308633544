/// <summary>
/// Why a soldier died, sent with AllSquadsController.soldierDied; one byte on the network.
/// </summary>
public enum DeathCaseForNetwok : byte
{
    Other,
}
