/*
 * Runs one infantry private: each soldier update it moves toward a target point, picks at most one
 * timed action (bayonet strike, rifle shot or reload) and switches sprite animations to match. On
 * death it spawns a dying or flying body, reports the death and returns itself to the pool.
 * CustomFixedUpdate moves the rigidbody toward targetToMove, while DoInFixedUpdate runs
 * SetVariables, then StartNewAction, then ticks currentAction. Actions are nested objects holding
 * a start delegate, a can-start check and a timer; when the timer runs out they call back
 * PerformShoot, PerformBayonetFight or the reload callbacks, and these clear currentAction so a
 * new one can be chosen. Every animation change goes through SetAnimation, which records
 * previousAnimation, and OnAnimationEnd from the SpriteAnimator chains follow-up animations.
 */
using System;

using UnityEngine;

/// <summary>
/// A squad soldier whose behaviour is split between movement in SetVariables, action selection in
/// StartNewAction and animation in SetAnimation, all sharing currentAction, previousAnimation and
/// the movement flags.
/// </summary>
public class PvtSoldier : SquadSoldier 
{
    /// <summary>
    /// Logical animation requests; SetAnimation maps each one to a concrete clip hash depending on
    /// isSitting, isLineStay, rushing and the previous animation.
    /// </summary>
    protected enum PvtAnimationType
    {
        Idle,
        Run,
        Aim,
        TotalAim,
        Aim_End,
        Shoot,
        Reload,
        Reload_End,
        Dead,
        Bayonet,
        Throw_Wait,
        Throw_Grenade
    }

    /// <summary>
    /// Records which action phase is running; it is reset to None wherever currentAction is
    /// cleared.
    /// </summary>
    protected enum CurrentActionState
    {
        None,
        Bayonet,
        Shoot,
        ReloadStart,
        Reloading,
        GrenadeThrow,
        ShotgunShoot
    }
    
    /// <summary>
    /// Chooses between the line and non-line variants of the idle, aim-start and aim-end clips.
    /// </summary>
    private bool isLineStay = true;
    private SpriteAnimator sprAnimator;

    /// <summary>
    /// Per-soldier playback speed picked in Initialize, between 0.7 and 1.3.
    /// </summary>
    private float animatorMaxSpeed;

    /// <summary>
    /// Gates CanStartShootAction; Initialize sets it to false when the squad has an officer.
    /// </summary>
    public bool CanShoot = true;

    protected bool isSitting;

    /// <summary>
    /// Index into idDead, picked from 0 to 3 in Initialize; its range must match the four entries
    /// of idDead.
    /// </summary>
    protected int RandomAnimOfDeath;

    [Space]
    protected bool EnemyIsNear;
    /// <summary>
    /// Cleared by PerformShoot and set again by PerformEndReload; CanStartReloadAction is simply
    /// its negation.
    /// </summary>
    public bool HasAmmo;
    private int ammoCount = 1;
    private int maxAmmo = 1;

    [HideInInspector]
    public float FacticalDistanceToEnemy;

    public float CoefficientMorale = 1f; //прижатость к земле
    public float FirstChanceToShoot = 50; //Шанс выстрела перед началом расчетов
    public const int AddChanceToShootByFlagMan = 2; //Шанс выстрела если есть флаг
    public const int AddChanceToShootByOfficer = 7; //Шанс выстрела если есть офицер (в солдат- рота)

    /// <summary>
    /// Index into idBayonet, picked from 0 to 2 when a bayonet target is chosen; it must stay below
    /// the three entries of idBayonet.
    /// </summary>
    private int typeOfBayonetFight;
    /// <summary>
    /// Set by SetRush; it picks the rush clip for Run and decides whether a death while moving uses
    /// DeadWhileRushing.
    /// </summary>
    private bool rushing;

    /// <summary>
    /// Checked in order by StartNewAction, so earlier entries take priority; the default order is
    /// bayonet, shoot, reload.
    /// </summary>
    protected SoldierAction[] aviableActions = new SoldierAction[0];

    /// <summary>
    /// The action being ticked each update; null means the soldier is free to start a new one.
    /// </summary>
    protected SoldierAction currentAction;
    protected DelayedAction shootAction;
    protected DelayedAction bayonetFightAction;
    protected ReloadAction reloadAction;
    [SerializeField]
    protected CurrentActionState currentActionState;

    /// <summary>
    /// Last animation type passed to SetAnimation (TotalAim is stored as Aim); used to skip replays
    /// and to decide transitions.
    /// </summary>
    protected PvtAnimationType previousAnimation;

    /// <summary>
    /// Clip hashes filled once by the static constructor and passed to
    /// SpriteAnimator.PlayAnimation.
    /// </summary>
    public static readonly int idIdle;
    public static readonly int idIdleStand;
    public static readonly int idIdleSit;
    public static readonly int idRun;
    public static readonly int idAimEnd;
    public static readonly int idAimEndNonLine;
    public static readonly int idAimStart;
    public static readonly int idAimStartNonLine;
    public static readonly int idAimStand;
    public static readonly int idAimSit;
    public static readonly int idShootSit;
    public static readonly int idShootStand;
    public static readonly int idReloadStandStart;
    public static readonly int idReloadStandEnd;
    public static readonly int idReloadSitStart;
    public static readonly int idReloadSitEnd;
    public static readonly int idRush;
    public static readonly int idThrowWait;
    public static readonly int idThrowGrenade;
    public static readonly int idFromRunToRush; 
    /// <summary>
    /// Four death clips indexed by RandomAnimOfDeath.
    /// </summary>
    public static readonly int[] idDead;
    /// <summary>
    /// Three bayonet clips indexed by typeOfBayonetFight.
    /// </summary>
    public static readonly int[] idBayonet;

    public bool IsSitting { get => isSitting; set => isSitting = value; }
    public override int SoldierSeed => seed;

    /// <summary>
    /// Acts only on a change of value: becoming near while standing idle starts aiming, and
    /// becoming far while standing in Aim plays the aim-end clip. A moving soldier only gets the
    /// flag updated; SetVariables picks Aim or Idle when he stops.
    /// </summary>
    public void SetEnemyIsNear(bool value)
    {
        if (value && !EnemyIsNear)
        {
            if (!IsMoving && previousAnimation == PvtAnimationType.Idle)
            {
                SetAnimation(PvtAnimationType.Aim); //начинаем целиться
            }
        }
        else if (!value && EnemyIsNear)
        {
            if (!IsMoving && previousAnimation == PvtAnimationType.Aim)
            {
                SetAnimation(PvtAnimationType.Aim_End); //прекращаем целиться
            }
        }
        EnemyIsNear = value;
    }

