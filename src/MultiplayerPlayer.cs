using Mirror;

/// <summary>
/// The player object of a multiplayer level. It carries the team chosen in the room and relays the
/// state changes of synced objects: the owner's command reaches every client, and every client but the
/// sender, which has already applied it, hands it to its MultiplayerObjectManager.
/// </summary>
public class MultiplayerPlayer : NetworkBehaviour
{
    public static MultiplayerPlayer LocalPlayer { get; private set; }

    [SyncVar]
    public bool inTeam1;

    public bool IsTeamMathces(bool team1)
    {
        return inTeam1 == team1;
    }

    public override void OnStartLocalPlayer()
    {
        LocalPlayer = this;
    }

    public override void OnStopClient()
    {
        if (LocalPlayer == this)
            LocalPlayer = null;
    }

    [Command]
    public void CmdObjectStateChanged(string handlerName, ushort id, byte newState)
    {
        RpcObjectStateChanged(handlerName, id, newState);
    }

    [ClientRpc]
    private void RpcObjectStateChanged(string handlerName, ushort id, byte newState)
    {
        if (isLocalPlayer)
            return;

        MultiplayerObjectManager.Instance.UpdateObjectStateFromMultiplayer(handlerName, id, newState);
    }
}
