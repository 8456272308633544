/*
 * Runs a timed cutscene that starts when StartKillPlayer is called. After a delay it freezes the
 * camera, sends the player's general 10 units to the right, moves the shooting squad to that
 * destination and makes the soldiers aim. It then asks soldierChanger to kill the player and fires
 * the soldiers one by one. A one-shot handler on PlayerRespawned turns the player around, mirrors
 * the camera offset and swaps the player's animator controller. Finally it lifts the
 * running-soldier cap to the full count, changes their visuals and invokes russiansSpawned.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class KillPlayerByRussians : MonoBehaviour
{
    [SerializeField] private float waitTimeBeforeDie = 15;
    [SerializeField] private float waitToKill = 6;
    [SerializeField] private float inDeadStateTime = 10;
    [SerializeField] private float waitBeforeRussianInvasionStart = 3.5f;

    [SerializeField] private Vector2 newRunDirection = new Vector2(-1, 0);

    [Space]
    [SerializeField] private UnityEvent russiansSpawned = new UnityEvent();

    [Space]
    [SerializeField] private Transform soldiersParent;
    [SerializeField] private SoldierShoot[] soldiers = default;

    [Space]
    [SerializeField] private SoldierChanger soldierChanger;
    [SerializeField] private RunningSoldiersUpdater runningSoldiers;

    [Space]
    [SerializeField] private RuntimeAnimatorController playerRussianPvtController = default;


    [SerializeField] private RunningSoldiersChanger soldiersVisualChanger;
    PlayerRunningSoldier general;

    public void StartKillPlayer()
    {
        // The as-cast gives null when the general is not a PlayerRunningSoldier. Both the
        // coroutine and the respawn handler dereference general.
        general = MainMenu.General.instance as PlayerRunningSoldier;
        StartCoroutine(KillPlayerRoutine());
    }

    IEnumerator KillPlayerRoutine()
    {
        yield return CachedWaitTime.GetWaitTime(waitTimeBeforeDie);

        MoveCamera.instance.CameraEnabled = false;
        Vector2 playerPosition = general.Position;

        playerPosition.x += 10;
        general.TargetToMove = playerPosition;

        // The squad is placed at the player's destination point, not at the player's current
        // position.
        soldiersParent.position = playerPosition;

        foreach (var item in soldiers)
        {
            item.ActivateAimAnimation();
            item.UpdateSortingOrder();
        }

        yield return CachedWaitTime.GetWaitTime(waitToKill);
        soldierChanger.KillPlayerAndWait(inDeadStateTime);

        // The handler removes itself on its first call, so the respawn changes happen only once.
        // OnDestroy also removes it in case the object is destroyed before a respawn happens.
        soldierChanger.PlayerRespawned += OnPlayerRespawned;

        for (int i = 0; i < soldiers.Length; i++)
        {
            soldiers[i].ShootImmidiatly();
            // Each shot is followed by a random 0.2 to 0.6 second pause, so the volley is
            // staggered rather than simultaneous.
            yield return CachedWaitTime.GetRandomWaitTimeInRange(0.2f, 0.6f);
        }

        AudioManager.instance.PlayVoiceRuCharge();
        yield return CachedWaitTime.GetWaitTime(waitBeforeRussianInvasionStart);

        runningSoldiers.SetMaxAliveCount(runningSoldiers.SoldiersCount);
        soldiersVisualChanger.ChangeSoldiersVisualAndDirection();

        russiansSpawned.Invoke();
    }

    void OnPlayerRespawned()
    {
        soldierChanger.PlayerRespawned -= OnPlayerRespawned;

        general.RushDirection = newRunDirection;
        var cameraMove = MoveCamera.instance as MainMenu.CameraMoveMenu;

        var offset = cameraMove.Offset;
        // Flipping the x sign mirrors the camera to the other side of the player, for example (3,
        // 1) becomes (-3, 1), to match the reversed run direction.
        offset.x = -offset.x;
        cameraMove.Offset = offset;

        general.GetComponent<Animator>().runtimeAnimatorController = playerRussianPvtController;
    }

    private void OnDestroy()
    {
        soldierChanger.PlayerRespawned -= OnPlayerRespawned;
    }
}