    public override Vector2 Position { get => currentPosition; set => myTransform.localPosition = value; }

    public bool IsLineStay { get => isLineStay; set => isLineStay = value; }

    public override float PositionX => currentPosition.x;

    /// <summary>
    /// Faces the sprite toward the movement target: flipX true means facing left. When the target
    /// has the same x the current facing is kept.
    /// </summary>
    public override void SetFaceDirection()
    {
        if (!IsAlive)
        {
            return;
        }
        if (targetToMove.x < currentPosition.x)
        {
            ThisSpriteRenderer.flipX = true;
            return;
        }

        if (targetToMove.x > currentPosition.x)
        {
            ThisSpriteRenderer.flipX = false;
        }
    }

    /// <summary>
    /// Subscribes to AnimationEnd before building the actions; InitializeActions must run before
    /// SetActionsArray, because the array copies the action references.
    /// </summary>
    protected override void SetComponetnts()
    {
        base.SetComponetnts();
        sprAnimator = GetComponent<SpriteAnimator>();
        sprAnimator.AnimationEnd += OnAnimationEnd;
        InitializeActions();
        SetActionsArray();
    }

    /// <summary>
    /// Creates the three action objects once per component setup; each pairs a start method and a
    /// can-start check with the callback its timer fires. Subclasses can override this to add more
    /// actions.
    /// </summary>
    protected virtual void InitializeActions()
    {
        bayonetFightAction = new(
            startAction: StartBayoneFightAction,
            canStartAction: CanStartBayonetFightAction,
            actionToPerform: PerformBayonetFight
        );
        shootAction = new(
            startAction: StartShootAction,
            canStartAction: CanStartShootAction,
            actionToPerform: PerformShoot
        );
        reloadAction = new(
            startAction: StartReloadAction,
            canStartAction: CanStartReloadAction,
            soldier: this
        );
    }

    /// <summary>
    /// Array order sets priority: a bayonet fight is tried before a shot, and a shot before a
    /// reload.
    /// </summary>
    protected virtual void SetActionsArray()
    {
        aviableActions = new SoldierAction[]
        {
            bayonetFightAction,
            shootAction,
            reloadAction
        };
    }

    /// <summary>
    /// Resets a pooled soldier for reuse: movement, rush and enemy flags, a random death clip and
    /// animator speed, a health-based animator controller, full ammo, combat chances copied from
    /// the squad info, no running action, and a starting animation of Run or Idle.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        SetRush(false);
        SetEnemyIsNear(false);

        // With an officer present the soldier starts unable to shoot.
        CanShoot = !headSquadScript.HasOfficer;

        RandomAnimOfDeath = UnityEngine.Random.Range(0, 4);
        deathCause = DiedBy.Other;

        sprAnimator.enabled = true;
        animatorMaxSpeed = UnityEngine.Random.Range(0.7f, 1.3f); 
        sprAnimator.Speed = animatorMaxSpeed;

        // Soldiers with more than 1 health get a controller chosen by health; others use the plain
        // private controller.
        if (health > 1)
        {
            sprAnimator.Controller = generalSquadInfo.Sprites.GetSoldierAnimatorByHp(health);
        }
        else
        {
            sprAnimator.Controller = generalSquadInfo.Sprites.SoldierPvtController;
        }

        HasAmmo = true;

        // Ammo counters are reset from the squad info; HasAmmo is the flag the actions check.
        maxAmmo = generalSquadInfo.MaxAmmoCount;
        ammoCount = maxAmmo;
        
        FirstChanceToShoot = generalSquadInfo.ChanceToShoot;
        MinChanceBayonet = generalSquadInfo.MinChanceBayonet;
        BayonetSkill = generalSquadInfo.BayonetSkill;
        ((BayonetFightSquad)BayonetScript).ChanceToKillOnCharge = generalSquadInfo.ChanceToKillOnCharge;
        CoverChanceToSurvive = generalSquadInfo.CoverChanceToSurvive;
        MovingChanceToSurvive = generalSquadInfo.MovingChanceToSurvive;
        AddChanceToSurviveByShoot = generalSquadInfo.AdditionalChanceToSurvive;

        // Clears any action left over from the previous use of this pooled object.
        currentAction = null;
        currentActionState = CurrentActionState.None;

        // Set to Idle first so that the SetAnimation call below is not skipped as a repeat of a
        // stale animation.
        previousAnimation = PvtAnimationType.Idle;

