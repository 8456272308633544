/*
 * Drives a squad's musician soldier that moves like other squad soldiers and plays looping music
 * while standing still. Initialize rents a DynamicSource, attaches it to this transform, caps its
 * volume and resets the playing state. When idle, StartPlaying waits two seconds, then plays music
 * and sets the squad's HasMusic, while moving stops it. On death, Vanish or OnDisable the source
 * is handed back to DynamicSoundUpdater, and death and Vanish return the soldier to the Pool.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Fleitman is a soldier who plays music when his squad stops.
/// </summary>
public class FleitMan : SquadSoldier
{
    /// <summary>
    /// Applied as the source's MaxVolume in Initialize and restored to 1 before the source is
    /// returned.
    /// </summary>
    [Range(0f, 1f)]
    [SerializeField]
    private float musicVolumeMultiplyer = 0.5f;
    [SerializeField]
    private float distanceToFullRolloff = 20f;
    public bool IsPlaying;
    /// <summary>
    /// Once-only flag for the death setup in StartAndSetTypeOfAnimation.
    /// </summary>
    private bool StuffWhenDead;
    private DynamicSource source;
    public DynamicSource DynamicAudioSource => source;
    private bool PlayingRoutineStarted;
    private Coroutine PlayingRoutine;

    public override void Initialize()
    {
        base.Initialize();

        // A source still held from earlier is reused; death and Vanish set it to null, so the next
        // Initialize rents a fresh one.
        if (source == null)
        {
            source = DynamicSoundUpdater.Instance.GetDynamicSource(DynamicSoundUpdater.DISTANCE_TO_FULL_ROLLOFF);
        }

        source.AttachTo(transform);
        source.Loop = true;
        source.MaxVolume = musicVolumeMultiplyer;

        // Resets the playing state so an instance from the Pool starts silent.
        IsPlaying = false;
        PlayingRoutineStarted = false;
        PlayingRoutine = null;
        StuffWhenDead = false;
    }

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

            KillByBayonet();
            LayerOrder();
            HandleStop();
        }

        StartAndSetTypeOfAnimation();
    }

    private void OnDisable()
    {
        // Death and Vanish null the source after returning it, so this only hands back a source
        // that is still held.
        if (source != null)
        {
            DynamicSoundUpdater.Instance.ReturnDynamicSource(source);
        }
    }

    private void SetVariables()
    {
        if (TargetToMove != currentPosition)
        {
            IsMoving = true;
        }
        else
        {
            IsMoving = false;

            // Reaching an intermediate point while not fighting sends the soldier on to
            // FinalPosition, resetting cover when it differs from the cover position.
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
    ///     Set layer and animation type.
    /// </summary>
    private void StartAndSetTypeOfAnimation()
    {
        if (!IsAlive)
        {
            SetRenderOfActiveSprite(false);

            if (!StuffWhenDead)
            {
                StuffWhenDead = true;
                MyAnimator.SetBool("Dying", true);
                ThisSpriteRenderer.flipX = CachedMath.RandomBool;
                ActivateLayer(2);
                StartCoroutine(InstantiateDeadBody());
            }
        }
        else
        {
            // Checked every tick: moving stops the music, standing idle starts the delayed start,
            // and a bayonet fight leaves the music as it is.
            if (IsMoving)
            {
                ActivateLayer(1);
                StopPlaying();
            }
            else if (BayonetFighting)
            {
                ActivateLayer(3);
            }
            else
            {
                ActivateLayer(0);
                StartCoroutinePlaying();
            }
        }
    }

    private void StartCoroutinePlaying()
    {
        // Both flags prevent a second start while the delay is running or music is already
        // playing.
        if (!PlayingRoutineStarted && !IsPlaying)
        {
            PlayingRoutine = StartCoroutine(StartPlaying());
        }
    }

    private void StopPlaying()
    {
        // Only stopped while still waiting; once playing has begun the coroutine has already
        // finished.
        if (PlayingRoutineStarted)
        {
            StopCoroutine(PlayingRoutine);
        }

        IsPlaying = false;
        headSquadScript.HasMusic = false;
        MyAnimator.SetBool("IsPlaying", false);
        source.Stop();
        PlayingRoutineStarted = false;
    }

    private IEnumerator StartPlaying()
    {
        PlayingRoutineStarted = true;

        yield return CachedWaitTime.TwoSeconds;

        IsPlaying = true;
        MyAnimator.SetBool("IsPlaying", true);
        headSquadScript.HasMusic = true;
        // The argument is false only for a Snipers squad, which picks the music that
        // GetMusicantMusic returns for false.
        source.Play(AudioManager.instance.GetMusicantMusic(!(headSquadScript.ActualSoldiersType == InfantrySquadType.Snipers)));
        PlayingRoutineStarted = false;
    }

    /// <summary>
    ///     Instantiate dead body. Remove fleitman from squad.
    /// </summary>
    private IEnumerator InstantiateDeadBody()
    {
        if (NotifyMultiplayerOnDeath)
        {
            AllSquadsController.instance.SoldierDied(headSquadScript.MultiplayerInfo, MultiplayerId, DeathCaseForNetwok.Other);
        }

        bool spriteSpawned = false;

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

            ThisSpriteRenderer.sprite = SquadInfo.FleitManDeadBody;
            MyAnimator.enabled = false;
        }


        // The music stops and the source is returned before the two-second wait, with looping off
        // and MaxVolume back at 1.
        StopPlaying();
        source.Loop = false;
        source.MaxVolume = 1f;
        DynamicSoundUpdater.Instance.ReturnDynamicSource(source);
        source = null;

        yield return CachedWaitTime.TwoSeconds;

        if (!spriteSpawned)
        {
            ThisSpriteRenderer.sprite = SquadInfo.FleitManDeadBody;
        }

        // The squad loses its music and its musician link before the squad size check and the
        // return to the Pool.
        headSquadScript.HasMusic = false;
        headSquadScript.HasFleitMan = false;
        headSquadScript.fleitman = null;
        TryReturnAddSquadSign();
        TryReturnSquadIsActiveSign();
        AddDeadBody(true);
        headSquadScript.CheckSquadSize();
        ThisCoverManager.OnDead();
        BayonetScript.OnDead();
        StopAllCoroutines();
        Pool.instance.ReturnFleitman(this);
    }

    public override void Vanish()
    {
        // Same cleanup as after death but without the controller notice, sound, sprite swap or
        // dead body.
        StopPlaying();
        source.Loop = false;
        source.MaxVolume = 1f;
        DynamicSoundUpdater.Instance.ReturnDynamicSource(source);
        source = null;
        headSquadScript.HasMusic = false;
        headSquadScript.HasFleitMan = false;
        headSquadScript.fleitman = null;
        TryReturnAddSquadSign();
        TryReturnSquadIsActiveSign();
        headSquadScript.CheckSquadSize();
        ThisCoverManager.OnDead();
        BayonetScript.OnDead();
        StopAllCoroutines();
        Pool.instance.ReturnFleitman(this);
    }
}
