/*
 * Turns a hidden marker into an infantry squad. The coroutine clamps the size to 3–25, applies
 * per-type size limits and forced officer, flagman and fleitman flags, creates the squad through
 * AllSquadsController and announces it with OnSquadCreated. It can then swap the squad's animators
 * for the opposite team's set two frames later. When teleporting, it can also set a starting move
 * target one frame after that, before it destroys the marker.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class CreateSquadInField : MonoBehaviour
{

    [SerializeField] private bool inTeam1;
    [Space]
    [SerializeField] private InfantrySquadType squadType;
	[Space]
    [SerializeField] private bool hasOfficer;
    [SerializeField] private bool hasFlagman;
    [SerializeField] private bool hasFleitman = false;
    [Space]
    [SerializeField] [Range(3, 25)] private int squadSize = 15;
    [Space]
    [SerializeField] private bool teleportToPosition = true;
    [Space]
    [SerializeField] private bool changeSquadVisualToOpposite;

    [Space]
    [SerializeField] private bool setTargetToMoveOnSpawn;
    [SerializeField] private Vector2 startTargetToMove;

    private SquadScript createdSquad;

    public int SquadSize
    {
        get { return squadSize; }
        set { squadSize = value; }
    }

    public UnitySquadScriptEvent OnSquadCreated = new UnitySquadScriptEvent();

    private void Start()
    {
        // The marker's sprite is hidden at once, and the object lives only until LateStart
        // finishes.
        var renderer = GetComponent<SpriteRenderer>();
        renderer.enabled = false;

        StartCoroutine(LateStart());
    }

    private IEnumerator LateStart()
    {
        // Range limits only the inspector, so the size is clamped again here at runtime.
        if (squadSize < 3)
        {
            squadSize = 3;
        }
        else if (squadSize > 25)
        {
            squadSize = 25;
        }

        // Example: Snipers with size 25 drop to 18 and lose the flagman, while Artillery always
        // becomes 2 with an officer, whatever was set.
        switch (squadType)
        {
            case InfantrySquadType.Snipers:
                if (squadSize > 18)
                    squadSize = 18;

                hasFlagman = false;
                break;
            case InfantrySquadType.Grenadiers:
                if (squadSize > 15)
                    squadSize = 15;
                break;
            case InfantrySquadType.Shotgun:
                if (squadSize > 18)
                    squadSize = 18;

                hasOfficer = false;
                hasFlagman = false;
                hasFleitman = false;
                break;
            case InfantrySquadType.Artillery:
                squadSize = 2;
                hasOfficer = true;
                hasFlagman = false;
                hasFleitman = false;
                break;
        }

        // No yield comes before this, so the squad is created inside Start itself; only the later
        // steps wait for frames.
        createdSquad = AllSquadsController.instance.
            InstantiateSquad(squadType, inTeam1, squadSize, hasOfficer, hasFlagman, hasFleitman, transform.position, false, teleportToPosition, true);

        OnSquadCreated.Invoke(createdSquad);

        if (changeSquadVisualToOpposite)
        {
            yield return null;
            yield return null;
            ChangeSquadVisual();
        }

        // Runs only together with teleportation; after one more frame, soldier slots and cover are
        // recomputed from the new target.
        if(teleportToPosition && setTargetToMoveOnSpawn)
        {
            yield return null;
            createdSquad.SquadTargetToMove = startTargetToMove;
            createdSquad.CalculatePosOfSoldier();
            createdSquad.ResetSoldiersCover();
        }

        Destroy(gameObject);
    }

    private void ChangeSquadVisual()
    {
        int size = createdSquad.Soldiers.Count;
        // Fetches the other team's sprite set for the same squad type.
        SquadSoldiersInfoSprites spriteInfo = GameManager.instance.GetSquadSoldiersInfo(squadType, !inTeam1);

        SpriteAnimatorController soldierAnimator = spriteInfo.SoldierPvtController;
        RuntimeAnimatorController officerAnimator = spriteInfo.OfficerController;
        RuntimeAnimatorController flagmanAnimator = spriteInfo.FlagManController;
        RuntimeAnimatorController fleitmanAnimator = spriteInfo.FleitManController;

        // Privates use the SpriteAnimator component, while officer, flagman and fleitman use
        // Unity's Animator, and those three may be absent, hence the null checks.
        for (int i = 0; i < size; i++)
        {
            createdSquad.Soldiers[i].GetComponent<SpriteAnimator>().Controller = soldierAnimator;
        }

        if (createdSquad.officer != null)
        {
            createdSquad.officer.GetComponent<Animator>().runtimeAnimatorController = officerAnimator;
        }

        if (createdSquad.flagman != null)
        {
            createdSquad.flagman.GetComponent<Animator>().runtimeAnimatorController = flagmanAnimator;
        }

        if (createdSquad.fleitman != null)
        {
            createdSquad.fleitman.GetComponent<Animator>().runtimeAnimatorController = fleitmanAnimator;
        }
    }
}
