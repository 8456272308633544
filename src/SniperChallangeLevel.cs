/*
 * Runs a sniper mission whose public methods are called by scene events. MovePlayerToShootTarget
 * walks the player to a point and aims, then swaps from the level camera to the sniper camera,
 * zooms in from a wide view and shows the rifle. The dialog methods queue delayed dialogs, while
 * FrenchSquadDied, HalfOfFrenchSquadDied and OnAllTargetsDestroyed count outcomes and start a
 * losing or winning ending. Shooting French soldiers steps through killingTeammatesDialogs and
 * ends the level on the last one. The shared levelEnded flag makes every trigger that checks it do
 * nothing once an ending has begun.
 */
using MainMenu;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SniperChallangeLevel : MonoBehaviour
{
    [SerializeField] private CameraMoveMenu levelCamera;
    [SerializeField] private SniperCamera sniperCamera;
    [SerializeField] private RifleInHand rifle;

    [SerializeField] private Vector2 cameraStartTargetPosition = default;

    [Space] [SerializeField] private float startCameraLevelSize = 1.75f;

    [SerializeField] private float cameraStartSize = 17f;

    [SerializeField] private float cameraEndSize = 4f;
    [SerializeField] private float waitTimeToViewAllScene = 3f;

    [SerializeField] private float timeToChangeBetweenSizes = 5f;
    [SerializeField] private float timeToStartShowRifle = 2.5f;

    [SerializeField] private int startDialogsFromKills = 2;


    [Space] [SerializeField] private ShootableSquad[] startShootSquads = default;
    [SerializeField] private ShootableSquad[] frenchSquads = default;

    [Space] [SerializeField] private List<ShootableSquad> currentAliveSquads = default;
    [SerializeField] private GameObject aliveCount = default;
    [SerializeField] private Text aliveCountText = default;

    [Space] [SerializeField] private Dialog shootEnemyOnSquare = default;
    [SerializeField] private Dialog shootEnemyUpperStreet = default;
    [SerializeField] private Dialog coverSoldiersOnSquare = default;
    [SerializeField] private Dialog allTargetsDestroyed = default;

    [Space] [SerializeField] private Dialog frenchSquaDied = default;

    [Space] [SerializeField] private Dialog[] killingTeammatesDialogs = default;

    [Header("Move Player To Target Window")]

    [SerializeField] private Vector2 targetToMovePoint;

    [SerializeField] private bool onReachedFlipX;

    [Header("Traitor Scene")]
    [SerializeField] private Vector2 officerKillPosition;

    [SerializeField] private Transform officer;
    [SerializeField] private Animator playerAnimator;

    /// <summary>
    /// Set once by whichever ending starts first and never cleared.
    /// </summary>
    private bool levelEnded;

    /// <summary>
    /// Blocks a second walk-and-zoom while one is in progress. It is cleared once the camera switch
    /// has been launched.
    /// </summary>
    bool movingPlayerStarted;

    int coveringSquadsEnemyDestroyedCount;
    int frenchSquadsDeadCount;

    int killedFrenchSoldiersByPlayer;

    private void Start()
    {
        foreach (var item in frenchSquads)
            item.SoldierKilledByPlayer += OnFrenchSoldierShootedByPlayer;
    }

    public void MovePlayerToShootTarget()
    {
        if (movingPlayerStarted)
            return;

        StartCoroutine(MovePlayerToShootTargetRoutine());
    }

    public void StartDialogShootEnemyUpperStreet()
    {
        if (levelEnded)
            return;

        StartCoroutine(ShowDialogDelayed(shootEnemyUpperStreet, 4));
    }

    public void StartDialogCoverSoldiersOnSquare()
    {
        if (levelEnded)
            return;

        StartCoroutine(ShowDialogDelayed(coverSoldiersOnSquare, 4));
    }

    public void FrenchSquadDied()
    {
        if (levelEnded)
            return;

        levelEnded = true;
        StartCoroutine(LevelLosed());
    }

    public void HalfOfFrenchSquadDied()
    {
        if (levelEnded)
            return;

        frenchSquadsDeadCount++;
        // The loss starts on the second call; the first call only counts.
        if (frenchSquadsDeadCount == 2)
        {
            levelEnded = true;
            StartCoroutine(LevelLosed());
        }
    }

    public void OnAllTargetsDestroyed()
    {
        if (levelEnded)
            return;

        coveringSquadsEnemyDestroyedCount++;

        // Two calls are needed to win, one for each covering squad's targets.
        if (coveringSquadsEnemyDestroyedCount == 2)
        {
            levelEnded = true;
            StartCoroutine(EndLevel());
        }
    }

    public void AddAliveSquad(ShootableSquad squad)
    {
        // Each death in the squad refreshes the on-screen count. Adding the same squad twice would
        // count its soldiers twice.
        squad.SoldierDied += UpdateAliveSoldiersCount;
        currentAliveSquads.Add(squad);

        UpdateAliveSoldiersCount();
    }

    public void ClearAliveCounter()
    {
        // Iterating backwards lets RemoveAt run without skipping items that shift down.
        for (int i = currentAliveSquads.Count - 1; i >= 0; i--)
        {
            currentAliveSquads[i].SoldierDied -= UpdateAliveSoldiersCount;
            currentAliveSquads.RemoveAt(i);
        }

        UpdateAliveSoldiersCount();
    }

    void UpdateAliveSoldiersCount()
    {
        int currentCount = 0;
        foreach (var item in currentAliveSquads)
            currentCount += item.SoldiersCount;

        aliveCountText.text = currentCount.ToString();
    }

    void OnFrenchSoldierShootedByPlayer()
    {
        if (levelEnded)
            return;

        killedFrenchSoldiersByPlayer++;

        // With startDialogsFromKills = 2, the first kill gives index -1 and stays silent, and the
        // second kill shows dialog 0. With three dialogs, the fourth kill shows the last one and
        // starts the loss.
        int index = killedFrenchSoldiersByPlayer - startDialogsFromKills;

        if (index < 0)
            return;

        // The dialog appears after 2 seconds, while the loss routine below starts right away.
        StartCoroutine(ShowDialogDelayed(killingTeammatesDialogs[index], 2));

        if (index == killingTeammatesDialogs.Length - 1)
        {
            levelEnded = true;
            StartCoroutine(LevelLosedByKillingTeammates());
        }
    }

    IEnumerator LevelLosed()
    {
        yield return CachedWaitTime.GetWaitTime(3);
        aliveCount.SetActive(false);
        rifle.HideDown();

        yield return CachedWaitTime.OneSecond;
        DialogSystem.instance.StartDialog(frenchSquaDied);

        yield return CachedWaitTime.PointOneSeconds;
        ChangeLevel.instance.LevelFinished();
        ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.Map, 2);
    }

    IEnumerator LevelLosedByKillingTeammates()
    {
        yield return CachedWaitTime.TwoSeconds;
        rifle.HideDown();
        aliveCount.SetActive(false);
        ChangeLevel.instance.FadeInOut(0.5f, 0.5f, 0.2f);

        yield return CachedWaitTime.GetWaitTime(0.6f);
        rifle.SetVisualVisible(false);
        sniperCamera.enabled = false;
        levelCamera.enabled = true;

        // Restores the wide level view and snaps the level camera onto its target so the officer
        // scene is in frame.
        levelCamera.SetNewOrthographicSizeImmidiatly(startCameraLevelSize);
        levelCamera.TeleportCameraToTarget();

        officer.position = officerKillPosition;
        officer.GetComponent<SpriteRenderer>().flipX = true;

        yield return CachedWaitTime.HalfSecond;

        Animator officerAnimator = officer.GetComponent<Animator>();
        officerAnimator.SetBool("Battle", false);
        officerAnimator.SetBool("Attack", true);

        yield return CachedWaitTime.HalfSecond;
        playerAnimator.SetTrigger("Dead");

        yield return CachedWaitTime.OneSecond;
        ChangeLevel.instance.LevelFinished();
        ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.Map, 2);

        yield return CachedWaitTime.HalfSecond;
        officerAnimator.SetBool("Attack", false);
    }

    IEnumerator EndLevel()
    {
        yield return CachedWaitTime.GetWaitTime(5);
        DialogSystem.instance.StartDialog(allTargetsDestroyed);

        yield return null;
        rifle.HideDown();
        aliveCount.SetActive(false);

        yield return CachedWaitTime.OneAndHalfSeconds;
        rifle.SetVisualVisible(false);

        Vector2 currentPosition = sniperCamera.Position;
        sniperCamera.ControlEnabled = false;
        // Zooms back out from cameraEndSize to cameraStartSize, which SwitchCamerasAndZoom
        // overwrote with the largest size possible. Player control stays off afterwards.
        StartCoroutine(ResizeCameraSmooth(currentPosition, cameraEndSize, cameraStartSize, timeToChangeBetweenSizes, false));

        // The music fade, the menu load and the zoom-out are all timed from
        // timeToChangeBetweenSizes, so they finish together.
        AudioManager.instance.ChangeMusicSmooth(null, timeToChangeBetweenSizes - 0.2f);
        ChangeLevel.instance.LevelFinished();
        ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.Map, timeToChangeBetweenSizes);
    }

    IEnumerator ShowDialogDelayed(Dialog dialog, float delay)
    {
        yield return CachedWaitTime.GetWaitTime(delay);
        DialogSystem.instance.StartDialog(dialog);
    }

    IEnumerator MovePlayerToShootTargetRoutine()
    {
        movingPlayerStarted = true;
        MoveCamera.instance.CameraEnabled = false;

        var player = MainMenu.General.instance;
        player.TargetToMove = targetToMovePoint;

        // Waits one frame so the walk has begun before IsMoving is polled.
        yield return null;
        while (player.IsMoving)
            yield return null;

        player.SetFlipX(onReachedFlipX);
        yield return CachedWaitTime.PointTwoSeconds;

        player.GetComponent<Animator>().SetBool("Aim", true);
        yield return CachedWaitTime.HalfSecond;
        StartCoroutine(SwitchCamerasAndZoom());

        // Cleared right after launching the camera switch, without waiting for that routine to
        // finish.
        movingPlayerStarted = false;
    }

    IEnumerator SwitchCamerasAndZoom()
    {
        ChangeLevel.instance.FadeInOut(0.5f, 0.5f, 0.2f);

        yield return CachedWaitTime.GetWaitTime(0.6f);
        rifle.SetVisualVisible(false);

        foreach (var item in startShootSquads)
        {
            item.SetSoldiersCanDie(true);
            item.SoldiersStartShoot();
        }

        levelCamera.enabled = false;
        sniperCamera.enabled = true;

        sniperCamera.ControlEnabled = false;
        // Overwrites the serialized start size with the camera's maximum; EndLevel later zooms
        // back out to this value.
        cameraStartSize =sniperCamera.GetMaxOrtographicSizePossible();

        sniperCamera.SetCameraPositionAndSize(cameraStartTargetPosition, cameraStartSize);
        // The wide view is held for waitTimeToViewAllScene in total, with the first dialog shown
        // halfway through.
        yield return CachedWaitTime.GetWaitTime(waitTimeToViewAllScene/2);

        DialogSystem.instance.StartDialog(shootEnemyOnSquare);
        yield return CachedWaitTime.GetWaitTime(waitTimeToViewAllScene/2);

        StartCoroutine(ResizeCameraSmooth(cameraStartTargetPosition, cameraStartSize, cameraEndSize, 
            timeToChangeBetweenSizes, true));

        yield return CachedWaitTime.GetWaitTime(timeToStartShowRifle);
        rifle.SetVisualVisible(true);
        rifle.ShowUp();

        aliveCount.SetActive(true);
    }

    IEnumerator ResizeCameraSmooth(Vector2 position, float startSize, float endSize, float timeToResize,
        bool enableControlOnEnd)
    {
        float time = 0;

        while (time <= 1)
        {
            // time is normalised progress. With timeToResize = 5 at 60 fps it grows by about
            // 0.0033 per frame, so the loop runs roughly 300 frames.
            time += Time.deltaTime / timeToResize;

            // Squaring the progress eases in: at half the time, only 25% of the size change has
            // been applied. Mathf.Lerp clamps its factor, so the final pass past 1 lands exactly
            // on endSize.
            float cameraSize = Mathf.Lerp(startSize, endSize, time*time);
            sniperCamera.SetCameraPositionAndSize(position, cameraSize);

            yield return null;
        }

        sniperCamera.ControlEnabled = enableControlOnEnd;
    }
}
