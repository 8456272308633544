/*
 * Shared base for pooled pickups that soldiers collect by touching them with an ActiveZone
 * collider. Initialize caches the multiplayer handler and registers the pickup. A pickup or a
 * destruction each report a byte state to that handler, and a state received back replays the same
 * ending locally. Subclasses supply the reward, the decal and the pool to return to.
 */
using UnityEngine;

namespace PoolItems
{
    public abstract class SoldierPickUp : Destroyable, IPoolable, IHandableMultiplayerObject, IPosition
    {
        /// <summary>
        /// Sent as bytes through ObjectStateChanged: PickedUp is 0 and Destroyed is 1.
        /// </summary>
        private enum StatesFromMultiplayer : byte
        {
            PickedUp,
            Destroyed
        }

        public ushort MultiplayerId { get; set; }

        /// <summary>
        /// Read live from the transform, unlike a cached field.
        /// </summary>
        public Vector2 Position
        {
            get
            {
                return transform.position;
            }
        }

        public float PositionX
        {
            get
            {
                return transform.position.x;
            }
        }

        private bool initialized;

        protected MultiplayerObjectsHandler<SoldierPickUp> multiplayerObjectsHandler;

        private void Start()
        {
            Initialize(true);
        }

        /// <summary>
        /// Runs only once. From Start it passes true and registers on the delayed path, and the
        /// InializeOnStart hook runs whichever way it was called.
        /// </summary>
        public void Initialize(bool fromStart)
        {
            if (initialized)
            {
                return;
            }

            initialized = true;
            multiplayerObjectsHandler = MultiplayerObjectManager.Instance.GetObjectsHandler<SoldierPickUp>();
            if (fromStart)
                multiplayerObjectsHandler.RegisterNewObjectDelayed(this);

            InializeOnStart();
        }

        protected abstract void InializeOnStart();

        public override void Eliminate(Vector2 senderPosition, bool byTeam1)
        {
            // The state is reported before the decal is spawned and the object goes back to its
            // pool.
            multiplayerObjectsHandler.ObjectStateChanged(MultiplayerId, (byte)StatesFromMultiplayer.Destroyed);
            SpawnDestroyedSprite();
            ReturnToPool();
        }

        public virtual void OnGetedFromPool(Vector3 position, bool byTeam1)
        {
            transform.position = position;
            gameObject.SetActive(true);
            multiplayerObjectsHandler.RegisterNewObjectImmidiatly(this, true);
        }

        public virtual void OnReturnedToPool()
        {
            // Unregisters from the multiplayer handler before deactivating.
            multiplayerObjectsHandler.RemoveObject(this);
            gameObject.SetActive(false);
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            GameObject go = collision.gameObject;

            if (go.CompareTag("ActiveZone"))
            {
                // The team comes from the zone parent's tag: Team1 means team 1, and any other tag
                // counts as team 2.
                bool team1 = go.transform.parent.CompareTag("Team1");
                multiplayerObjectsHandler.ObjectStateChanged(MultiplayerId, (byte)StatesFromMultiplayer.PickedUp);
                OnPickedUp(team1);
            }
        }

        protected abstract void OnPickedUp(bool byTeam1);

        protected abstract void ReturnToPool();

        protected abstract void SpawnDestroyedSprite();

        public void UpdateStateFromMultiplayer(byte newState)
        {
            StatesFromMultiplayer stateMultiplayer = (StatesFromMultiplayer)newState;
            switch (stateMultiplayer)
            {
                case StatesFromMultiplayer.PickedUp:
                    // On this side the pickup is only removed, and OnPickedUp's reward is not
                    // applied.
                    ReturnToPool();
                    break;
                case StatesFromMultiplayer.Destroyed:
                    // Reuses Eliminate so the destroyed decal appears here as well.
                    Eliminate(transform.position, false);
                    break;
                default:
                    break;
            }
        }
    }
}