        if (IsMoving)
        {
            SetAnimation(PvtAnimationType.Run);
        }
        else
        {
            SetAnimation(PvtAnimationType.Idle);
        }
    }

    /// <summary>
    /// Physics-step movement: advances at most speed times the step toward targetToMove and moves
    /// the rigidbody there. For example, speed 2 and a 0.02 step move 0.04 units per call.
    /// </summary>
    public void CustomFixedUpdate(float fixedDeltaTime)
    {
        if (IsMoving)
        {
            currentPosition = Vector2.MoveTowards(currentPosition, targetToMove, speed*fixedDeltaTime);
            ThisRigidBody.MovePosition(currentPosition);
        } 
    }

    /// <summary>
    /// Logic step. While moving it snaps to the target once within 0.15 units (0.0225 is the
    /// squared distance), updates draw order and cancels any shot or reload. It then updates
    /// movement state, starts a new action if possible and ticks the current one; because
    /// StartNewAction runs before the tick, a new action gets its first update in the same step.
    /// </summary>
    public override void DoInFixedUpdate()
    {
        if (IsMoving)
        {
            if (VectorExtentions.SqrDistance2D(currentPosition, targetToMove) < 0.0225f) 
            {
                ThisRigidBody.position = targetToMove;
                currentPosition = targetToMove;
            }
            LayerOrder();
            CancelShootOrReload();
        }
        timeSinceTargetToMoveChanged += SquadScript.SoldiersUpdateDeltaTime;
        SetVariables();
        StartNewAction();
        HandleStop();
        currentAction?.Update(SquadScript.SoldiersUpdateDeltaTime);
    }

    /// <summary>
    /// Keeps IsMoving in sync with the target and picks the stop animation. After stopping it
    /// either spreads out around a squad fight position (when still at rush speed) or returns to
    /// FinalPosition. Finally it tracks the target's position and faces it while standing.
    /// </summary>
    private void SetVariables()
    {
        // Start of movement: set the flag, face the target and play Run once.
        if (targetToMove != currentPosition)
        {
            if (!IsMoving)
            {
                IsMoving = true;
                SetFaceDirection();
                SetAnimation(PvtAnimationType.Run);
            }
        }
        else
        {
            // Arrival: the stop animation is Bayonet if fighting, Aim if an enemy is near,
            // otherwise Idle.
            if (IsMoving)
            {
                IsMoving = false;
                if (BayonetFighting)
                {
                    SetAnimation(PvtAnimationType.Bayonet);
                }
                else if (EnemyIsNear)
                {
                    SetAnimation(PvtAnimationType.Aim);
                }
                else
                {
                    SetAnimation(PvtAnimationType.Idle);
                }
            }
            // Runs once per arrival, because speed is reset to runningSpeed right after.
            if (!BayonetFighting && speed == rushSpeed) //если мы в состоянии растягивания
            {
                Vector2 stretchPosition = headSquadScript.GetFightPosition(SoldierSeed);
                if (stretchPosition.x != -100) //-100 это код ошибка, случится не должен, но если вдруг что, то отменяем сброс позиции и кавера
                {
                    // Adds up to 0.5 units of random offset and keeps y within -6 to 2, so
                    // soldiers in the same squad do not stack on one point.
                    stretchPosition += UnityEngine.Random.insideUnitCircle * 0.5f;
                    stretchPosition.y = Mathf.Clamp(stretchPosition.y, -6f, 2f);
                    TargetToMove = stretchPosition;
                    ResetCover();
                } 
                speed = runningSpeed;
            }
            else if (!BayonetFighting && targetToMove != FinalPosition)
            {
                TargetToMove = FinalPosition;
                speed = headSquadScript.isRushing ? rushSpeed : runningSpeed;

                // A soldier leaving the cover spot he was holding gives up that cover.
                if (HasFullCover && FinalPosition != ThisCoverManager.CoverPosition)
                {
                    ResetCover();
                }
            }
        } 

        // The target position is cached for hit chance, bullet effects and bayonet range checks.
        if (EnemyIsNear & TargetToKill != null)
        {
            TargetToKillPosition = TargetToKill.Position;

            if (!IsMoving)
            {
                // Standing soldiers face the enemy; while moving, facing follows the movement
                // target instead.
                ThisSpriteRenderer.flipX = !EnemyIsRight;
            }
            
        }      
    }

    /// <summary>
    /// Only a standing soldier with no running action may start one; the first action in
    /// aviableActions whose check passes becomes current, and its start method returns the object
    /// to tick.
    /// </summary>
    protected void StartNewAction()
    {
        if (IsMoving || currentAction != null)
        {
            return;
        }

        foreach (SoldierAction action in aviableActions)
        {
            if (action.CanStart())
            {
                currentAction = action.Start();
                return;
            }
        }
    }

    #region Bayonet fight
    /// <summary>
    /// Needs bayonet fighting mode, at least one close enemy, a target and the base-class
    /// permission.
    /// </summary>
    private bool CanStartBayonetFightAction()
    {
        return BayonetFighting && BayonetScript.closerEnemies.Count > 0 && TargetToKill != null && CanStartBayonetFight;
    }

    /// <summary>
    /// Marks the bayonet routine as started, plays a fight sound with a 1 in 6 chance when on a
    /// wide camera view, and waits TimeToBayonetFight before PerformBayonetFight runs.
    /// </summary>
    private SoldierAction StartBayoneFightAction()
    {
        BayonetRoutineStarted = true;

        if (UnityEngine.Random.Range(0, 6) == 2 && CachedMath.InCameraViewBig(currentPosition.x))
        {
            float Distance = currentPosition.x - CachedMath.CameraPositionX;
            AudioManager.instance.PlayBayonetFightingSound(Distance);
        }

        currentActionState = CurrentActionState.Bayonet;
        return bayonetFightAction.StartDelayedAction(waitTime: TimeToBayonetFight);
    }
    #endregion

    #region Shoot
    /// <summary>
    /// Needs an enemy near, a loaded rifle, permission to shoot and a target.
    /// </summary>
    protected bool CanStartShootAction()
    {
        return EnemyIsNear && HasAmmo && CanShoot && TargetToKill != null;
    }

    /// <summary>
    /// Reseeding with the soldier seed makes the wait before shooting the same value each time for
    /// this soldier, within the squad's WaitBeforeShoot range.
    /// </summary>
    private SoldierAction StartShootAction()
    {
        UnityEngine.Random.InitState(SoldierSeed);
        Vector2 timeToWait = generalSquadInfo.WaitBeforeShoot;
        float powerOfWait = UnityEngine.Random.Range(timeToWait.x, timeToWait.y); 

        currentActionState = CurrentActionState.Shoot;
        return shootAction.StartDelayedAction(waitTime: powerOfWait);
    }

    /// <summary>
    /// Timer callback of the shoot action. Shows the muzzle effect, plays a near sound with camera
    /// shake or a far sound, plays the shoot clip, rolls for a hit only if the target is still
    /// active and the soldier is standing, then empties the rifle and frees the action slot.
    /// Clearing HasAmmo makes the reload action eligible on the next StartNewAction.
    /// </summary>
    public void PerformShoot()
    {
        Vector2 shootPosition = ShootsManager.instance.ShowRifleShoot(currentPosition, !EnemyIsRight, ThisSpriteRenderer.sortingOrder, true);

        // Distance is signed: negative when the soldier is left of the camera.
        float Distance = currentPosition.x - CachedMath.CameraPositionX;

        if (CachedMath.InCameraViewBig(currentPosition.x))
        {
            AudioManager.instance.PlayRifleShotSound(headSquadScript.ActualSoldiersType, Distance);
            MoveCamera.instance.AddToShakeCamera(0.003f, 0.07f, 2f);
        }
        else
        {
            AudioManager.instance.PlayFarRifleShotSound(headSquadScript.ActualSoldiersType, Distance);
        }

        SetAnimation(PvtAnimationType.Shoot);

        if (TargetToKill != null && !IsMoving && TargetToKill.gameObject.activeInHierarchy && TargetToKill != null)
        {
            CalculateFacticalChanceToShootAndKill(shootPosition);
        }
        HasAmmo = false;
        currentAction = null;
        currentActionState = CurrentActionState.None;
    }
    #endregion

    #region Reload
    /// <summary>
    /// Reload becomes available whenever the rifle is empty.
    /// </summary>
    private bool CanStartReloadAction()
    {
        return !HasAmmo;
    }

    /// <summary>
    /// Reload time is drawn from the officer or no-officer range, scaled by the global coefficient
    /// and halved, because ReloadAction waits this value twice. Example: a range of 2 to 4 with a
    /// draw of 3 and coefficient 1 gives 1.5 per half, 3 seconds in total. Values below 0.1 are
    /// raised to 0.1.
    /// </summary>
    private SoldierAction StartReloadAction()
    {
        Vector2 timeToReload;
        UnityEngine.Random.InitState(SoldierSeed);
        if (headSquadScript.HasOfficer)
        {
            timeToReload = generalSquadInfo.ReloadTimeWithOfficer;
        }
        else
        {
            timeToReload = generalSquadInfo.ReloadTimeWithoutOfficer;
        }
        float reloadTime = UnityEngine.Random.Range(timeToReload.x, timeToReload.y) * AllSquadsController.instance.rifleReloadCoefficient / 2;
        if (reloadTime < 0.1f)
        {
            reloadTime = 0.1f;
        }

        // Reseeded again so that the start delay, like the reload time, is fixed for this
        // soldier's seed.
        UnityEngine.Random.InitState(SoldierSeed);
        Vector2 timeToWaitSTART = generalSquadInfo.WaitBeforeStartReload;
        float powerOfWaitStart = UnityEngine.Random.Range(timeToWaitSTART.x, timeToWaitSTART.y);

        currentActionState = CurrentActionState.ReloadStart;
        return reloadAction.StartReload(powerOfWaitStart, reloadTime);
    }

    /// <summary>
    /// Called by ReloadAction after the start delay: switches to the Reloading state and plays the
    /// reload-start clip, with a 1 in 15 chance of a sound when in view.
    /// </summary>
    public void PerformStartReload()
    {
        currentActionState = CurrentActionState.Reloading;
        SetAnimation(PvtAnimationType.Reload);
        if (CachedMath.InCameraViewBig(currentPosition.x) && UnityEngine.Random.Range(0, 15) == 3)
        {
            float Distance = currentPosition.x - CachedMath.CameraPositionX;
            AudioManager.instance.PlayReloadRifleSound(Distance);
        }
    }

    /// <summary>
    /// Called by ReloadAction after both halves: plays the reload-end clip, restores ammo, runs the
    /// subclass hook, lets the squad re-check whether it can shoot and frees the action slot.
    /// OnAnimationEnd later moves from Reload_End to aim, bayonet or aim-end.
    /// </summary>
    public void PerformEndReload()
    {
        SetAnimation(PvtAnimationType.Reload_End);
        HasAmmo = true;
        OnRifleReloadEnd();
        headSquadScript.CheckIfSquadCanShoot();
        currentAction = null;
        currentActionState = CurrentActionState.None;
    }
    #endregion

    /// <summary>
    /// Plays the bayonet clip when fighting starts while standing. When fighting stops while
    /// standing, it plays Aim or Idle, but only if no other action owns the animation. Entering
    /// fight mode drops any running shot or reload so the bayonet action can be chosen next.
    /// </summary>
    public override void SetBayonetFight(bool value)
    {
        if (!BayonetFighting && value != false && !IsMoving)
        {
            SetAnimation(PvtAnimationType.Bayonet); //происходит запуск анимации (мультичеловеки видят такой запуск не у всех)
        }
        else if (BayonetFighting && value != true && !IsMoving)
        {
            if (currentAction == bayonetFightAction || currentAction == null) 
            {
                if (EnemyIsNear)
                {
                    SetAnimation(PvtAnimationType.Aim); 
                }
                else
                {
                    SetAnimation(PvtAnimationType.Idle);
                }
            }
        }
        BayonetFighting = value;
        if (value && currentAction != bayonetFightAction)
        {
            currentAction = null;
            currentActionState = CurrentActionState.None;
        }
    }

