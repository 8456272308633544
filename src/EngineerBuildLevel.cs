/*
 * Runs a two-part engineer level. One frame after Start it opens either the first part or the
 * second part. In the first part, finishing every target reported by createAllSpikes leads to a
 * dialog, a fade and then the switch to the second part. In the second part, trap callbacks and
 * player deaths race to end the level. levelCompleted lets EndLevel act once, and the flags
 * allTrapDisabled, almostAllTrapsDisabled and almostAllDisabledDialogStarted decide which ending
 * dialog is shown. Deaths below maxPlayerDeadCount respawn the player, leave a grey corpse behind
 * and show a dialog picked by the death count.
 */
using System.Collections.Generic;
using MainMenu;
using NaughtyAttributes;
using UnityEngine;

public class EngineerBuildLevel : MonoBehaviour
{
    [SerializeField]
    private Dialog startDialog;

    [SerializeField]
    private Dialog allTargetsBuildedDialog;

    [SerializeField]
    private Dialog skinChanged;

    [SerializeField]
    private Dialog almostAllTrapsDestroyed;

    [SerializeField]
    private Dialog allTrapsDestroyed;

    [SerializeField]
    private CreateAllTargets createAllSpikes;


    [Space]
    [SerializeField]
    private Vector2 playerPositionAfterSkinChange;

    [SerializeField]
    private RuntimeAnimatorController playerEngineerGrassController;

    [Space]
    [MinMaxSlider(-10, 500)]
    [SerializeField]
    private Vector2 startCameraMinMax;


    [MinMaxSlider(-10, 500)]
    [SerializeField]
    private Vector2 secondCameraMinMax;

    [SerializeField]
    private GameObject firstPartOfLevel;

    [SerializeField]
    private GameObject secondPartOfLevel;

    [Space]
    [SerializeField]
    private float waitToDestroyAllTraps = 15;

    [SerializeField]
    private Vector2 newEngineerPositionSpawn;

    [SerializeField]
    private Vector2 newEngineerTargetToMove;

    [Header("Player Died")]
    [SerializeField]
    private int maxPlayerDeadCount = 3;

    [SerializeField]
    private float randomPositionRadius = 2f;

    /// <summary>
    /// Indexed by playerDiedCount - 1 in RespawnPlayer, so it needs at least maxPlayerDeadCount - 1
    /// entries. With the default of 3, that is two dialogs.
    /// </summary>
    [SerializeField]
    private Dialog[] deadDialogs;

    /// <summary>
    /// Counts deaths, starting at 0. AlmostAllDestroyedEndLevel also takes a snapshot of it, so it
    /// can tell whether the player died while it was waiting.
    /// </summary>
    private int playerDiedCount = 0;

    private CameraMoveMenu cameraMove;
    private PlayerEngineer playerEngineer;

    private General player;

    private bool levelCompleted = false;
    private bool allTrapDisabled = false;

    [Space]
    [SerializeField]
    private bool startWithFirstPartOfLevel = true;

    private bool almostAllDisabledDialogStarted = false;
    private bool almostAllTrapsDisabled = false;

    private void Start()
    {
        cameraMove = MoveCamera.instance as CameraMoveMenu;
        player = General.instance;
        playerEngineer = player.GetComponent<PlayerEngineer>();

        // Part activation waits one frame, so it runs after the Start of every object in this
        // frame. ActivateSecondPartOfLevel uses playerEngineer.General and the click-trigger
        // lists, and PlayerEngineer only fills those in its own Start.
        StartCoroutine(StartNextFrame());
    }

    private global::System.Collections.IEnumerator StartNextFrame()
    {
        yield return null;
        if (startWithFirstPartOfLevel)
        {
            ActivateFirstPartOfLevel();
        }
        else
        {
            ActivateSecondPartOfLevel();
        }
    }

    private global::System.Collections.IEnumerator LateStart()
    {
        // The camera stays locked for the one second before the start dialog and is unlocked right
        // after the dialog is started.
        cameraMove.CameraEnabled = false;
        yield return CachedWaitTime.OneSecond;
        DialogSystem.instance.StartDialog(startDialog);
        cameraMove.CameraEnabled = true;
    }


