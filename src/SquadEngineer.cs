/*
 * Coordinates one team's engineers. Start picks the team from the tag, publishes the squad as
 * team1 or team2, and starts a loop that runs at every GetWaitTime(6) interval, and only while it
 * has authority. The loop hands build targets to idle engineers, gives every engineer the next
 * resource in rotation and keeps one engineer on trap disabling. Build demand comes from
 * BuildingManager minus the engineers already marked Used. Traps arrive through AddTrapToDisable
 * with a weight per repeated report, are sorted one frame later, and the last entry goes to the
 * single disabler engineer. Multiplayer levels start without authority.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class SquadEngineer : MonoBehaviour
{
    /// <summary>
    /// Set in Start for the matching tag and read through GetSquadByTeam; null until that squad's
    /// Start has run.
    /// </summary>
    public static SquadEngineer team1, team2;
    [HideInInspector] public BuildingManager build;
    public bool RecourcesNearBase = true;
    private bool isHiding;
    public bool IsHiding { get => isHiding; set => isHiding = value; }
    [Space]
    [SerializeField] private List<TrapToDisable> trapsToDisable = new List<TrapToDisable>();
    /// <summary>
    /// Objects that reported traps, each listed once. Those whose FindTraps component is enabled
    /// are destroyed once the trap queue is empty.
    /// </summary>
    private List<GameObject> unmineFields = new List<GameObject>();
    public int trapsToDisableCount => trapsToDisable.Count;

    [SerializeField] private int maxRecourceInBag = 25;
    public int MaxRecourceInBag { get => maxRecourceInBag; set => maxRecourceInBag = value; }
    [Space]
    [SerializeField] int CountOfEngineers;
    /// <summary>
    /// Cursor into Finder.recources, used by GetNextRecource.
    /// </summary>
    int currentRecourceIndex;
    [SerializeField] List<Engineer> engineers;
    public List<Engineer> Engineers => engineers;
    [HideInInspector]
    public FindRecources Finder;
    [SerializeField] private GameObject EngineerPrefab;
    /// <summary>
    /// Incremented before use, so the first engineer gets id 2.
    /// </summary>
    private ushort newSoldierMultiplayerIndex = 1;

    public bool inTeam1;
    [HideInInspector]
    public float SquadStartPos;
    [HideInInspector]
    public float BasePos;
    private int squadSeed;
    private SquadsMaxPositionCalculator positionCalculator;

    /// <summary>
    /// Engineers still to be sent to build; set by CalculateNeedEngineers and counted down by
    /// FindFreeEngineers.
    /// </summary>
    public int needEngineers;
    [SerializeField]
    private int usedEngineers;
    /// <summary>
    /// The one engineer holding the trap-disabling role, or null.
    /// </summary>
    private Engineer disablerEngineer;
    void Start()
    {
        // Only the tag "Team1" selects team 1. BasePos is the start position offset by 6.5: plus
        // for team 1, minus for team 2.
        if (CompareTag("Team1"))
        {
            build = BuildingManager.team1;
            inTeam1 = true;
            team1 = this;
            SquadStartPos = LevelSettings.instance.Team1StartPos;
            BasePos = SquadStartPos + 6.5f;
            transform.position = new Vector3(0, 0, 0);
        }
        else
        {
            build = BuildingManager.team2;
            team2 = this;
            SquadStartPos = LevelSettings.instance.Team2StartPos;
            BasePos = SquadStartPos - 6.5f;
            Instantiate(EnviormentManager.instance.GetTeam2TrapsFinder(), transform);
        }
        // Team 1 gets 43 × LevelSeed and team 2 gets 42 × LevelSeed.
        squadSeed = (LevelSettings.instance.LevelSeed * (Convert.ToInt32(inTeam1) + 42));
        positionCalculator = SquadsMaxPositionCalculator.Instance;
        StartCoroutine(SetRecourceTarget());

        if (LevelSettings.instance.IsMultiplayerLevel)
        {
            hasAuthorityToUpdateRecourceTarget = false;
        }
    }

    public bool HasAuthorityToUpdateRecourceTarget { get => hasAuthorityToUpdateRecourceTarget; set => hasAuthorityToUpdateRecourceTarget = value; }
    private bool hasAuthorityToUpdateRecourceTarget = true;



    /// <summary>
    /// Seeding with count² × squadSeed makes the random spawn heights repeat for the same count in
    /// the same level. Each engineer starts at x = SquadStartPos with y in [-6.5, 2.5], takes the
    /// squad's own tag and the team's animator, and trap assignment is tried again after
    /// CachedWaitTime.HalfSecond.
    /// </summary>
    public void InstantiateEngeineers(int engineersCount)
    {
        Random.InitState(engineersCount * engineersCount * squadSeed);
        GeneralEngineerInfo info = LevelData.Instance.GetEngineerInfoOfTeam(inTeam1);
        for (int i = 0; i < engineersCount; i++)
        {
            Engineer engineer = Instantiate(EngineerPrefab, new Vector3(SquadStartPos, Random.Range(-6.5f, 2.5f), 0), transform.rotation, transform).GetComponent<Engineer>();
            engineer.tag = tag;
            engineer.AddChanceToSurviveByShoot = (int)info.AdditionalChanceToSurvive;
            engineer.MultiplayerId = GetMultiplayerIndexForNewSoldier();
            engineer.GetComponent<Animator>().runtimeAnimatorController = info.AnimatorController;
            engineers.Add(engineer);
        }
        StartCoroutine(AfterEngineersCreated());
    }
    private IEnumerator AfterEngineersCreated()
    {
        yield return CachedWaitTime.HalfSecond;
        if (trapsToDisable.Count != 0)
        {
            FindEngineerToDisableTraps();
        }
    }

    private IEnumerator SetRecourceTarget()
    {
        // Two frames pass before the first interval starts.
        yield return null;
        yield return null;
        while (true)
        {
            yield return CachedWaitTime.GetWaitTime(6);
            // The periodic work runs only with authority over resource targets. Multiplayer levels
            // clear it in Start.
            if (hasAuthorityToUpdateRecourceTarget)
            {
                if (build != null)
                {
                    CalculateNeedEngineers();
                    FindFreeEngineers();
                }
                // Only the first resource's position is checked against enemy territory.
                // Assignment walks the engineers from the back, each taking the next resource in
                // rotation: with 3 resources, 5 engineers and the cursor at 0, engineers 4 down to
                // 0 receive resources 0, 1, 2, 0, 1.
                if (Finder.RecourcesCount != 0 && !positionCalculator.PositionInsideEnemyTerritory(Finder.recources[0].PositionX, !inTeam1))
                {
                    for (int i = engineers.Count - 1; i >= 0; i--)
                    {
                        engineers[i].SetRecourceTarget(GetNextRecource());
                    }
                }
                if (trapsToDisable.Count != 0)
                {
                    FindEngineerToDisableTraps();
                }
            }
        }
    }

    public void SetRecourcesNearBase(bool value)
    {
    }

    /// <summary>
    /// Wraps before reading, so the cursor stays valid after the list shrinks. Needs at least one
    /// resource, since an empty list has no index 0.
    /// </summary>
    public Recource GetNextRecource()
    {
        if (currentRecourceIndex >= Finder.RecourcesCount)
        {
            currentRecourceIndex = 0;
        }
        int index = currentRecourceIndex;
        currentRecourceIndex++;
        return Finder.recources[index];
    }

    /// <summary>
    /// Returns null when there are no resources or when the first one lies inside enemy territory;
    /// otherwise returns the next one in rotation.
    /// </summary>
    public Recource TryGetRecource()
    {
        if (Finder.recources.Count == 0)
        {
            return null;
        }
        if (!positionCalculator.PositionInsideEnemyTerritory(Finder.recources[0].PositionX, !inTeam1))
        {
            return GetNextRecource();
        }
        return null;
    }

    public void RemoveDeadEngineer(Engineer engineer)
    {
        engineers.Remove(engineer);
    }

    /// <summary>
    /// On-demand version of the periodic build step. It needs build to be set, since
    /// CalculateNeedEngineers reads it whenever engineers exist.
    /// </summary>
    public void BuildCovers()
    {
        CalculateNeedEngineers();
        FindFreeEngineers();
    }

    /// <summary>
    /// Target share: every engineer when there are no resources, 30% above 5 engineers, 50%
    /// otherwise, truncated, minus those already Used, then held within 0..FreeObjects. With 8
    /// engineers, 1 used and 3 free objects: 8·0.3 = 2.4 → 2, minus 1 = 1. With 5 engineers the 50%
    /// branch gives 2.
    /// </summary>
    public void CalculateNeedEngineers()
    {
        if (engineers.Count != 0 && build.NeedEngineers())
        {
            if (Finder.recources.Count == 0)
            {
                needEngineers = engineers.Count;
            }
            else if (engineers.Count > 5)
            {
                needEngineers = (int)(engineers.Count * .3f);
            }
            else
            {
                needEngineers = (int)(engineers.Count * .5f);
            }
            needEngineers -= UsedEngineers();

            if (needEngineers < 0)
            {
                needEngineers = 0;
            }
            else if (needEngineers > build.FreeObjects())
            {
                needEngineers = build.FreeObjects();
            }
        }
        else
        {
            needEngineers = 0;
        }
    }

    /// <summary>
    /// An engineer counts as idle when it isn't working, carries no resource and has no build or
    /// trap target. If fewer are idle than needed, the remainder stays in needEngineers until the
    /// next recalculation.
    /// </summary>
    private void FindFreeEngineers()
    {
        if (needEngineers != 0)
        {
            for (int i = 0; i < engineers.Count; i++)
            {
                if (!engineers[i].IsWorking && engineers[i].RecourceInBag == 0 && engineers[i].buildTarget == null && engineers[i].TrapToDisable == null)
                {
                    engineers[i].SetBuildTarget(build.GetFreeRecource());
                    needEngineers--;
                    if (needEngineers == 0)
                    {
                        break;
                    }
                }
            }
        }
    }

    public IBuildable GetRandomObjectToBuild()
    {
        return build.GetFreeRecource();
    }
    private int UsedEngineers()
    {
        // The total is also kept in usedEngineers, which is serialized and so shows in the
        // inspector.
        usedEngineers = 0;
        for (int i = 0; i < engineers.Count; i++)
        {
            usedEngineers += Convert.ToInt32(engineers[i].Used);
        }
        return usedEngineers;
    }

    #region Trap disable
    public int EngineersCount => engineers.Count;

    /// <summary>
    /// The first idle engineer becomes the disabler even when no trap is left, since
    /// LastTrapToDisable may return null; an existing disabler without a trap just gets the current
    /// last trap. Reading LastTrapToDisable prunes the queue and may destroy reporting objects.
    /// </summary>
    private void FindEngineerToDisableTraps()
    {
        if (disablerEngineer == null)
        {
            for (int i = 0; i < engineers.Count; i++)
            {
                if (!engineers[i].IsWorking && engineers[i].RecourceInBag == 0 && engineers[i].buildTarget == null)
                {
                    disablerEngineer = engineers[i];
                    disablerEngineer.SetTrapToDisable(LastTrapToDisable);
                    return;
                }
            }
        }
        else 
        {
            if (disablerEngineer.TrapToDisable == null)
            {
                disablerEngineer.SetTrapToDisable(LastTrapToDisable);
            }
        }
    }


    /// <summary>
    /// Getter with side effects: drops entries that are null or whose trap is inactive and returns
    /// the last remaining trap. When none remain, it destroys every reporting object whose
    /// FindTraps is enabled and then returns null.
    /// </summary>
    public Transform LastTrapToDisable
    {
        get
        {
            for (int i = trapsToDisable.Count - 1; i >= 0; i--)
            {
                if (trapsToDisable[i] == null || !trapsToDisable[i].trap.gameObject.activeInHierarchy)
                {
                    trapsToDisable.RemoveAt(i);
                }
            }
            if (trapsToDisable.Count != 0)
            {
                return trapsToDisable[trapsToDisable.Count -1].trap;
            }
            else
            {
                if (unmineFields.Count != 0)
                {
                    for (int i = unmineFields.Count - 1; i >= 0; i--)
                    {
                        if (unmineFields[i].GetComponent<FindTraps>().enabled)
                        {
                            Destroy(unmineFields[i]);
                            unmineFields.RemoveAt(i);
                        }
                    }
                }     
                return null;
            }
        }
    }
    /// <summary>
    /// Removes the first entry for this trap whatever its weight; a null trap is ignored.
    /// </summary>
    public void TrapDestroyed(Transform trap)
    {
        if (trap == null)
        {
            return;
        }
        for (int i = trapsToDisable.Count - 1; i >= 0; i--)
        {
            if (trapsToDisable[i].trap == trap)
            {
                trapsToDisable.RemoveAt(i);
                break;
            }
        }

        if (trapsToDisable.Count == 0 && unmineFields.Count != 0)
        {
            for (int i = unmineFields.Count - 1; i >= 0; i--)
            {
                if (unmineFields[i].GetComponent<FindTraps>().enabled)
                {
                    Destroy(unmineFields[i]);
                    unmineFields.RemoveAt(i);
                }
            }
        }
    }
    /// <summary>
    /// A repeated report raises the weight of the existing entry, while a new entry starts at
    /// weight 0. A new trap is queued and a sort is scheduled unless one is already pending. With a
    /// null sender only the trap is recorded.
    /// </summary>
    public void AddTrapToDisable(Transform trap, GameObject sender)
    {
        bool alreadyListed = false;

        for (int i = 0; i < trapsToDisable.Count; i++)
        {
            if (trapsToDisable[i].trap == trap)
            {
                alreadyListed = true;
                trapsToDisable[i].weight++;
                break;
            }
        }

        if (!alreadyListed)
        {
            trapsToDisable.Add(new TrapToDisable(trap.transform));

            if (!sortingStarted)
            {
                StartCoroutine(SortTraps());
            }
        }

        if (sender == null)
        {
            return;
        }

        bool senderListed = false;
        for (int i = 0; i < unmineFields.Count; i++)
        {
            if (unmineFields[i] == sender)
            {
                senderListed = true;
                break;
            }
        }

        if (!senderListed)
        {
            unmineFields.Add(sender);
        }
    }

    /// <summary>
    /// True from the start of SortTraps until it finishes, so traps added within one frame share a
    /// single sort.
    /// </summary>
    private bool sortingStarted;
    IEnumerator SortTraps()
    {
        sortingStarted = true;
        yield return null;

        if (trapsToDisable.Count != 0)
        { 

            // Team 1 takes the reverse of the Sort.TrapsToDisable order, so the two teams hand out
            // traps from opposite ends of that order.
            if (inTeam1)
            {
                Sort.TrapsToDisable(trapsToDisable, 0, trapsToDisable.Count - 1);
                trapsToDisable.Reverse();
            }
            else
            {
                Sort.TrapsToDisable(trapsToDisable, 0, trapsToDisable.Count - 1);
            }
            FindEngineerToDisableTraps();
        }
        sortingStarted = false;
    }

    /// <summary>
    /// Frees the disabler role only when the reporting engineer is the one holding it.
    /// </summary>
    public void CheckHasNoTraps(Engineer sender)
    {
        if (sender == disablerEngineer)
        {
            disablerEngineer = null;
        }
    }

    /// <summary>
    /// Each listed trap lowers the weight of its first matching entry, and the entry is removed
    /// once its weight is 0. A trap reported twice (weight 1) survives one call and is removed by
    /// the second. Unknown traps are ignored, and the queue is sorted again afterwards.
    /// </summary>
    public void RemoveTraps(List<Transform> traps)
    {
        if (traps.Count == 0)
        {
            return;
        }

        for (int i = traps.Count - 1; i >= 0; i--)
        {
            for (int ii = 0; ii < trapsToDisable.Count; ii++)
            {
                if (trapsToDisable[ii].trap == traps[i])
                {
                    if (trapsToDisable[ii].weight <= 0)
                    {
                        trapsToDisable.RemoveAt(ii);
                        break;
                    }
                    else
                    {
                        trapsToDisable[ii].weight--;
                        break;
                    }
                }
            }
        }
        if (!sortingStarted)
        {
            StartCoroutine(SortTraps());
        }
    }
    #endregion

    /// <summary>
    /// Each engineer is shot with the IsMainPlayer flag; the count is read once, before the loop.
    /// </summary>
    public void KillAllEngineers()
    {
        int count = engineers.Count;
        for (int i = 0; i < count; i++)
        {
            engineers[i].Shooted(LevelSettings.instance.IsMainPlayer);
        }
    }

    public Engineer GetEngineerByMultiplayerId(ushort index)
    {
        for (int i = engineers.Count - 1; i >= 0; i--)
        {
            if (engineers[i].MultiplayerId == index)
            {
                return engineers[i];
            }
        }
        return null;
    }
    ushort GetMultiplayerIndexForNewSoldier()
    {
        newSoldierMultiplayerIndex++;
        return newSoldierMultiplayerIndex;
    }

    /// <summary>
    /// Returns null for a team whose squad hasn't started yet.
    /// </summary>
    public static SquadEngineer GetSquadByTeam(bool isTeam1)
    {
        if (!isTeam1)
        {
            return team2;
        }
        else
        {
            return team1;
        }
    }
}

/// <summary>
/// Queue entry for one trap. xPos is read once at construction and does not follow the trap if it
/// moves; weight counts reports beyond the first.
/// </summary>
[Serializable]
public class TrapToDisable
{
    public float xPos;
    public Transform trap;
    public int weight;

    public TrapToDisable(Transform trapTransform)
    {
        trap = trapTransform;
        xPos = trap.position.x;
    }
}