#region Health

    /// <summary>
    /// Swaps in the controller matching the current health while keeping the clip that is playing.
    /// </summary>
    protected override void UpdateAnimatorByDamage(int newHp)
    {
        SpriteAnimatorController newAnimatorController = generalSquadInfo.Sprites.GetSoldierAnimatorByHp(health);
        sprAnimator.SetControllerAndPlaySameAnimation(newAnimatorController);
    }

    /// <summary>
    /// Runs only once per life. IsAlive is cleared before the Dead clip because SetAnimation lets
    /// only Dead play on a dead soldier. InstantiateDeadBody ends in Vanish, which returns this
    /// object to the pool.
    /// </summary>
    public override void Kill()
    {
        if (!IsAlive)
        {
            return;
        }

        IsAlive = false;
        currentAction = null;
        currentActionState = CurrentActionState.None;
        SetRenderOfActiveSprite(false);
        SetAnimation(PvtAnimationType.Dead);
        ThisSpriteRenderer.flipX = CachedMath.RandomBool;
        InstantiateDeadBody();

        // Pins the target to the current position so movement code sees no pending move.
        this.TargetToMove = transform.localPosition;
        currentPosition = targetToMove;
    }
#endregion

    /// <summary>
    /// Called every update while moving, so a soldier who starts walking abandons a pending shot or
    /// reload; an interrupted reload leaves HasAmmo false, so it is chosen again once he stops.
    /// </summary>
    protected void CancelShootOrReload()
    {
        currentAction = null;
        currentActionState = CurrentActionState.None;
    }

    /// <summary>
    /// Hit chance in percent points: base chance minus horizontal distance to the target, +2 with a
    /// flag man, +7 with an officer, minus the target's shoot-survival bonus, plus the approximate
    /// enemy count and 0.3 per squad soldier, plus the global coefficient, all times the squad
    /// coefficient. Example: 50 - 10 + 2 - 5 + 20 + 30 * 0.3 + 0 = 66, times 1 = 66.
    /// </summary>
    private float CalculateChanceToShoot()
    {
        return (FirstChanceToShoot - Mathf.Abs(currentPosition.x - TargetToKillPosition.x) + (Convert.ToInt32(headSquadScript.HasFlagMan) * AddChanceToShootByFlagMan) + (Convert.ToInt32(headSquadScript.HasOfficer) * AddChanceToShootByOfficer) - TargetToKill.AddChanceToSurviveByShoot + headSquadScript.ApproximatelyEnemiesCount + headSquadScript.Soldiers.Count * 0.3f + AllSquadsController.instance.rifleShootCoefficient)* headSquadScript.ShootCoefficient;
    }

    /// <summary>
    /// Applies the target's extra survival chance and cover, caps the result at 90, rolls 0 to 100
    /// for a hit, shows the impact and, at random, plays a ground-hit sound and a bullet trail.
    /// </summary>
    private void CalculateFacticalChanceToShootAndKill(Vector2 shootPosition)
    {
        float chanceToShoot = CalculateChanceToShoot();
        chanceToShoot -= TargetToKill.CalculateExtraChanceToLive();

        // Cover counts only for the pairing handled below: a team-1 shooter with the enemy to the
        // right, or a team-2 shooter with the enemy to the left.
        if (TargetToKill.HasFullCover) 
        {
            if (!headSquadScript.inTeam1 && !EnemyIsRight)
            {
                chanceToShoot -= TargetToKill.CoverChanceToSurvive;
            }
            else if (headSquadScript.inTeam1 && EnemyIsRight)
            {
                chanceToShoot -= TargetToKill.CoverChanceToSurvive;
            }
        }
        // Capped at 90, so even a very strong shot misses at least one time in ten.
        if (chanceToShoot > 90) 
        {
            chanceToShoot = 90;
        }
        
        Vector2 TargetPosition;

        // On a hit the impact is drawn at the target; on a miss ShowBulletHit returns the spot
        // where the miss landed, and the trail ends there.
        if (UnityEngine.Random.Range(0f, 100f) <= chanceToShoot)
        {
            TargetToKill.Shooted(LevelSettings.instance.IsMainPlayer);
            bool targetKilled = !TargetToKill.IsAlive;
            ShootsManager.instance.ShowBulletHit(TargetToKillPosition, targetKilled, targetKilled);
            TargetPosition = TargetToKillPosition;
        }
        else
        {
            TargetPosition = ShootsManager.instance.ShowBulletHit(TargetToKillPosition, true, true);
        }

        // Ground-hit sound with a 1 in 5 chance, and a trail with a 3 in 10 chance when visible.
        if (UnityEngine.Random.Range(0, 5) == 1 && CachedMath.InCameraView(TargetToKillPosition.x))
        {
            float Distance = TargetToKillPosition.x - CachedMath.CameraPositionX;
            AudioManager.instance.PlayBulletHitGroundSound(Distance);
        }
        if (UnityEngine.Random.Range(0, 10) < 3 && CachedMath.IsTrailVisible(currentPosition.x, TargetPosition.x))
        {
            ShootsManager.instance.ShowBulletTrail(shootPosition, TargetPosition);
        }
    }

    /// <summary>
    /// Timer callback of the bayonet action. If the target is still active and reachable it rolls
    /// against the kill chance, also requiring the target within half the search width; a failed
    /// strike asks the squad for help, except in artillery squads. The routine flag and action slot
    /// are then cleared, and a new target is chosen.
    /// </summary>
    public void PerformBayonetFight()
    {
        if (IsAlive && TargetToKill != null && TargetToKill.gameObject.activeInHierarchy && BayonetFight.CanHitReachTarget(currentPosition, TargetToKill))
        {
            RandomValueToKillBayonet = UnityEngine.Random.Range(0, MaxRandomValueToKillBatonet);

            if (RandomValueToKillBayonet < CaclulateChanceToKillBayonet() && CachedMath.PositionInBounds(TargetToKillPosition.x, currentPosition.x, BayonetScript.SearchSize.x / 2))
            {
                TargetToKill.BayonetHited(LevelSettings.instance.IsMainPlayer);
                // The killed target is dropped so ChooseTargetToKill below picks a fresh one.
                TargetToKill = null;
            }
            else
            {
                if (headSquadScript.squadSpawnType != InfantrySquadType.Artillery)
                {
                    headSquadScript.SoldierNeedHelp(currentPosition, SoldierSeed, BayonetScript.closerEnemies.Count);
                }
            }
        }
        BayonetRoutineStarted = false;

        currentAction = null;
        currentActionState = CurrentActionState.None;

        ChooseTargetToKill();
    }

    /// <summary>
    /// Picks a random close enemy while fighting, then, if any target is set, re-fetches its
    /// Killable component and picks one of three bayonet clips.
    /// </summary>
    protected override void ChooseTargetToKillBayonet()
    {
        if (BayonetScript.closerEnemies.Count != 0 && BayonetFighting)
        {
            TargetToKill = BayonetScript.closerEnemies.RandomItem();
        }

        if (TargetToKill != null)
        {
            TargetToKill = TargetToKill.GetComponent<Killable>();
            typeOfBayonetFight = UnityEngine.Random.Range(0, 3);
        }
    }

    protected virtual void OnRifleReloadEnd()
    {
    }

    /// <summary>
    /// Chooses a target first, then lets the bayonet script update fight mode.
    /// </summary>
    public override void DoInSetTargetForKill()
    {
        ChooseTargetToKill();
        BayonetScript.SetBayonetFight();
    }

    /// <summary>
    /// Three cases: enemy near and not fighting takes a random squad enemy, keeping the old target
    /// when the squad has none; fighting takes a random close enemy; otherwise the target is
    /// cleared.
    /// </summary>
    protected void ChooseTargetToKill()
    {
        if (EnemyIsNear && !BayonetFighting)
        {
            if (headSquadScript.HasEnemies)
            {
                TargetToKill = headSquadScript.GetRandomEnemy();
            }
            return;
        }
        if (BayonetFighting)
        {
            ChooseTargetToKillBayonet();
        }
        else
        {
            TargetToKill = null;
        }
    }

    /// <summary>
    /// Passes an explosion point 0.5 units on the side opposite to the direction of movement, so
    /// the death is handled as an explosion from behind the runner.
    /// </summary>
    private void DeadWhileRushing()
    {
        Vector2 position = currentPosition;
        if (targetToMove.x > currentPosition.x)
        {
            position.x -= 0.5f;
        }
        else
        {
            position.x += .5f;
        }
        DiedByExplosion(position, DELAYBEFORECANSTARTBAYONETFIGHT, DiedBy.Shrapnel, false);
    }

    /// <summary>
    /// Reports the death to multiplayer if required, then picks how the body appears: death causes
    /// coded above 3, or soldiers that cannot fly, get a dying animation, and the rest become a
    /// flying body pushed from explosionPosition. It then optionally explodes, updates death and
    /// money counters and vanishes.
    /// </summary>
    protected void InstantiateDeadBody()
    {
        if (NotifyMultiplayerOnDeath)
        {
            AllSquadsController.instance.SoldierDied(headSquadScript.MultiplayerInfo, MultiplayerId, GetDeathCaseForNetwork());
        }

        if (rushing && IsMoving && deathCause != DiedBy.SpikesOrTrap)
        {
            //танк задавил во время рывка
            if ((int)deathCause > 3 || !CanFlyByExplosion) //подзвезный взрыв, выстерл танка и тд
            {
                DeadWhileRushing();
            }
        }

        if ((int)deathCause > 3 || !CanFlyByExplosion) //подзвезный взрыв, выстерл танка и тд
        {
            if (CachedMath.InCameraViewBig(currentPosition.x) && UnityEngine.Random.Range(0, 8) == 7)
            {
                float Distance = currentPosition.x - CachedMath.CameraPositionX;
                AudioManager.instance.PlayBulletHumanHit(Distance);
            }
            // The dying body reuses the soldier's controller, death clip and facing.
            Pool.instance.ShowDyingSoldier(currentPosition, sprAnimator.Controller, PvtSoldier.idDead[RandomAnimOfDeath], ThisSpriteRenderer.flipX, true);
        }
        else
        {
            // Draws 0 to 3 with 2 mapped to 1, so index 1 comes up half the time and 0 and 3 a
            // quarter each.
            int IdFightSprite = UnityEngine.Random.Range(0, 4);
            if (IdFightSprite == 2)
            {
                IdFightSprite = 1;
            }
            Sprite DeadBodyFight = headSquadScript.SquadSpritesInfo.GetPvtSoldierDeadBody(IdFightSprite);
            bool isRight = ThisSpriteRenderer.flipX;
            
            Sprite DeadBody;
            // The flying sprite is chosen by which side the explosion is on compared with the way
            // the soldier faces.
            if (explosionPosition.x < currentPosition.x)
            {
                DeadBody = isRight ? SquadInfo.PvtFlyBody : SquadInfo.PvtFlyBodyFront;
            }
            else
            {
                DeadBody = !isRight ? SquadInfo.PvtFlyBody : SquadInfo.PvtFlyBodyFront;
            }

            Effects.instance.FlyingSoldiers.ShowFlyingSoldier(explosionPosition, currentPosition, DeadBody, DeadBodyFight, explosionPower, addRandomToDirection);
        }

        if (AllSquadsController.instance.SoldiersInstantExploding)
        {
            ExplosiveManager.instance.ExplodeCanonHitExplosion(currentPosition, UnityEngine.Random.Range(0, 2) == 1, true, true, true, true);
        }

        AllSquadsController.instance.DeadPeople++;
        MoneyManager.instance.OnSoldierKilled(headSquadScript.inTeam1, headSquadScript.squadSpawnType);
        Vanish();
    }

    /// <summary>
    /// Removes every link to this soldier (squad signs, cover, squad list and count, cover manager,
    /// bayonet script), stops coroutines and hands the object back to the pool before updating team
    /// counts. Anything that must run on death has to happen before this call.
    /// </summary>
    public override void Vanish()
    {
        TryReturnAddSquadSign();
        TryReturnSquadIsActiveSign();
        ResetCover(); 
        headSquadScript.Soldiers.Remove(this);
        headSquadScript.ResetCountSoldierInSquad();
        ThisCoverManager.OnDead();
        BayonetScript.OnDead();

        StopAllCoroutines();     
        Pool.instance.ReturnSoldier(this, headSquadScript.ActualSoldiersType);
        AllSquadsController.instance.GetTeamInfantrySquadsOfType(headSquadScript.inTeam1, headSquadScript.squadSpawnType).SoldierKilled();
        AllSquadsController.instance.CheckInfantrySoldiersCount(headSquadScript.squadSpawnType);
    }

    /// <summary>
    /// Sets speed from the rush flag and, when the flag changed while moving, forces Run to replay
    /// so the rush or run clip matches; the override is needed because previousAnimation is already
    /// Run.
    /// </summary>
    public override void SetRush(bool value)
    {
        bool nextSpeedIdNotSameAsLast = value != rushing;
        rushing = value; 
        if (value)
        {          
            speed = rushSpeed;
        }
        else
        {
            speed = runningSpeed;
        }
        if (IsMoving && nextSpeedIdNotSameAsLast)
        {
            SetAnimation(PvtAnimationType.Run, true);
        }
    }

    /// <summary>
    /// Outside callers can turn only a living, standing soldier; moving soldiers keep facing their
    /// movement target.
    /// </summary>
    public void SetFlipX(bool value)
    {
        if (IsAlive && !IsMoving)
        {
            if (ThisSpriteRenderer)
            {
                ThisSpriteRenderer.flipX = value;
            }
        }
    }

    /// <summary>
    /// An idle, empty-rifled soldier that is not fighting may walk over to help at pos. The odds
    /// depend on vertical distance: over 3 units, about 1 in (4 times the distance), for example 5
    /// units gives Random.Range(0, 20) == 5, which is 1 in 20; within 3 units, 1 in 15. Because of
    /// the reseed, a given soldier gives the same answer for the same distance.
    /// </summary>
    public bool TryHelpSoldierAt(Vector2 pos)
    {
        if (!BayonetFighting && !IsMoving && !HasAmmo && IsAlive)
        {
            UnityEngine.Random.InitState(SoldierSeed);
            float Range = Mathf.Abs(currentPosition.y - pos.y);
            bool isNeedToHelp;
            if (Range > 3f)
            {
                isNeedToHelp = UnityEngine.Random.Range(0, (int)(Range * 4)) == (int)Range;
            }
            else
            {
                isNeedToHelp = UnityEngine.Random.Range(0, 15) == 4;
            }
            if (isNeedToHelp)
            {

                Vector2 newShooterPos;
                newShooterPos.x = pos.x + UnityEngine.Random.Range(-1f, 1f);
                newShooterPos.y = pos.y + UnityEngine.Random.Range(-0.5f, 0.5f);
                // The destination y is kept inside the battlefield band: above 2.7 becomes 2.8,
                // below -7.2 becomes -7.
                if (newShooterPos.y > 2.7f)
                {
                    newShooterPos.y = 2.8f;
                }
                else if (newShooterPos.y < -7.2f)
                {
                    newShooterPos.y = -7f;
                }
                SetPositionForHelp(newShooterPos);
                // The chosen move is also sent to the squad controller with this soldier's
                // multiplayer id.
                AllSquadsController.instance.SoldierGoToHelp(HeadSquadScript.MultiplayerInfo, MultiplayerId, newShooterPos);
                return true;
            }
        }
        return false;
    } 

    /// <summary>
    /// Sets the target field directly, bypassing the TargetToMove property, resets the timer since
    /// the last target change, drops cover and faces the new point; SetVariables then starts the
    /// run.
    /// </summary>
    public void SetPositionForHelp(Vector2 newPosition)
    {
        targetToMove = newPosition;
        timeSinceTargetToMoveChanged = 0f;
        ResetCover();
        SetFaceDirection();
    }



    /// <summary>
    /// Plays a battle cry in the squad's voice language when alive and in view; any language other
    /// than French uses the Russian cry.
    /// </summary>
    public void TryPlayBattleCry()
    {
        if (IsAlive && CachedMath.InCameraView(currentPosition.x))
        {
            if (headSquadScript.Language == VoiceLanguage.Fr)
            {
                AudioManager.instance.PlayVoiceFrBattleCry();
            } else
            {
                AudioManager.instance.PlayVoiceRuBattleCry();
            }
        }
    }
