/*
 * Runs a burning zone in a 2D scene. StartFireAt or StartFireWithTime places it, sets nearby
 * Destroyable objects on fire at once and activates the GameObject; after that, Update drives
 * three timers. The fast and slow timers scan differently sized boxes around the fire's start
 * position, rotated with the object, and queue any colliders not already queued. The third timer
 * takes one queued collider per interval and damages it. A BoxCollider2D trigger hurts Killable
 * units when they enter, and a timed fire hands itself back to Pool once its burn time has passed,
 * while EndFire just deactivates it.
 */
using System.Collections.Generic;
using Mirror;
using NaughtyAttributes;
using UnityEngine;

public class FireDamage : MonoBehaviour, IInitializeable
{
    /// <summary>
    /// Applied once, from OnTriggerEnter2D, to a unit whose ActiveZone collider enters the kill
    /// zone. onStayKillType is applied to units that the timed box scans find.
    /// </summary>
    [SerializeField] private KillType onEnterKillType = KillType.Exploded;
    [SerializeField] private KillType onStayKillType = KillType.Kill;

    /// <summary>
    /// Each scan cycle draws a new wait from this range, so with (2, 5) the fast box is checked
    /// again after a random 2 to 5 seconds.
    /// </summary>
    [Space, MinMaxSlider(1f, 10f), SerializeField] private Vector2 fastDamageWaitRange = new Vector2(2f, 5f);
    [MinMaxSlider(1f, 10f), SerializeField] private Vector2 slowDamageWaitRange = new Vector2(5f, 10f);
    /// <summary>
    /// Only one queued target is damaged per interval, so 0.2 seconds caps the rate at about five
    /// targets a second, however many are queued.
    /// </summary>
    [SerializeField] private float damageTargetsWaitTime = 0.2f;

    /// <summary>
    /// Full width and height of the overlap boxes, centred on currentPosition and turned by the
    /// object's z rotation.
    /// </summary>
    [Space] [SerializeField] private Vector2 fastDamageSize = new(4f, 30f);
    [SerializeField] private Vector2 slowDamageSize = new(9f, 30f);

    [SerializeField] private LayerMask fastDamageLayers;
    [SerializeField] private LayerMask slowDamageLayers;

    private BoxCollider2D killZone;

    private float fastDamageWaitTime;
    private float slowDamageWaitTime;

    private float fastDamagePassedTime;
    private float slowDamagePassedTime;
    private float damageTargetsPassedTime;

    /// <summary>
    /// Passed to Destroyable.Eliminate along with currentPosition.
    /// </summary>
    private bool byTeam1;
    private Vector2 currentPosition;

    /// <summary>
    /// Only a fire started through StartFireWithTime counts down to its own end; EndFire clears
    /// this flag.
    /// </summary>
    private bool hasEndTime;
    private float timeToEnd;
    private float passedTime;

    /// <summary>
    /// Fixed buffer for OverlapBoxNonAlloc: at most 128 hits are read per scan, and any beyond that
    /// are not returned.
    /// </summary>
    private Collider2D[] allTargetsToDamage = new Collider2D[128];
    /// <summary>
    /// Pending-damage queue shared by both scan timers and the damage timer. It is deduplicated on
    /// insert and consumed from the end.
    /// </summary>
    private List<Collider2D> targetsToDestroy = new(128);
    private List<Collider2D> targetsToSetOnFire = new(128);

    private bool initialized;

    /// <summary>
    /// Before Initialize has run, the getters read the BoxCollider2D directly, so they also work on
    /// an object whose Awake never ran, such as a prefab read by SetStatsByPrefab.
    /// </summary>
    public bool InstantKillZoneAviable
    {
        get => initialized ? killZone.enabled : GetComponent<BoxCollider2D>().enabled;
        set => killZone.enabled = value;
    }

    public Vector2 KillZoneSize
    {
        get => initialized ? killZone.size : GetComponent<BoxCollider2D>().size;
        set => killZone.size = value;
    }

    public Vector2 FastDamageZone
    {
        get => fastDamageSize;
        set => fastDamageSize = value;
    }
    public Vector2 SlowDamageZone
    {
        get => slowDamageSize;
        set => slowDamageSize = value;
    }

    /// <summary>
    /// The setter writes a fresh Euler angle, so any x or y rotation is reset to 0.
    /// </summary>
    public float RotationZ
    {
        get => transform.localEulerAngles.z;
        set => transform.localEulerAngles = new Vector3(0f, 0f, value);
    }

    private KillType OnEnterKillType
    {
        get => onEnterKillType;
        set => onEnterKillType = value;
    }

