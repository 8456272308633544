/*
 * AI for a worker soldier that gathers resources, builds objects, disables traps and carries wood
 * back to its squad's base. Start launches two endless loops: every 0.15 s DoInFixedUpdate updates
 * movement state and starts a work coroutine once the engineer stands still, and every 3 s
 * DoInSetTargetForKill runs, while FixedUpdate moves the rigidbody toward targetToMove. The
 * current job is the pair of target and one of recourceScript, buildTarget or trapToDisable.
 * SetNewRecource, GoToTarget and GoToBase choose jobs and walking points, reseeding Random with
 * SoldierSeed, and report them to AllSquadsController. Finished work chains straight into the next
 * choice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
///     Engineer AI.
/// </summary>
public class Engineer : GeneralSettings
{
    public IBuildable buildTarget;

    /// <summary>
    /// Starts true; GoToBase(Vector2) reads it and, while it is true and wood is carried, delivers
    /// at once instead of walking.
    /// </summary>
    private bool onBase = true;
    
    public bool OnBase { get => onBase; set => onBase = value; }
    public bool IsWorking;
    public int RecourceInBag;
    [SerializeField]
    private GameObject target;
    [SerializeField]
    private bool buildingStarted;
    private Recource recourceScript;
    private Coroutine buildObjectRoutine;
    private Coroutine takeRecourceRoutine;
    /// <summary>
    /// These started flags record which work coroutine is running, so StopCoroutine is only called
    /// on a routine that was started and WhileNotMoving starts each routine at most once.
    /// </summary>
    private bool recourceRoutineStarted;
    [HideInInspector] public SquadEngineer squadScript;
    private bool died;
    public bool Used;
    /// <summary>
    /// The last order sent to the controller, kept so LateNetworkStateUpdate can send it again.
    /// </summary>
    private bool lastSetedActionWasRecource;
    private Recource lastSetedRecource;
    private Vector2 lastSetedBasePosition;
    /// <summary>
    /// Stored once, at the end of Start; UpdateSpeedFromMultiplayer always scales from this value,
    /// so repeated calls do not compound.
    /// </summary>
    private float originalSpeed;
    private Coroutine disableRoutine;
    private bool disableStarted;
    private Transform trapToDisable;

    protected override void Start()
    {
        base.Start();
        RecourceInBag = 0;
        LayerOrder();
        StartCoroutine(FixedUpdatePerSeconds());
        StartCoroutine(SetTargetForKill());
        deactivateCoverZone = true;
        squadScript = GetComponentInParent<SquadEngineer>();
        SetSpeedOfAnimation();
        // Gives the first walking target and reports it to the controller before anything else
        // runs.
        GoToBase();

        if (LevelSettings.instance.IsMultiplayerLevel)
        {
            StartCoroutine(LateNetworkStateUpdate());
        }

        originalSpeed = speed;
    }

    private void FixedUpdate()
    {
        if (IsAlive && IsMoving)
        {
            // MoveTowards never steps past targetToMove; with speed 2 and a fixedDeltaTime of 0.02
            // the engineer advances at most 0.04 per physics step.
            currentPosition = Vector2.MoveTowards(currentPosition, targetToMove, speed * Time.fixedDeltaTime);
            ThisRigidBody.MovePosition(currentPosition);
        }
    }

    private IEnumerator LateNetworkStateUpdate()
    {
        yield return CachedWaitTime.TwoSeconds;

        // If the remembered resource has since been destroyed, Unity's null check fails and
        // nothing is resent.
        if (lastSetedActionWasRecource && lastSetedRecource != null)
        {
            AllSquadsController.instance.EngineerSetedNewRecource(this, lastSetedRecource);
        }
        else if (!lastSetedActionWasRecource)
        {
            AllSquadsController.instance.EngineerGoingToBase(this, lastSetedBasePosition);
        }
    }

    /// <summary>
    /// One shared WaitForSeconds for every engineer, so the loop allocates nothing per tick.
    /// </summary>
    private static readonly WaitForSeconds fixedUpdateWait = new WaitForSeconds(0.15f);

    private IEnumerator FixedUpdatePerSeconds()
    {
        while (true)
        {
            yield return fixedUpdateWait;
            DoInFixedUpdate();
        }
    }

    private static readonly WaitForSeconds setTargetToKillWait = new WaitForSeconds(3f);

    private IEnumerator SetTargetForKill()
    {
        while (true)
        {
            yield return setTargetToKillWait;
            DoInSetTargetForKill();
        }
    }

    public override void DoInFixedUpdate()
    {
        // Adds the same 0.15 s that fixedUpdateWait waits between calls.
        timeSinceTargetToMoveChanged += 0.15f;
        CancelBayonet();
        if (IsAlive)
        {
            SetVariables();

            if (IsMoving)
            {
                // Snaps to the target once it is within 0.15 on both axes, e.g. at (4.9, 1.0)
                // heading for (5.0, 1.05). SetVariables compares positions exactly, so this snap
                // lets the engineer count as stopped.
                if (Math.Abs(currentPosition.y - targetToMove.y) < 0.15f &&
                    Math.Abs(currentPosition.x - targetToMove.x) < 0.15f)
                {
                    ThisRigidBody.position = targetToMove;
                    currentPosition = targetToMove;
                }

                SetFaceDirection();
            }

            LayerOrder();
            KillByBayonet();
            HandleStop();
        }

        // Runs even when dead, because this is where the death animation and InstantiateDeadBody
        // start.
        StartAndSetTypeOfAnimation();
    }

    public void RecourceDelivered()
    {
        // The wood icon and sound appear only for the local team and only when wood was carried;
        // the team's wood count is changed either way.
        if (squadScript.inTeam1 == AllSquadsController.instance.CurrentTeamIs1 && RecourceInBag > 0)
        {
            LevelSettings.instance.GetTeamManager(squadScript.inTeam1).ActivateWoodIcon(currentPosition);

            if (CachedMath.InCameraViewBig(currentPosition.x))
            {
                AudioManager.instance.PlayWoodLogsSound();
            }
        }

        LevelSettings.instance.GetTeamManager(squadScript.inTeam1).ChangeWoodCount(RecourceInBag);
        // The bag is emptied after it has been counted, and SetNewRecource then picks the next
        // job, so a delivery always leads into new work.
        RecourceInBag = 0;
        SetWoodBool(false);
        SetNewRecource();
    }

    private void SetVariables()
    {
        // Exact comparison, which relies on the snap in DoInFixedUpdate.
        if (currentPosition != TargetToMove)
        {
            IsMoving = true;

            // Walking away from a resource ends gathering at once, whatever was collected so far
            // stays in the bag.
            if (recourceRoutineStarted)
            {
                StopCoroutine(takeRecourceRoutine);
                recourceRoutineStarted = false;
                IsWorking = false;
            }

            WhileMoving();
        }
        else
        {
            IsMoving = false;
            WhileNotMoving();
        }

        // A bayonet fight, a lost target or moving cancels all three work routines; each
        // StopCoroutine is guarded by its started flag.
        if (BayonetFighting || target == null || IsMoving)
        {
            if (recourceRoutineStarted)
            {
                StopCoroutine(takeRecourceRoutine);
                recourceRoutineStarted = false;
                IsWorking = false;
            }

            if (buildingStarted)
            {
                StopCoroutine(buildObjectRoutine);
                buildingStarted = false;
            }

            if (disableStarted)
            {
                StopCoroutine(disableRoutine);
                IsWorking = false;
                disableStarted = false;
            }
        }

        if (buildTarget != null)
        {
            Used = true;
        }
        else
        {
            Used = false;
        }

        SetFaceToEnemy();
    }

    private void WhileNotMoving()
    {
        // Faces the target by comparing its x with the standing point, not with the current
        // position.
        if (!BayonetFighting && target != null)
        {
            if (target != null)
            {
                if (target.transform.position.x > TargetToMove.x)
                {
                    ThisSpriteRenderer.flipX = false;
                }
                else
                {
                    ThisSpriteRenderer.flipX = true;
                }
                
                // Checked in order: resource, then build, then trap, so only one routine starts
                // per tick. The started flags keep the 0.15 s ticks from launching duplicates.
                if (recourceScript && !recourceRoutineStarted)
                {
                    takeRecourceRoutine = StartCoroutine(TakeRecource());
                }
                else if (buildTarget != null && !buildingStarted)
                {
                    buildObjectRoutine = StartCoroutine(BuildTarget());
                }
                else if (trapToDisable != null && !disableStarted)
                {
                    disableRoutine = StartCoroutine(DisableTrap());
                }
                else if (buildTarget == null && recourceScript == null && trapToDisable == null)
                {
                    IsWorking = false;
                    SetNewRecource();
                }
            }
            else if (buildTarget == null && recourceScript == null && trapToDisable == null)
            {
                IsWorking = false;
                SetNewRecource();
            }
        }
    }

    private void WhileMoving()
    {
        
    }

    private IEnumerator DisableTrap()
    {
        // Set before the first yield so WhileNotMoving, which runs every tick, cannot start a
        // second copy.
        disableStarted = true;
        
        if (CachedMath.InCameraViewBig(currentPosition.x) && !LevelSettings.instance.GameEnded)
        {
            // The sound receives the x offset from the camera rather than the world position.
            var positionX = currentPosition.x - CachedMath.CameraPositionX;
            AudioManager.instance.PlayBuildObjectSound(positionX);
        }

        IsWorking = true;

        yield return CachedWaitTime.TwoSeconds;

        IsWorking = false;

        // The trap may have been cleared during the two-second wait, and then nothing is
        // eliminated.
        if (trapToDisable != null)
        {
            squadScript.TrapDestroyed(trapToDisable);

            if (trapToDisable.GetComponent<Destroyable>())
            {
                trapToDisable.GetComponent<Destroyable>().Eliminate(currentPosition, squadScript.inTeam1);
            }
        }

        // Moves on to the squad's last trap; if that is null, SetTrapToDisable clears the trap and
        // chooses a new job.
        SetTrapToDisable(squadScript.LastTrapToDisable);

        disableStarted = false;
    }

    private IEnumerator BuildTarget()
    {
        buildingStarted = true;

        if (CachedMath.InCameraViewBig(currentPosition.x) && !LevelSettings.instance.GameEnded)
        {
            var positionX = currentPosition.x - CachedMath.CameraPositionX;
            AudioManager.instance.PlayBuildObjectSound(positionX);
        }

        // The wait length comes from the build target; if the engineer dies meanwhile, the IsAlive
        // check skips finishing.
        yield return CachedWaitTime.GetWaitTime(buildTarget.GetBuildingTime());
        if (IsAlive)
        {
            buildTarget.FinishBuild(target, tag);

            // While the object is unfinished the engineer walks to its target again. GoToTarget
            // reseeds with SoldierSeed, so for an unmoved target the standing point repeats, the
            // engineer stays still and the next tick starts another build round.
            if (buildTarget != null && buildTarget.Unfinished())
            {
                target = buildTarget.GetTargetGameObject();
                GoToTarget();
            }
            else
            {
                buildTarget = null;

                // Otherwise the engineer asks the squad for another object to build and falls back
                // to gathering when none is returned.
                if (squadScript.build.NeedEngineers())
                {
                    buildTarget = squadScript.GetRandomObjectToBuild();
                    if (buildTarget != null)
                    {
                        target = buildTarget.GetTargetGameObject();
                        recourceScript = null;
                        GoToTarget();
                    }
                    else
                    {
                        target = null;
                        SetNewRecource();
                    }
                }
                else
                {
                    SetNewRecource();
                }
            }
        }

        // Cleared on every path, including death, so the flag never stays set after the routine
        // ends.
        buildingStarted = false;
    }

    private IEnumerator TakeRecource()
    {
        recourceRoutineStarted = true;
        // The amount taken per second is not reset, so the bag grows 1, 3, 6, 10. On the fifth
        // pass 5 exceeds 4 and the amount is re-rolled from SoldierSeed to 1 or 2, then keeps
        // rising from there.
        var takedRecources = 0;
        IsWorking = true;

        // The loop runs while the bag is at or below the maximum, so the last pass can leave it
        // above MaxRecourceInBag.
        while (RecourceInBag <= squadScript.MaxRecourceInBag)
        {
            if (CachedMath.InCameraViewBig(currentPosition.x) && !LevelSettings.instance.GameEnded)
            {
                var positionX = currentPosition.x - CachedMath.CameraPositionX;
                AudioManager.instance.PlayWoodCutSound(positionX);
            }

            yield return CachedWaitTime.OneSecond;
            takedRecources++;

            if (takedRecources > 4)
            {
                Random.InitState(SoldierSeed);
                takedRecources = Random.Range(1, 3);
            }

            // A missing resource or a refused MinusRecource stops gathering with whatever is
            // already in the bag.
            if (recourceScript != null && recourceScript.MinusRecource(takedRecources, true))
            {
                RecourceInBag += takedRecources;
            }
            else
            {
                break;
            }
        }

        // Carries any wood home; an empty bag means the resource ran out, so a new job is chosen
        // instead.
        if (RecourceInBag != 0)
        {
            SetWoodBool(true);
            GoToBase();
        }
        else
        {
            SetNewRecource();
        }

        recourceRoutineStarted = false;
        IsWorking = false;
    }

    /// <summary>
    ///     Set von the layers.
    /// </summary>
    private void StartAndSetTypeOfAnimation()
    {
        if (!IsAlive)
        {
            // The died flag makes the death setup run once, even though this method runs every
            // tick after death.
            if (!died)
            {
                died = true;
                MyAnimator.SetBool("Dead", true);
                ActivateLayer(2);
                ThisSpriteRenderer.flipX = CachedMath.RandomBool;
                StartCoroutine(InstantiateDeadBody());
            }
        }
        else
        {
            // Layer choice while alive: 1 moving, 3 building, 4 bayonet fighting or working, 0
            // idle; layer 2 is kept for death.
            if (IsMoving)
            {
                ActivateLayer(1);
            }
            else if (buildingStarted)
            {
                ActivateLayer(3);
            }
            else if (BayonetFighting || IsWorking)
            {
                ActivateLayer(4);
            }
            else
            {
                ActivateLayer(0);
            }
        }
    }

    public void SetRecourceTarget(Recource target)
    {
        // Accepted only when the engineer has no job at all and the squad has authority; the
        // choice is then sent to the controller.
        if (this.target == null && target != null && buildTarget == null && trapToDisable == null && squadScript.HasAuthorityToUpdateRecourceTarget)
        {
            this.target = target.gameObject;
            recourceScript = target;
            GoToTarget();
            lastSetedActionWasRecource = true;
            lastSetedRecource = target;
            AllSquadsController.instance.EngineerSetedNewRecource(this, target);
        }
    }

    public void OverrideTarget(Recource newTarget, int recourceInBag)
    {
        // Re-sending the current resource changes nothing, not even the carried amount.
        if (newTarget == recourceScript)
        {
            return;
        }

        // The carried amount and wood animation are applied even when newTarget is null, and in
        // that case the walking target is left alone.
        RecourceInBag = recourceInBag;
        SetWoodBool(recourceInBag > 0);

        if (newTarget != null)
        {
            recourceScript = newTarget;
            target = recourceScript.gameObject;
            GoToTarget();
        }
    }

    public void UpdateSpeedFromMultiplayer(float distanceToTarget)
    {
        // Scales speed by local remaining distance over the given distance: 6 left here against 4
        // given doubles speed by 1.5, 2 against 4 halves it.
        var x = Vector2.Distance(currentPosition, targetToMove) / distanceToTarget;
        speed = originalSpeed * x;
    }

    /// <summary>
    ///     Engineer set new recource target.
    /// </summary>
    public void SetNewRecource()
    {
        // A trap job keeps the engineer busy, and without squad authority no new job is chosen.
        if (trapToDisable != null || squadScript.HasAuthorityToUpdateRecourceTarget == false)
        {
            return;
        }
        
        // needEngineers is recalculated before it is read, so building takes priority only while
        // the squad still reports the need.
        squadScript.CalculateNeedEngineers();
        if (squadScript.needEngineers > 0 && squadScript.build.NeedEngineers())
        {
            buildTarget = squadScript.GetRandomObjectToBuild();
            if (buildTarget != null)
            {
                target = buildTarget.GetTargetGameObject();
                recourceScript = null;
                GoToTarget();
            }
            else
            {
                target = null;
                GoToBase();
            }
        }
        else
        {
            recourceScript = squadScript.TryGetRecource();
            if (recourceScript != null)
            {
                target = recourceScript.gameObject;
                lastSetedActionWasRecource = true;
                lastSetedRecource = recourceScript;
                AllSquadsController.instance.EngineerSetedNewRecource(this, recourceScript);
                GoToTarget();
            }
            else
            {
                target = null;
                GoToBase();
            }
        }
    }

    /// <summary>
    ///     Go to recource or object to bulild.
    /// </summary>
    private void GoToTarget()
    {
        if (target != null)
        {
            // Reseeding here makes the offset depend only on SoldierSeed and the target position,
            // so the same target always gives the same standing point.
            Random.InitState(SoldierSeed);
            Vector2 position = target.transform.position;
            if (buildTarget != null)
            {
                // Build targets get ±0.7 on x; resources get ±1 on x and ±0.5 on y.
                TargetToMove = new Vector2(position.x + Random.Range(-0.7f, 0.7f), position.y);
            }
            else if (recourceScript != null)
            {
                TargetToMove = new Vector2(position.x + Random.Range(-1f, 1f),
                    position.y + Random.Range(-0.5f, 0.5f));
            }
            else if (trapToDisable != null)
            {
                // Convert.ToInt32 turns inTeam1 into 1 or 0, so team 1 stands 2 to the left of the
                // trap and the other team 2 to the right.
                TargetToMove = new Vector2(position.x + 2 - 4 * Convert.ToInt32(squadScript.inTeam1), position.y);
            }
            else
            {
                // A target with no job attached triggers a new job choice instead of a walk.
                SetNewRecource();
            }
        }
        else
        {
            GoToBase();
        }
    }

    /// <summary>
    ///     Go to squad's base.
    /// </summary>
    public void GoToBase()
    {
        // The y jitter is ±2 around the current height and then kept in range: 2.0 + 1.5 = 3.5
        // exceeds 2.8 and is re-rolled between 1 and 2.5, and results below -7 are re-rolled
        // between -6.5 and -5.
        var yPosition = currentPosition.y;
        Random.InitState(SoldierSeed);
        yPosition += Random.Range(-2f, 2f);

        if (yPosition > 2.8f)
        {
            yPosition = Random.Range(1f, 2.5f);
        }
        else if (yPosition < -7f)
        {
            yPosition = Random.Range(-6.5f, -5f);
        }

        GoToBase(new Vector2(squadScript.BasePos + Random.Range(-0.5f, 0.5f), yPosition));
        
        // Recorded after the overload runs, so the stored position is whatever TargetToMove holds
        // then, including a target set by a delivery's new job.
        lastSetedActionWasRecource = false;
        lastSetedBasePosition = TargetToMove;
        
        AllSquadsController.instance.EngineerGoingToBase(this, TargetToMove);
    }

    public void GoToBase(Vector2 position)
    {
        // On base with wood, the engineer delivers immediately, and that delivery picks the next
        // job rather than setting a walk.
        if (onBase && RecourceInBag > 0)
        {
            RecourceDelivered();
        }
        else
        {
            TargetToMove = position;
        }
    }
    
    public void GoToBaseFromMultiplayer(Vector2 position, int recourceInBag)
    {
        // Every local job is dropped before the network's carried amount and base position are
        // applied.
        target = null;
        recourceScript = null;
        buildTarget = null;
        trapToDisable = null;
        RecourceInBag = recourceInBag;
        SetWoodBool(recourceInBag > 0);
        GoToBase(position);
    }

    /// <summary>
    ///     Engineer's speed of animation is little bit random.
    /// </summary>
    private void SetSpeedOfAnimation()
    {
        // Not reseeded, so each engineer gets a different animation speed.
        MyAnimator.speed = Random.Range(0.8f, 1.2f);
    }

    /// <summary>
    ///     Set wood bool.
    /// </summary>
    public void SetWoodBool(bool value)
    {
        MyAnimator.SetBool("Wood", value);
    }

    /// <summary>
    ///     Instantiate dead body, remove from squad.
    /// </summary>
    private IEnumerator InstantiateDeadBody()
    {
        // Keeps the animator running off screen so the death animation still plays.
        MyAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

        // A 1-in-6 chance of the hit sound, only when near the camera.
        if (Random.Range(0, 6) == 3 && CachedMath.InCameraViewBig(currentPosition.x))
        {
            var positionX = currentPosition.x - CachedMath.CameraPositionX;

            AudioManager.instance.PlayBulletHumanHit(positionX);
        }

        // The controller hears of the death at once, while removal from the squad, the dead body
        // and the money update wait two seconds.
        AllSquadsController.instance.EngineerDied(squadScript.inTeam1, MultiplayerId);

        yield return CachedWaitTime.TwoSeconds;

        squadScript.RemoveDeadEngineer(this);
        AddDeadBody(true);
        AllSquadsController.instance.CheckEngineersCount();
        MoneyManager.instance.OnEngineerKilled(squadScript.inTeam1);
        // Releases the build target's SetBuilding flag that SetBuildTarget set, so the object is
        // no longer marked as being built.
        if (buildTarget != null)
        {
            buildTarget.SetBuilding(false);
            target = null;
            buildTarget = null;
        }
        
        Destroy(gameObject);
    }

    public override void Vanish()
    {
        // Same squad removal as after death, but without a dead body, sound, controller notice or
        // money update.
        squadScript.RemoveDeadEngineer(this);
        AllSquadsController.instance.CheckEngineersCount();
        
        if (buildTarget != null)
        {
            buildTarget.SetBuilding(false);
            target = null;
            buildTarget = null;
        }
        
        Destroy(gameObject);
    }

    public override void ShrapnelHit(bool byCanon, bool canBeKilled)
    {
        if (!canBeKilled)
        {
            return;
        }

        // When the hit can kill, a 70 % chance that it counts as a shot.
        if (Random.Range(0, 100) < 70)
        {
            Shooted(canBeKilled);
        }
    }

    public void SetBuildTarget(IBuildable buildObject)
    {
        // Only taken when no build job exists; marking the object as being built pairs with the
        // SetBuilding(false) on death or Vanish.
        if (buildTarget == null && buildObject != null)
        {
            buildTarget = buildObject;
            buildTarget.SetBuilding(true);
            target = buildTarget.GetTargetGameObject();
            recourceScript = null;
            GoToTarget();
        }
    }

    public Transform TrapToDisable => trapToDisable;

    public void SetTrapToDisable(Transform trap)
    {
        // A trap replaces any resource or build job.
        if (trap != null)
        {
            buildTarget = null;
            recourceScript = null;
            trapToDisable = trap;
            
            target = trap.gameObject;
            
            GoToTarget();
        }
        else
        {
            // Cleared before SetNewRecource, which returns early while trapToDisable is set.
            trapToDisable = null;
            squadScript.CheckHasNoTraps(this);
            SetNewRecource();
        }
    }
}