    public void EndLevel(float waitTime)
    {
        // Several coroutines can reach this method. The flag makes sure the level is finished and
        // the main menu is loaded only once.
        if (levelCompleted)
            return;

        ChangeLevel.instance.LevelFinished();
        ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.Map, waitTime);

        levelCompleted = true;
    }

    public void OnPlayerDied()
    {
        playerDiedCount++;

        // With maxPlayerDeadCount 3, the first and second deaths respawn the player and the third
        // ends the level after 4 s. Once almost all traps are off, any death ends the level at
        // once.
        if (playerDiedCount == maxPlayerDeadCount || almostAllTrapsDisabled)
        {
            EndLevel(4);
        }
        else
        {
            StartCoroutine(RespawnPlayer());
        }
    }

    public void AlmostAllTrapsDestroyed()
    {
        // Passes the current death count so the coroutine can cancel its ending if the player dies
        // during its wait.
        StartCoroutine(AlmostAllDestroyedEndLevel(playerDiedCount));
    }

    public void AllTrapsDisabled()
    {
        allTrapDisabled = true;
        StartCoroutine(AllTrapsDestroyedEndLevel());
    }

    private global::System.Collections.IEnumerator AlmostAllDestroyedEndLevel(int currentDeadCount)
    {
        // Set before the wait, so a death during the waitToDestroyAllTraps seconds ends the level
        // through OnPlayerDied.
        almostAllTrapsDisabled = true;

        yield return CachedWaitTime.GetWaitTime(waitToDestroyAllTraps);

        // The level ends on this path only if, after the wait (15 s by default), the last trap is
        // still active, the level has not ended, and there was no death since the call. Setting
        // almostAllDisabledDialogStarted stops AllTrapsDestroyedEndLevel from showing its own
        // dialog as well.
        if (!allTrapDisabled && !levelCompleted && playerDiedCount == currentDeadCount)
        {
            almostAllDisabledDialogStarted = true;
            playerEngineer.General.StopMoving();
            DialogSystem.instance.StartDialog(almostAllTrapsDestroyed);
            yield return CachedWaitTime.PointOneSeconds;
            EndLevel(3);
        }
    }

    private global::System.Collections.IEnumerator RespawnPlayer()
    {
        yield return CachedWaitTime.OneSecond;
        ChangeLevel.instance.FadeInOut(2f, 1f, 2f);
        yield return CachedWaitTime.TwoSeconds;


        // Builds a grey copy of the player's current sprite, flip and sorting order at the death
        // spot, so the body stays after the player is respawned.
        SpriteRenderer generalSprite = player.GetComponent<SpriteRenderer>();

        GameObject deadGeneralObject = new GameObject("Dead Engineer", new System.Type[] { typeof(SpriteRenderer) });
        SpriteRenderer deadGeneralSprite = deadGeneralObject.GetComponent<SpriteRenderer>();
        deadGeneralSprite.sprite = generalSprite.sprite;
        deadGeneralSprite.flipX = generalSprite.flipX;
        deadGeneralSprite.sortingOrder = generalSprite.sortingOrder;
        deadGeneralSprite.color = Color.grey;
        deadGeneralObject.transform.position = player.Position;

        yield return CachedWaitTime.PointOneSeconds;

        playerEngineer.Respawn();

        // The respawn point is random within randomPositionRadius of newEngineerPositionSpawn. The
        // walk target is random within one unit of newEngineerTargetToMove.
        Vector2 enginerSpawnPositionRandom = newEngineerPositionSpawn + Random.insideUnitCircle * randomPositionRadius;
        player.TeleportTo(enginerSpawnPositionRandom, false);

        Vector2 enginerTargetPositionRandom = newEngineerTargetToMove + Random.insideUnitCircle;
        player.TargetToMove = enginerTargetPositionRandom;
        yield return CachedWaitTime.GetWaitTime(3);

        DialogSystem.instance.StartDialog(deadDialogs[playerDiedCount - 1]);

        yield return CachedWaitTime.PointOneSeconds;
        // PlayerEngineer.Kill turned the camera off and Respawn does not turn it back on, so it is
        // turned on here.
        cameraMove.CameraEnabled = true;
    }

    private global::System.Collections.IEnumerator AllTrapsDestroyedEndLevel()
    {
        yield return CachedWaitTime.HalfSecond;
        // Skipped when the level has already ended, or when the almost-all-traps ending has
        // already started its dialog.
        if (!levelCompleted && !almostAllDisabledDialogStarted)
        {
            playerEngineer.General.StopMoving();
            DialogSystem.instance.StartDialog(allTrapsDestroyed);
            yield return CachedWaitTime.PointOneSeconds;
            EndLevel(3);
        }
    }

    private void OnAllTargetsBuilded()
    {
        // Unsubscribes before starting the transition, so a repeated event cannot start the second
        // part twice.
        createAllSpikes.AllTargetsBuilded -= OnAllTargetsBuilded;
        StartCoroutine(AllTargetsBuilded());
    }

    private global::System.Collections.IEnumerator AllTargetsBuilded()
    {
        // Waits 1.5 s, then starts the dialog and the fade. After another 1.1 s it swaps the level
        // parts.
        yield return CachedWaitTime.OneAndHalfSeconds;
        DialogSystem.instance.StartDialog(allTargetsBuildedDialog);
        ChangeLevel.instance.FadeInOut(1f, 1f, 0.2f);
        yield return CachedWaitTime.GetWaitTime(1.1f);
        ActivateSecondPartOfLevel();
    }

    private void ActivateFirstPartOfLevel()
    {
        createAllSpikes.AllTargetsBuilded += OnAllTargetsBuilded;

        // Only the second part is deactivated here. The first part keeps the state it was given in
        // the scene.
        secondPartOfLevel.SetActive(false);

        SetCameraMinMaxPosition(startCameraMinMax, true);

        StartCoroutine(LateStart());
    }

    private void ActivateSecondPartOfLevel()
    {
        firstPartOfLevel.SetActive(false);
        secondPartOfLevel.SetActive(true);

        // Switches the player's animator to the grass skin, empties the player's hands and turns
        // off every click trigger, so targets from the first part can no longer be used.
        playerEngineer.Animator.runtimeAnimatorController = playerEngineerGrassController;

        playerEngineer.RemoveAllWood();
        playerEngineer.HideAllInteractables();

        playerEngineer.General.TeleportTo(playerPositionAfterSkinChange, true);

        // Fades the music out to no clip.
        AudioManager.instance.ChangeMusicSmooth(null, 1);

        SetCameraMinMaxPosition(secondCameraMinMax, true);

        StartCoroutine(SecondPartOfLevel());
    }

    private global::System.Collections.IEnumerator SecondPartOfLevel()
    {
        cameraMove.CameraEnabled = false;
        yield return CachedWaitTime.GetWaitTime(1.2f);
        cameraMove.CameraEnabled = true;
        DialogSystem.instance.StartDialog(skinChanged);
    }

    /// <summary>
    /// Replaces only the x components of the camera bounds. For example, minMax (0, 120) gives
    /// MinBounds.x = 0 and MaxBounds.x = 120, and both y values stay as they are.
    /// </summary>
    private void SetCameraMinMaxPosition(Vector2 minMax, bool teleportCamera)
    {
        Vector2 newMinBounds = cameraMove.MinBounds;
        newMinBounds.x = minMax.x;

        Vector2 newMaxBounds = cameraMove.MaxBounds;
        newMaxBounds.x = minMax.y;

        cameraMove.SetNewCameraProperites(newMinBounds, newMaxBounds, teleportCamera);
    }

    private void OnDestroy()
    {
        // The handler may already be gone after OnAllTargetsBuilded or may never have been added.
        // Removing a handler that is not subscribed has no effect in C#.
        createAllSpikes.AllTargetsBuilded -= OnAllTargetsBuilded;
    }

}
