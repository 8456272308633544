/*
 * Runs the player engineer's actions. Building needs wood. Cutting trees and picking up wood need
 * empty hands. Disabling traps works either way. Every action goes through BuildOrCutObject. That
 * coroutine blocks other actions with buildingOrCutting, turns off click triggers, walks the
 * player beside the target, runs a start callback, waits the work time, runs an end callback and
 * calls the target's Finish. hasWood then decides which click triggers are enabled: build targets
 * while carrying wood, wood sources otherwise. Kill and Respawn switch isAlive and the Dead
 * animator bool.
 */
using System.Collections.Generic;
using MainMenu;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

public class PlayerEngineer : MonoBehaviour
{
    [SerializeField]
    private float timeForBuild = 2;

    [SerializeField]
    private float timeForCutTree = 3;

    [SerializeField]
    private float timeToDisableTrap = 0.8f;

    [SerializeField]
    private bool hasWood = true;

    [SerializeField]
    private int maxWoodInhands = 2;

    [Space]
    [SerializeField]
    private float offsetStandDistance = 0.75f;

    [Space]
    [SerializeField]
    private UnityEvent died = new UnityEvent();

    private bool isAlive = true;

    [Space]
    [SerializeField]
    private Transform allBuildTargetsParent;

    [SerializeField]
    private Transform allWoodTargetsParent;

    [SerializeField]
    private Transform allWoodPickUpsParent;

    private CameraMoveMenu cameraMove;
    private General player;

    private Animator playerAnimator;

    private SpriteRenderer playerSprite;

    /// <summary>
    /// Filled once in Start from the direct children of the parent transforms. woodTargets holds
    /// both trees and wood pickups.
    /// </summary>
    private List<IEngineerTarget> buildTargets = new List<IEngineerTarget>(64);
    private List<IEngineerTarget> woodTargets = new List<IEngineerTarget>(64);


    private		    int		woodAmountInHands;
    private		    bool	buildingOrCutting;
    private		    bool	soundPlayed;

    public bool IsAlive => isAlive;
    public bool CanBuild => hasWood;
    public Animator Animator => playerAnimator;
    public MainMenu.General General => player;

    private void Start()
    {
        cameraMove = MoveCamera.instance as CameraMoveMenu;
        player = General.instance;

        playerAnimator = player.GetComponent<Animator>();
        playerSprite = player.GetComponent<SpriteRenderer>();

        FillListWithChilds(allBuildTargetsParent, buildTargets);
        FillListWithChilds(allWoodTargetsParent, woodTargets);
        FillListWithChilds(allWoodPickUpsParent, woodTargets);

        playerAnimator.SetBool("HasWood", hasWood);

        // The player starts with full hands, maxWoodInhands pieces (2 by default), or with none.
        woodAmountInHands = hasWood ? maxWoodInhands : 0;

        UpdateClickTriggersShow();
    }

    [Button(null, EButtonEnableMode.Always)]
    public void Kill()
    {
        if (!isAlive)
            return;

        // The guard makes Kill act once per life, so died fires once until Respawn. The camera
        // stays off until other code turns it on again.
        isAlive = false;

        died?.Invoke();

        cameraMove.CameraEnabled = false;

        player.StopMoving();

        playerAnimator.SetBool("Dead", true);
    }

    public void Respawn()
    {
        isAlive = true;
        playerAnimator.SetBool("Dead", false);
    }

    public void BuildObject(BuildTarget buildTarget)
    {
        if (!isAlive || buildingOrCutting || !hasWood)
            return;

        // Needs wood. The build ends with EndWork, which uses up one piece.
        StartCoroutine(BuildOrCutObject(buildTarget, offsetStandDistance, timeForBuild, StartWork, EndWork));
    }

    public void CutTree(WoodTarget woodTarget)
    {
        if (!isAlive || buildingOrCutting || hasWood)
            return;

        StartCoroutine(BuildOrCutObject(woodTarget, offsetStandDistance, timeForCutTree, StartCut, EndCut));
    }

    public void PickUpWood(WoodPickUp woodPickUp)
    {
        if (!isAlive || buildingOrCutting || hasWood)
            return;

        // The player stands only 0.05 away and works for 0.1 s with no start animation. It ends
        // with PickUpWood(), which fills the hands.
        StartCoroutine(BuildOrCutObject(woodPickUp, 0.05f, 0.1f, null, PickUpWood));
    }

    public void DisableTrap(LevelTrap levelTrap)
    {
        if (!isAlive || buildingOrCutting)
            return;

        // Has no wood check. Its end callback turns the click triggers back on without changing
        // the wood.
        StartCoroutine(BuildOrCutObject(levelTrap, offsetStandDistance, timeToDisableTrap, StartCut, EndCutWithoutWoodPickUp));
    }

