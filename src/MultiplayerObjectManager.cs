using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one MultiplayerObjectsHandler per synced object type of the level. A state sent by a handler
/// goes out through the local MultiplayerPlayer; a state received is handed to the handler of the same
/// name, which applies it to the object with the same id.
/// </summary>
public class MultiplayerObjectManager : MonoBehaviour
{
    private static MultiplayerObjectManager instance;

    private readonly Dictionary<Type, IMultiplayerObjectsHandler> handlers = new Dictionary<Type, IMultiplayerObjectsHandler>();
    private readonly Dictionary<string, IMultiplayerObjectsHandler> handlersByName = new Dictionary<string, IMultiplayerObjectsHandler>();

    public static MultiplayerObjectManager Instance
    {
        get { return instance; }
    }

    public void InitializeInstance()
    {
        instance = this;
    }

    public MultiplayerObjectsHandler<T> GetObjectsHandler<T>() where T : MonoBehaviour, IHandableMultiplayerObject
    {
        if (!handlers.TryGetValue(typeof(T), out IMultiplayerObjectsHandler handler))
        {
            string handlerName = typeof(T).FullName;
            handler = new MultiplayerObjectsHandler<T>(this, handlerName);
            handlers.Add(typeof(T), handler);
            handlersByName.Add(handlerName, handler);
        }

        return (MultiplayerObjectsHandler<T>)handler;
    }

    /// <summary>
    /// Without a local multiplayer player (a single player level) nothing is sent.
    /// </summary>
    public void SendObjectState(string handlerName, ushort id, byte newState)
    {
        MultiplayerPlayer localPlayer = MultiplayerPlayer.LocalPlayer;

        if (localPlayer != null)
            localPlayer.CmdObjectStateChanged(handlerName, id, newState);
    }

    public void UpdateObjectStateFromMultiplayer(string handlerName, ushort id, byte newState)
    {
        if (handlersByName.TryGetValue(handlerName, out IMultiplayerObjectsHandler handler))
            handler.UpdateStateFromMultiplayer(id, newState);
    }

    // Scene objects register from their Start; by LateUpdate all of this frame's have.
    private void LateUpdate()
    {
        foreach (IMultiplayerObjectsHandler handler in handlers.Values)
            handler.AssignDelayedIds();
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
