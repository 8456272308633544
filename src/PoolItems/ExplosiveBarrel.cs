/*
 * A pooled barrel that, once triggered, burns and then sets off a randomized series of explosions,
 * ends with one at its centre, leaves a pit decal and returns to the pool. A hit close to the
 * sender explodes it without an initial wait; a farther hit waits a long random delay. Each
 * trigger is sent to the multiplayer handler as an ExplodeType byte, and a received byte replays
 * it with one second taken off the wait. The state moves from Chilling to Flaming, then Exploding,
 * then Exploded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
namespace PoolItems
{
    public class ExplosiveBarrel : Destroyable, IPoolable, IHandableMultiplayerObject, IPosition
    {
        public ushort MultiplayerId { get; set; }
        /// <summary>
        /// Cached at Initialize and OnGetedFromPool rather than read from the transform.
        /// </summary>
        public Vector2 Position
        {
            get
            {
                return position;
            }
        }
        public float PositionX
        {
            get
            {
                return position.x;
            }
        }

        /// <summary>
        /// The count is drawn with the exclusive integer Random.Range(0, max), so the default of 5
        /// gives 0 to 4 scattered explosions plus the final one at the centre.
        /// </summary>
        [Range(1, 10)]
        [SerializeField] private int maxExplosionsCount = 5;
        [MinMaxSlider(0, 5)]
        [SerializeField] private Vector2 delayBetweenExplosionsRange = new Vector2(0, 1);
        [SerializeField] private float maxDistanceFromCenter = 2.5f;
        [Space]
        [MinMaxSlider(0, 5)]
        [SerializeField] private Vector2 delayBeforeStartExplosionShort = new Vector2(0, 1);
        [MinMaxSlider(0, 10)]
        [SerializeField] private Vector2 delayBeforeStartExplosionLong = new Vector2(2, 5);

        /// <summary>
        /// A sender at or within this distance (1.2 by default) takes the immediate path in
        /// Eliminate. For example, a sender 1.0 away explodes the barrel at once, while one 2.0
        /// away takes the delayed path.
        /// </summary>
        [Space]
        [SerializeField] private float distanceToImmidiatlyExplode = 1.2f;

        private Vector2 position;
        private bool initialized;
        private SpriteRenderer spriteRenderer;

        private BarrelState state;

        private MultiplayerObjectsHandler<ExplosiveBarrel> ThisMultiplayerObjectHandler
        {
            get
            {
                return MultiplayerObjectManager.Instance.GetObjectsHandler<ExplosiveBarrel>();
            }
        }

        /// <summary>
        /// The barrel's own Random state, restored before each batch of draws and saved after it,
        /// so its sequence continues from where it stopped rather than from the global state.
        /// </summary>
        private Random.State lastState;
        private List<float> timeBetweenExplosions;

        private void Start()
        {
            Initialize(true);
        }

        public override void Eliminate(Vector2 senderPosition, bool byTeam1)
        {
            if (VectorExtentions.Distance2D(senderPosition, position) <= distanceToImmidiatlyExplode)
            {
                ExplodeBarrelImmidiatly(0, true);
            }
            else
            {
                ExplodeBarrelDelayed(0, true);
            }
        }

        public void ExplodeBarrelImmidiatly(float minustWaitTime, bool notifyMultiplayer)
        {
            // Allowed from Chilling and Flaming, so an immediate trigger can overtake a barrel
            // that is still burning on a delayed run.
            if (state == BarrelState.Exploding || state == BarrelState.Exploded)
            {
                return;
            }

            // Replays from multiplayer pass false, so the state is not sent back.
            if (notifyMultiplayer)
                ThisMultiplayerObjectHandler.ObjectStateChanged(MultiplayerId, (byte)ExplodeType.Immidiatly);

            // Stops the pending delayed Explode coroutine so that only one run continues.
            StopAllCoroutines();
            StartCoroutine(Explode(true, false, minustWaitTime));
        }

        public void ExplodeBarrelDelayed(float minusWaitTime, bool notifyMultiplayer)
        {
            // Only an untouched barrel starts a delayed run. Once the barrel is burning, further
            // delayed triggers are ignored.
            if (state != BarrelState.Chilling)
            {
                return;
            }

            if (notifyMultiplayer)
                ThisMultiplayerObjectHandler.ObjectStateChanged(MultiplayerId, (byte)ExplodeType.Delayed);

            StartCoroutine(Explode(true, true, minusWaitTime));
        }

        public void Initialize(bool fromStart)
        {
            if (initialized)
            {
                return;
            }

            // Guarded so the barrel is set up only once. Later reuse goes through OnGetedFromPool,
            // which depends on the renderer and list created here.
            initialized = true;
            state = BarrelState.Chilling;
            position = transform.position;
            spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
            spriteRenderer.sprite = EnviormentManager.instance.GetExplosiveBarrelSprite(false);
            timeBetweenExplosions = new List<float>(maxExplosionsCount);
            ResetStateAndSeed(position);

            // A barrel started from Start registers on the delayed path. Pooled barrels register
            // immediately in OnGetedFromPool.
            if (fromStart)
                ThisMultiplayerObjectHandler.RegisterNewObjectDelayed(this);

        }

        public void OnGetedFromPool(Vector3 position, bool byTeam1)
        {
            state = BarrelState.Chilling;
            this.position = position;
            transform.position = position;
            spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
            spriteRenderer.sprite = EnviormentManager.instance.GetExplosiveBarrelSprite(false);
            ResetStateAndSeed(position);

            ThisMultiplayerObjectHandler.RegisterNewObjectImmidiatly(this, byTeam1);
            gameObject.SetActive(true);
        }

        public void OnReturnedToPool()
        {
            // Only deactivates the object. Explode removes the barrel from the multiplayer handler
            // just before it returns it to the pool.
            gameObject.SetActive(false);
        }

        public void UpdateStateFromMultiplayer(byte newState)
        {
            // Unknown bytes fall through to default and are ignored.
            ExplodeType explodeType = (ExplodeType)newState;

            switch (explodeType)
            {
                case ExplodeType.Immidiatly:
                    ExplodeBarrelImmidiatly(1, false);
                    break;
                case ExplodeType.Delayed:
                    ExplodeBarrelDelayed(1, false);
                    break;
                default:
                    break;
            }
        }

        private IEnumerator Explode(bool byTeam1, bool delayed, float minusWaitTime)
        {
            // Flaming blocks further delayed triggers but still lets an immediate trigger take
            // over.
            state = BarrelState.Flaming;
            Vector2 originPosition = transform.position;

            timeBetweenExplosions.Clear();
            Random.state = lastState;
            int explosionsCount = Random.Range(0, maxExplosionsCount);
            float fullTimeDuration = 0;

            for (int i = 0; i < explosionsCount; i++)
            {
                float single = Random.Range(delayBetweenExplosionsRange.x, delayBetweenExplosionsRange.y);
                timeBetweenExplosions.Add(single);
                fullTimeDuration += single;
            }

            float startWaitTime;

            if (delayed)
                startWaitTime = Random.Range(delayBeforeStartExplosionLong.x, delayBeforeStartExplosionLong.y);
            else
                startWaitTime = Random.Range(delayBeforeStartExplosionShort.x, delayBeforeStartExplosionShort.y);

            // For example, a long delay rolled at 3 with the remote reduction of 1 waits 2
            // seconds.
            startWaitTime -= minusWaitTime;

            Vector2 firePosition = originPosition;
            firePosition.y += 0.5f;
            float fireShowanceTime = 1;
            // Start wait 3 and delays summing to 2 give a fire duration of 3 + 2 - 1 = 4.
            float fireDuration = startWaitTime + fullTimeDuration - fireShowanceTime;

            ShootsManager.instance.ShowFire(firePosition, Fire.Type.Medium, false, 0, fireShowanceTime, fireDuration, false);
            lastState = Random.state;

            // The start wait is only awaited on the delayed path. An immediate run still uses it
            // in the fire duration but starts exploding at once.
            if (delayed)
                yield return CachedWaitTime.GetWaitTime(startWaitTime);

            state = BarrelState.Exploding;
            spriteRenderer.sprite = EnviormentManager.instance.GetExplosiveBarrelSprite(true);
            for (int i = 0; i < explosionsCount; i++)
            {
                Random.state = lastState;
                Vector2 explosionPosition = originPosition + Random.insideUnitCircle * Random.Range(0, maxDistanceFromCenter);
                // Only the values 0 and 1 out of 0 to 9 pick the fire variant, which is about one
                // explosion in five.
                if (Random.Range(0, 10) < 2)
                {
                    ExplosiveManager.instance.ExplodeCanonHitExplosionWithFire(explosionPosition, byTeam1,
                        true, true, true, true);
                }
                else
                {
                    ExplosiveManager.instance.ExplodeCanonHitExplosion(explosionPosition, byTeam1,
                        true, true, true, false);
                }

                // Saved before yielding, so other Random users during the wait do not shift the
                // next offset.
                lastState = Random.state;
                yield return CachedWaitTime.GetWaitTime(timeBetweenExplosions[i]);
            }

            // This centre explosion happens even when the count rolled 0.
            ExplosiveManager.instance.ExplodeCanonHitExplosionWithFire(originPosition, byTeam1,
                true, true, true, true);

            Sprite barrelPitSprite = EnviormentManager.instance.GetExplodedBarrelPitSprite();
            Pool.instance.AddDecal(barrelPitSprite, originPosition, CachedMath.RandomBool, CachedColors.explodedBarrelPit);

            state = BarrelState.Exploded;

            ThisMultiplayerObjectHandler.RemoveObject(this);
            Pool.instance.GetPool<ExplosiveBarrel>().ReturnItem(this);
        }

        private void ResetStateAndSeed(Vector2 position)
        {
            // Reseeds from the position given, so reuse at a new position restarts the sequence
            // from that position's seed.
            Random.InitState(Recource.GetSeedByPosition(position));
            lastState = Random.state;
        }

        private enum BarrelState
        {
            Chilling,
            Flaming,
            Exploding,
            Exploded
        }
    }
}
