/*
 * Trap the engineer can disable. A click calls GetPlayerAndDisableTrap, which hands the trap to
 * PlayerEngineer.DisableTrap. When that work ends, PlayerEngineer calls Finish, and Finish springs
 * the trap through ActivateTrap. The trap then reports Finished, raises TrapActivated, plays its
 * Kill animation drawn above nearby sprites, and turns off its kill trigger and click zone.
 * OnAnimationEnd puts the sorting order back and stops the animator.
 */
using MainMenu;
using UnityEngine;

public class LevelTrap : MonoBehaviour, IEngineerTarget
{
    [SerializeField]
    private ClickTrigger clickTrigger;

    [SerializeField]
    private GameObject kellTrigger;

    public event System.Action<LevelTrap> TrapActivated;

    private PlayerEngineer playerEngineer;

    private Animator animator;

    private SpriteRenderer sprite;

    private int originalSortingOrder;

    private bool activated = false;

    private Vector2 position;
    public Vector2 Position => position;

    public ClickTrigger ClickZone => clickTrigger;

    public bool Finished => activated;

    private void Start()
    {
        animator = GetComponent<Animator>();
        // The animator stays off until the trap is activated, so the trap sits still on its first
        // frame.
        animator.enabled = false;
        playerEngineer = General.instance.GetComponent<PlayerEngineer>();

        sprite = GetComponent<SpriteRenderer>();
        originalSortingOrder = sprite.sortingOrder;
        // Cached once. Position does not follow the trap if it moves later.
        position = transform.position;
    }

    public void ActivateTrap()
    {
        activated = true;
        TrapActivated?.Invoke(this);
        animator.enabled = true;

        Vector2 trapPosition = transform.position;
        // The sound gets the trap's horizontal offset from the camera. A trap at x 12 with the
        // camera at x 10 passes 2.
        float trapPositionOffsetX = trapPosition.x - CachedMath.CameraPositionX;
        AudioManager.instance.PlayTrapKillSound(trapPositionOffsetX);

        animator.SetTrigger("Kill");

        kellTrigger.gameObject.SetActive(false);
        clickTrigger.SetCanBeTriggeredByClick(false);
        // Adds 200 to the sorting order taken from the trap's height, so the kill animation draws
        // over sprites near it. OnAnimationEnd restores originalSortingOrder.
        sprite.sortingOrder = CachedMath.GetSortingOrderByPosition(trapPosition.y) + 200;
    }    

    public void Finish()
    {
        ActivateTrap();
    }

    public void GetPlayerAndDisableTrap()
    {
        clickTrigger.SetCanBeTriggeredByClick(false);
        playerEngineer.DisableTrap(this);
    }

    public void KillPlayerEngineer()
    {
        playerEngineer.Kill();
    }

    public void OnAnimationEnd()
    {
        sprite.sortingOrder = originalSortingOrder;
        animator.enabled = false;
    }

    private void OnDestroy()
    {
        // Clears every subscriber so handlers do not outlive the trap.
        TrapActivated = null;
    }

}
