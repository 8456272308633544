/*
 * Runs artillery volleys and the blast, grenade, shrapnel, stone, trail and Molotov hits for two
 * teams. Each hit becomes sound, visuals, ground pits and damage through the kill zone objects
 * this class holds. A volley starts at StartExplosions or StartExplosionsBetweenPoints, which
 * check a per-team busy flag, mark the target zone and launch a coroutine. That coroutine waits
 * 1.3 seconds, fires blasts one after another through ExplodeCanonHitExplosionWithFire, then
 * clears the flag and asks AllSquadsController to reload that team's cannons. Per-team switches
 * for giant blasts and for sparing teammates are set from outside and read on every hit, while
 * blast counts are copied from CreateBackCanons one frame after Start.
 */
using Mirror;
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Playables;

public class ExplosiveManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so each waking instance overwrites the previous one.
    /// </summary>
    public static ExplosiveManager instance;

    [SerializeField]
    private Vector2 RandomRangeExplosions;

    [SerializeField]
    private int team1ReloadTime = 20;
    [SerializeField]
    private int team2ReloadTime = 20;
    [SerializeField]
    private int team1FieldCanonReloadTime = 20;
    [SerializeField]
    private int team2FieldCanonReloadTime = 20;
    [SerializeField]
    private float team1FieldCanonSpeed = 1.5f;
    [SerializeField]
    private float team2FieldCanonSpeed = 1.5f;

    [SerializeField]
    private int damageFromExplodeTeam1Canon = 6;
    [SerializeField]
    private int damageFromExplodeTeam2Canon = 6;

    [SerializeField]
    private float timeBetweenExplosion = 0.5f;

    [SerializeField]
    private KillZone explosion = new KillZone();

    [SerializeField]
    private GrenadeKillZone grenadeExplosion = new GrenadeKillZone();

    [SerializeField]
    private ShrapnelKillZone shrapnel = new ShrapnelKillZone();

    [SerializeField]
    private ShootKillZone stoneHit = new ShootKillZone();

    [SerializeField]
    private GrenadeKillZone molotovExplosion = new GrenadeKillZone();

    [Space]
    [SerializeField]
    private MolotovFireZone molotovFireZone = new MolotovFireZone();

    [Space]
    [SerializeField]
    private CanonTrailKill trailKill = new CanonTrailKill();

    [Space]
    [SerializeField]
    private float maxDistanceToOfficer = 40;

    [Space]
    [SerializeField]
    private int maxFireOnExplosionCount = 4;

    /// <summary>
    /// Debris pieces per blast, turned into one random count by AsRangeRandomValue for each blast.
    /// </summary>
    [SerializeField]
    private Vector2Int rpojectilesCountRange = new Vector2Int(5, 10);

    [SerializeField]
    private Vector2 smallFireSpreadRange = new Vector2(2f, 1f);

    [SerializeField]
    private float smallfireFadeInOutTime = 0.3f;

    [MinMaxSlider(0, 30)]
    [SerializeField]
    private Vector2 smallFireDuration = new Vector2(1, 8);

    [MinMaxSlider(0, 5)]
    [SerializeField]
    private Vector2 smallFireDelay = new Vector2(0, 0.5f);

    /// <summary>
    /// Blasts per volley; these defaults hold only until SetCanonsCount copies the cannon counts
    /// one frame after Start.
    /// </summary>
    private int team1NumberOfExplosions = 6;
    private int team2NumberOfExplosions = 6;

    private Color targetZoneColor = Color.white;

    public int Team1FarCanonReloadTime
    {
        get
        {
            return team1ReloadTime;
        }
        set
        {
            // Zero or negative reload times are logged as errors and replaced by 1, e.g. setting
            // -5 stores 1.
            if (value <= 0)
            {
                Debug.LogError("Время перезарядки для первой команды установлено ниже 0. Установлено стандартное значение 1");
                value = 1;
            }

            team1ReloadTime = value;
        }
    }

    public int Team2FarCanonReloadTime
    {
        get
        {
            return team2ReloadTime;
        }
        set
        {
            // Same guard as Team1FarCanonReloadTime: values of 0 or less become 1.
            if (value <= 0)
            {
                Debug.LogError("Время перезарядки для второй команды установлено ниже 0. Установлено стандартное значение 1");
                value = 1;
            }

            team2ReloadTime = value;
        }
    }

    public int Team1FieldCanonReloadTime
    {
        get
        {
            return team1FieldCanonReloadTime;
        }
        set
        {
            // Same guard: values of 0 or less become 1 after logging an error.
            if (value <= 0)
            {
                Debug.LogError("Время перезарядки полевой артиллерии для первой команды установлено ниже 0. Установлено стандартное значение 1");
                value = 1;
            }

            team1FieldCanonReloadTime = value;
        }
    }

    public int Team2FieldCanonReloadTime
    {
        get
        {
            return team2FieldCanonReloadTime;
        }
        set
        {
            // Same guard: values of 0 or less become 1 after logging an error.
            if (value <= 0)
            {
                Debug.LogError("Время перезарядки полевой артиллерии для второй команды установлено ниже 0. Установлено стандартное значение 1");
                value = 1;
            }

            team2FieldCanonReloadTime = value;
        }
    }

    public float Team1FieldCanonSpeed
    {
        get
        {
            return team1FieldCanonSpeed;
        }
        set
        {
            team1FieldCanonSpeed = value;
        }
    }

    public float Team2FieldCanonSpeed
    {
        get
        {
            return team2FieldCanonSpeed;
        }
        set
        {
            team2FieldCanonSpeed = value;
        }
    }

    public int DamageFromExplodeTeam1Canon
    {
        get
        {
            return damageFromExplodeTeam1Canon;
        }
        set
        {
            damageFromExplodeTeam1Canon = value;
        }
    }

    public int DamageFromExplodeTeam2Canon
    {
        get
        {
            return damageFromExplodeTeam2Canon;
        }
        set
        {
            damageFromExplodeTeam2Canon = value;
        }
    }

    public float TimeBetweenExplosion
    {
        get
        {
            return timeBetweenExplosion;
        }

        set
        {
            timeBetweenExplosion = value;
        }
    }

    /// <summary>
    /// Invoked with the team flag once a volley's last blast has gone off, just before that team's
    /// busy flag is cleared and the reload begins.
    /// </summary>
    public UnityBoolEvent OnCanonShootEnd = new UnityBoolEvent();

    /// <summary>
    /// Raised by ExplodeCanonHitExplosion with the clamped blast position for every cannon blast of
    /// that team, even when its damage or visual is switched off.
    /// </summary>
    public UnityVector2Event OnCanonExplosionTeam1 = new UnityVector2Event();
    public UnityVector2Event OnCanonExplosionTeam2 = new UnityVector2Event();

    /// <summary>
    /// True while a volley coroutine of that team runs; both StartExplosions overloads and
    /// StartExplosionsBetweenPoints ignore new requests while it is set.
    /// </summary>
    private bool team1ExplosionStarted;
    private bool team2ExplosionStarted;

    private AllSquadsController AllSquadsScript;

    /// <summary>
    /// Fetched from EnviormentManager on every read; HideTargetZone compares against it so only
    /// target-zone animations are ended.
    /// </summary>
    private SpriteAnimatorController ShootTargetZoneAnimator => EnviormentManager.instance.GetShootTargetZoneAnimator();

    /// <summary>
    /// Passed to explosion.Kill and Pool.CreatePit for that team's cannon blasts; grenades,
    /// shrapnel and stones never use it.
    /// </summary>
    private bool team1IsGiant;
    private bool team2IsGiant;

    /// <summary>
    /// Passed as the dontKillMe argument for that team's cannon blasts, grenades and Molotovs.
    /// </summary>
    private bool team1ExplosionDontKillSoldiers;
    private bool team2ExplosionDontKillSoldiers;

    /// <summary>
    /// Passed as the dontKillMe argument for that team's shrapnel hits only.
    /// </summary>
    private bool team1ShrapnelDontKillTeammates;
    private bool team2ShrapnelDontKillTeammates;

    private int hitHash;
    /// <summary>
    /// Holds OnProjectileHit as one delegate, so every flying debris piece reuses it instead of a
    /// new method-group conversion per piece.
    /// </summary>
    private Action<Vector2, GroundType> projectileHit;

    private void Awake()
    {
        instance = this;

        // Hashed once here and passed by OnProjectileHit to every animated hit decal.
        hitHash = Animator.StringToHash("Hit");

        projectileHit = OnProjectileHit;
    }

    void Start()
    {
        AllSquadsScript = GetComponentInParent<AllSquadsController>();

        // Replaces the serialized value; RecalculateShootPositionAndRange sets it again, to 30,
        // before each use.
        maxDistanceToOfficer = 40;
        StartCoroutine(SetCanonsCount());
    }

    IEnumerator SetCanonsCount()
    {
        // Waits one frame before reading CreateBackCanons.instance, so volleys requested before
        // then use the defaults of 6.
        yield return null;

        team1NumberOfExplosions = CreateBackCanons.instance.Team1CanonsCount;
        team2NumberOfExplosions = CreateBackCanons.instance.Team2CanonsCount;
    }

    public void StartExplosions(Vector3 startPoint, bool team1Explosion)
    {
        // A fresh seed for a local volley; the seeded overload draws the blast positions from it.
        var seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        StartExplosions(startPoint, team1Explosion, seed, false, 0f);
    }

    /// <summary>
    /// With fromMultiplayer false, the click is turned into a centre and scatter range by
    /// RecalculateShootPositionAndRange and its y is clamped to [-6, 2]. With it true, startPoint
    /// and multiplayerRange are used unchanged, so a given seed and range reproduce the same blast
    /// positions.
    /// </summary>
    public void StartExplosions(Vector3 startPoint, bool team1Explosion, int startSeed, bool fromMultiplayer, float multiplayerRange)
    {
        // A team whose volley is still running gets no second volley; the call simply does
        // nothing.
        var started = team1Explosion ? team1ExplosionStarted : team2ExplosionStarted;
        if (!started)
        {
            var explosionCount = team1Explosion ? team1NumberOfExplosions : team2NumberOfExplosions;

            var range = multiplayerRange;

            if (!fromMultiplayer)
            {
                startPoint = RecalculateShootPositionAndRange(ref range, startPoint, team1Explosion);

                startPoint.y = ClampExplosionPositionY(startPoint.y);
            }

            if (team1Explosion == AllSquadsScript.CurrentTeamIs1)
            {
                // Shown only when the volley belongs to the current team. The 1.3 s covers the
                // coroutine's 1 s and 0.3 s waits: with 6 blasts and 0.5 s between them, the
                // marker stays for 4.3 s.
                ShowShootPoint(startPoint, 1.3f + explosionCount * timeBetweenExplosion);
            }

            if (AllSquadsController.instance.CurrentTeamIs1 == team1Explosion)
            {
                // The shot is reported to AllSquadsScript, with its seed and range, only for the
                // current team's volleys.
                AllSquadsScript.FarCanonShootStarted(team1Explosion, startPoint, startSeed, range);
            }

            // Only the positions of blasts after the first come from this seeded generator; fire
            // spread, fire counts and debris use UnityEngine.Random and differ between runs.
            System.Random systemRandom = new System.Random(startSeed);

            // StartCoroutine runs ExplodeExplosive up to its first yield at once, so the busy flag
            // is already set when this method returns and a second call in the same frame is
            // ignored.
            StartCoroutine(ExplodeExplosive(startPoint, range, explosionCount, team1Explosion, systemRandom));
        }
    }

    public void StartExplosionsBetweenPoints(Vector3 point1, Vector3 point2, bool team1Explosion)
    {
        var started = team1Explosion ? team1ExplosionStarted : team2ExplosionStarted;

        if (!started)
        {
            var explosionCount = team1Explosion ? team1NumberOfExplosions : team2NumberOfExplosions;

            // Both ends are clamped to [-7, 2]; each blast's y is clamped again to [-6, 2] when it
            // explodes.
            point1.y = Mathf.Clamp(point1.y, -7, 2);
            point2.y = Mathf.Clamp(point2.y, -7, 2);

            if (team1Explosion == AllSquadsScript.CurrentTeamIs1)
            {
                // Unlike StartExplosions, no seed or range is passed along, and each end gets its
                // own target marker.
                AllSquadsScript.FarCanonShootStartedBetweenPoints(team1Explosion, point1, point2);

                ShowShootPoint(point1, 1.3f + explosionCount * timeBetweenExplosion);
                ShowShootPoint(point2, 1.3f + explosionCount * timeBetweenExplosion);
            }

            StartCoroutine(ExplodeExplosiveBetweenPoints(point1, point2, explosionCount, team1Explosion));
        }
    }

    public FadeInOutAnimation ShowShootPoint(Vector2 position, float showTime)
    {
        float zOffset = 7;

        return ShootsManager.instance.ShowFadeInOutAnimation
            (position, ShootTargetZoneAnimator, 1f, false, zOffset, 0f, 0.1f, showTime - 0.1f, targetZoneColor);
    }

    public void HideTargetZone(FadeInOutAnimation targetZone)
    {
        // Ends the animation only if it uses the target-zone animator, so other fade animations
        // passed in keep running.
        if (targetZone.SpriteAnimatorController == ShootTargetZoneAnimator)
        {
            targetZone.EndAnimation();
        }
    }

    private IEnumerator ExplodeExplosive(Vector3 CenterOfExplosions, float range, int explosionsCount, bool team1, System.Random systemRandom)
    {
        // The reload time is read when the volley starts; changes through the properties apply
        // from the next volley.
        int reloadTime;

        if (team1)
        {
            team1ExplosionStarted = true;
            reloadTime = team1ReloadTime;
        }
        else
        {
            team2ExplosionStarted = true;
            reloadTime = team2ReloadTime;
        }

        // A count of zero or less still fires one blast.
        if (explosionsCount < 1) explosionsCount = 1;

        int currentExplosion = 0;

        // 1 s before the back cannons fire and 0.3 s more before the first hit, matching the 1.3 s
        // lead used by ShowShootPoint.
        yield return CachedWaitTime.OneSecond;

        CreateBackCanons.instance.CanonShoot(team1);

        yield return CachedWaitTime.PointThreeSeconds;

        var position = new Vector2(0, 0);

        // The first blast lands on the centre itself, with y clamped to [-6, 2] and no random
        // offset.
        position.x = CenterOfExplosions.x;
        position.y = ClampExplosionPositionY(CenterOfExplosions.y);

        ExplodeCanonHitExplosionWithFire(position, team1);

        ShowGroundProjectiles(position, rpojectilesCountRange.AsRangeRandomValue());

        currentExplosion += 1;

        while (currentExplosion < explosionsCount)
        {
            yield return CachedWaitTime.GetWaitTime(TimeBetweenExplosion);

            // Follow-ups scatter in x over [centre − RandomRangeExplosions.x − range, centre +
            // RandomRangeExplosions.x + range), e.g. RandomRangeExplosions.x 4 and range 2 around
            // x 50 gives [44, 56). Their y ignores the centre and is drawn anew from [-6, 2).
            position.x = CenterOfExplosions.x + RandomSystemFloat(systemRandom, (-RandomRangeExplosions.x) - range, RandomRangeExplosions.x + range);
            position.y = RandomYPosition(systemRandom);

            ExplodeCanonHitExplosionWithFire(position, team1);

            ShowGroundProjectiles(position, rpojectilesCountRange.AsRangeRandomValue());

            currentExplosion += 1;
        }

        // The end event fires, then the busy flag is cleared, then the reload starts with the time
        // read at the start.
        OnCanonShootEnd.Invoke(team1);

        if (team1)
        {
            team1ExplosionStarted = false;
        }
        else
        {
            team2ExplosionStarted = false;
        }

        AllSquadsScript.ReloadCanons(team1, reloadTime);
    }

    private IEnumerator ExplodeExplosiveBetweenPoints(Vector3 point1, Vector3 point2, int explosionsCount, bool team1)
    {
        int reloadTime;

        if (team1)
        {
            team1ExplosionStarted = true;
            reloadTime = team1ReloadTime;
        }
        else
        {
            team2ExplosionStarted = true;
            reloadTime = team2ReloadTime;
        }

        if (explosionsCount < 1) explosionsCount = 1;

        if (point1.y > 2.2f) point1.y = 2.2f;

        int currentExplosion = 0;

        yield return CachedWaitTime.OneSecond;

        CreateBackCanons.instance.CanonShoot(team1);

        yield return CachedWaitTime.PointThreeSeconds;

        float lerpValue = 0;

        while (currentExplosion < explosionsCount)
        {
            // Here the wait comes before every blast, the first included, so this volley ends one
            // interval later than ExplodeExplosive with the same count.
            yield return CachedWaitTime.GetWaitTime(TimeBetweenExplosion);

            // Blasts are spaced evenly from point1 to point2: with 6 blasts, t is 0, 0.2, 0.4,
            // 0.6, 0.8 and 1, and a single blast lands at point1.
            lerpValue = explosionsCount > 1 ? (float)currentExplosion / (explosionsCount - 1) : 0f;

            // Each blast gets a random offset of up to 1 unit from UnityEngine.Random, so this
            // pattern cannot be reproduced from a seed.
            var position = Vector2.Lerp(point1, point2, lerpValue) + UnityEngine.Random.insideUnitCircle;

            ExplodeCanonHitExplosionWithFire(position, team1);

            ShowGroundProjectiles(position, rpojectilesCountRange.AsRangeRandomValue());

            currentExplosion += 1;
        }

        OnCanonShootEnd.Invoke(team1);

        if (team1)
        {
            team1ExplosionStarted = false;
        }
        else
        {
            team2ExplosionStarted = false;
        }

        AllSquadsScript.ReloadCanons(team1, reloadTime);
    }

    /// <summary>
    /// Read on each hit, so a change applies from the next blast, grenade or Molotov of that team,
    /// even during a running volley.
    /// </summary>
    public void SetDontKillByExplosionTeam(bool team1, bool dontKill)
    {
        if (team1)
        {
            team1ExplosionDontKillSoldiers = dontKill;
        }
        else
        {
            team2ExplosionDontKillSoldiers = dontKill;
        }
    }

    /// <summary>
    /// Read on each shrapnel hit of that team, so a change applies from the next one.
    /// </summary>
    public void SetDontKillByShrapnel(bool team1, bool dontKill)
    {
        if (team1)
        {
            team1ShrapnelDontKillTeammates = dontKill;
        }
        else
        {
            team2ShrapnelDontKillTeammates = dontKill;
        }
    }

    /// <summary>
    /// Affects pit creation and blast damage of that team's cannon blasts from the next hit on.
    /// </summary>
    public void SetGiantExplosion(bool team1, bool isGiant)
    {
        if (team1)
        {
            team1IsGiant = isGiant;
        }
        else
        {
            team2IsGiant = isGiant;
        }
    }

    public void ExplodeCanonHitExplosionWithFire(Vector2 explosionPosition, bool team1Explosion, bool getCanKillFromSettings = true, bool playSound = true, bool showDirt = true, bool makePit = true)
    {
        // Unity's integer Random.Range excludes its maximum, so with maxFireOnExplosionCount 4 a
        // blast gets 1 to 3 small fires.
        int fireCout = UnityEngine.Random.Range(1, maxFireOnExplosionCount);

        for (int i = 0; i < fireCout; i++)
        {
            var randomPosition = new Vector2();

            // Each fire lands within ±smallFireSpreadRange of the blast, by default ±2 in x and ±1
            // in y, and its y is then clamped to [-6, 2].
            randomPosition.x = explosionPosition.x + UnityEngine.Random.Range(-smallFireSpreadRange.x, smallFireSpreadRange.x);
            randomPosition.y = explosionPosition.y + UnityEngine.Random.Range(-smallFireSpreadRange.y, smallFireSpreadRange.y);
            randomPosition.y = ClampExplosionPositionY(randomPosition.y);

            float delay = UnityEngine.Random.Range(smallFireDelay.x, smallFireDelay.y);
            float fireTime = UnityEngine.Random.Range(smallFireDuration.x, smallFireDuration.y);

            ShootsManager.instance.ShowFire(randomPosition, Fire.Type.Small, CachedMath.RandomBool,
                delay, smallfireFadeInOutTime, fireTime, true);
        }

        // A bottom-only Molotov flame sits 0.2 below the blast. It gets a sorting order 100 lower
        // than the blast's y would give, so it draws beneath things at that height.
        var firePosotion = explosionPosition;
        firePosotion.y -= 0.2f;

        firePosotion.y = ClampExplosionPositionY(firePosotion.y);

        var sortingOrder = CachedMath.GetSortingOrderByPosition(explosionPosition.y) - 100;

        ShootsManager.instance.ShowVisualMolotovExplosion(firePosotion, false, sortingOrder, MolotovVisualType.Bottom);

        // The blast itself, with every switch argument passed through.
        ExplodeCanonHitExplosion(explosionPosition, team1Explosion, getCanKillFromSettings, playSound, showDirt, makePit);
    }

    public void ExplodeCanonHitExplosion(Vector2 explosionPosition, bool team1Explosion, bool getCanKillFromSettings = true, bool playSound = true, bool showDirt = true, bool makePit = true, bool visual = true, bool damage = true)
    {
        // Clamped to [-6, 2] first, so sound, pit, damage and the team events all use the clamped
        // point.
        explosionPosition.y = ClampExplosionPositionY(explosionPosition.y);

        // With getCanKillFromSettings false, unarmed soldiers can always be hit; otherwise only
        // when LevelSettings reports the main player.
        bool canKillUnarmed = getCanKillFromSettings ? LevelSettings.instance.IsMainPlayer : true;

        var dontKillMe = GetExplosionDontKillTeammatesByTeam(team1Explosion);

        var isGiant = GetIsGiantByTeam(team1Explosion);

        // Chooses the near or far sound and is also passed to explosion.Kill; newX, the blast's x
        // relative to the camera, goes to the sound calls.
        bool inCameraView = CachedMath.InCameraViewBig(explosionPosition.x);

        float newX = explosionPosition.x - CachedMath.CameraPositionX;

        if (playSound)
        {
            if (inCameraView)
            {
                AudioManager.instance.PlayBigExplosionSound(newX);
            }
            else
            {
                AudioManager.instance.PlayFarExplosionSound(newX);
            }
        }

        // The visual, makePit and damage switches let callers split a blast into parts; the team
        // event below fires in every case.
        if (visual)
        {
            ShootsManager.instance.CreateVisualExplosion(explosionPosition, showDirt);
        }

        if (makePit)
        {
            var groundType = LevelGroundInfo.Instance.GetTypeAtPoint(explosionPosition);
            Pool.instance.CreatePit(explosionPosition, isGiant, groundType);
        }

        if (damage)
        {
            explosion.Kill(explosionPosition, canKillUnarmed, team1Explosion, dontKillMe, isGiant, inCameraView);
        }

        if (team1Explosion)
        {
            OnCanonExplosionTeam1.Invoke(explosionPosition);
        }
        else
        {
            OnCanonExplosionTeam2.Invoke(explosionPosition);
        }
    }

    public void ExplogeGrenadeExplosion(Vector2 explosionPosition, bool team1Explosion)
    {
        // Grenades always take canKillUnarmed from the settings and never count as giant.
        bool canKillUnarmed = LevelSettings.instance.IsMainPlayer;

        var inCameraView = CachedMath.InCameraViewBig(explosionPosition.x);

        ShootsManager.instance.CreateVisualGrenadeExplosion(explosionPosition);

        float newX = explosionPosition.x - CachedMath.CameraPositionX;

        if (inCameraView)
        {
            AudioManager.instance.PlayGrenadeExplosion(newX);
        }
        else
        {
            AudioManager.instance.PlayFarGrenadeExplosion(newX);
        }

        var dontKillMe = GetExplosionDontKillTeammatesByTeam(team1Explosion);

        grenadeExplosion.Kill(explosionPosition, canKillUnarmed, team1Explosion, dontKillMe, false,  inCameraView);

        // The pit decal is capped at y 2.465 after damage has used the uncapped point. It changes
        // from invisible to the pit colour over 0.25 s and is then baked.
        var explodedGrenadePitSprite = EnviormentManager.instance.GetExplodedGrenadePitSprite();

        if (explosionPosition.y > 2.465f)
        {
            explosionPosition.y = 2.465f;
        }

        Pool.instance.CreateColorChangingDecal(explodedGrenadePitSprite, explosionPosition,
            CachedMath.RandomBool, CachedColors.invisible, CachedColors.explodedGrenadePit, 
            0.25f, ColorChangingDecal.ToDoOnEnd.Bake, true);
    }

    public void ShrapnelKill(Vector2 position, bool team1Shrapnel, bool byCanon)
    {
        bool canKillUnarmed = LevelSettings.instance.IsMainPlayer;

        var inCameraView = CachedMath.InCameraViewBig(position.x);

        var groundType = LevelGroundInfo.Instance.GetTypeAtPoint(position);

        ShootsManager.instance.ShowBulletHit(position, false);

        ShootsManager.instance.ShowShrapnelPit(position, groundType);

        // ByCanon lives on the shared zone object, so it is set just before each Kill to match
        // this hit.
        shrapnel.ByCanon = byCanon;

        var dontKillMe = GetShrapnelDontKillTeammatesByTeam(team1Shrapnel);

        shrapnel.Kill(position, canKillUnarmed, team1Shrapnel, dontKillMe, false, inCameraView);
    }

    public void StoneKill(Vector2 position, bool team1Stone)
    {
        bool canKillUnarmed = LevelSettings.instance.IsMainPlayer;

        var inCameraView = CachedMath.InCameraViewBig(position.x);

        // Stones never spare teammates and are never giant: both flags are passed as false.
        stoneHit.Kill(position, canKillUnarmed, team1Stone, false, false, inCameraView);

        // The hit mark is capped at y 2.45 only on levels whose hole type is WithoutBottomBorder;
        // otherwise the cap of 1000 leaves it as it is.
        float yClampPoint = LevelSettings.instance.explosionHolesType
            == LevelSettings.ExplosionHolesType.WithoutBottomBorder ? 2.45f : 1000f;


        if (position.y > yClampPoint)
        {
            position.y = yClampPoint;
        }

        if (inCameraView)
        {
            ShootsManager.instance.ShowBulletHit(position, false);
        }

        // A stone leaves the same decal as landing debris, always using the small-pits paving
        // ground type whatever ground is under it.
        OnProjectileHit(position, GroundType.PavingStoneSmallPits);
    }

    public void TrailKill(Vector2 from, Vector2 to)
    {
        bool canKillUnarmed = LevelSettings.instance.IsMainPlayer;

        // Only from, to and canKillUnarmed reach the trail zone; no team flag is passed.
        trailKill.HitTargets(from, to, canKillUnarmed);
    }

    public void StartMolotovFire(Vector2 position, bool team1Fire)
    {
        // The sequence is: visual flame, a pooled FireDamage lasting FireTime, fire sprites, an
        // immediate blast kill, and then ground decals.
        var firePosition = position;
        firePosition.y -= 0.2f;

        firePosition.y = ClampExplosionPositionY(firePosition.y);

        var sortingOrder = CachedMath.GetSortingOrderByPosition(position.y) - 100;

        ShootsManager.instance.ShowVisualMolotovExplosion(firePosition, false, sortingOrder, MolotovVisualType.Full);

        FireDamage fire = Pool.instance.GetFireDamage();

        StartFireShow(position, molotovFireZone);

        fire.StartFireWithTime(position, team1Fire, molotovFireZone.FireTime);

        bool canKillUnarmed = LevelSettings.instance.IsMainPlayer;

        var dontKillMe = GetExplosionDontKillTeammatesByTeam(team1Fire);

        // Giant and inCameraView are both passed as false for this kill.
        molotovExplosion.Kill(position, canKillUnarmed, team1Fire, dontKillMe, false, false);

        // Fires circles

        if (position.y > 2.465f)
        {
            // Both decals use the position capped at 2.465, while damage above used the uncapped
            // point.
            position.y = 2.465f;
        }

        var firePitSprite = EnviormentManager.instance.GetFirePitSprite(Fire.Type.Small);
        // The small pit appears at once, semi-transparent, while the big one fades in over the
        // whole FireTime before being baked.
        Pool.instance.AddDecal(firePitSprite, position, CachedMath.RandomBool, CachedColors.semiTransperent);


        var bigFirePitSprite = EnviormentManager.instance.GetFirePitSprite(Fire.Type.Big);
        Pool.instance.CreateColorChangingDecal(bigFirePitSprite, position, CachedMath.RandomBool,
            CachedColors.invisible, CachedColors.explodedGrenadePit, molotovFireZone.FireTime,
            ColorChangingDecal.ToDoOnEnd.Bake, true);
    }

    /// <summary>
    /// Fills three nested fields of fire sprites (small, medium and big), adding a glow only when
    /// the point is in view.
    /// </summary>
    private void StartFireShow(Vector2 position, MolotovFireZone fireZone)
    {
        bool inCameraView = CachedMath.InCameraViewBig(position.x);

        if (inCameraView)
        {
            ShootsManager.instance.ShowGlow(position, fireZone.BlinkGlow);
        }

        var fireStatsPrefab = fireZone.FireStatsPrefab;
        var maxDelay = fireZone.MaxDelay;

        var fireTime = fireZone.FireTime;

        ShowFireField(position, fireStatsPrefab.SlowDamageZone, Fire.Type.Small,
            fireZone.SmallFiresCount, maxDelay, fireTime, smallfireFadeInOutTime);

        // Each larger fire type starts later and burns shorter. With FireTime 10 and fade 0.3,
        // medium fires get delays up to maxDelay+1, burn 8.7 s and fade over 0.6 s. Big fires get
        // delays up to maxDelay+3, burn 6.7 s and fade over 0.9 s.
        float mediumFireFireTime = fireTime - smallfireFadeInOutTime - 1;
        float mediumFireFadeInOutTime = smallfireFadeInOutTime * 2;

        ShowFireField(position, fireStatsPrefab.FastDamageZone, Fire.Type.Medium,
            fireZone.MediumFiresCount, maxDelay + 1, mediumFireFireTime, mediumFireFadeInOutTime);

        float bigFireFireTime = fireTime - smallfireFadeInOutTime - 3;
        float bigFireFadeInOutTime = smallfireFadeInOutTime * 3;
        ShowFireField(position, fireStatsPrefab.KillZoneSize, Fire.Type.Big,
            fireZone.BigFiresCount, maxDelay + 3, bigFireFireTime, bigFireFadeInOutTime);
    }

    private void ShowFireField(Vector2 position, Vector2 range, Fire.Type fireType, int count, 
        float maxDelay, float fireTime, float fadeInOutTime)
    {
        // The range is the full field size, so fires spread uniformly in a box of that size
        // centred on the position, e.g. range (4, 2) around (10, 0) spans x 8 to 12 and y -1 to 1.
        var fieldMin = position - (range / 2);

        for (int i = 0; i < count; i++)
        {
            Vector2 firePosition = fieldMin;

            firePosition.x += UnityEngine.Random.Range(0, range.x);
            firePosition.y += UnityEngine.Random.Range(0, range.y);

            // Each fire has its own delay in [0, maxDelay] and a size factor of 0.8 to 1.2.
            float delay = UnityEngine.Random.Range(0, maxDelay);
            var scale = UnityEngine.Random.Range(0.8f, 1.2f);

            ShootsManager.instance.ShowFire(firePosition, fireType, false, delay, fadeInOutTime, fireTime, scale,
                CachedMath.RandomBool, CachedMath.RandomBool);
        }
    }

    public void ShowGroundProjectiles(Vector2 position, int count)
    {
        float yClampPoint = LevelSettings.instance.explosionHolesType ==
            LevelSettings.ExplosionHolesType.WithoutBottomBorder ? 2.6f : 1000f;

        // Pieces outside the camera check, which is made with the extra argument 2, skip the
        // flight and leave their decal at the landing point at once.
        bool inCameraView = CachedMath.InCameraViewBig(position.x, 2f);

        bool withoutBackground = LevelSettings.instance.explosionHolesType == 
            LevelSettings.ExplosionHolesType.WithoutBackground;

        // The ground type is read once at the blast point and used for every piece's sprite and
        // hit decal.
        GroundType currentType = LevelGroundInfo.Instance.GetTypeAtPoint(position);
        var groundSprites = EnviormentManager.instance.GetGroundSpritesContainer(currentType);

        for (int i = 0; i < count; i++)
        {
            // The direction is stretched into an ellipse twice as wide and half as tall, so debris
            // starts up to 1 unit and lands up to 10 units from the blast in x, and up to 2.5
            // units in y.
            Vector2 dir = UnityEngine.Random.insideUnitCircle.normalized;
            dir.y *= 0.5f;
            dir.x *= 2f;

            Vector2 newPosition = position + dir * UnityEngine.Random.Range(0, 0.5f);
            Vector2 endPosition = position + dir * UnityEngine.Random.Range(0, 5f);

            if (endPosition.y > yClampPoint & withoutBackground)
            {
                endPosition.y = yClampPoint - UnityEngine.Random.Range(0, 2.5f);
            }

            if (inCameraView)
            {
                var projectile = ShootsManager.instance.GetFlyingProjectile();

                // One random factor scales both flight time and height, e.g. 0.7 gives 0.91 s and
                // a peak of 5.6.
                var scale = UnityEngine.Random.Range(0.7f, 1.3f);

                projectile.SetSprite(groundSprites.RandomProjectile);
                projectile.TimeToFly = 1.3f * scale;
                projectile.MaxHeight = 8 * scale;
                projectile.Start(newPosition, endPosition, projectileHit, currentType);
            }
            else
            {
                OnProjectileHit(endPosition, currentType);
            }
        }
    }

    private void OnProjectileHit(Vector2 position, GroundType groundType)
    {
        var hitController = EnviormentManager.instance.GetGroundSpritesContainer(groundType).RandomProjectileHitController;

        var pool = Pool.instance;

        // A random brightness of 0.7 to 1 is passed to CachedColors.RepeatedColor for the decal
        // tint.
        var color = CachedColors.RepeatedColor(UnityEngine.Random.Range(0.7f, 1f));

        // Placed 500 above the pool's current decal order so hit marks draw over earlier decals.
        int layer = pool.CurrentDecalSortingOrder + 500;

        pool.ShowAnimatedDecal(position, hitController, hitHash,
            CachedMath.RandomBool, layer, color, true);
    }

    private bool GetExplosionDontKillTeammatesByTeam(bool team1)
    {
        return team1 ? team1ExplosionDontKillSoldiers : team2ExplosionDontKillSoldiers;
    }

    private bool GetShrapnelDontKillTeammatesByTeam(bool team1)
    {
        return team1 ? team1ShrapnelDontKillTeammates : team2ShrapnelDontKillTeammates;
    }

    private bool GetIsGiantByTeam(bool team1)
    {
        return team1 ? team1IsGiant : team2IsGiant;
    }

    public static float RandomYPosition()
    {
        // Uses the same [-6, 2] band that ClampExplosionPositionY enforces.
        return UnityEngine.Random.Range(-6f, 2f);
    }

    public static float RandomYPosition(System.Random systemRandom)
    {
        return RandomSystemFloat(systemRandom, -6, 2f);
    }

    // Returns any value in [minimum,maximum), Maintains uniform distribution. 
    public static float RandomSystemFloat(System.Random systemRandom, float minimun, float maximum)
    {
        // Computed in double before narrowing, e.g. -6 to 2 with NextDouble 0.25 gives -4.
        var minD = (double)minimun;
        var maxD = (double)maximum;

        return (float)(systemRandom.NextDouble() * (maxD - minD) + minD);
    }

    public float ClampMolotovY(float y)
    {
        var slowZone = molotovFireZone.FireStatsPrefab.SlowDamageZone;
        // Keeps the top edge of the slow damage zone at y 2.5 at most: with a zone height of 2, y
        // is capped at 1.5.
        var maxClampPos = 2.5f - (slowZone.y / 2);

        if (y > maxClampPos)
        {
            return maxClampPos;
        }
        else
        {
            return y;
        }
    }

    /// <summary>
    /// Limits blast y to [-6, 2], the same band RandomYPosition draws from.
    /// </summary>
    private float ClampExplosionPositionY(float CurretYPos)
    {
        if (CurretYPos > 2f)
        {
            CurretYPos = 2f;
        }
        else if (CurretYPos < -6f)
        {
            CurretYPos = -6f;
        }

        return CurretYPos;
    }


    /// <summary>
    /// Any of three checks keeps the click exact with range 0: being near the team's reference x,
    /// near an infantry officer, or near a cannon officer. Otherwise the point is jittered by ±3 in
    /// x and ±1.5 in y, and range becomes 1 to 3, which widens the volley's scatter.
    /// </summary>
    private Vector3 RecalculateShootPositionAndRange(ref float range, Vector3 clickedPos, bool team1Explosion)
    {
        maxDistanceToOfficer = 30;

        // The reference x is 0 for team 1 and LevelSettings.CameraEndPose for team 2.
        var teamReferenceX = team1Explosion ? 0 : LevelSettings.instance.CameraEndPose;

        if (CachedMath.PositionInBounds(clickedPos.x, teamReferenceX, maxDistanceToOfficer))
        {
            range = 0f;

            return clickedPos;
        }

        var infantryTeamInfo = AllSquadsScript.GetTeamInfantrySquads(team1Explosion);

        for (int i = 0; i < infantryTeamInfo.Length; i++)
        {
            if (HasOfficerNearTargetExplodion(infantryTeamInfo[i], clickedPos.x, maxDistanceToOfficer))
            {
                range = 0f;

                return clickedPos;
            }
        }

        var canonTeamInfo = AllSquadsScript.GetTeamCanonSquads(team1Explosion);

        // Walks the cannon squads from the end and skips null entries; cannon officers count
        // within 65 units, that is 30 plus 35.
        for (int i = canonTeamInfo.Count - 1; i >= 0; i--)
        {
            if (canonTeamInfo[i] != null)
            {
                CanonSquad canonSquad = canonTeamInfo[i];

                if (canonSquad.CanonScript.Officer && Mathf.Abs(clickedPos.x - canonSquad.CanonScript.Officer.transform.position.x) < maxDistanceToOfficer + 35)
                {
                    range = 0f;

                    return clickedPos;
                }
            }
        }

        range = UnityEngine.Random.Range(1f, 3f);

        clickedPos.x += UnityEngine.Random.Range(-3f, 3f);
        clickedPos.y += UnityEngine.Random.Range(-1.5f, 1.5f);

        return clickedPos;
    }

    /// <summary>
    /// Returns true for the first squad member that has an officer strictly within maxDistance of
    /// targetX in x; an empty squad gives false.
    /// </summary>
    private bool HasOfficerNearTargetExplodion(SoldiersSquadInfo squads, float targetX, float maxDistance)
    {
        for (int i = 0; i < squads.Count; i++)
        {
            if (squads[i].HasOfficer && Mathf.Abs(targetX - squads[i].officer.PositionX) < maxDistance)
            {
                return true;
            }
        }

        return false;
    }
}
