using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Base of every walking unit that fights (squad soldiers and engineers): movement to TargetToMove,
/// cover, and the bayonet fight. Decisions run in DoInFixedUpdate, every 0.15 s of game time.
/// </summary>
public abstract class GeneralSettings : Killable
{
    /// <summary>
    /// A unit that was given a new target less than this long ago (in 0.15 s steps) does not
    /// start a bayonet strike.
    /// </summary>
    public const float DELAYBEFORECANSTARTBAYONETFIGHT = 1f;

    [SerializeField] protected int health = 1;
    [SerializeField] protected float speed = 2f;
    protected float runningSpeed;
    protected float rushSpeed;

    public Collider2D hitCollider;

    protected Transform myTransform;
    protected Vector2 currentPosition;
    protected Vector2 targetToMove;
    protected float timeSinceTargetToMoveChanged;

    public CloserEnemies BayonetScript { get; set; }
    [HideInInspector] public bool hasBayonetScript;
    public CoverManagerSoldier ThisCoverManager { get; set; }
    [HideInInspector] public bool deactivateCoverZone;

    [HideInInspector] public bool BayonetFighting;
    [HideInInspector] public bool BayonetRoutineStarted;
    public float MinChanceBayonet;
    protected const int MaxRandomValueToKillBatonet = 100;
    protected float RandomValueToKillBayonet;
    [SerializeField] private Vector2 timeToBayonetFight = new Vector2(1f, 1.5f);

    public Killable TargetToKill;
    protected Vector2 TargetToKillPosition;

    public ushort MultiplayerId { get; set; }
    public bool NotifyMultiplayerOnDeath { get; set; } = true;

    private Coroutine bayonetRoutine;
    private bool isStopping;
    private float timeToStop;
    private float stoppingPassedTime;

    public Animator MyAnimator { get; private set; }
    public Rigidbody2D ThisRigidBody { get; private set; }
    public SpriteRenderer ThisSpriteRenderer { get; private set; }

    public Vector2 TargetToMove
    {
        get => targetToMove;
        set
        {
            // Only a new target restarts the count: a fighter re-stopped on his own spot keeps it.
            if (targetToMove != value)
                timeSinceTargetToMoveChanged = 0f;
            targetToMove = value;
        }
    }

    [HideInInspector] public Vector2 FinalPosition;

    public override Vector2 Position
    {
        get => currentPosition;
        set
        {
            myTransform.position = value;
            currentPosition = value;
        }
    }

    public override float PositionX => currentPosition.x;

    public virtual int SoldierSeed => 0;

    protected bool EnemyIsRight => TargetToKillPosition.x > currentPosition.x;

    protected bool CanStartBayonetFight => timeSinceTargetToMoveChanged >= DELAYBEFORECANSTARTBAYONETFIGHT;

    protected float TimeToBayonetFight => Random.Range(timeToBayonetFight.x, timeToBayonetFight.y);

    private void Awake()
    {
        SetComponetnts();
    }

    /// <summary>
    /// A unit that nobody initialized (an engineer) initializes itself; pooled soldiers are
    /// initialized by their squad before this runs.
    /// </summary>
    protected virtual void Start()
    {
        if (!initialized)
            Initialize();
    }

    private bool initialized;

    protected virtual void SetComponetnts()
    {
        myTransform = transform;
        MyAnimator = GetComponent<Animator>();
        ThisRigidBody = GetComponent<Rigidbody2D>();
        ThisSpriteRenderer = GetComponent<SpriteRenderer>();
        BayonetScript = GetComponentInChildren<CloserEnemies>();
    }

    public virtual void Initialize()
    {
        initialized = true;
        IsAlive = true;
        NotifyMultiplayerOnDeath = true;
        isStopping = false;
        BayonetRoutineStarted = false;
        TargetToKill = null;
        currentPosition = myTransform.position;
        TargetToMove = currentPosition;
    }

    public abstract void DoInFixedUpdate();

    public abstract void Vanish();

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    public void SetParent(Transform parent)
    {
        myTransform.SetParent(parent);
    }

    /// <summary>
    /// Puts the unit on its final position at once, facing left when lookLeft.
    /// </summary>
    public void Teleport(bool lookLeft)
    {
        targetToMove = FinalPosition;
        currentPosition = FinalPosition;
        ThisRigidBody.position = FinalPosition;
        myTransform.position = FinalPosition;
        ThisSpriteRenderer.flipX = lookLeft;
        LayerOrder();
    }

    public virtual void LayerOrder()
    {
        ThisSpriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(currentPosition.y);
    }

    public virtual void SetFaceDirection()
    {
        if (targetToMove.x < currentPosition.x)
            ThisSpriteRenderer.flipX = true;
        else if (targetToMove.x > currentPosition.x)
            ThisSpriteRenderer.flipX = false;
    }

    /// <summary>
    /// A standing fighter turns to the enemy it strikes.
    /// </summary>
    protected void SetFaceToEnemy()
    {
        if (!IsMoving && BayonetFighting && TargetToKill != null)
        {
            TargetToKillPosition = TargetToKill.Position;
            ThisSpriteRenderer.flipX = !EnemyIsRight;
        }
    }

    /// <summary>
    /// Only animator layer 'layer' gets weight 1 (layer 0 is the base layer and always counts).
    /// </summary>
    protected void ActivateLayer(int layer)
    {
        for (int i = 1; i < MyAnimator.layerCount; i++)
            MyAnimator.SetLayerWeight(i, i == layer ? 1f : 0f);
    }

