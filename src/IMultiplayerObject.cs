/// <summary>
/// An object known to the other players by the same id.
/// </summary>
public interface IMultiplayerObject
{
    ushort MultiplayerId { get; set; }
}