    private KillType OnStayKillType
    {
        get => onStayKillType;
        set => onStayKillType = value;
    }

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Idempotent: Awake and outside callers may both call it, and only the first call caches the
    /// collider.
    /// </summary>
    public void Initialize()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;
        killZone = GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// The flag and duration must be set before StartFireAt, because that call activates the object
    /// and Update starts counting down from then on.
    /// </summary>
    public void StartFireWithTime(Vector2 position, bool byTeam1, float timeToBurn)
    {
        hasEndTime = true;
        timeToEnd = timeToBurn;
        passedTime = 0f;
        StartFireAt(position, byTeam1);
    }

    public void StartFireAt(Vector2 position, bool byTeam1)
    {
        // The position is cached in currentPosition because every later box scan is centred on it
        // rather than on the live transform.
        transform.position = position;
        currentPosition = position;
        this.byTeam1 = byTeam1;
        fastDamagePassedTime = 0f;
        slowDamagePassedTime = 0f;
        damageTargetsPassedTime = 0f;

        // Fresh random waits for each start, so fires started together do not scan in step.
        fastDamageWaitTime = Random.Range(fastDamageWaitRange.x, fastDamageWaitRange.y);
        slowDamageWaitTime = Random.Range(slowDamageWaitRange.x, slowDamageWaitRange.y);

        passedTime = 0f;
        targetsToDestroy.Clear();

        // Ignition runs before SetActive, so nearby objects catch fire even if the first timed
        // scan is seconds away.
        SetTargetsOnFireOnStart();
        gameObject.SetActive(true);
    }

    public void EndFire()
    {
        hasEndTime = false;
        gameObject.SetActive(false);
        targetsToDestroy.Clear();
    }

    /// <summary>
    /// Copies zone sizes, rotation and kill types from a template, so one pooled instance can take
    /// on the look of different fire prefabs.
    /// </summary>
    public void SetStatsByPrefab(FireDamage prefab)
    {
        InstantKillZoneAviable = prefab.InstantKillZoneAviable;
        KillZoneSize = prefab.KillZoneSize;
        FastDamageZone = prefab.FastDamageZone;
        SlowDamageZone = prefab.SlowDamageZone;
        RotationZ = prefab.RotationZ;
        OnEnterKillType = prefab.OnEnterKillType;
        OnStayKillType = prefab.OnStayKillType;
    }

    /// <summary>
    /// The scans run before the damage timer, so a collider queued in this frame can be damaged in
    /// the same frame.
    /// </summary>
    private void Update()
    {
        float deltaTime = Time.deltaTime;
        FastDamageTimer(deltaTime);
        SlowDamageTimer(deltaTime);
        DamageTargetsTimer(deltaTime);

        if (hasEndTime)
        {
            ReduceBurningTime(deltaTime);
        }
    }

    /// <summary>
    /// Only sets Destroyable objects in the slow box on fire, each for a random duration from the
    /// slow wait range. Eliminate is left to the queued damage later.
    /// </summary>
    private void SetTargetsOnFireOnStart()
    {
        targetsToSetOnFire.Clear();
        FindNewTargetsToDamage(slowDamageSize, slowDamageLayers, targetsToSetOnFire);

        // Colliders without a Destroyable component on the same GameObject are skipped.
        for (int i = targetsToSetOnFire.Count, x = 0; x < i; x++)
        {
            Destroyable destroyable = targetsToSetOnFire[x].GetComponent<Destroyable>();
            if (destroyable != null)
            {
                destroyable.SetOnFire(Random.Range(slowDamageWaitRange.x, slowDamageWaitRange.y));
            }
        }
        targetsToSetOnFire.Clear();
    }

    private void FastDamageTimer(float deltaTime)
    {
        fastDamagePassedTime += deltaTime;

        // When the elapsed time passes the current wait, the timer resets to 0, draws a new wait
        // and adds the fast-box hits to the shared queue.
        if (fastDamagePassedTime > fastDamageWaitTime)
        {
            fastDamagePassedTime = 0f;
            fastDamageWaitTime = Random.Range(fastDamageWaitRange.x, fastDamageWaitRange.y);

            FindNewTargetsToDamage(fastDamageSize, fastDamageLayers, targetsToDestroy);
        }
    }

    private void SlowDamageTimer(float deltaTime)
    {
        slowDamagePassedTime += deltaTime;

        // Same cycle as the fast timer, but with the larger slow box, its own layers and the
        // longer wait range.
        if (slowDamagePassedTime > slowDamageWaitTime)
        {
            slowDamagePassedTime = 0f;
            slowDamageWaitTime = Random.Range(slowDamageWaitRange.x, slowDamageWaitRange.y);

            FindNewTargetsToDamage(slowDamageSize, slowDamageLayers, targetsToDestroy);
        }
    }

