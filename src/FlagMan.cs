/*
 * Drives a squad's flagman soldier. FixedUpdate moves it toward targetToMove, and DoInFixedUpdate,
 * run on the squad's tick, snaps it onto nearby targets and updates facing, layer order, bayonet
 * fights, stopping and the animation layer. Once it stops at an intermediate point it heads on to
 * FinalPosition unless fighting. On death it reports to the controller, swaps to the dead-body
 * sprite, detaches itself from the squad and returns to the Pool; Vanish does the same cleanup
 * without the death effects.
 */
using Mirror;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Flagman is a soldier who move squad until get enemity. Then flagman
/// hide behind cover and stop squad.
/// </summary>
public class FlagMan : SquadSoldier
{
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
        // Advances by the squad's own update interval, so the timer matches however often the
        // squad calls this method.
        timeSinceTargetToMoveChanged += SquadScript.SoldiersUpdateDeltaTime;
        CancelBayonet();
        if (IsAlive)
        {
            SetVariables();

            if (IsMoving)
            {
                // Snaps within 0.15 on both axes so SetVariables' exact position comparison sees
                // the soldier as stopped.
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

    /// <summary>
    /// Set variables.
    /// </summary>
    private void SetVariables()
    {
        if (currentPosition != TargetToMove)
        {
            IsMoving = true;
        }
        else
        {
            IsMoving = false;
            
            // Reaching an intermediate point while not fighting sends the soldier on to
            // FinalPosition. Cover is reset when the final position differs from the current cover
            // position.
            if (!BayonetFighting && !(targetToMove == FinalPosition))
            {
                TargetToMove = FinalPosition;

                if (HasFullCover)
                {
                    if (FinalPosition != ThisCoverManager.CoverPosition)
                    {
                        ResetCover();
                    }
                }
            }
        }

        SetFaceToEnemy();
    }

    /// <summary>
    /// Set layer and type of animation.
    /// </summary>
    private void StartAndSetTypeOfAnimation()
    {
        if (!IsAlive)
        {
            SetRenderOfActiveSprite(false);

            // The death layer's weight acts as the once-only flag here, so the dying setup and
            // coroutine start only while that weight is still zero.
            if (MyAnimator.GetLayerWeight(2) == 0)
            {
                MyAnimator.SetBool("Dying", true);
                ThisSpriteRenderer.flipX = CachedMath.RandomBool;
                StartCoroutine(InstantiateDeadBody());
            }

            ActivateLayer(2);
        }
        else
        {
            // Layer choice while alive: 1 moving, 3 bayonet fighting, 0 idle.
            if (IsMoving)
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
    }

    /// <summary>
    /// Instantiate dead sprite and remove from squad.
    /// </summary>
    private IEnumerator InstantiateDeadBody()
    {
        if (NotifyMultiplayerOnDeath)
        {
            AllSquadsController.instance.SoldierDied(headSquadScript.MultiplayerInfo, MultiplayerId, DeathCaseForNetwok.Other);
        }

        bool spriteSpawned = false;

        // On screen the dying animation plays and the dead sprite is set after two seconds; off
        // screen the dead sprite is set at once and the animator disabled.
        if (CachedMath.InCameraViewBig(currentPosition.x))
        {
            if (Random.Range(0, 6) == 3)
            {
                var positionX = currentPosition.x - CachedMath.CameraPositionX;

                AudioManager.instance.PlayBulletHumanHit(positionX);
            }
        }
        else
        {
            spriteSpawned = true;

            ThisSpriteRenderer.sprite = SquadInfo.FlagManDeadBody;
            MyAnimator.enabled = false;
        }
        
        yield return CachedWaitTime.TwoSeconds;

        if (!spriteSpawned)
        {
            ThisSpriteRenderer.sprite = SquadInfo.FlagManDeadBody;
        }

        // Unlinks itself from its squad before the squad size check, so the check no longer counts
        // the flagman.
        headSquadScript.HasFlagMan = false;
        headSquadScript.flagman = null;
        TryReturnAddSquadSign();
        TryReturnSquadIsActiveSign();
        AddDeadBody(true);
        headSquadScript.CheckSquadSize();
        ThisCoverManager.OnDead();
        BayonetScript.OnDead();
        StopAllCoroutines();
        Pool.instance.ReturnFlagman(this);
    }

    public override void Vanish()
    {
        // Same cleanup as after death but without the controller notice, sound or dead body.
        headSquadScript.HasFlagMan = false;
        headSquadScript.flagman = null;
        TryReturnAddSquadSign();
        TryReturnSquadIsActiveSign();
        headSquadScript.CheckSquadSize();
        ThisCoverManager.OnDead();
        BayonetScript.OnDead();
        StopAllCoroutines();
        Pool.instance.ReturnFlagman(this);
    }
}
