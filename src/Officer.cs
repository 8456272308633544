/*
 * Runs one officer of a squad. DoInFixedUpdate, paced by SquadScript.SoldiersUpdateDeltaTime,
 * decides whether he moves, snaps him onto his target, sets facing, sorting, bayonet and
 * animation, while FixedUpdate moves his rigidbody every physics step. The died flag lets death be
 * handled once: a coroutine reports it, waits two seconds, leaves a dead body, detaches him from
 * the squad and returns him to Pool. Initialize clears both flags so a new start begins without a
 * firing order or a handled death.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Officer of an infantry squad. While he lives the privates fire only on his order: the order is
/// given (SquadCanShoot) when most of the squad has loaded, and withdrawn when it has not.
/// </summary>
public class Officer : SquadSoldier
{
    private bool squadCanShoot;
    private bool died;

    /// <summary>
    /// Passed on to the privates of the squad when it changes.
    /// </summary>
    public bool SquadCanShoot
    {
        get => squadCanShoot;
        set
        {
            // Returns early when the value is unchanged, so the privates and the animator are only
            // told when the order actually flips.
            if (squadCanShoot == value)
                return;

            squadCanShoot = value;
            headSquadScript.SetSoldiersCanShootBool(value);
            MyAnimator.SetBool("Shoot", value);
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        squadCanShoot = false;
        died = false;
    }

    /// <summary>
    /// Motion runs every physics step here, while the decision to move is made in DoInFixedUpdate
    /// through IsMoving.
    /// </summary>
    private void FixedUpdate()
    {
        if (IsAlive && IsMoving)
        {
            currentPosition = Vector2.MoveTowards(currentPosition, targetToMove, speed * Time.fixedDeltaTime);
            ThisRigidBody.MovePosition(currentPosition);
        }
    }

    public override void DoInFixedUpdate()
    {
        // Counts by the squad's update interval, not by Time.fixedDeltaTime, since this method
        // runs at the squad's pace.
        timeSinceTargetToMoveChanged += SquadScript.SoldiersUpdateDeltaTime;
        CancelBayonet();
        if (IsAlive)
        {
            SetVariables();

            if (IsMoving)
            {
                // Snaps once within 0.15 on both axes: at (4.9, 2.05) heading for (5, 2) he is set
                // onto (5, 2), so the next SetVariables finds the positions equal and stops him.
                if (Mathf.Abs(currentPosition.y - targetToMove.y) < 0.15f &&
                    Mathf.Abs(currentPosition.x - targetToMove.x) < 0.15f)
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

        StartAndSetTypeOfAnimation();
    }

    private void SetVariables()
    {
        // Exact vector equality; the snap in DoInFixedUpdate is what makes it true.
        if (currentPosition != TargetToMove)
        {
            IsMoving = true;
        }
        else
        {
            IsMoving = false;

            // Once stopped and not fighting with the bayonet he heads back to FinalPosition; if
            // that is not the cover he holds, the cover is given up.
            if (!BayonetFighting && !(targetToMove == FinalPosition))
            {
                TargetToMove = FinalPosition;

                if (HasFullCover && FinalPosition != ThisCoverManager.CoverPosition)
                {
                    ResetCover();
                }
            }
        }

        SetFaceToEnemy();
    }

    private void StartAndSetTypeOfAnimation()
    {
        if (!IsAlive)
        {
            SetRenderOfActiveSprite(false);

            if (!died)
            {
                died = true;
                MyAnimator.SetBool("Dying", true);
                ThisSpriteRenderer.flipX = CachedMath.RandomBool;
                // Layers used here: 0 idle, 1 moving, 2 dying, 3 bayonet.
                ActivateLayer(2);
                StartCoroutine(InstantiateDeadBody());
            }
        }
        else if (IsMoving)
        {
            ActivateLayer(1);
        }
        else if (BayonetFighting)
        {
            ActivateLayer(3);
        }
        else
        {
            ActivateLayer(0);
        }
    }

    /// <summary>
    /// Without their officer the privates fire at will again.
    /// </summary>
    private void LeaveSquad()
    {
        // The squad's officer link is cleared before the privates are released to fire, then the
        // squad rechecks its size without him.
        headSquadScript.HasOfficer = false;
        headSquadScript.officer = null;
        headSquadScript.SetSoldiersCanShootBool(true);
        TryReturnAddSquadSign();
        TryReturnSquadIsActiveSign();
        headSquadScript.CheckSquadSize();
        ThisCoverManager.OnDead();
        BayonetScript.OnDead();
        StopAllCoroutines();
    }

    private IEnumerator InstantiateDeadBody()
    {
        if (NotifyMultiplayerOnDeath)
        {
            AllSquadsController.instance.SoldierDied(headSquadScript.MultiplayerInfo, MultiplayerId, DeathCaseForNetwok.Other);
        }

        if (CachedMath.InCameraViewBig(currentPosition.x))
        {
            AudioManager.instance.PlayVoiceDeadOfficer(headSquadScript.Language);
        }

        yield return CachedWaitTime.TwoSeconds;

        // The body sprite is swapped in only after the two-second wait, once the dying animation
        // has had time to play.
        ThisSpriteRenderer.sprite = SquadInfo.GetOfficerDeadBody(0);
        AddDeadBody(true);
        LeaveSquad();
        Pool.instance.ReturnOfficer(this);
    }

    /// <summary>
    /// Same cleanup as death, without the death report, voice or dead body.
    /// </summary>
    public override void Vanish()
    {
        LeaveSquad();
        Pool.instance.ReturnOfficer(this);
    }
}