    private void DamageTargetsTimer(float deltaTime)
    {
        damageTargetsPassedTime += deltaTime;
        if (damageTargetsPassedTime > damageTargetsWaitTime)
        {
            // Subtracting the interval keeps the overshoot; with 0.2 and a 0.25 elapsed time, 0.05
            // carries into the next check.
            damageTargetsPassedTime -= damageTargetsWaitTime;

            int count = targetsToDestroy.Count;
            if (count == 0)
            {
                return;
            }

            // Taking the last element makes RemoveAt cheap, so targets are handled newest-first.
            int index = count - 1;
            Collider2D target = targetsToDestroy[index];
            targetsToDestroy.RemoveAt(index);

            // A queued collider whose object was destroyed meanwhile compares equal to null under
            // Unity's rules and is dropped.
            if (target == null)
            {
                return;
            }

            DamageTarget(target);
        }
    }

    /// <summary>
    /// Only colliders tagged ActiveZone count; the Killable is looked up on the collider's parent.
    /// The IsMainPlayer result is passed on as canKill rather than blocking the call.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D enteredCollider)
    {
        if (enteredCollider.CompareTag("ActiveZone"))
        {
            bool canKill = LevelSettings.instance.IsMainPlayer;
            Killable killable = enteredCollider.transform.parent.GetComponent<Killable>();
            ApplyDamageToTarget(killable, onEnterKillType, canKill);
        }
    }

    /// <summary>
    /// A unit hit by a timed scan is damaged only when IsMainPlayer is true. Any other collider
    /// with a Destroyable is set on fire and then eliminated.
    /// </summary>
    private void DamageTarget(Collider2D targetCollider)
    {
        if (targetCollider.CompareTag("ActiveZone"))
        {
            bool killByPlayer = LevelSettings.instance.IsMainPlayer;
            if (killByPlayer)
            {
                Killable killable = targetCollider.transform.parent.GetComponent<Killable>();
                ApplyDamageToTarget(killable, onStayKillType, killByPlayer);
            }
        }
        else if (targetCollider.GetComponent<Destroyable>())
        {
            Destroyable destroyable = targetCollider.GetComponent<Destroyable>();

            destroyable.SetOnFire(Random.Range(slowDamageWaitRange.x, slowDamageWaitRange.y));
            destroyable.Eliminate(currentPosition, byTeam1);
        }
    }

    private void FindNewTargetsToDamage(Vector2 searchZoneSize, LayerMask layer, List<Collider2D> targets)
    {
        float zRotationAngle = transform.localEulerAngles.z;
        // The box turns with the object's local z rotation, so a rotated fire scans a rotated
        // area.
        int targetsCount = Physics2D.OverlapBoxNonAlloc(currentPosition, searchZoneSize, zRotationAngle, allTargetsToDamage, layer);
        for(int i = 0; i < targetsCount; i++)
        {
            Collider2D target = allTargetsToDamage[i];
            // Contains keeps a collider found by both scans, or by several cycles, from being
            // queued twice.
            if (!targets.Contains(target))
            {
                targets.Add(target);
            }
        }
    }

    /// <summary>
    /// Maps each kill type to its Killable call. Every type but Kill forwards canKill to the
    /// target; Kill does nothing at all when canKill is false.
    /// </summary>
    private void ApplyDamageToTarget(Killable target, KillType killType, bool canKill)
    {
        switch (killType)
        {
            case KillType.Exploded:
                target.Exploded(1, canKill);
                break;
            case KillType.Shrapnel:
                target.ShrapnelHit(false, canKill);
                break;
            case KillType.Bullet:
                target.Shooted(canKill);
                break;
            case KillType.Kill:
                if (canKill)
                {
                    target.Kill();
                }
                break;
            case KillType.ExplodedGrenade:
                target.ExplodedByGrenade(canKill);
                break;
        }
    }

    private void ReduceBurningTime(float deltaTime)
    {
        passedTime += deltaTime;

        // Hands the fire back to Pool once the elapsed time passes the burn time; with timeToBurn
        // 3, this happens on the first frame after 3 seconds.
        if (passedTime > timeToEnd)
        {
            Pool.instance.ReturnFireDamage(this);
        }
    }

    private enum KillType
    {
        Exploded,
        Shrapnel,
        Bullet,
        Kill,
        ExplodedGrenade
    }
}
