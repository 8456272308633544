/*
 * Handles the player's death in a running-soldier level. The general plays a slowed death
 * animation while the camera is frozen, a static corpse sprite is left in place, and the nearest
 * squad soldier found by the updater is hidden and replaced by the general, who is teleported
 * there and runs on. The soldierDying flag blocks overlapping deaths. An optional idle check
 * shoots the player after more than 3 seconds without moving, and PlayerRespawned fires just
 * before the teleport.
 */
using System.Collections;
using UnityEngine;

public class SoldierChanger : MonoBehaviour
{
    [SerializeField] private float searchRadius = 5f;
    [Space]
    [SerializeField] private RunningSoldiersUpdater soldiersUpdater;

    public System.Action PlayerRespawned;
    private PlayerRunningSoldier general;
    private Animator generalAnimator;
    private SpriteRenderer generalSpriteRenderer;
    private bool soldierDying;
    private MainMenu.CameraMoveMenu cameraMove;
    private bool firstDeath = true;
    private bool killIfNotMoving;
    private float playerWaitTime;
    private float waitTimeToBeingKilled = 3f;

    private void Start()
    {
        general = MainMenu.General.instance as PlayerRunningSoldier;
        generalAnimator = general.GetComponent<Animator>();
        generalSpriteRenderer = general.GetComponent<SpriteRenderer>();
        cameraMove = MoveCamera.instance as MainMenu.CameraMoveMenu;
    }

    public void KillPlayer()
    {
        if (!soldierDying)
        {
            // The first death waits 6 seconds before the respawn; every later one waits 2.
            float waitTime = firstDeath ? 6f : 2f;
            firstDeath = false;
            StartCoroutine(KillAndChangeSoldier(waitTime));
        }
    }
    public void KillPlayerAndWait(float waitTime)
    {
        if (!soldierDying)
        {
            // A custom wait also uses up the first death, so the next KillPlayer waits 2 seconds.
            firstDeath = false;
            StartCoroutine(KillAndChangeSoldier(waitTime));
        }
    }

    public void ShootGeneral()
    {
        // The hit effect appears at a random point within one unit of the general.
        ShootsManager.instance.ShowBulletHit(general.Position + Random.insideUnitCircle, false);
        AudioManager.instance.PlayBulletHumanHit(0);
        KillPlayer();
    }

    public void StartKillSoldierIfNotMoving()
    {
        killIfNotMoving = true;
    }
    public void StopKillSoldierIfNotMoving()
    {
        killIfNotMoving = false;
    }

    private void Update()
    {
        if (killIfNotMoving && !soldierDying)
        {
            if(!general.IsMoving)
            {
                // Standing still for over 3 seconds triggers a shot and resets the timer; the
                // timer does not build up during the death, because soldierDying disables this
                // branch.
                playerWaitTime += Time.deltaTime;
                if (playerWaitTime > waitTimeToBeingKilled)
                {
                    ShootGeneral();
                    playerWaitTime = 0f;
                }
            }
            else
            {
                playerWaitTime = 0f;
            }
        }
    }

    private IEnumerator KillAndChangeSoldier(float waitTime)
    {
        soldierDying = true;
        float initialAnimatorSpeed = generalAnimator.speed;
        // Targeting the current position stops the general's movement during the death.
        general.TargetToMove = general.Position;

        generalAnimator.speed = 0.6f;
        generalAnimator.SetBool("Dead", true);

        cameraMove.CameraEnabled = false;
        yield return CachedWaitTime.GetWaitTime(waitTime);

        // The corpse copies the current sprite frame and flip, is sorted by its y position, and is
        // parented to this object.
        GenerateRandomSprites.CreateSprite(generalSpriteRenderer.sprite, Color.white, general.Position, CachedMath.GetSortingOrderByPosition(general.Position.y), generalSpriteRenderer.flipX, transform);
        
        // The search direction points back and slightly down: a rush direction of (1,0) becomes
        // (-5,-0.2).
        Vector2 direction = general.RushDirection;
        direction.y = -0.2f;
        direction.x *= -5f;

        Vector3 pos = soldiersUpdater.GetNearestSoldierPositionAdnHideHim(general.Position, direction, searchRadius);
        PlayerRespawned?.Invoke();

        generalAnimator.speed = initialAnimatorSpeed;
        general.TeleportTo(pos, false);

        generalAnimator.SetBool("Run", true);
        generalAnimator.SetBool("Dead", false);
        // After the teleport the general is sent 10 units ahead along the rush direction's x, at
        // the new y.
        general.TargetToMove = new Vector3(pos.x + general.RushDirection.x * 10f, pos.y);
        playerWaitTime = 0f;

        cameraMove.CameraEnabled = true;
        soldierDying = false;
    }

    private void OnDestroy()
    {
        // Clearing the delegate releases its subscribers when this object is destroyed.
        PlayerRespawned = null;
    }
}
