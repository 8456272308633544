/*
 * Drives one field cannon squad. Initialize spawns the cannon object under this transform, wires
 * up the shoot-range child and the destination marker, and starts two polling coroutines.
 * FixedUpdatePerSeconds runs the cannon's tick every 0.15 s and cancels a reload or a pending shot
 * while the cannon moves or fights with bayonets. TryToShoot picks every 3 s between bayonet,
 * firing and reloading. Enemies enter and leave NearEnemies through the range object's triggers,
 * and each shot fired here is reported to AllSquadsController with its target and seed. Initialize
 * must run before most other members, since they use CanonScript, RangeOfShoot or
 * DestinationPoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class CanonSquad : MonoBehaviour, ISquad, ISquadShootInfo, IMultiplayerSquadObject, IPosition
{
    public event System.Action<ISquadShootInfo> RangeUpdated;

    /// <summary>
    /// Filled and emptied by CanonSquadRangeOfShoot triggers; entries can be destroyed objects
    /// until CheckEnemys purges them.
    /// </summary>
    public List<GameObject> NearEnemies = new List<GameObject>();
    /// <summary>
    /// False after a shot until Reload completes; StopShoot and a ShootRoutine that finds no target
    /// give it back.
    /// </summary>
    public bool HasAmmo = true;

    public FieldCanonType canonType;
    public GeneralFieldCanonInfo canonInfo;
    [SerializeField]
    int TimeForReload = 20;

    [SerializeField] private SquadActiveState currentActiveState;  //Selected or not for this
    private GameObject Canon;
    public CanonInSquad CanonScript;
    private CanonSquadRangeOfShoot RangeOfShoot;

    private Transform shootRangeTransform;
    private GameObject DestinationPoint;
    //SquadInfo
    [HideInInspector] public int topColorStartIndex = -1;
    [HideInInspector] public int bottomColorStartIndex = -1;
    [HideInInspector] public int wheelColorStartIndex = -1;
    [HideInInspector] public bool faceRight;
    public Vector2 startTargetToMove;
    private Vector2 targetToMove;   //Used in script
    private SquadMultplayerInfo multiplayerInfo;
    private byte multiplayerId = 127;

    private Coroutine shootRoutine;
    private bool shootStarted = false;
    public bool activateOnStart;
    private Coroutine ReloadRoutine;
    private bool ReloadStarted = false;

    SquadInfo squadInfo = new SquadInfo(SquadInfo.SquadType.Canon, 1);
    SquadInfo ISquad.SquadInfo { get => squadInfo; }

    /// <summary>
    /// Seconds of reload still left; it is kept across interrupted reloads, so the next Reload
    /// resumes instead of restarting.
    /// </summary>
    [SerializeField] int CurrentReloadedTime = 0;
    public byte MultiplayerSquadId
    {
        get => multiplayerId;
        set
        {
            multiplayerId = value;
            multiplayerInfo.squadId = value;
        }
    }

    public SquadMultplayerInfo MultplayerInfo
    {
        get => multiplayerInfo;
    }

    #region ISquad
    public SquadActiveState IsActive
    {
        get { return currentActiveState; }
        set { currentActiveState = value; }
    }

    public bool IsMoving { get { return CanonScript.IsMoving; } }
    public bool InTeam1
    {
        get { return CanonScript.InTeam1; }
    }

    public Transform ShootRangeTransform { get => shootRangeTransform; }
    public float ShootRange { get => RangeOfShoot.Range; }

    public event System.Action<float> RangeChanged;

    public void Initialize(FieldCanonType fieldCanonType, bool startInField, int startHP)
    {
        canonType = fieldCanonType;
        canonInfo = LevelData.Instance.GetFieldCanonInfoByEnum(fieldCanonType);
        // Relies on the prefab layout: child 0 is the destination marker and child 1 holds the
        // range object.
        DestinationPoint = transform.GetChild(0).gameObject;
        shootRangeTransform = transform.GetChild(1);
        RangeOfShoot = shootRangeTransform.GetComponent<CanonSquadRangeOfShoot>();

        RangeUpdated?.Invoke(this);

        bool isTeam1 = this.CompareTag("Team1");
        Vector3 startPos;
        // Targets are kept at or below y = 2.5, the same cap that MoveTo and SetTargetToMove
        // apply.
        if (startTargetToMove.y > 2.5f)
            startTargetToMove.y = 2.5f;
        TimeForReload = canonInfo.ReloadTime;
        targetToMove = startTargetToMove;
        if (isTeam1)
            startPos = new Vector3(LevelSettings.instance.Team1StartPos, startTargetToMove.y);
        else
            startPos = new Vector3(LevelSettings.instance.Team2StartPos, startTargetToMove.y);
        RangeOfShoot.Initialize(this, isTeam1, canonInfo);
        multiplayerInfo = new SquadMultplayerInfo(isTeam1, SquadInfo.SquadType.Canon, MultiplayerSquadId);
        AllSquadsController.instance.CheckCanonsCount();
        // A squad not yet in the field spawns at its team's start x and starts driving after two
        // seconds; a squad already in the field spawns directly at its target.
        if (startInField == false)
        {
            if (activateOnStart)
                CanvasManager.instance.ShowClickZone();
            InstantiateCanon(startPos);
            StartCoroutine(WaitForMove());
        }
        else
        {
            if (activateOnStart)
                CanvasManager.instance.ShowClickZone();
            InstantiateCanon(startTargetToMove);
            AI.AiCanon ai = GetComponent<AI.AiCanon>();
            // When an AI component is present, its yPos is set from the spawned cannon's y,
            // clamped to [-6, 2].
            if (ai != null)
                ai.yPos = Mathf.Clamp(CanonScript.transform.position.y, -6f, 2f);
        }

        CanonScript.SetStartHealth(startHP);
        CanonScript.InitializeSquadCanon(this);
        CanonScript.UpdateSprites();
        // The range object starts under the cannon's spawn point, not at the move target.
        Vector2 RangePos = this.Canon.transform.position;
        CanonScript.SetTargetToMove(targetToMove);
        RangeOfShoot.SetPosition(RangePos);
        RangeOfShoot.SetTargetToMove(targetToMove);
        DestinationPoint.transform.position = targetToMove;
        // With nothing selected, this squad becomes the active one; otherwise it joins the
        // selection only if SelectedSquads accepts its position.
        if (activateOnStart)
        {
            SelectedSquads selectedSquads = AllSquadsController.instance.SelectedSquads;
            if (selectedSquads.SquadsCount == 0)
            {
                selectedSquads.SetActiveSquad(this);
            }
            else
            {
                if (selectedSquads.CanActivateSquadIfInRange(RangePos, out Vector2 pos))
                {
                    selectedSquads.AddSquad(this, pos);
                    selectedSquads.UpdateUI();
                }
            }
        }

        StartCoroutine(FixedUpdatePerSeconds());
        StartCoroutine(TryToShoot());
    }

    private void OnDestroy()
    {
        // Drops subscribers so a destroyed squad keeps no handlers.
        RangeUpdated = null;
        RangeChanged = null;
    }

    IEnumerator WaitForMove()
    {
        yield return CachedWaitTime.TwoSeconds;
        CanonScript.StartMoving();
    }

    /// <summary>
    /// Unlike SetTargetToMove, this path clamps only y, and it also shows the destination marker.
    /// </summary>
    void ISquad.MoveTo(Vector2 position)
    {
        targetToMove = position;
        if (targetToMove.y > 2.5f)
            targetToMove.y = 2.5f;
        CanonScript.SetTargetToMove(targetToMove);
        RangeOfShoot.SetTargetToMove(targetToMove);
        DestinationPoint.transform.position = targetToMove;
        DestinationPoint.SetActive(true);
    }

    public void SetTargetToMove(Vector2 targetToMove)
    {
        if (targetToMove.y > 2.5f)
            targetToMove.y = 2.5f;
        // x is clamped to [-14, CameraEndPose + 14]; for example, x = -20 becomes -14.
        if (targetToMove.x < -14f)
        {
            targetToMove.x = -14f;
        }
        else if (targetToMove.x > LevelSettings.instance.CameraEndPose + 14f)
        {
            targetToMove.x = LevelSettings.instance.CameraEndPose + 14f;
        }
        CanonScript.SetTargetToMove(targetToMove);
        RangeOfShoot.SetTargetToMove(targetToMove);
        DestinationPoint.transform.position = targetToMove;

    }

    public Vector2 GetTargetToMove()
    {
        return CanonScript.GetTargetToMove();
    }

    public Vector2 Position => GetCanonPosition();
    /// <summary>
    /// Falls back to 0 before the cannon exists or after it is destroyed.
    /// </summary>
    public float PositionX 
    {
        get
        {
            if(CanonScript != null)
            {
                return CanonScript.PositionX;
            }
            return 0f;
        }
    }

    public Vector2 GetCanonPosition()
    {
        if (CanonScript != null)
            return CanonScript.Position;
        else
            return Vector2.zero;
    }

    public void SetSelected(bool value)
    {
        CanonScript.SetActiveSprite(value);
        // On selection the marker shows only when the target differs from the cannon's current
        // position.
        if (value == true && targetToMove != (Vector2)this.Canon.transform.position)
        {
            DestinationPoint.SetActive(true);
        }
        else if (value == false)
        {
            DestinationPoint.SetActive(false);
        }
    }
    #endregion
    private void InstantiateCanon(Vector3 position)
    {
        this.Canon = Instantiate(EnviormentManager.instance.GetCanonSquadPrefab(), position, Quaternion.identity, this.transform);
        this.CanonScript = Canon.GetComponentInChildren<CanonInSquad>();
        this.Canon.tag = this.tag;
        this.CanonScript.tag = this.tag;
    }

    public void SetSprites(int top, int bottom, int wheel, Vector3 position, Quaternion rotation, bool HasAmmo)
    {

        this.topColorStartIndex = top;
        this.bottomColorStartIndex = bottom;
        this.wheelColorStartIndex = wheel;
        this.startTargetToMove = position;
        // faceRight is true only for a rotation equal to CanonInSquad.LookRight.
        this.faceRight = rotation == CanonInSquad.LookRight;
        this.HasAmmo = HasAmmo;

        CanonScript.UpdateSprites();
    }

    IEnumerator FixedUpdatePerSeconds()
    {
        var waitTime = new WaitForSeconds(0.15f);
        while (true)
        {
            yield return waitTime;
            CanonScript.DoInFixedUpdate();

            // Movement or bayonet combat cancels a pending reload, or failing that a shot still in
            // its wait; at most one is stopped per tick.
            if (CanonScript.IsMoving || CanonScript.BayonetFighting)
            {
                if (ReloadStarted)
                {
                    StopReload();
                }
                else if (shootStarted)
                {
                    StopShoot();
                }
            }

            // A bayonet routine is stopped when the cannon moves, and begun once it has stopped
            // while still flagged as bayonet fighting.
            if (CanonScript.IsMoving && CanonScript.BayonetRoutineStarted)
            {
                this.CanonScript.StopBayonetFight();
            }
            else if (!CanonScript.IsMoving)
            {
                if (!CanonScript.BayonetRoutineStarted)
                {
                    if (CanonScript.BayonetFighting)
                    {
                        CanonScript.StartBayonetFight();
                    }
                }
            }
        }
    }

    void StopReload()
    {
        StopCoroutine(ReloadRoutine);
        ReloadStarted = false;
        CanonScript.SetReload(false);
    }

    void StopShoot()
    {
        StopCoroutine(shootRoutine);
        shootStarted = false;
        // The only yield in ShootRoutine comes before it fires, so a stopped shot never fired and
        // its ammo is returned.
        HasAmmo = true;
    }

    IEnumerator TryToShoot()
    {
        var waitTime = new WaitForSeconds(3f);
        while (true)
        {
            yield return waitTime;
            ShootOrReloadOrBayonet();
        }
    }

    void ShootOrReloadOrBayonet()
    {
        // Runs only when the cannon is idle and alive, with no reload, bayonet routine or shot in
        // progress. Priority goes to bayonet fighting, then to firing when loaded with at least
        // three enemies in range on the main player, then to reloading when empty.
        if (CanonScript.IsMoving == false && CanonScript.IsAlive && !ReloadStarted && !CanonScript.BayonetRoutineStarted && !shootStarted)
        {
            if (CanonScript.BayonetFighting)
            {
                CanonScript.ChooseTargetToKillBayonet();

            }
            else if (HasAmmo && NearEnemies.Count >= 3 && LevelSettings.instance.IsMainPlayer)
            {
                Shoot();
            }
            else if (HasAmmo == false)
            {
                ReloadRoutine = StartCoroutine(Reload());
            }
        }
    }

    void Shoot()
    {
        shootRoutine = StartCoroutine(ShootRoutine());
    }

    IEnumerator ShootRoutine()
    {
        // Ammo is spent and the shot flagged at once, so ShootOrReloadOrBayonet cannot start
        // another during the 1 to 2 s wait.
        HasAmmo = false;
        shootStarted = true;
        // The fire voice plays only when the cannon is on screen.
        if (CachedMath.InCameraView(CanonScript.thisRigidBody.position.x) && NearEnemies.Count != 0)
        {
            if (CanonScript.InTeam1)
            {
                AudioManager.instance.PlayVoiceFrFire();
            }
            else
            {
                AudioManager.instance.PlayVoiceRuFire();
            }
        }
        yield return CachedWaitTime.GetRandomWaitTimeInRange(1f, 2f);
        // Enemies may have left range during the wait; then no shot is fired and ammo is restored.
        if (NearEnemies.Count != 0)
        {
            Vector2 pos = GetCanonPosition();
            Vector2 target = NearEnemies[Random.Range(0, NearEnemies.Count)].transform.position;
            Vector2 direction = (target - pos).normalized;
            float dist = Vector2.Distance(pos, target);
            Vector2 addRange = canonInfo.AddToTargetDistanceRange;
            Vector2 addY = canonInfo.AddToTargetY;
            // Distance is randomised, capped at ShootRange, and reapplied along the aim line.
            // Example: cannon at (0,0), enemy at (6,0), roll +1.5 gives 7.5; with ShootRange 7 the
            // target becomes (7,0).
            dist += Random.Range(addRange.x, addRange.y);

            if(dist > ShootRange)
            {
                dist = ShootRange;
            }

            target = pos + direction * dist;
            CanonScript.SetDirectionToShoot(target.x);
            CanonScript.Shoot(target.x);
            // Horizontal aim is fixed before the y jitter, which is then clamped: values above 3
            // become 2.9 and values below -7 become -7.
            target.y += Random.Range(addY.x, addY.y);

            if (target.y > 3f)
            {
                target.y = 2.9f;
            }
            else if (target.y < -7f)
            {
                target.y = -7f;
            }
            // The seed is kept within short range for the CanonSquadShooted call below, and zero
            // is swapped for a fixed non-zero value.
            int seed = Random.Range(short.MinValue, short.MaxValue);
            if (seed == 0)
            {
                seed = 1337;
            }
            FieldCanonWeapon canonWeapon = canonInfo.Weapon;
            // Fires locally, then reports the same target, seed and weapon to AllSquadsController.
            ShootToPoint(target, seed, canonWeapon);
            AllSquadsController.instance.CanonSquadShooted(InTeam1, MultiplayerSquadId, target, (short)seed, canonWeapon);
        }
        else
        {
            HasAmmo = true;
        }
        shootStarted = false;
    }

    public void ShootToPoint(Vector2 targetPoint, int seed, FieldCanonWeapon weapon)
    {
        // Spends ammo itself, since it can be called without ShootRoutine.
        HasAmmo = false;
        CanonScript.SetDirectionToShoot(targetPoint.x);
        CanonScript.Shoot(targetPoint.x);
        // Shrapnel is checked first, so a weapon value carrying both flags fires shrapnel.
        if (weapon.HasFlag(FieldCanonWeapon.Shrapnel))
        {
            int minPellets = canonInfo.MinSrapnelCount;
            int maxPellets = canonInfo.MaxShrapnelCount;
            int samples = canonInfo.SamplesCount;
            ShootsManager.instance.CanonShrapnelShoot(GetCanonPosition(), targetPoint, InTeam1, seed, minPellets, maxPellets, samples);
        }
        else if (weapon.HasFlag(FieldCanonWeapon.Explosion))
        {
            ExplosiveManager.instance.ExplodeCanonHitExplosionWithFire(targetPoint, InTeam1, true, true, true, true);
            ExplosiveManager.instance.ShowGroundProjectiles(targetPoint, 3);

            // The explosion point lies at 80% of the minimum shoot distance from the cannon, along
            // the aim line; with a minimum of 5 it is 4 units out.
            float explosionSpaceDistance = canonInfo.ShootDistanceRange.x * 0.8f;
            Vector2 canonPos = GetCanonPosition();
            Vector2 dir = (targetPoint - canonPos).normalized;
            Vector2 explosionPoint = canonPos + dir * explosionSpaceDistance;
            Vector2 smokeOffset = canonInfo.CanonSmokeOffset;

            Vector2 trailStart = canonPos;
            trailStart.y += smokeOffset.y;
            // The trail starts at the smoke offset, with its x mirrored for team 2.
            if (InTeam1)
            {
                trailStart.x += smokeOffset.x;
            }
            else
            {
                trailStart.x -= smokeOffset.x;
            }

            ShootsManager.instance.ShowCanonTrail(trailStart, targetPoint, CachedColors.canonTrailColor, 0.1f, 5f);
            ExplosiveManager.instance.TrailKill(explosionPoint, targetPoint);
        }
    }

    IEnumerator Reload()
    {
        ReloadStarted = true;
        CanonScript.SetReload(true);
        // Example: with TimeForReload 20, a reload interrupted after 7 s leaves 13, and the next
        // call waits 13 s instead of 20.
        if (CurrentReloadedTime <= 0)
        {
            CurrentReloadedTime = TimeForReload;
        }

        for (int i = CurrentReloadedTime; i > 0; i--)
        {
            yield return CachedWaitTime.OneSecond;
            CurrentReloadedTime--;
        }

        if (CurrentReloadedTime <= 0)
        {
            HasAmmo = true;
        }

        CanonScript.SetReload(false);
        ReloadStarted = false;
    }

    public void DisableDestinationPoint()
    {
        if (DestinationPoint.activeInHierarchy)
        {
            DestinationPoint.SetActive(false);
        }
    }

    public void AddEnenmy(GameObject enemy)
    {
        NearEnemies.Add(enemy);
    }

    public void RemoveEnemy(GameObject enemy)
    {
        NearEnemies.Remove(enemy);
    }

    public void DestroySquad()
    {
        // Any state other than NotActive means SelectedSquads still holds the squad.
        if (IsActive != SquadActiveState.NotActive)
        {
            AllSquadsController.instance.SelectedSquads.RemoveSquad(this);
        }
        AllSquadsController.instance.GetTeamCanonSquads(InTeam1).RemoveSquad(this); //Remove self from all squads

        StartCoroutine(DestroyTotal());
    }

    IEnumerator DestroyTotal()
    {
        // Destruction waits 0.1 s; afterwards the opposing team's squads re-check their enemies.
        yield return CachedWaitTime.PointOneSeconds;
        Destroy(gameObject);
        AllSquadsController.instance.AllSquadsCheckEnemys(!InTeam1);
    }

    public void StopCanon()
    {
        StartCoroutine(StopCanonRoutine());
    }

    IEnumerator StopCanonRoutine()
    {
        yield return CachedWaitTime.HalfSecond;
        // After half a second the target is pinned to the cannon's current position so it stops,
        // and bayonet combat begins.
        targetToMove = CanonScript.thisRigidBody.position;
        CanonScript.SetTargetToMove(targetToMove);
        RangeOfShoot.SetTargetToMove(targetToMove);
        DestinationPoint.transform.position = targetToMove;
        DestinationPoint.SetActive(false);

        CanonScript.SetBayonetFight(true);
        CanonScript.ChooseTargetToKillBayonet();
    }

    public float MinimalDistanceToEnemy
    {
        get
        {
            // Horizontal distance to the closest tracked enemy, or 100 when none is tracked or all
            // are farther.
            float minDistance = 100;
            float distance = 0f;
            for (int i = 0; i < NearEnemies.Count; i++)
            {
                distance = Mathf.Abs(NearEnemies[i].transform.position.x - CanonScript.thisRigidBody.position.x);
                if (distance < minDistance)
                {
                    minDistance = distance;
                }
            }
            return Mathf.Abs(minDistance);
        }
    }

    public void CheckEnemys()
    {
        // Walks backwards so RemoveAt skips no entries; Unity's == null also matches destroyed
        // objects.
        for (int i = NearEnemies.Count - 1; i >= 0; i--)
        {
            if (NearEnemies[i] == null)
            {
                NearEnemies.RemoveAt(i);
            }
        }
    }
}
