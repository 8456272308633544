/// <summary>
/// A squad known to the other players by its squad id.
/// </summary>
public interface IMultiplayerSquadObject
{
    byte MultiplayerSquadId { get; set; }
}