#region Set Animation
    /// <summary>
    /// Chains animations when a clip finishes: after reload-end go to held aim, bayonet or aim-end;
    /// after a grenade throw go to aim, bayonet or idle; after aim-end a standing soldier goes
    /// idle; for any other clip a moving soldier returns to Run.
    /// </summary>
    private void OnAnimationEnd()
    {
        if (previousAnimation == PvtAnimationType.Reload_End)
        {
            if (EnemyIsNear)
            {
                SetAnimation(PvtAnimationType.TotalAim);
            }
            else if (BayonetFighting)
            {
                SetAnimation(PvtAnimationType.Bayonet);
            } else
            {
                SetAnimation(PvtAnimationType.Aim_End);
            }
            return;
        }
        if (previousAnimation == PvtAnimationType.Throw_Grenade)
        {
            if (EnemyIsNear)
            {
                SetAnimation(PvtAnimationType.Aim);
            }
            else if (BayonetFighting)
            {
                SetAnimation(PvtAnimationType.Bayonet);
            }
            else
            {
                SetAnimation(PvtAnimationType.Idle);
            }
            return;
        }

        if (previousAnimation == PvtAnimationType.Aim_End)
        {
            if (!IsMoving)
            {
                SetAnimation(PvtAnimationType.Idle);
            }
        } else if (IsMoving)
        {
            SetAnimation(PvtAnimationType.Run);
        }
    }

    

    /// <summary>
    /// Plays the clip for a logical animation unless it equals previousAnimation, which
    /// canOverrideAnimation bypasses. A dead soldier can play only Dead. TotalAim and sitting
    /// Aim_End return early and so record their own previousAnimation (Aim, or Idle through the
    /// nested call).
    /// </summary>
    protected void SetAnimation(PvtAnimationType animationType, bool canOverrideAnimation = false)
    {
        if (!IsAlive && animationType != PvtAnimationType.Dead)
        {
            return;
        }
        if (animationType != previousAnimation || canOverrideAnimation)
        {
            switch (animationType)
            {
                case PvtAnimationType.Idle:
                    if (isSitting)
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idIdleSit);
                    }
                    else if (isLineStay)
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idIdle);
                    }
                    else
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idIdleStand);
                    }
                    break;
                case PvtAnimationType.Run:
                    if (rushing)
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idRush);
                    } 
                    else
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idRun);
                    }
                    break;
                // Coming from Run the soldier goes straight to the held aim pose; otherwise the
                // aim-start transition plays, except for sitting soldiers.
                case PvtAnimationType.Aim:

                 
                        if (previousAnimation == PvtAnimationType.Run)
                        {
                            if (isSitting)
                            {
                                sprAnimator.PlayAnimation(PvtSoldier.idAimSit); 
                            }
                            else
                            {
                                sprAnimator.PlayAnimation(PvtSoldier.idAimStand);
                            }
                        }
                        else
                        {
                            if (isSitting)
                            {
                                sprAnimator.PlayAnimation(PvtSoldier.idAimSit);
                            }
                            else if (isLineStay)
                            {
                                sprAnimator.PlayAnimation(PvtSoldier.idAimStart);
                            }
                            else
                            {
                                sprAnimator.PlayAnimation(PvtSoldier.idAimStartNonLine);
                            }
                        }
                    
                    
                    break;

                // Jumps to the held aim pose and records it as Aim, so a later Aim request is
                // treated as a repeat.
                case PvtAnimationType.TotalAim:
                    if (isSitting)
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idAimSit);
                    }
                    else
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idAimStand);
                    }
                    previousAnimation = PvtAnimationType.Aim;
                    return;
                // A sitting soldier has no aim-end clip and goes straight to Idle.
                case PvtAnimationType.Aim_End:
                    if (isSitting)
                    {
                        SetAnimation(PvtAnimationType.Idle);
                        return;
                    }
                    if (isLineStay)
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idAimEnd);
                    }
                    else
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idAimStartNonLine);
                    }
                    break;

                case PvtAnimationType.Shoot:
                    if (isSitting)
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idShootSit);
                    }
                    else
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idShootStand);
                    }
                    break;
                case PvtAnimationType.Reload:
                    if (isSitting)
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idReloadSitStart);
                    }
                    else
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idReloadStandStart);
                    }
                    break;
                case PvtAnimationType.Reload_End:
                    if (isSitting)
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idReloadSitEnd);
                    }
                    else
                    {
                        sprAnimator.PlayAnimation(PvtSoldier.idReloadStandEnd);
                    }
                    break;
                case PvtAnimationType.Dead:
                    sprAnimator.PlayAnimation(PvtSoldier.idDead[this.RandomAnimOfDeath]);
                    break;
                case PvtAnimationType.Bayonet:
                    sprAnimator.PlayAnimation(PvtSoldier.idBayonet[this.typeOfBayonetFight]);
                    break;

                case PvtAnimationType.Throw_Wait:
                    sprAnimator.PlayAnimation(idThrowWait);
                    break;
                case PvtAnimationType.Throw_Grenade:
                    sprAnimator.PlayAnimation(idThrowGrenade);
                    break;

                default:
                    Debug.LogError("NO SUCH ANIMATION!");
                    break;
            }

            previousAnimation = animationType;
        }
    }

    /// <summary>
    /// Culling stops drawing the animator without changing animation state.
    /// </summary>
    public void SetAnimatorVisible(bool value)
    {
        sprAnimator.Culled = !value;
    }
    #endregion

    #region Animaions IDs
    /// <summary>
    /// Hashes every clip name once so the rest of the class plays clips by integer id.
    /// </summary>
    static PvtSoldier()
    {
        PvtSoldier.idRun = Animator.StringToHash("Run");
        PvtSoldier.idIdle = Animator.StringToHash("Idle");
        PvtSoldier.idIdleStand = Animator.StringToHash("Idle_Stand");
        PvtSoldier.idIdleSit = Animator.StringToHash("Idle_Sit");
        PvtSoldier.idAimStart = Animator.StringToHash("Aim_Start");
        PvtSoldier.idAimStartNonLine = Animator.StringToHash("Aim_Start_NonLine");
        PvtSoldier.idAimStand = Animator.StringToHash("Aim_Stand");
        PvtSoldier.idAimEnd = Animator.StringToHash("Aim_End");
        PvtSoldier.idAimEndNonLine = Animator.StringToHash("Aim_End_NonLine");
        PvtSoldier.idAimSit = Animator.StringToHash("Aim_Sit");
        PvtSoldier.idShootSit = Animator.StringToHash("Shoot_Sit");
        PvtSoldier.idShootStand = Animator.StringToHash("Shoot_Stand");
        PvtSoldier.idReloadStandStart = Animator.StringToHash("Reload_Stand_Start");
        PvtSoldier.idReloadStandEnd = Animator.StringToHash("Reload_Stand_End");
        PvtSoldier.idReloadSitStart = Animator.StringToHash("Reload_Sit_Start");
        PvtSoldier.idReloadSitEnd = Animator.StringToHash("Reload_Sit_End");
        PvtSoldier.idRush = Animator.StringToHash("Rush");
        PvtSoldier.idFromRunToRush = Animator.StringToHash("From_Run_To_Rush");
        PvtSoldier.idThrowWait = Animator.StringToHash("Throw_Wait");
        PvtSoldier.idThrowGrenade = Animator.StringToHash("Throw_Grenade");

        PvtSoldier.idDead = new int[]
        {
            Animator.StringToHash("Dead_0"),
            Animator.StringToHash("Dead_1"),
            Animator.StringToHash("Dead_2"),
            Animator.StringToHash("Dead_3")
        };
        PvtSoldier.idBayonet = new int[]
        {
            Animator.StringToHash("Bayonet_0"),
            Animator.StringToHash("Bayonet_1"),
            Animator.StringToHash("Bayonet_2")
        };
    }
    #endregion

    #region Delayed Actions
    /// <summary>
    /// A pluggable action: Start begins it and returns the object to tick, CanStart tells
    /// StartNewAction whether it may begin, and Update advances it each soldier update.
    /// </summary>
    protected abstract class SoldierAction
    {
        public readonly Func<SoldierAction> Start;

        public readonly Func<bool> CanStart;
        public abstract void Update(float deltaTime);

        protected SoldierAction(Func<SoldierAction> startAction, Func<bool> canStartAction)
        {
            this.Start = startAction;
            this.CanStart = canStartAction;
        }
    }

    /// <summary>
    /// Waits a set time, then runs its callback once; the completed flag stops a second call if it
    /// is still ticked afterwards. A wait of 0 or less fires on the first Update.
    /// </summary>
    protected class DelayedAction : SoldierAction
    {
        private float timeToWait;
        private float passedTime;
        private bool completed;
        private readonly Action actionToPerform;

        public DelayedAction(Func<SoldierAction> startAction, Func<bool> canStartAction, Action actionToPerform) : base(startAction, canStartAction)
        {
            this.actionToPerform = actionToPerform;
        }

        public override void Update(float deltaTime)
        {
            passedTime += deltaTime;
            if (passedTime >= timeToWait && !completed)
            {
                completed = true;
                actionToPerform();
            }
        }

        /// <summary>
        /// Resets the timer so the same instance can be reused for every shot or strike; it returns
        /// itself to become currentAction.
        /// </summary>
        public DelayedAction StartDelayedAction(float waitTime)
        {
            completed = false;
            passedTime = 0;
            timeToWait = waitTime;
            return this;
        }
    }

    /// <summary>
    /// Three-phase reload: waits timeToStart, calls PerformStartReload, then waits halfReloadTime
    /// twice before calling PerformEndReload. In the Reloaded state Update does nothing more.
    /// </summary>
    protected class ReloadAction : SoldierAction
    {
        private readonly PvtSoldier soldier;

        private float passedTime;
        private float timeToStart;
        private float halfReloadTime;
        private bool halfReloaded;
        private ReloadState reloadState;

        public ReloadAction(Func<SoldierAction> startAction, Func<bool> canStartAction, PvtSoldier soldier) : base(startAction, canStartAction)
        {
            this.soldier = soldier;
        }

        public override void Update(float deltaTime)
        {
            passedTime += deltaTime;

            switch (reloadState)
            {
                case ReloadState.Wait:
                    PerformWaitToStart();
                    break;
                case ReloadState.Reloading:
                    PerformReloading();
                    break;
            }
        }

        /// <summary>
        /// halfReloadTime is the already halved reload time from StartReloadAction, so the two
        /// halves add up to the full time.
        /// </summary>
        public ReloadAction StartReload(float waitToStart, float halfReloadTime)
        {
            passedTime = 0;
            timeToStart = waitToStart;
            this.halfReloadTime = halfReloadTime;
            reloadState = ReloadState.Wait;
            return this;
        }

        private void PerformWaitToStart()
        {
            if (passedTime < timeToStart)
            {
                return;
            }

            passedTime = 0;
            soldier.PerformStartReload();
            reloadState = ReloadState.Reloading;
        }

        /// <summary>
        /// The first expiry only marks the halfway point and restarts the timer; the second one
        /// finishes the reload.
        /// </summary>
        private void PerformReloading()
        {
            if (passedTime < halfReloadTime)
            {
                return;
            }

            passedTime = 0;

            if (!halfReloaded)
            {
                halfReloaded = true;
                reloadState = ReloadState.Reloading;
                return;
            }

            soldier.PerformEndReload();
            halfReloaded = false;
            reloadState = ReloadState.Reloaded;
            
        }

        private enum ReloadState
        {
            Wait,
            Reloading,
            Reloaded
        }
    }

    #endregion
}
