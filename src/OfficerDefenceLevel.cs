/*
 * Runs a scripted defence level. Start locks the camera and click triggers for one second, then
 * the coroutine opens them, plays the opening dialog and walks an officer off, hiding him 20
 * seconds later. Spawning the enemy squad starts a timer of defenceWaitTime seconds; if the player
 * is still alive when it runs out, the level is won. Being shot ends the level as a loss. The
 * playerDied and levelCompleted flags are shared so that only the first outcome takes effect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class OfficerDefenceLevel : MonoBehaviour
{
    [SerializeField] private Dialog startDialog;
    [SerializeField] private Dialog invsaionStart;
    [SerializeField] private Dialog frenchWon;
    [SerializeField] private Dialog playerAttention;

    [Space]
    [SerializeField] private float defenceWaitTime = 150;

    [Space]
    [SerializeField] private SimpleNPC startOfficer;
    [SerializeField] private Vector2 startOfficerTargetToMove;

    [Space]
    [SerializeField] private UnityEvent onPlayerDied = new UnityEvent();
    [SerializeField] private UnityEvent onFrenchWon = new UnityEvent();

    [SerializeField] private ClickTrigger[] clickTriggers;

    private MainMenu.CameraMoveMenu cameraMove;
    private MainMenu.General player;
    private Animator playerAnimator;
    /// <summary>
    /// Set once by ShootPlayer and read by the win timer and OnRussianSquadSpawned, so a dead
    /// player never starts or finishes the defence.
    /// </summary>
    private bool playerDied;
    private bool russianSquadSpawned;
    private bool levelCompleted;

    public bool LevelCompleted => levelCompleted;

    private void Start()
    {
        foreach (var c in clickTriggers)
        {
            c.SetCanBeTriggeredByClick(false);
        }

        player = MainMenu.General.instance;
        playerAnimator = player.GetComponent<Animator>(); 

        cameraMove = MoveCamera.instance as MainMenu.CameraMoveMenu;
        StartCoroutine(StartOfficerGoToTargetToMove());
    }

    public void EndLevel(float waitTime)
    {
        ChangeLevel.instance.LevelFinished();
        ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.Map, waitTime);
        // Once set, later calls to ShootPlayer and the win timer do nothing.
        levelCompleted = true;
    }

    public void ShootPlayer(float waitTime)
    {
        if(playerDied || levelCompleted)
        {
            return;
        }

        ShootsManager.instance.ShowBulletHit(player.Position + Random.insideUnitCircle * 0.5f);
        AudioManager.instance.PlayBulletHumanHit();
        playerDied = true;
        onPlayerDied.Invoke();

        // Setting the target to the current position stops the player's walk where they were hit.
        player.TargetToMove = player.Position;
        playerAnimator.SetBool("Dead", true);
        cameraMove.CameraEnabled = false;
        EndLevel(waitTime);
    }

    public void OnRussianSquadSpawned()
    {
        // Guards against repeated spawn callbacks starting several win timers.
        if(russianSquadSpawned || playerDied)
        {
            return;
        }

        russianSquadSpawned = true;
        DialogSystem.instance.StartDialog(invsaionStart);
        StartCoroutine(WaitBeforeFrenchWin());
    }

    public void AttentPlayer()
    {
        DialogSystem.instance.StartDialog(playerAttention);
        player.StopMoving();
    }

    private IEnumerator StartOfficerGoToTargetToMove()
    {
        cameraMove.CameraEnabled = false;

        yield return CachedWaitTime.OneSecond;

        cameraMove.CameraEnabled = true;

        foreach(var c in clickTriggers)
        {
            c.SetCanBeTriggeredByClick(true);
        }

        DialogSystem.instance.StartDialog(startDialog);

        if(startOfficer != null)
        {
            yield return CachedWaitTime.HalfSecond;

            startOfficer.TargetToMove = startOfficerTargetToMove;
            startOfficer.ActivateLayer(1);

            yield return CachedWaitTime.GetWaitTime(20);
            startOfficer.gameObject.SetActive(false);
        }
    }

    private IEnumerator WaitBeforeFrenchWin()
    {
        yield return new WaitForSeconds(defenceWaitTime);

        // The player may have been shot while the timer ran, and that loss already ended the
        // level.
        if (playerDied || levelCompleted)
        {
            yield break;
        }

        levelCompleted = true;
        player.TargetToMove = player.Position;
        DialogSystem.instance.StartDialog(frenchWon);

        // onFrenchWon fires a tenth of a second after the victory dialog, and the menu load is
        // requested one second later with a 10 second wait.
        yield return CachedWaitTime.PointOneSeconds;
        onFrenchWon.Invoke();

        yield return CachedWaitTime.OneSecond;
        EndLevel(10f);
    }
}
