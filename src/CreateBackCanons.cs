/*
 * Builds two cannon batteries, one per team, each on its own hill spawned from the environment
 * manager, with a slightly random height and a random horizontal flip. Team 1's hill is left of
 * the level and team 2's is past the camera end. Start creates the cannon objects under each hill,
 * lays them out, then caches their Canon components, so the Team arrays and the volley and reload
 * methods work only after Start. Volleys and reload changes run as coroutines that step through
 * one team's cannons one at a time.
 */
using System;
using System.Collections;
using UnityEngine;

public class CreateBackCanons : MonoBehaviour
{
    [Range(5, 12)]
    [SerializeField] private int team1CanonsCount = 6;

    [Range(5, 12)]
    [SerializeField] private int team2CanonsCount = 6;

    /// <summary>
    /// Spacing between neighbouring cannons: x is the step per cannon along the row, y is the drop
    /// per row within a group of three.
    /// </summary>
    private static Vector2 DistBetwCanons = new Vector2(0.5f, 0.4f);

    /// <summary>
    /// Set in Awake to the latest instance, so other scripts reach the component without holding a
    /// reference.
    /// </summary>
    public static CreateBackCanons instance;
    [NonSerialized] private GameObject team1Hill;
    [NonSerialized] private GameObject team2Hill;
    [NonSerialized] private GameObject[] team1CanonsGO;
    [NonSerialized] private GameObject[] team2CanonsGO;

    private Canon[] team1Canons;
    private Canon[] team2Canons;

    public Canon[] Team1Canons { get => team1Canons; }
    public Canon[] Team2Canons { get => team2Canons; }

    public int Team1CanonsCount { get => team1CanonsCount; }
    public int Team2CanonsCount { get => team2CanonsCount; }

    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        // Team 1's hill sits at x = -13 and team 2's mirrors it 13 units beyond CameraEndPose;
        // both get a y between 4 and 4.2.
        team1Hill = Instantiate(EnviormentManager.instance.GetCanonHill(), new Vector3(-13, UnityEngine.Random.Range(4f, 4.2f)), Quaternion.identity, EnviormentManager.instance.transform);
        team2Hill = Instantiate(EnviormentManager.instance.GetCanonHill(), new Vector3(LevelSettings.instance.CameraEndPose + 13f, UnityEngine.Random.Range(4f, 4.2f)), Quaternion.identity, EnviormentManager.instance.transform);