    #region Cover
    public bool TryGoToCover(CoverManager cover)
    {
        if (ThisCoverManager == null)
            return false;

        return ThisCoverManager.TryGoToCover(cover, currentPosition);
    }

    public void ResetCover()
    {
        HasFullCover = false;
        if (ThisCoverManager != null)
            ThisCoverManager.TryResetCover();
    }

    /// <summary>
    /// Moving targets are harder to hit.
    /// </summary>
    public override int CalculateExtraChanceToLive()
    {
        return Convert.ToInt32(IsMoving) * MovingChanceToSurvive;
    }
    #endregion

    #region Health
    public override void Shooted(bool canBeKilled)
    {
        if (!canBeKilled || !IsAlive)
            return;

        health--;
        if (health <= 0)
            Kill();
    }

    public void KillWithoutNotifyMultiplayer()
    {
        NotifyMultiplayerOnDeath = false;
        Kill();
    }

    public DeathCaseForNetwok GetDeathCaseForNetwork()
    {
        if ((int)deathCause > 3 || !CanFlyByExplosion)
            return DeathCaseForNetwok.Other;

        return GetExplosionDeathCase(PositionX, explosionPosition.x, explosionPower);
    }

    /// <summary>
    /// Leaves the current sprite on the ground as a dead body.
    /// </summary>
    protected void AddDeadBody(bool countAsDeadPeople)
    {
        Pool.instance.CreateDeadBody(currentPosition, ThisSpriteRenderer.sprite, ThisSpriteRenderer.flipX);
        if (countAsDeadPeople)
            AllSquadsController.instance.DeadPeople++;
    }
    #endregion

    #region Bayonet
    public virtual void SetBayonetFight(bool value)
    {
        BayonetFighting = value;
    }

    public void AddSoldierToCloserEnemies(Killable enemy)
    {
        BayonetScript.AddEnemyToCloserEnemies(enemy);
    }

    public void ClearAllCloserEnemies()
    {
        if (hasBayonetScript)
            BayonetScript.ClearCloserEnemies();
    }

    public Vector2 GetEnemyPosition()
    {
        if (BayonetScript.closerEnemies.Count != 0)
            return BayonetScript.closerEnemies.RandomItem().Position;

        // (-100, -100) means no enemy is near.
        return new Vector2(-100, -100);
    }

    /// <summary>
    /// The first enemy met stops the unit after a short delay (0.1..0.5, seeded by SoldierSeed),
    /// counted by HandleStop.
    /// </summary>
    public void StopSoldier()
    {
        if (isStopping)
            return;

        isStopping = true;
        stoppingPassedTime = 0;
        Random.InitState(SoldierSeed);
        timeToStop = Random.Range(0.1f, 0.5f);
    }

    protected void HandleStop()
    {
        if (!isStopping)
            return;

        stoppingPassedTime += 0.15f;
        if (stoppingPassedTime < timeToStop)
            return;

        isStopping = false;
        if (BayonetFighting)
        {
            TargetToMove = currentPosition;
            ChooseTargetToKillBayonet();
        }
    }

    public virtual void DoInSetTargetForKill()
    {
        ChooseTargetToKillBayonet();
        BayonetScript.SetBayonetFight();
    }

    protected virtual void ChooseTargetToKillBayonet()
    {
        if (BayonetFighting && BayonetScript.closerEnemies.Count != 0)
            TargetToKill = BayonetScript.closerEnemies.RandomItem();
    }

    protected virtual float CaclulateChanceToKillBayonet()
    {
        return MinChanceBayonet * Random.Range(0.8f, 1.2f) +
            BayonetSkill * Random.Range(0.7f, 1.3f) -
            TargetToKill.BayonetSkill * Random.Range(0.7f, 1.3f) -
            Convert.ToInt32(TargetToKill.IsMoving) * 5 -
            Convert.ToInt32(TargetToKill.HasFullCover) * 3;
    }

    /// <summary>
    /// For units without their own actions: a standing fighter strikes once per
    /// TimeToBayonetFight.
    /// </summary>
    protected void KillByBayonet()
    {
        if (!IsMoving && BayonetFighting && !BayonetRoutineStarted && CanStartBayonetFight && TargetToKill != null)
            bayonetRoutine = StartCoroutine(BayonetFightRoutine());
    }

    /// <summary>
    /// A strike in progress is dropped when the unit moves.
    /// </summary>
    protected void CancelBayonet()
    {
        if (IsMoving && BayonetRoutineStarted)
        {
            StopCoroutine(bayonetRoutine);
            BayonetRoutineStarted = false;
        }
    }

    private IEnumerator BayonetFightRoutine()
    {
        BayonetRoutineStarted = true;

        if (Random.Range(0, 6) == 2 && CachedMath.InCameraViewBig(currentPosition.x))
            AudioManager.instance.PlayBayonetFightingSound(currentPosition.x - CachedMath.CameraPositionX);

        yield return CachedWaitTime.GetWaitTime(TimeToBayonetFight);

        if (IsAlive && TargetToKill != null && TargetToKill.gameObject.activeInHierarchy && BayonetFight.CanHitReachTarget(currentPosition, TargetToKill))
        {
            RandomValueToKillBayonet = Random.Range(0, MaxRandomValueToKillBatonet);
            if (RandomValueToKillBayonet < CaclulateChanceToKillBayonet())
            {
                TargetToKill.BayonetHited(LevelSettings.instance.IsMainPlayer);
                TargetToKill = null;
            }
        }

        BayonetRoutineStarted = false;
        ChooseTargetToKillBayonet();
    }
    #endregion
}
