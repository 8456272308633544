using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// What MultiplayerObjectManager asks of every handler, whatever its object type.
/// </summary>
public interface IMultiplayerObjectsHandler
{
    void AssignDelayedIds();

    void UpdateStateFromMultiplayer(ushort id, byte newState);
}

/// <summary>
/// Hands out multiplayer ids for one type of synced object and finds the objects by id. Scene objects
/// register delayed and get ids 0, 1, ... in position order at the end of the frame, so every player
/// gives the same object the same id whatever order their Starts ran in. Objects a team creates during
/// play get the next id of that team's own range at once, so both players count them alike.
/// </summary>
public class MultiplayerObjectsHandler<T> : IMultiplayerObjectsHandler where T : MonoBehaviour, IHandableMultiplayerObject
{
    private const ushort TEAM1_FIRST_ID = 0x8000;
    private const ushort TEAM2_FIRST_ID = 0xC000;

    private readonly MultiplayerObjectManager manager;
    private readonly string handlerName;

    private readonly Dictionary<ushort, T> objects = new Dictionary<ushort, T>();
    private readonly List<T> delayedObjects = new List<T>();

    private ushort nextSceneId;
    private ushort nextTeam1Id = TEAM1_FIRST_ID;
    private ushort nextTeam2Id = TEAM2_FIRST_ID;

    public MultiplayerObjectsHandler(MultiplayerObjectManager manager, string handlerName)
    {
        this.manager = manager;
        this.handlerName = handlerName;
    }

    public void RegisterNewObjectDelayed(T newObject)
    {
        delayedObjects.Add(newObject);
    }

    public void RegisterNewObjectImmidiatly(T newObject, bool byTeam1)
    {
        ushort id = byTeam1 ? nextTeam1Id++ : nextTeam2Id++;
        newObject.MultiplayerId = id;
        objects[id] = newObject;
    }

    public void RemoveObject(T objectToRemove)
    {
        // An object still waiting for its id holds no id yet.
        if (delayedObjects.Remove(objectToRemove))
            return;

        objects.Remove(objectToRemove.MultiplayerId);
    }

    public T GetObjectByIdOfType(ushort id)
    {
        objects.TryGetValue(id, out T result);
        return result;
    }

    /// <summary>
    /// Sends the new state of the object with this id to the other players.
    /// </summary>
    public void ObjectStateChanged(ushort id, int newState)
    {
        manager.SendObjectState(handlerName, id, (byte)newState);
    }

    public void AssignDelayedIds()
    {
        if (delayedObjects.Count == 0)
            return;

        foreach (T sceneObject in delayedObjects.OrderBy(o => o.transform.position.x).ThenBy(o => o.transform.position.y))
        {
            ushort id = nextSceneId++;
            sceneObject.MultiplayerId = id;
            objects[id] = sceneObject;
        }

        delayedObjects.Clear();
    }

    public void UpdateStateFromMultiplayer(ushort id, byte newState)
    {
        T target = GetObjectByIdOfType(id);

        // The object may already be gone here.
        if (target != null)
            target.UpdateStateFromMultiplayer(newState);
    }
}
