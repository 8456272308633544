/// <summary>
/// How an explosive barrel was set off; sent as the barrel's byte state to the other players.
/// </summary>
public enum ExplodeType : byte
{
    Immidiatly,
    Delayed,
}
