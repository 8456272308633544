/// <summary>
/// A synced object kept by a MultiplayerObjectsHandler: a state it sends reaches the object with the
/// same id on the other players through UpdateStateFromMultiplayer.
/// </summary>
public interface IHandableMultiplayerObject : IMultiplayerObject
{
    void UpdateStateFromMultiplayer(byte newState);
}
