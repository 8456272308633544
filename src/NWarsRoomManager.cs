using Mirror;
using UnityEngine;

/// <summary>
/// The room manager of multiplayer: the game player of each room player plays for the room player's
/// team, and after a level's winner screen the players go back to the room.
/// </summary>
public class NWarsRoomManager : NetworkRoomManager
{
    public override bool OnRoomServerSceneLoadedForPlayer(NetworkConnectionToClient conn, GameObject roomPlayer, GameObject gamePlayer)
    {
        gamePlayer.GetComponent<MultiplayerPlayer>().inTeam1 = roomPlayer.GetComponent<NWarsRoomPlayer>().InTeam1;
        return true;
    }

    /// <summary>
    /// Only the server changes the scene; the clients follow it.
    /// </summary>
    public void LevelMultiplayerBackgroundEnded()
    {
        if (NetworkServer.active)
            ServerChangeScene(RoomScene);
    }
}
