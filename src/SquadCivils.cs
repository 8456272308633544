/*
 * Runs one team's civilian squad from a fixed pool of 30 Civilian objects. Start builds the pool
 * as inactive objects on a stack. InstantiateCivilians pops a quarter of the requested count,
 * respawns each civilian at a seeded spawn point and sends the squad to a target. SetTargetToMove
 * clamps that target, reports it to AllSquadsController and starts a coroutine that gives each
 * civilian a slot in a slanted formation, spread over several frames in a shuffled order. Scare
 * sends the squad to a team-specific far x for a while and then restores the remembered target,
 * and civilians that die go back onto the stack for reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Mirror;

public class SquadCivils : MonoBehaviour, ISquad, ISquadShootInfo
{
    /// <summary>
    /// Active civilians. List order matters: formation slots come from each civilian's index, and
    /// Position, PositionX and the audio source use the first and last entries.
    /// </summary>
    public List<Civilian> civilians = new List<Civilian>(32);
    /// <summary>
    /// Current target after the clamps in SetTargetToMove; during a scare it holds the scare
    /// position.
    /// </summary>
    private Vector2 targetToMove;
    /// <summary>
    /// Target to return to when a scare ends. Orders given during a scare are stored here, so they
    /// take effect once the scare is over.
    /// </summary>
    private Vector2 beforeScareTargetToMove;
    private bool isScared;
    /// <summary>
    /// Remaining scare seconds. Scare overwrites it, so a second call while scared restarts the
    /// countdown instead of adding to it.
    /// </summary>
    private float timeInScare;

    [SerializeField]
    private SquadActiveState currentActiveState;

    private GameObject DestinationPoint;

    private SquadMultplayerInfo multiplayerInfo;
    public Vector2 TargetToMove => targetToMove;
    public SquadMultplayerInfo MultplayerInfo { get => multiplayerInfo; }
    /// <summary>
    /// Each read rewrites and returns the same shared squadInfo instance, so a caller holding an
    /// earlier result sees its fields change on the next read.
    /// </summary>
    public SquadInfo SquadInfo
    {
        get
        {
            squadInfo.Set(SquadInfo.SquadType.Civils, CurrentCivilsCount(), false, false, false, -1, true);
            return squadInfo;
        }
    }
    private static AllSquadsController AllSquadsScript;

    /// <summary>
    /// After CreateRandomIndexes this holds a shuffled permutation of 0..31, reused by every
    /// formation pass; entries at or above civilians.Count are skipped.
    /// </summary>
    private int[] randomIndexes = new int[32];

    private Stack<Civilian> freeCivilians = new Stack<Civilian>(32);
    private SquadInfo squadInfo = new SquadInfo(SquadInfo.SquadType.Civils, 0, false, false, false, -1, true);
    /// <summary>
    /// Formation spacing: each index moves a civilian DistBetwXto45 to the right and DistBetwY
    /// down, which gives a slanted line, and i % 3 adds 0, 1 or 2 DistBetwX of extra x offset.
    /// </summary>
    public float DistBetwXto45 = 0.2f;
    public float DistBetwX = 1f;
    public float DistBetwY = 0.3f;

    private float SquadStartPos;
    private float endPos;
    private float team1ScarePosition;
    private float team2ScarePosition;
    /// <summary>
    /// Pool size; also used as the x margin beyond CameraEndPose for team 2's scare position.
    /// </summary>
    public const float MaxCivilsCount = 30;
    private float MinusDistanceX;
    private AudioSource source;
    private Transform sourceTransform;

    public event Action<ISquadShootInfo> RangeUpdated;
    public event Action<float> RangeChanged;
    public event Action<int> NewSoldiersSpawned;
    public bool inTeam1;
    private void Start()
    {
        // The destination marker is the first child, so the object needs at least one child before
        // Start runs.
        DestinationPoint = transform.GetChild(0).gameObject;
        DestinationPoint.SetActive(false);
        endPos = LevelSettings.instance.CameraEndPose + 10;
        // Team 1 flees to x = -30 and team 2 to CameraEndPose + 30. Both lie beyond the clamp
        // window in SetTargetToMove, so they are not clamped.
        team1ScarePosition = -30;
        team2ScarePosition = LevelSettings.instance.CameraEndPose + MaxCivilsCount;
        AllSquadsScript = AllSquadsController.instance;

        source = GetComponentInChildren<AudioSource>();
        sourceTransform = source.GetComponent<Transform>();

        // Only the tag "Team1" selects team 1; any other tag means team 2.
        if (CompareTag("Team1"))
        {
            SquadStartPos = LevelSettings.instance.Team1StartPos;
            inTeam1 = true;
        }
        else
        {
            SquadStartPos = LevelSettings.instance.Team2StartPos;
            inTeam1 = false;
        }
        // Team 1 gets 43 × LevelSeed and team 2 gets 42 × LevelSeed; GetFightingCivilians
        // multiplies this by the requested index.
        squadSeed = (Convert.ToInt32(inTeam1) + 42) * LevelSettings.instance.LevelSeed;
        multiplayerInfo = new SquadMultplayerInfo(inTeam1, SquadInfo.SquadType.Civils, 0);
        // The global Random is reset to the level seed just before the index shuffle, so any
        // UnityEngine.Random use inside it repeats per level.
        Random.InitState(LevelSettings.instance.LevelSeed);
        CreateRandomIndexes();
        CreateSoldiers();
        StartCoroutine(SoldiersFixedUpdate());
        StartCoroutine(SetSoldiersTargetToKill());
    }

    private void Update()
    {
        // Iterating from the end keeps the loop valid if the civilian being processed removes
        // itself from the list during its call.
        for (int i = civilians.Count - 1; i >= 0; i--)
        {
            civilians[i].UpdateIsVisible();
        }
        RemoveUnsusedEnemies();
    }
    /// <summary>
    /// Spreads bayonet cleanup over frames. The first call only sets started; after that, every
    /// even frame handles one civilian and the cursor wraps. With 3 civilians, frames 2, 4 and 6
    /// handle indices 0, 1 and 2, and frame 8 starts again at 0.
    /// </summary>
    private void RemoveUnsusedEnemies()
    {
        if (started)
        {
            frame++;
            if (frame % 2 == 0)
            {
                // If the list has shrunk below the cursor, or is empty, this turn only resets the
                // cursor, so no out-of-range index is read.
                if (currentCivil >= civilians.Count)
                {
                    currentCivil = 0;
                    return;
                }
                civilians[currentCivil].BayonetScript.TryRemoveUnusedEnemies();
                currentCivil++;
                if (currentCivil >= civilians.Count)
                {
                    currentCivil = 0;
                    return;
                }
            }
        }
        else
        {
            started = true;
        }
    }
    private void FixedUpdate()
    {
        for (int i = civilians.Count - 1; i >= 0; i--)
        {
            civilians[i].CustomFixedUpdate();
        }
    }

    private void OnDestroy()
    {
        // Dropping all subscribers on destroy leaves no handlers referenced from this squad.
        RangeUpdated = null;
        RangeChanged = null;
        NewSoldiersSpawned = null;
    }

    /// <summary>
    /// Runs at every PointOneSeconds interval for as long as the object lives; with no civilians
    /// left it only stops the squad audio.
    /// </summary>
    private IEnumerator SoldiersFixedUpdate()
    {
        while (true)
        {
            yield return CachedWaitTime.PointOneSeconds;

            if (civilians.Count != 0)
            {
                for (int i = civilians.Count - 1; i >= 0; i--)
                {
                    civilians[i].DoInFixedUpdate();
                }
            }
            else
            {
                if (source.isPlaying)
                {
                    source.Stop();
                }
            }
        }
    }
    /// <summary>
    /// At every TwoSeconds interval each civilian picks a target, then the audio is refreshed. The
    /// non-empty check matters because SetSourceProperties reads civilians[0].
    /// </summary>
    private IEnumerator SetSoldiersTargetToKill()
    {
        while (true)
        {
            yield return CachedWaitTime.TwoSeconds;

            if (civilians.Count != 0)
            {
                for (int i = 0; i < civilians.Count; i++)
                {
                    civilians[i].DoInSetTargetForKill();
                }
                SetSourceProperties();
            }
        }
    }

    /// <summary>
    /// While a scare is running, this only overwrites the remaining time, so at most one scare
    /// coroutine exists.
    /// </summary>
    public void Scare(float timeToScare)
    {
        timeInScare = timeToScare;
        if (!isScared)
        {
            StartCoroutine(ScareSquadAndWaitForEnd());
        }
    }

    /// <summary>
    /// isScared is set first, so the SetTargetToMove calls here, made with ignoreScare true, move
    /// the squad but leave beforeScareTargetToMove alone. The target saved on entry is restored
    /// when the countdown, reduced by Time.deltaTime each frame, reaches zero.
    /// </summary>
    private IEnumerator ScareSquadAndWaitForEnd()
    {
        isScared = true;
        Vector2 target;
        target.y = 0;

        if (inTeam1)
        {
            target.x = team1ScarePosition;
        }
        else
        {
            target.x = team2ScarePosition;
        }

        beforeScareTargetToMove = targetToMove;
        targetToMove = target;
        SetTargetToMove(targetToMove, true);

        for (int i = civilians.Count - 1; i >= 0; i--)
        {
            civilians[i].SetScared(true);
        }

        while (timeInScare > 0)
        {
            timeInScare -= Time.deltaTime;
            yield return null;
        }

        for (int i = civilians.Count - 1; i >= 0; i--)
        {
            civilians[i].SetScared(false);
        }
        SetTargetToMove(beforeScareTargetToMove, true);
        isScared = false;
    }

    private void SetSourceProperties()
    {
        if (!source.isPlaying)
        {
            source.Play();
        }
        // Volume grows by 0.0333 per civilian, so a full pool of 30 gives about 1.0 and 15 gives
        // about 0.5.
        source.volume = civilians.Count * 0.0333f;
        // The sound sits at the x midpoint of the first and last civilians in the list, at y = -2.
        sourceTransform.position = new Vector3((civilians[0].transform.position.x + civilians[civilians.Count - 1].transform.position.x) / 2f, -2f, 0f);
    }

    /// <summary>
    /// Explicit ISquad move order: besides retargeting, it shows the destination marker at the
    /// clamped target.
    /// </summary>
    void ISquad.MoveTo(Vector2 position)
    {
        SetTargetToMove(position);
        DestinationPoint.transform.position = targetToMove;
        DestinationPoint.SetActive(true);
    }

    /// <summary>
    /// The raw target is stored for restoring after a scare and is passed to SquadMoved, while
    /// targetToMove gets the clamped copy.
    /// </summary>
    public void SetTargetToMove(Vector2 target, bool ignoreScare = false)
    {
        targetToMove = target;
        if (!ignoreScare)
        {
            beforeScareTargetToMove = target;
        }
        // y is capped at 2.4. x is pulled into [-10, endPos] only when it lies between that window
        // and a scare position. For x = -20 the check -20 > -29 holds, so x becomes -10; for x =
        // -30 the check fails and the scare target stays.
        if (targetToMove.y > 2.4f)
        {
            targetToMove.y = 2.4f;
        }
        if (targetToMove.x < -10 && targetToMove.x > team1ScarePosition + 1)
        {
            targetToMove.x = -10;
        }
        else if (targetToMove.x > endPos && targetToMove.x < team2ScarePosition - 1)
        {
            targetToMove.x = endPos;
        }
        // During a scare, ordinary orders are only recorded. The non-short-circuit | gives the
        // same result as || here.
        if (!isScared | ignoreScare)
        {
            AllSquadsScript.SquadMoved(multiplayerInfo, target);
            CalculatePosOfCivils(ignoreScare);
        }
    }

    /// <summary>
    /// The marker is never moved to a scare target. With ignoreScare, the running layout coroutine
    /// is stopped and its count undone, because a stopped coroutine never reaches its own
    /// decrement; otherwise older routines keep running alongside the new one.
    /// </summary>
    private void CalculatePosOfCivils(bool ignoreScare = false)
    {
        if (!isScared)
        {
            DestinationPoint.transform.position = targetToMove;
        }
        if (ignoreScare && calculatingPositionRoutine != null)
        {
            StopCoroutine(calculatingPositionRoutine);
            calculatingPositionsCount--;
        }
        calculatingPositionRoutine = StartCoroutine(CalculatePositionsDelayed(targetToMove));
    }
    private Coroutine calculatingPositionRoutine;
    /// <summary>
    /// Number of layout coroutines in progress. Only the routine that brings it back to zero does
    /// the final full pass.
    /// </summary>
    private int calculatingPositionsCount;
    /// <summary>
    /// Example with the default spacing, 10 civilians and target (5, 0): halfOfSquad = 5 and
    /// halfDistance = 0.5, and neither height limit is hit. So MinusDistanceX = 0.2·5 + 0.5 = 1.5
    /// and height = 1.5. Index 0 goes to (3.0, 1.5), index 1 to (4.2, 1.2) and index 3 to (3.6,
    /// 0.6).
    /// </summary>
    private IEnumerator CalculatePositionsDelayed(Vector2 squadTargetToMove)
    {
        calculatingPositionsCount++;
        // Integer division happens before the conversion to float, so 7 civilians give 3, not 3.5.
        float halfOfSquad = civilians.Count / 2;
        float halfDistance = DistBetwX / 2f;
        Vector2 pos = Vector2.zero;
        float MinusDistanceX;
        float height;

        const float maxHeight = 2.4f;
        if (squadTargetToMove.y + halfOfSquad * DistBetwY >= maxHeight)
        {
            float distY = Mathf.Abs(maxHeight - squadTargetToMove.y) / DistBetwY; //количество юнитов которые не впишутся
            MinusDistanceX = distY * DistBetwXto45 + halfDistance;
            height = maxHeight;
        }
        else
        {
            const float minHeight = -6.9f;
            if (squadTargetToMove.y - halfOfSquad * DistBetwY <= minHeight)
            {
                // This anchors the column so that the last index lands at -6.9 + DistBetwY, which
                // is -6.6 with the default spacing.
                height = minHeight + civilians.Count * DistBetwY; //верхняя точка
                float distY = Mathf.Abs(height - squadTargetToMove.y) / DistBetwY; //количество юнитов которые не впишутся
                MinusDistanceX = distY * DistBetwXto45 + halfDistance;
            }
            else
            {
                MinusDistanceX = DistBetwXto45 * halfOfSquad + halfDistance;
                height = squadTargetToMove.y + halfOfSquad * DistBetwY;
            }
        }

        // Slots are handed out in the shuffled order. After an index that is a multiple of 3 the
        // routine waits PointPointFiveSeconds, after other even indices it waits one frame, and
        // the remaining odd indices continue in the same frame. The count check runs at each step,
        // so a squad that shrinks mid-pass only skips slots.
        for (int y = 0; y < randomIndexes.Length; y++)
        {
            int i = randomIndexes[y];
            if (i >= civilians.Count) 
            {
                continue;
            }
            pos.x = squadTargetToMove.x + DistBetwXto45 * i + (DistBetwX * (i % 3)) - MinusDistanceX - halfDistance;
            pos.y = height - DistBetwY * i;
            civilians[i].SetTargetToMove(pos);
            if (i % 3 == 0)
            {
                yield return CachedWaitTime.PointPointFiveSeconds;
            }
            else if (i % 2 == 0)
            {
                yield return null;
            }
        }

        calculatingPositionsCount--;
        // The final pass assigns every current civilian at once, using the height and offsets
        // computed at the start of this routine, so civilians whose index was passed over earlier
        // also get slots.
        if (calculatingPositionsCount == 0)
        {
            int count = civilians.Count;
            for (int i = 0; i < count; i++)
            {
                pos.x = squadTargetToMove.x + DistBetwXto45 * i + (DistBetwX * (i % 3)) - MinusDistanceX - halfDistance;
                pos.y = height - DistBetwY * i;
                civilians[i].SetTargetToMove(pos);
            }
        }

        calculatingPositionRoutine = null;
    }

    public void SetSelected(bool value)
    {
        SetRenderOfActiveSprite(value);
        DestinationPoint.SetActive(value);
        if (!isScared)
        {
            DestinationPoint.transform.position = targetToMove;
        }
    }

    /// <summary>
    /// Reseeding with the civilian's multiplayer index makes the same index give the same spawn
    /// point. With no spawn points, or when the roll misses, the civilian starts at SquadStartPos
    /// with an integer y from -6 to 1. Otherwise a point is chosen with chance Count /
    /// Clamp(Count·2, 7, 10): 2 points give 2/7, 5 give 5/10, and 10 or more always use a point.
    /// The chosen point is then jittered by ±2.5 in x and ±0.5 in y.
    /// </summary>
    private Vector3 GetSpawnPoint(int multiplayerIndex)
    {
        Random.InitState(multiplayerIndex);
        if (spawnPoints.Count == 0)
        {
            return new Vector3(SquadStartPos, Random.Range(-6, 2));
        }
        if (Random.Range(0, Mathf.Clamp((spawnPoints.Count * 2), 7, 10)) < spawnPoints.Count)
        {
            Vector3 point = spawnPoints[Random.Range(0, spawnPoints.Count)];
            return new Vector3(point.x + Random.Range(-2.5f, 2.5f), point.y + Random.Range(-0.5f, 0.5f));
        }
        else
        {
            return new Vector3(SquadStartPos, Random.Range(-6, 2));
        }
    }

    /// <summary>
    /// The requested count is divided by 4 before spawning, so 42 becomes 10 civilians and
    /// NewSoldiersSpawned reports 40. Pop throws once the stack of 30 is empty, so the total
    /// spawned can't exceed the pool. SetSourceProperties at the end reads civilians[0], so at
    /// least one civilian must exist by then.
    /// </summary>
    public void InstantiateCivilians(int count, Vector2 target, bool isActive)
    {
        spawnPoints = CivilsSpawnPoint.GetCivilsSpawnPoints(inTeam1);
        AllSquadsScript.SquadCreated((int)SquadInfo.SquadType.Civils, count / 4, false, false, false, target, inTeam1, 228, 101);
        count /= 4;

        for (int i = 0; i < count; i++)
        {
            Civilian civilian = freeCivilians.Pop();
            civilians.Add(civilian);
            // Ids come from a counter that starts at 1 and is never reset, so ids stay unique
            // across spawn calls until the ushort wraps.
            civilian.MultiplayerId = newMultiplayerIndex;
            civilian.ReSpawn(GetSpawnPoint(newMultiplayerIndex)); 
            newMultiplayerIndex++;
        }
        NewSoldiersSpawned?.Invoke(count * 4);
        SetTargetToMove(target);
        DestinationPoint.transform.position = targetToMove;
        if (isActive)
        {
            AllSquadsScript.SelectedSquads.SetActiveSquad(this);
        }
        else
        {
            SetRenderOfActiveSprite(false);
        }
        SetSourceProperties();
    }
    /// <summary>
    /// Builds all 30 pool members as inactive children tagged for the team. Initialize runs once
    /// here; later spawns reuse these objects through ReSpawn.
    /// </summary>
    private void CreateSoldiers()
    {
        GameObject prefab = GameManager.instance.GetCivilsPrefab();
        string tag = CachedStrings.GetTeamTagByBoolValue(inTeam1);
        for (int i = 0; i < MaxCivilsCount; i++)
        {
            Civilian civilian = Instantiate(prefab, Vector2.zero, Quaternion.identity, transform).GetComponent<Civilian>();
            civilian.tag = tag;
            civilian.Initialize();

            civilian.gameObject.SetActive(false);
            freeCivilians.Push(civilian);
        }
    }
    private void SetRenderOfActiveSprite(bool value)
    {
        for (int i = 0; i < civilians.Count; i++)
        {
            civilians[i].SetRenderOfActiveSprite(value);
        }
    }

    /// <summary>
    /// Returns the civilian to the pool for the next InstantiateCivilians, and deselects the squad
    /// if it is now empty.
    /// </summary>
    public void CiviliansDied(Civilian civilian)
    {
        civilians.Remove(civilian);
        freeCivilians.Push(civilian);
        CheckSquadSize();
    }

    /// <summary>
    /// Does nothing while the squad isn't active or when no squads are selected. One selected squad
    /// shows its own count; several show the combined info for the civil type.
    /// </summary>
    public void UpdateSquadInfo()
    {
        if (IsActive == SquadActiveState.NotActive)
        {
            return;
        }

        int count = AllSquadsController.instance.SelectedSquads.SquadsCount;

        SquadInfo info = SquadInfo;
        if (count == 1)
        {
            SquadInformationUI.Instance.UpdateSoldiersCount(info);
        }
        else if (count > 1)
        {
            SquadInformationUI.Instance.UpdateMultipleSquadsInfoOfType(SquadInfo.SquadType.Civils);
        }
    }

    public void CheckSquadSize()
    {
        if (civilians.Count == 0)
        {
            if (IsActive != SquadActiveState.NotActive)
            {
                AllSquadsScript.SelectedSquads.RemoveSquad(this);
            }
        }
    }

    public SquadActiveState IsActive { get => currentActiveState; set => currentActiveState = value; }

    #region Soldiers
    /// <summary>
    /// Seeding with index × squadSeed makes the scan direction repeat for a given index. A roll of
    /// 1 returns the first bayonet-fighting civilian from the front, a roll of 0 the first one from
    /// the back, and the result is null when none is fighting.
    /// </summary>
    public Civilian GetFightingCivilians(ushort multiplayerIndex)
    {
        Random.InitState(multiplayerIndex * squadSeed);
        if (Random.Range(0, 2) == 1)
        {
            for (int i = 0; i < civilians.Count; i++)
            {
                if (civilians[i].BayonetFighting)
                {
                    return civilians[i];
                }
            }
        }
        else
        {
            for (int i = civilians.Count - 1; i >= 0; i--)
            {
                if (civilians[i].BayonetFighting)
                {
                    return civilians[i];
                }
            }
        }
        return null;
    }

    public Civilian TryGetCivilByMultiplayerIndex(ushort index)
    {
        for (int i = civilians.Count - 1; i >= 0; i--)
        {
            if (civilians[i].MultiplayerId == index)
            {
                return civilians[i];
            }
        }
        return null;
    }
    public void CivilSquadNeedHelp(Vector2 pos)
    {
        for (int i = 0; i < civilians.Count; i++)
        {
            civilians[i].TryHelp(pos);
        }
    }
    /// <summary>
    /// Midpoint of the first and last civilians in list order, not an average over all of them;
    /// zero when the squad is empty.
    /// </summary>
    public Vector2 Position
    {
        get
        {
            int count = civilians.Count;
            if (count != 0)
            {
                Vector2 a = civilians[0].Position;
                Vector2 b = civilians[count - 1].Position;
                return new Vector2((a.x + b.x) / 2, (a.y + b.y) / 2);
            }
            return Vector2.zero;
        }
    }
    public float PositionX
    {
        get
        {
            int count = civilians.Count;
            if (count != 0)
            {
                float a = civilians[0].PositionX;
                float b = civilians[count - 1].PositionX;
                return (a + b) / 2;
            }
            return 0;
        }
    }

    public void CheckEnemys()
    {
        for (int i = 0; i < civilians.Count; i++)
        {
            civilians[i].CheckEnemys();
        }
    }
    #endregion

    /// <summary>
    /// Civilians report no shooting range: zero, and no transform, for ISquadShootInfo users.
    /// </summary>
    public float ShootRange => 0;

    public Transform ShootRangeTransform => null;

    /// <summary>
    /// Sums each civilian's CivilsCount, so the result can differ from civilians.Count; this is the
    /// count that SquadInfo reports.
    /// </summary>
    private int CurrentCivilsCount()
    {
        int count = 0;
        for (int i = civilians.Count - 1; i >= 0; i--)
        {
            count += civilians[i].CivilsCount;
        }
        return count;
    }

    private void CreateRandomIndexes()
    {
        for (int i = 0; i < randomIndexes.Length; i++)
        {
            randomIndexes[i] = i;
        }
        randomIndexes.Shuffle();
    }

    private int squadSeed;
    /// <summary>
    /// Filled by InstantiateCivilians before any GetSpawnPoint call.
    /// </summary>
    private List<Vector3> spawnPoints;

    private ushort newMultiplayerIndex = 1;

    /// <summary>
    /// Round-robin state for RemoveUnsusedEnemies.
    /// </summary>
    private int frame;
    private int currentCivil;
    private bool started;
}
