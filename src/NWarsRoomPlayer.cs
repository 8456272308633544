using System;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

/// <summary>
/// A player in the multiplayer room: name, team and general's skin, and the chat. A chat message is
/// sent by the owner's command and reaches this player's copy on every client, whose
/// PlayerLastMessageChanged the ChatUI listens to.
/// </summary>
public class NWarsRoomPlayer : NetworkRoomPlayer
{
    private static readonly List<NWarsRoomPlayer> allPlayers = new List<NWarsRoomPlayer>(4);

    [SyncVar]
    private string playerName;

    [SyncVar]
    private bool inTeam1;

    // Each item is one skin slot: x the part index (negative for none), y the colour as an int.
    private readonly List<Vector2Int> skinItems = new List<Vector2Int>(8);

    private string lastMessage;

    public event Action<NWarsRoomPlayer, string> PlayerLastMessageChanged;

    public event Action<bool, NWarsRoomPlayer> Disconneced;

    public string Name
    {
        get { return playerName; }
    }

    public bool InTeam1
    {
        get { return inTeam1; }
    }

    public int SkinItemsCount
    {
        get { return skinItems.Count; }
    }

    public static NWarsRoomPlayer GetPlayerByTeam(bool team1)
    {
        foreach (NWarsRoomPlayer player in allPlayers)
        {
            if (player.inTeam1 == team1)
                return player;
        }

        return null;
    }

    public Vector2Int GetSkinItemByIndex(int index)
    {
        return skinItems[index];
    }

    public override void OnStartClient()
    {
        allPlayers.Add(this);
        ChatUI.Instance.AddPlayerToListen(this);
    }

    /// <summary>
    /// The room's first player, the host, plays team 1 and the next one team 2.
    /// </summary>
    public override void OnStartServer()
    {
        inTeam1 = index == 0;
    }

    /// <summary>
    /// Sends the name the discovery answers under and the general's skin of this player's team.
    /// </summary>
    public override void OnStartLocalPlayer()
    {
        ChatUI.Instance.SetSenderRoomPlayer(this);
        CmdSetPlayerInfo(SystemInfo.deviceName, LevelData.Instance.GetSkinDataOfTeam(inTeam1));
    }

    public override void OnStopClient()
    {
        allPlayers.Remove(this);
        Disconneced?.Invoke(isLocalPlayer, this);
    }

    [Command]
    public void CmdSetPlayerInfo(string name, Vector2Int[] skin)
    {
        playerName = name;
        skinItems.Clear();
        skinItems.AddRange(skin);
    }

    [Command]
    public void CmdSendChatMessage(string message)
    {
        RpcSetLastMessage(message);
    }

    [ClientRpc]
    private void RpcSetLastMessage(string message)
    {
        lastMessage = message;
        PlayerLastMessageChanged?.Invoke(this, lastMessage);
    }
}