    private global::System.Collections.IEnumerator BuildOrCutObject(IEngineerTarget buildTarget, float offsetDistance, float workTime, System.Action onWorkStarted, System.Action onWorkEnded)
    {
        buildingOrCutting = true;
        soundPlayed = false;

        // Every click trigger stays off during the work. The end actions turn them back on.
        SetCanTriggerToClickTriggers(buildTargets, false);
        SetCanTriggerToClickTriggers(woodTargets, false);

        cameraMove.CameraEnabled = false;
        yield return null;

        // The player stops offsetDistance short, on the side they come from. With a target at x 10
        // and offset 0.75, a player at x 4 walks to 9.25, and a player at x 14 walks to 10.75.
        Vector2 buildPosition = buildTarget.Position;

        if (buildPosition.x > player.Position.x)
            buildPosition.x -= offsetDistance;
        else
            buildPosition.x += offsetDistance;

        player.TargetToMove = buildPosition;
        // One frame passes between setting the move target and the first IsMoving check.
        yield return null;

        while (player.IsMoving)
            yield return null;

        yield return CachedWaitTime.PointOneSeconds;
        // Faces the player toward the target after arrival, flipping when the target lies to the
        // left.
        playerSprite.flipX = buildTarget.Position.x < player.Position.x;
        yield return CachedWaitTime.PointOneSeconds;

        onWorkStarted?.Invoke();
        yield return CachedWaitTime.GetWaitTime(workTime);
        // Called without a null check, so every caller must pass an end callback. All four callers
        // do.
        onWorkEnded();


        // Finish runs after the end callback, so a target that has just finished is skipped when
        // the callback re-enables the click triggers of unfinished targets only.
        buildTarget.Finish();

        cameraMove.CameraEnabled = true;

        buildingOrCutting = false;
    }

    public void PickUpWood()
    {
        AudioManager.instance.PlayWoodPickUpSound();

        playerAnimator.SetBool("HasWood", true);
        woodAmountInHands = maxWoodInhands;
        hasWood = true;

        UpdateClickTriggersShow();
    }

    public void RemoveWood()
    {
        // With maxWoodInhands 2, the first build leaves 1 piece and hasWood stays true. The second
        // build leaves 0 and hasWood turns false.
        woodAmountInHands--;
        hasWood = woodAmountInHands > 0;

        playerAnimator.SetBool("HasWood", hasWood);
        UpdateClickTriggersShow();
    }

    public void RemoveAllWood()
    {
        playerAnimator.SetBool("HasWood", false);
        woodAmountInHands = 0;
        hasWood = false;

        UpdateClickTriggersShow();
    }

    public void HideAllInteractables()
    {
        SetCanTriggerToClickTriggers(buildTargets, false);
        SetCanTriggerToClickTriggers(woodTargets, false);
    }

    private void UpdateClickTriggersShow()
    {
        // Build targets and wood sources are never clickable at the same time: only one of the two
        // lists is enabled.
        SetCanTriggerToClickTriggers(buildTargets, hasWood);
        SetCanTriggerToClickTriggers(woodTargets, !hasWood);
    }

    private void SetCanTriggerToClickTriggers(List<IEngineerTarget> clickTriggers, bool value)
    {
        int count = clickTriggers.Count;
        for (int i = 0; i < count; i++)
        {
            IEngineerTarget target = clickTriggers[i];

            // Finished targets are left alone, so their zones stay off. WoodPickUp always reports
            // not finished and instead deactivates its trigger object.
            if (!target.Finished)
                target.ClickZone.SetCanBeTriggeredByClick(value);
        }
    }

    private void FillListWithChilds(Transform parent, List<IEngineerTarget> list)
    {
        int count = parent.childCount;
        for (int i = 0; i < count; i++)
        {
            // Uses the non-generic GetComponent with the interface type. Children without an
            // IEngineerTarget component are skipped, and grandchildren are not searched.
            IEngineerTarget engineerTarget = parent.GetChild(i).GetComponent(typeof(IEngineerTarget)) as IEngineerTarget;

            if (engineerTarget != null)
                list.Add(engineerTarget);
        }
    }

    public void PlaySound()
    {
        // With wood, the build sound plays once per action, because BuildOrCutObject resets
        // soundPlayed. Without wood, the cut sound plays on every call.
        if (hasWood && !soundPlayed)
        {
            soundPlayed = true;
            AudioManager.instance.PlayBuildObjectSound();
        }
        else if (!hasWood)
            AudioManager.instance.PlayWoodCutSound();
    }

    public void ShootPlayer()
    {
        if (!isAlive)
            return;

        StartCoroutine(ShootPlayerRoutine());
    }

    private global::System.Collections.IEnumerator ShootPlayerRoutine()
    {
        // The rifle shot plays first. One frame later come the hit sound and effect at the
        // player's position, then Kill.
        AudioManager.instance.PlayLineInfRifleShotSound(40f);

        yield return null;

        AudioManager.instance.PlayBulletHitGroundSound();
        ShootsManager.instance.ShowBulletHit(player.Position, false);

        Kill();
    }

    private void StartWork()
    {
        playerAnimator.SetBool("Work", true);
    }

    private void EndWork()
    {
        playerAnimator.SetBool("Work", false);
        RemoveWood();
    }

    private void StartCut()
    {
        playerAnimator.SetBool("Cut", true);
    }

    private void EndCut()
    {
        playerAnimator.SetBool("Cut", false);
        PickUpWood();
    }

    private void EndCutWithoutWoodPickUp()
    {
        playerAnimator.SetBool("Cut", false);
        UpdateClickTriggersShow();
    }
}