        // Random.Range with int bounds excludes the maximum, so this is a 50/50 flip.
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            team1Hill.GetComponent<SpriteRenderer>().flipX = true;
        }

        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            team2Hill.GetComponent<SpriteRenderer>().flipX = true;
        }

        // Layout must follow creation because CalculateCanonPositions reads the GameObject array
        // filled here.
        CreateCanons(out team1CanonsGO, team1Hill.transform, team1CanonsCount);
        CalculateCanonPositions(true);

        CreateCanons(out team2CanonsGO, team2Hill.transform, team2CanonsCount);
        CalculateCanonPositions(false);

        // Components are cached last, once every cannon on both hills exists.
        GetCanonsScripts();
    }

    private void GetCanonsScripts()
    {
        team1Canons = new Canon[team1CanonsGO.Length];
        for (int i = 0; i < team1CanonsGO.Length; i++)
        {
            team1Canons[i] = team1CanonsGO[i].GetComponent<Canon>();
            // Passes the row index i % 3, the same index that lowers the cannon's y in
            // CalculateCanonPositions.
            team1Canons[i].SetOrderInLayer(i % 3);
            team1Canons[i].InTeam1 = true;
        }

        team2Canons = new Canon[team2CanonsGO.Length];
        for (int i = 0; i < team2CanonsGO.Length; i++)
        {
            team2Canons[i] = team2CanonsGO[i].GetComponent<Canon>();
            team2Canons[i].SetOrderInLayer(i % 3);
            team2Canons[i].InTeam1 = false;
        }
    }

    private void CreateCanons(out GameObject[] canons, Transform hill, int count)
    {
        // Cannons are parented to the hill, so the positions set later are local to it.
        canons = new GameObject[count];

        for (int i = 0; i < canons.Length; i++)
        {
            canons[i] = Instantiate(EnviormentManager.instance.GetCanonPrefab(), hill);
        }
    }

    private void SetCanonPosition(GameObject canon, Vector3 position, bool flipX, float scale, bool scaleChanged)
    {
        canon.transform.localScale = new Vector3(scale, scale, scale);
        canon.transform.localPosition = position;

        Canon script = canon.GetComponent<Canon>();

        script.FlipCanon = flipX;
        script.ScaleChanged = scaleChanged;
    }

    private void CalculateCanonPositions(bool inTeam1)
    {
        // Far-position cannons are drawn at three-quarter scale with a smaller gap between groups
        // of three; other types use scale 1 and a gap of 2.
        bool isFarCanons = (LevelSettings.instance.backgroundCanonType == LevelSettings.BackgroundCanonType.FarPosition);

        float divison = 2f;
        float scale = 1f;

        if (isFarCanons)
        {
            scale = 0.75f;
            divison = 0.75f;
        }

        if (inTeam1)
        {
            for (int i = 0; i < team1CanonsGO.Length; i++)
            {
                // i / 3 is integer division, so each group of three adds one group gap. Example
                // with defaults, i = 4: x = 3 - 1*2 - 4*0.5 = -1 and y = -(4 % 3)*0.4 = -0.4. Team
                // 1 rows run leftward from x = 3.
                Vector3 pos = new Vector3(3 - (i / 3 * divison) - (i) * DistBetwCanons.x, (0) - (i % 3) * (DistBetwCanons.y), 0);
                SetCanonPosition(team1CanonsGO[i], pos, false, scale, isFarCanons);
            }
        }
        else
        {
            for (int i = 0; i < team2CanonsGO.Length; i++)
            {
                // Mirror of the team 1 layout: it starts at x = -3, runs rightward, and the
                // cannons are flipped.
                Vector3 pos = new Vector3(-3 + (i / 3 * divison) + (i) * DistBetwCanons.x, (0) - (i % 3) * (DistBetwCanons.y), 0);
                SetCanonPosition(team2CanonsGO[i], pos, true, scale, isFarCanons);
            }
        }
    }

    //shoot canons
    public void CanonShoot(bool team1Canons)
    {
        StartCoroutine(Shoot(team1Canons));
    }

    /// <summary>
    /// Fires cannons in array order and waits the explosion interval between shots. The interval is
    /// read once, so a change during a volley applies only to the next one.
    /// </summary>
    private IEnumerator Shoot(bool team1)
    {
        float timeBetweenExplosions = ExplosiveManager.instance.TimeBetweenExplosion;

        if (team1)
        {
            for (int i = 0; i < team1Canons.Length; i++)
            {
                team1Canons[i].Shoot();
                yield return CachedWaitTime.GetWaitTime(timeBetweenExplosions);
            }
        }
        else
        {
            for (int i = 0; i < team2Canons.Length; i++)
            {
                team2Canons[i].Shoot();
                yield return CachedWaitTime.GetWaitTime(timeBetweenExplosions);
            }
        }
    }

    public void SetReloadState(bool isReloading, bool isTeam1)
    {
        StartCoroutine(SetReload(isReloading, isTeam1));
    }

    /// <summary>
    /// Applies the reload state to cannons in array order, waiting PointTwoSeconds between them, so
    /// a team changes gradually rather than all at once.
    /// </summary>
    private IEnumerator SetReload(bool isReloading, bool isTeam1)
    {
        if (isTeam1)
        {
            for (int i = 0; i < team1Canons.Length; i++)
            {
                team1Canons[i].SetReloadState(isReloading);
                yield return CachedWaitTime.PointTwoSeconds;
            }
        }
        else
        {
            for (int i = 0; i < team2Canons.Length; i++)
            {
                team2Canons[i].SetReloadState(isReloading);
                yield return CachedWaitTime.PointTwoSeconds;
            }
        }
    }

    /// <summary>
    /// Deactivating a hill also hides its cannons, because they are its children.
    /// </summary>
    public void SetCanonTeamsHillsActive(bool team1IsActive, bool team2IsActive)
    {
        team1Hill.SetActive(team1IsActive);
        team2Hill.SetActive(team2IsActive);
    }

    public void SetCanonHillActive(Team team, bool value)
    {
        if (team == Team.Team1)
        {
            team1Hill.SetActive(value);
        }
        else
        {
            team2Hill.SetActive(value);
        }
    }

    /// <summary>
    /// Same as the Team overload, but takes a bool where true means team 1.
    /// </summary>
    public void SetCanonHillActive(bool team1Canons, bool value)
    {
        if (team1Canons)
        {
            team1Hill.SetActive(value);
        }
        else
        {
            team2Hill.SetActive(value);
        }
    }
}
