/*
 * Runs one civilian group of four sprite figures that move as a single rigidbody, taking orders
 * and damage for the whole group. Initialize runs once and builds the figures; ReSpawn resets the
 * group for reuse; an outside caller drives DoInFixedUpdate, CustomFixedUpdate and UpdateIsVisible
 * each step. Damage always removes living figures from the end of the array, reports each loss
 * through AllSquadsController, and deactivates the group once none remain. Bayonet fighting uses
 * the enemy list held by the CivilBayonetFight child: after a short delay the group halts, picks a
 * target, and a coroutine rolls a kill chance that shrinks with the number of figures left.
 */
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class Civilian : Killable, IClickable, IMultiplayerObject, IPosition
{
    /// <summary>
    /// Initialize copies this value as the base; each ReSpawn adds up to 0.25 either way to it.
    /// </summary>
    [SerializeField]
    private float Speed = 4;
    private float baseSpeed;
    [MinMaxSlider(0, 10)]
    [SerializeField]
    private Vector2 timeToReachFullSpeed = new(0.1f, 1f);
    private Rigidbody2D thisRB;
    private Transform thisTransform;
    private SpriteRenderer activeSprite;
    [SerializeField]
    private Vector2 TargetToMove;
    private Vector2 FinalTarget;

    private SquadCivils SquadScript;
    [Space]
    [SerializeField]
    private CivilGuy[] civils = new CivilGuy[4];
    /// <summary>
    /// Living figures always occupy indices 0 to civilsCount minus 1, because kills take the last
    /// living index; loops stop at this count.
    /// </summary>
    private int civilsCount = 4;

    [Header("Ближний бой")]
    [HideInInspector]
    public bool BayonetFighting;
    public Killable TargetToKillScript;
    public float MinChanceBayonet;
    public CivilBayonetFight BayonetScript;
    [HideInInspector]
    public bool BayonetRoutineStarted;
    private Coroutine BayonetFightCoroutine;
    private int RandomValueToKillBayonet;
    // multiplayer :
    public ushort MultiplayerId { get; set; }
    private static AllSquadsController allSquadsScript;
    private bool inTeam1;

    [Space]
    [SerializeField]
    private float scareSquadTime = 5;

    [Space]
    [SerializeField]
    private float localPositionRandomMoveRange = 0.3f;
    [SerializeField]
    private float localPositionTimeToMove = 2f;

    public int CivilsCount => civilsCount;
    /// <summary>
    /// Convert.ToInt32 turns the team match into 1 or 0, so the priority is 0 for the player's
    /// current team and -1 otherwise.
    /// </summary>
    public int ClickPriority => -1 + System.Convert.ToInt32(inTeam1 == AllSquadsController.instance.CurrentTeamIs1);
    public bool InTeam1 => inTeam1;

    private AttentionSign attentionSign;

    private float acceleration;
    private float accelerationSpeedMultuplyer;

    /// <summary>
    /// Extra margin added to the camera test, so figures stop being culled slightly before the
    /// group enters the view.
    /// </summary>
    private const float AdditionalSearchSize = 2;

    private bool isVisible = true;

    private static readonly int hashRun = Animator.StringToHash("Run");
    private static readonly int hashIdle = Animator.StringToHash("Idle");
    private static readonly int hashAttack = Animator.StringToHash("Attack");
    private static readonly int hashDead = Animator.StringToHash("Dead");

    public void Initialize()
    {
        thisTransform = GetComponent<Transform>();
        baseSpeed = Speed;
        SquadScript = transform.parent.GetComponent<SquadCivils>();
        thisRB = GetComponent<Rigidbody2D>();
        activeSprite = GetComponent<SpriteRenderer>();

        // The second child must carry CivilBayonetFight; its list is created before that script is
        // initialized.
        BayonetScript = transform.GetChild(1).GetComponent<CivilBayonetFight>();
        allSquadsScript = AllSquadsController.instance;

        BayonetScript.EnemysVeryNear = new List<Killable>(16);
        BayonetScript.Initialize(this);

        // The tag chooses layers for both children, so the first child's layer marks this team and
        // the second child searches the other team.
        if (CompareTag("Team1"))
        {
            inTeam1 = true;
            transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Team1AZ");
            transform.GetChild(1).gameObject.layer = LayerMask.NameToLayer("FindTeam2AndSoldier");
        }
        else
        {
            inTeam1 = false;
            transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Team2AZ");
            transform.GetChild(1).gameObject.layer = LayerMask.NameToLayer("FindTeam1AndSoldier");
        }

        // Runs last, because figure sprites depend on inTeam1.
        InstantiateSoldiers();
    }

    public void ReSpawn(Vector3 position)
    {
        // Seeding with MultiplayerId makes the speed and acceleration rolls below the same for
        // every group with that id.
        Random.InitState(MultiplayerId);

        Speed = baseSpeed + Random.Range(-0.25f, 0.25f);
        acceleration = 1 / Random.Range(timeToReachFullSpeed.x, timeToReachFullSpeed.y);

        transform.position = position;
        isStopping = false;
        // Clears any pending stop from GoToTargetToKill, so a reused group does not halt on its
        // own.
        timeToStop = 10000;
        stoppingPassedTime = 0;
        IsMoving = false;
        BayonetFighting = false;
        BayonetFightCoroutine = null;
        BayonetRoutineStarted = false;

        BayonetScript.EnemysVeryNear.Clear();

        civilsCount = 4;
        IsAlive = true;

        // Loops over all four slots, not civilsCount, so figures killed in a previous life are
        // restored and reactivated.
        foreach (var civil in civils)
        {
            var info = GameManager.instance.GetRandomCivilInfo(inTeam1);
            civil.SetSoldiersSpritesInfo(info);

            // Passing false skips the call when Run is already the current animation.
            civil.PlayAnimation(hashRun, false);
            civil.gameObject.SetActive(true);
        }
        FaceDirection();
        UpdateIsVisible();
        gameObject.SetActive(true);
    }

    public void CustomFixedUpdate()
    {
        var currentPos = thisRB.position;

        if (currentPos != TargetToMove)
        {
            var deltaTime = Time.fixedDeltaTime;

            // The multiplier grows linearly to 1; with acceleration 2 and a 0.02 second step it
            // gains 0.04 per step and reaches full speed after 25 steps.
            accelerationSpeedMultuplyer += acceleration * deltaTime;
            if (accelerationSpeedMultuplyer > 1) accelerationSpeedMultuplyer = 1;

            thisRB.MovePosition(Vector2.MoveTowards(currentPos, TargetToMove, Speed * accelerationSpeedMultuplyer * deltaTime));

            for (int i = civilsCount - 1; i >= 0; --i)
            {
                var civil = civils[i];
                civil.UpdateLocalPositionMoving(deltaTime);
                // Figure animation speed follows the same 0 to 1 ramp as the movement speed.
                civil.SetAnimatorSpeedNormalized(accelerationSpeedMultuplyer);
            }
        }
    }

    public void UpdateIsVisible()
    {
        var newIsVisible = CachedMath.InCameraViewBig(transform.position.x, AdditionalSearchSize);
        // Culled flags are written only when visibility changes, not every step.
        if (newIsVisible != isVisible)
        {
            isVisible = newIsVisible;
            for (int i = 0; i < civilsCount; ++i)
            {
                civils[i].Culled = !newIsVisible;
            }
        }
    }

    public void DoInFixedUpdate()
    {
        SetVariables();
        HandleStopSoldier();

        // Moving cancels a running fight roll; a halted group that is still fighting starts a new
        // one. The coroutine sets BayonetRoutineStarted before its first yield, so two are never
        // started together.
        if (IsMoving && BayonetRoutineStarted)
        {
            StopCoroutine(BayonetFightCoroutine);
            BayonetRoutineStarted = false;
        }
        else if (!IsMoving && !BayonetRoutineStarted && BayonetFighting)
        {
            BayonetFightCoroutine = StartCoroutine(BayonetFightRoutine());
        }
    }
    public void SetScared(bool scared)
    {
        if (scared)
        {
            if (attentionSign != null)
                return;

            // The pool may return null, in which case no sign is shown and a later call may try
            // again.
            attentionSign = Pool.instance.TryGetAttentionSign(transform, true);
            if (attentionSign != null)
                attentionSign.SetSpriteMorale(true);
        }
        else
        {
            if (attentionSign == null)
                return;

            Pool.instance.ReturnAttentionSign(attentionSign);
            attentionSign = null;
        }
    }

    private void SetVariables()
    {
        // Move and Stop act only on a change of state, so calling them every step does not restart
        // animations.
        if (thisRB.position != TargetToMove)
        {
            Move();
            IsMoving = true;
            LayerOrder();
        }
        else
        {
            Stop();
            IsMoving = false;
            // Reaching a target resets the speed ramp, so the next leg starts again from
            // standstill.
            accelerationSpeedMultuplyer = 0;

            // A target that differs from FinalTarget is a detour taken to help; while not
            // fighting, the group keeps chasing an enemy of a fighting group, and goes back to
            // FinalTarget when none is fighting.
            if (TargetToMove != FinalTarget && !BayonetFighting)
            {
                var soldier = this.SquadScript.GetFightingCivilians(MultiplayerId);
                if (soldier != null)
                {
                    TargetToMove = soldier.GetRandomEnemyPosition();
                    // GetRandomEnemyPosition returns (-100, -100) when no enemy is near, so an x
                    // below -90 means stay where the group stands.
                    if (TargetToMove.x < -90)
                    {
                        TargetToMove = thisRB.position;
                        return;
                    }

                    TargetToMove += Random.insideUnitCircle;

                    // Keeps the chase point within the playfield rows, y from -6.6 to 2.4.
                    TargetToMove.y = Mathf.Clamp(TargetToMove.y, -6.6f, 2.4f);
                }
                else
                    TargetToMove = FinalTarget;
            }
        }
    }

    public void DoInSetTargetForKill()
    {
        ChooseTargetToKillBayonet();
        BayonetScript.SetBayonetFight();
    }

    void IClickable.OnClick(ClickState clickState)
    {
        // A click selects the group only for the team currently in control.
        if (SquadScript.inTeam1 == AllSquadsController.instance.CurrentTeamIs1)
            AllSquadsController.instance.SelectedSquads.SetActiveSquad(SquadScript);
    }

    public override void Shooted(bool canBeKilled)
    {
        if (!canBeKilled) return;
        ShootSoldier(true);
    }

    private void ShootSoldier(bool sendMultiplayerMessage)
    {
        if (civilsCount > 0)
        {
            // Only the last living figure dies, keeping the living figures packed at the front of
            // the array.
            KillSoldier(civilsCount - 1, true);
            var deathInfo = SquadScript.MultplayerInfo;
            // ShrapnelHit passes false after sending one message for all its kills; the all-dead
            // message below is still sent.
            if (sendMultiplayerMessage)
            {
                deathInfo.squadId = 1;
                allSquadsScript.SoldierDied(deathInfo, MultiplayerId, DeathCaseForNetwok.Other);
            }

            SquadScript.UpdateSquadInfo();

            // The IsAlive test makes the all-dead handling run only once.
            if (civilsCount == 0 && IsAlive == true)
            {
                deathInfo.squadId = 5;
                allSquadsScript.SoldierDied(deathInfo, MultiplayerId, DeathCaseForNetwok.Other);
                IsAlive = false;
                SquadScript.CiviliansDied(this);
                SquadDied();
            }
        }
    }

    public override void ShrapnelHit(bool byCanon, bool canBeKilled)
    {
        if (!canBeKilled) return;
        // The integer Range gives 1 to 3 kills, capped at the figures left: with 2 alive and a
        // roll of 3, 2 die.
        var random = Random.Range(1, 4);
        if (random > civilsCount) random = civilsCount;
        var deathInfo = SquadScript.MultplayerInfo;
        deathInfo.squadId = (byte)random;
        var deathCase = GetExplosionDeathCase(PositionX, explosionPosition.x, explosionPower);
        allSquadsScript.SoldierDied(deathInfo, MultiplayerId, deathCase);

        for (int i = 0; i < random; ++i)
        {
            ShootSoldier(false);
        }
    }

    public override void ExplodedByGrenade(bool canBeKilled)
    {
        if (!canBeKilled) return;
        KillByExplosion(1, false);
    }

    public override void Exploded(int damageFromExplode, bool canBeKilled)
    {
        if (!canBeKilled) return;
        KillByExplosion(damageFromExplode, true);
    }

    private void KillByExplosion(int damageFromExplode, bool scareSquad)
    {
        if (IsAlive == true)
        {
            // The upper bound 5 is excluded, so damage 1 (a grenade) kills 2 to 4 and damage 2
            // kills 4, both capped at civilsCount.
            var random = Random.Range(2 * damageFromExplode, 5);
            if (random >= civilsCount) random = civilsCount;
            var deathInfo = SquadScript.MultplayerInfo;
            deathInfo.squadId = (byte)random;
            var deathCase = GetExplosionDeathCase(PositionX, explosionPosition.x, explosionPower);
            // counter is the lowest index to kill: with 3 alive and 4 rolled, random becomes 3 and
            // indices 2, 1 and 0 die.
            int counter = civilsCount - random;
            allSquadsScript.SoldierDied(deathInfo, MultiplayerId, deathCase);

            // Going down from the top, each index equals the current civilsCount minus 1 when
            // KillSoldier runs, so its guard passes.
            for (int i = civilsCount - 1; i >= counter; --i)
            {
                KillSoldier(i, false);
            }
            // deathCause stays unchanged through the kills so the thrown-body effect can be
            // chosen, then is reset once.
            deathCause = DiedBy.Other;
            SquadScript.UpdateSquadInfo();

            // Only explosions, not grenades, scare the squad, and only on the main player's side.
            if (scareSquad && LevelSettings.instance.IsMainPlayer)
            {
                allSquadsScript.CivilSquadScared(inTeam1, scareSquadTime);
                SquadScript.Scare(scareSquadTime);
            }

            if (civilsCount == 0)
            {
                deathInfo.squadId = 5;
                allSquadsScript.SoldierDied(deathInfo, MultiplayerId, deathCase);
                IsAlive = false;
                SquadScript.CiviliansDied(this);
                SquadDied();
            }
        }
    }

    private void SquadDied()
    {
        if (attentionSign != null)
        {
            Pool.instance.ReturnAttentionSign(attentionSign);
            attentionSign = null;
        }
        allSquadsScript.CheckCivilsCount();
        // Stopping coroutines ends any pending bayonet roll before the group is deactivated.
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    private void KillSoldier(int id, bool setDiedByExplosionToFalse)
    {
        if (id >= civilsCount) return;
        var currentPos = (Vector2)transform.position;

        // Random.Range(0, 5) gives five values, so one visible death in five plays a hit sound.
        if (Random.Range(0, 5) == 2 && CachedMath.InCameraViewBig(currentPos.x))
        {
            var posX = currentPos.x - CachedMath.CameraPositionX;
            AudioManager.instance.PlayBulletHumanHit(in posX);
        }

        var soldier = civils[id];
        civilsCount--;
        allSquadsScript.DeadPeople++;

        // A deathCause above 3, or a group that cannot be thrown, plays the normal dying
        // animation; otherwise the figure is thrown by the explosion.
        if ((int)deathCause > 3 || !CanFlyByExplosion)
            Pool.instance.ShowDyingSoldier(soldier.transform.position, soldier.Controller, hashDead, CachedMath.RandomBool, true);
        else
        {
            var info = soldier.info;
            var firstDeadBody = info.FirstDeadBody;

            var spriteFlipX = soldier.spriteRenderer.flipX;
            Sprite secondDeadBody;

            // The figure gets FlyBody when the explosion is to its left and it is flipped, or to
            // its right and it is not, and FlyBodyFront otherwise.
            if (explosionPosition.x < currentPos.x)
                secondDeadBody = spriteFlipX ? info.FlyBody : info.FlyBodyFront;
            else
                secondDeadBody = !spriteFlipX ? info.FlyBody : info.FlyBodyFront;

            Effects.instance.FlyingSoldiers.ShowFlyingSoldier(explosionPosition, currentPos, secondDeadBody, firstDeadBody, explosionPower, addRandomToDirection);
        }

        soldier.gameObject.SetActive(false);
        if (setDiedByExplosionToFalse)
            deathCause = DiedBy.Other;
    }

    private void Move()
    {
        if (!IsMoving)
        {
            for (int i = 0; i < civilsCount; ++i)
            {
                civils[i].PlayAnimation(hashRun);
            }
            FaceDirection();
        }
    }

    private void Stop()
    {
        if (IsMoving)
        {
            var hash = BayonetFighting ? hashAttack : hashIdle;
            for (int i = 0; i < civilsCount; ++i)
            {
                civils[i].PlayAnimation(hash);
            }
        }
    }

    public void SetTargetToMove(Vector2 target)
    {
        // Mathf.Sign returns 1 for zero, so a target at the group's own x counts as rightward.
        var position = Position.x;
        var previousSign = Mathf.Sign(TargetToMove.x - position);
        var newSign = Mathf.Sign(target.x - position);
        // A reversed direction restarts the ramp: at x 0, going from a target at 5 to one at -3
        // flips the sign, so speed starts from 0.
        if (previousSign != newSign)
        {
            accelerationSpeedMultuplyer = 0;
        }
        TargetToMove = target;
        // Setting FinalTarget as well ends any detour toward a fighting group.
        FinalTarget = target;
        FaceDirection();
    }

    private void InstantiateSoldiers()
    {
        var civilPrefab = GameManager.instance.GetSimpleSpriteSoldierPrefab();
        civils = new CivilGuy[4];

        for (int i = 0; i < 4; ++i)
        {
            var spriteInfo = GameManager.instance.GetRandomCivilInfo(inTeam1);

            var soldier = Instantiate(civilPrefab, thisTransform).transform;
            var civil = new CivilGuy(soldier, localPositionRandomMoveRange, localPositionTimeToMove);
            civil.SetSoldiersSpritesInfo(spriteInfo);
            civils[i] = civil;
            civil.PlayAnimation(hashRun, true);
        }

        // The four figures start in separate quadrants around the group: upper left, lower right,
        // lower left and upper right.
        civils[0].SetLocalPosition(new Vector3(Random.Range(-1f, -0.4f), Random.Range(0.1f, 0.3f)));
        civils[1].SetLocalPosition(new Vector3(Random.Range(0.4f, 1f), Random.Range(-0.3f, -0.1f)));
        civils[2].SetLocalPosition(new Vector3(Random.Range(-1f, -0.4f), Random.Range(-0.3f, -0.1f)));
        civils[3].SetLocalPosition(new Vector3(Random.Range(0.4f, 1f), Random.Range(0.1f, 0.3f)));

        // Shuffling changes which position loses a figure first, since kills take the last index.
        civils.Shuffle();

        LayerOrder();
    }

    private void LayerOrder()
    {
        for (int i = 0; i < civilsCount; ++i)
        {
            // Sorting order follows each figure's world y, so lower figures draw in front.
            civils[i].UpdateSortingOrder();
        }
    }

    public void FaceDirection()
    {
        // When the target shares the group's x, the flips are left as they were.
        if (TargetToMove.x > thisRB.position.x)
        {
            for (int i = 0; i < civilsCount; ++i)
            {
                civils[i].spriteRenderer.flipX = false;
            }
        }
        else if (TargetToMove.x < thisRB.position.x)
        {
            for (int i = 0; i < civilsCount; ++i)
            {
                civils[i].spriteRenderer.flipX = true;
            }
        }
    }

    public void SetActiveSprite(bool value)
    {
        activeSprite.enabled = value;
    }

    public void SetBayonetFight(bool newValueBayonetFighting)
    {
        // Only changes of state act: starting a fight plays Attack if the group stands still, and
        // ending one plays Run or Idle.
        if (!BayonetFighting && newValueBayonetFighting)
        {
            BayonetFighting = newValueBayonetFighting;
            if (!IsMoving)
            {
                for (int i = 0; i < civilsCount; ++i)
                {
                    civils[i].PlayAnimation(hashAttack);
                }
            }
        }
        else if (!newValueBayonetFighting && BayonetFighting)
        {
            BayonetFighting = newValueBayonetFighting;
            var hash = IsMoving ? hashRun : hashIdle;
            for (int i = 0; i < civilsCount; ++i)
            {
                civils[i].PlayAnimation(hash);
            }
        }
    }
    /// <summary>
    /// Timing for the delayed halt started by GoToTargetToKill and finished by HandleStopSoldier.
    /// </summary>
    private bool isStopping;
    private float timeToStop;
    private float stoppingPassedTime;

    public void GoToTargetToKill()
    {
        // A halt already pending is not restarted by repeated calls.
        if (!isStopping)
        {
            isStopping = true;
            stoppingPassedTime = 0;
            Random.InitState(MultiplayerId);
            timeToStop = Random.Range(0.1f, 0.5f);
        }
    }

    private void HandleStopSoldier()
    {
        if (!isStopping) return;

        // Time advances 0.1 per call, not by real time: a delay of 0.35 ends on the fourth call,
        // when 0.4 is reached.
        stoppingPassedTime += 0.1f;
        if (stoppingPassedTime < timeToStop) return;

        for (int i = 0; i < civilsCount; ++i)
        {
            civils[i].PlayAnimation(hashAttack);
        }
        // Making the target the current position halts the group but leaves FinalTarget unchanged.
        TargetToMove = thisRB.position;
        BayonetFighting = true;
        ChooseTargetToKillBayonet();
        isStopping = false;
    }

    public void ChooseTargetToKillBayonet()
    {
        if (BayonetFighting == true && BayonetScript.EnemysVeryNear.Count != 0)
            TargetToKillScript = BayonetScript.EnemysVeryNear.RandomItem();
    }

    protected IEnumerator BayonetFightRoutine()
    {
        BayonetRoutineStarted = true;
        var soldierPosition = thisRB.position;

        // Range(0, 6) gives six values, so one visible fight roll in six plays a sound.
        if (Random.Range(0, 6) == 0 && CachedMath.InCameraViewBig(soldierPosition.x))
        {
            var audioX = soldierPosition.x - CachedMath.CameraPositionX;
            AudioManager.instance.PlayBayonetFightingSound(in audioX);
        }

        yield return CachedWaitTime.GetRandomWaitTimeInRange(1f, 1.5f);

        if (IsAlive == true && TargetToKillScript != null && TargetToKillScript.gameObject.activeInHierarchy == true)
        {
            RandomValueToKillBayonet = Random.Range(0, 100);
            // A roll of 0 to 99 hits when below the chance, so a negative chance never kills and
            // one above 100 always does.
            if (RandomValueToKillBayonet < CaclulateChanceToKillBayonet())
            {
                TargetToKillScript.BayonetHited(LevelSettings.instance.IsMainPlayer);
                TargetToKillScript = null;
            }
            else
            {
                // A miss calls nearby groups for help at the fight's position.
                SquadScript.CivilSquadNeedHelp(soldierPosition);
            }
        }
        BayonetRoutineStarted = false;
        // A new target is drawn after every roll, hit or miss.
        ChooseTargetToKillBayonet();
    }

    protected float CaclulateChanceToKillBayonet()
    {
        // With all random factors at 1, a minimum of 50, equal skills of 10, and a moving target
        // without cover, the sum is 45; with three figures left it becomes 33.75.
        var result = (MinChanceBayonet * Random.Range(0.8f, 1.2f)
                + BayonetSkill * Random.Range(0.7f, 1.3f)
                - TargetToKillScript.BayonetSkill * Random.Range(0.7f, 1.3f)
                - System.Convert.ToInt32(TargetToKillScript.IsMoving) * 5
                - System.Convert.ToInt32(TargetToKillScript.HasFullCover) * 10)
            * FightCoefficient;

        return result;
    }

    /// <summary>
    /// Four figures fight at full strength; one figure, or none, gets 0.25.
    /// </summary>
    private float FightCoefficient => civilsCount switch
    {
        4 => 1,
        3 => 0.75f,
        2 => 0.5f,
        _ => 0.25f,
    };
    public void SetRenderOfActiveSprite(bool value)
    {
        activeSprite.enabled = value;
    }

    public Vector2 GetRandomEnemyPosition()
    {
        if (BayonetScript.EnemysVeryNear.Count != 0)
        {
            return BayonetScript.EnemysVeryNear.RandomItem().Position;
        }
        else
            return new Vector2(-100, -100);
    }

    public void TryHelp(Vector2 pos)
    {
        // Only an idle group that is not fighting and stands at its final target answers a call
        // for help.
        if (BayonetFighting == false && thisRB.position == FinalTarget)
        {
            Vector2 targetDestination;
            targetDestination.x = pos.x + Random.Range(-1f, 1f);
            targetDestination.y = pos.y + Random.Range(-0.5f, 0.5f);

            // The destination y is kept between -6.8 and 2.6; a y between -7 and -6.8 passes
            // unchanged.
            if (targetDestination.y > 2.6f) targetDestination.y = 2.6f;
            else if (targetDestination.y < -7) targetDestination.y = -6.8f;

            // The move is reported through AllSquadsController before it is applied here.
            allSquadsScript.SoldierGoToHelp(SquadScript.MultplayerInfo, MultiplayerId, targetDestination);
            SetTargetToMove(targetDestination);
        }
    }

    public void CheckEnemys()
    {
        // Walking backward lets RemoveAt drop entries without skipping the next one; destroyed
        // Unity objects also compare equal to null.
        for (int i = BayonetScript.EnemysVeryNear.Count - 1; i >= 0; --i)
        {
            if (BayonetScript.EnemysVeryNear[i] == null)
            {
                BayonetScript.EnemysVeryNear.RemoveAt(i);
            }
        }
    }

    [System.Serializable]
    private class CivilGuy
    {
        public readonly Transform transform;
        public readonly GameObject gameObject;
        public readonly SpriteRenderer spriteRenderer;
        public SoldierSpritesInfo info;

        private readonly SpriteAnimator animator;
        private Vector2 originalLocalPosition;
        private float t;
        private Vector2 startLocalTarget;
        private Vector2 endLocalTarget;

        /// <summary>
        /// These defaults are replaced by the constructor's arguments.
        /// </summary>
        private readonly float randomMoveRange = 0.3f;
        private readonly float timeToMove = 1f;

        private readonly float animatorMaxSpeed;
        private float currentAnimatorSpeedNormalized;
        private int currentAnimationHash;

        public SpriteAnimatorController Controller => animator.Controller;
        public bool Culled { get => animator.Culled; set => animator.Culled = value; }

        public CivilGuy(Transform transform, float randomMoveRange, float timeToMove)
        {
            this.transform = transform;
            this.gameObject = transform.gameObject;
            spriteRenderer = transform.GetComponent<SpriteRenderer>();
            animator = transform.GetComponent<SpriteAnimator>();

            // Each figure gets its own top animation speed, which is later scaled by the group's
            // speed ramp.
            animatorMaxSpeed = Random.Range(0.7f, 1.3f);
            currentAnimatorSpeedNormalized = 1;
            animator.Speed = animatorMaxSpeed;

            this.randomMoveRange = randomMoveRange;
            this.timeToMove = timeToMove;
        }

        public void UpdateLocalPositionMoving(float deltaTime)
        {
            // t goes from 0 to 1 over timeToMove seconds: with 2 seconds and 0.02 second steps, a
            // leg takes 100 steps.
            t += deltaTime / timeToMove;
            var pos = Vector2.Lerp(startLocalTarget, endLocalTarget, t);
            transform.localPosition = pos;
            if (t >= 1)
            {
                ChooseNewLocalTarget(pos);
            }
        }

        public void SetLocalPosition(Vector2 localPosition)
        {
            transform.localPosition = localPosition;
            originalLocalPosition = localPosition;
            ChooseNewLocalTarget(localPosition);
        }

        public void SetSoldiersSpritesInfo(SoldierSpritesInfo info)
        {
            this.info = info;
            animator.Controller = info.SpriteAnimatorController;
        }

        public void SetAnimatorSpeedNormalized(float speedNormalized)
        {
            // Unchanged speeds are skipped, so the animator is not written every step at full
            // speed.
            if (speedNormalized == currentAnimatorSpeedNormalized)
                return;

            currentAnimatorSpeedNormalized = speedNormalized;
            animator.Speed = animatorMaxSpeed * speedNormalized;
        }

        public void PlayAnimation(int animationHash, bool ignoreSameAnimation = true)
        {
            // When ignoreSameAnimation is false and the hash is already playing, the call does
            // nothing; the default true always replays.
            if (currentAnimationHash == animationHash && !ignoreSameAnimation)
                return;
            currentAnimationHash = animationHash;
            animator.PlayAnimation(animationHash);
        }

        public void UpdateSortingOrder()
        {
            spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);
        }
        private void ChooseNewLocalTarget(Vector2 currentPosition)
        {
            t = 0;
            startLocalTarget = currentPosition;
            // New end points are drawn around the original offset, not the current one, so the
            // drift never wanders beyond randomMoveRange.
            endLocalTarget = originalLocalPosition + Random.insideUnitCircle * randomMoveRange;
        }
    }
}
