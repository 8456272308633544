/*
 * Base class for resource objects whose damage moves through states 0 to 4, which are shared over
 * multiplayer. Awake caches components and position and calls OnAwake. Start registers the object
 * with the multiplayer handler and calls OnStart. Subclasses react to changes through StateUpdated
 * and SkippedState and implement FullDestroy.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class RecourceDestroy : Destroyable, IHandableMultiplayerObject, IMultiplayerObject, IPosition
{
    [HideInInspector]
    public UnityEvent OnRecourceDestroyed = new UnityEvent();
    protected Recource recources;
    protected SpriteRenderer thisSpriteRenderer;
    /// <summary>
    /// -1 means no state has been reached yet; 4 is the final state and unregisters the object.
    /// </summary>
    private int currentState = -1;
    private Vector2 currentPosition;

    public int CurrentState => currentState;
    public ushort MultiplayerId { get; set; }
    public Vector2 Position => currentPosition;
    public float PositionX => currentPosition.x;

    protected MultiplayerObjectsHandler<RecourceDestroy> MultiplayerHandler =>
        MultiplayerObjectManager.Instance.GetObjectsHandler<RecourceDestroy>();

    private void Awake()
    {
        recources = GetComponent<Recource>();
        thisSpriteRenderer = GetComponent<SpriteRenderer>();
        // The position is cached once, so Position and PositionX do not follow later movement.
        currentPosition = transform.position;
        OnAwake();
    }

    private void Start()
    {
        RegisterObject();
        OnStart();
    }

    public abstract void FullDestroy();

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnStart()
    {
    }

    private void RegisterObject()
    {
        MultiplayerHandler.RegisterNewObjectDelayed(this);
    }

    private void UnRegisterObject()
    {
        MultiplayerHandler.RemoveObject(this);
    }

    protected virtual void SkippedState(int skippedStateIndex)
    {
    }

    public void SetNewState(int newState, bool notifyMultiplayer = true)
    {
        // Values outside 0 to 4 are dropped without any effect.
        if (newState < 0 || newState > 4)
        {
            return;
        }

        if (currentState != newState)
        {
            if (notifyMultiplayer)
            {
                MultiplayerHandler.ObjectStateChanged(MultiplayerId, (byte) newState);
            }

            if (newState == 4)
            {
                UnRegisterObject();
            }

            // If States from client and server does not match
            if (newState - currentState != 1)
            {
                // Only the first skipped state is reported. A move from 1 to 3 calls
                // SkippedState(2) once, and a move from 1 to 4 also calls only SkippedState(2).
                SkippedState(currentState + 1);
            }

            currentState = newState;
            StateUpdated(newState);
        }
    }

    public void UpdateStateFromMultiplayer(byte stateFromNewtork)
    {
        int state = stateFromNewtork;
        // States at or behind the current one are ignored. A newer state goes through the Recource
        // count rather than straight to SetNewState.
        if (currentState >= state)
        {
            return;
        }

        recources.SetRecourceCountByState(state);
    }

    protected abstract void StateUpdated(int newState);
}
