/*
 * Runs one team's computer opponent along the battlefield's x axis: it buys and sends squads, aims
 * artillery, tops up civils and engineers, and steers squads around dangerous zones. Start picks
 * the team's side (own and enemy base x, prices, resources), seeds AiTargets with base and flag
 * zones, subscribes to spikes, civil and ultra events and launches the coroutines; OnDestroy drops
 * the same subscriptions. Attack is the purchase loop: each pass picks a squad type from the need
 * flags (canon, snipers, defend, shotguns) or at random, pays through a TryCreate method, then
 * half a second later files the new squad in its type list and gives it a move target. AiUpdate
 * ticks once a second, updating every listed squad and running slower jobs every 5, 10 and 20
 * ticks. Move targets come from GetRushPosition, which reads the zones in targets, and are
 * recomputed when ultras or dense spikes add danger; the lists shrink only through DestroySquad
 * and DestroyCanon.
 */
using Building;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static AI.AiTargets;
using Random = UnityEngine.Random;

namespace AI
{
    public class AiManager : MonoBehaviour
    {
        /// <summary>
        /// Per-team singletons filled in Awake and returned by GetAiManager. A second instance
        /// registering for the same team overwrites the first.
        /// </summary>
        public static AiManager team1;
        public static AiManager team2;
        /// <summary>
        /// True makes this manager play team 1, which starts at x = 0 and attacks toward the
        /// level's camera end position; false plays team 2, which starts at that end position and
        /// attacks toward 0. Awake also registers a manager that has a Team1AiCreator component as
        /// team1, but Start picks the side from this flag alone.
        /// </summary>
        [SerializeField] private bool team1Ai = false;

        /// <summary>
        /// Указывает, нуждается ли команда в захвате флага.
        /// </summary>
        public bool NeedFlag => needCaptureFlag;
        public float BaseStartPosition => baseStartPosition;
        public float EnemyBasePosition => enemyBasePosition;

        #region Defnition

        /// <summary>
        /// Read by Attack, AiUpdate and CreateCivils. With it off the coroutines keep running and
        /// squads already on the field are still updated, but no purchases, artillery, trap search,
        /// engineers, civils or base repair happen.
        /// </summary>
        [SerializeField] private bool aiEnabled = true;
        [Space]
        [SerializeField] private bool canCreateEngineers = true;
        [SerializeField] private bool canCreatePvtSoldiers = true;
        [SerializeField] private bool canCreateSnipers = true;
        [SerializeField] private bool canCreateGrenadiers = true;
        [SerializeField] private bool canCreateShotguns = true;
        [SerializeField] private bool canCreateCanons = true;
        /// <summary>
        /// Checked every 10 ticks in AiUpdate, together with a non-empty allSquads.emptyCanons
        /// list, before CheckEmptyCanons is called.
        /// </summary>
        [SerializeField] private bool canSendSquadsToEmptyCanons = true;
        [Space]
        [SerializeField] private bool squadCanGoBack = true;
        [Space]
        [SerializeField] private bool aiSpawnGetSlower = true;
        [SerializeField] private bool aiGetLessAccurate = true;
        [SerializeField] private float slowPerMinute = 0.013f;
        [SerializeField] private float accurateMinusPerMinute = 0.03f;

        public bool Team1Ai
        {
            get => team1Ai;
            set => team1Ai = value;
        }

        public bool AIEnabled
        {
            get => aiEnabled;
            set => aiEnabled = value;
        }

        public bool CanCreateEngineers
        {
            get => canCreateEngineers;
            set => canCreateEngineers = value;
        }

        public bool CanCreatePvtSoldiers
        {
            get => canCreatePvtSoldiers;
            set => canCreatePvtSoldiers = value;
        }

        public bool CanCreateSnipers
        {
            get => canCreateSnipers;
            set => canCreateSnipers = value;
        }

        public bool CanCreateGrenadiers
        {
            get => canCreateGrenadiers;
            set => canCreateGrenadiers = value;
        }

        public bool CanCreateShotguns
        {
            get => canCreateShotguns;
            set => canCreateShotguns = value;
        }

        public bool CanCreateCanons
        {
            get => canCreateCanons;
            set => canCreateCanons = value;
        }

        public bool CanSendSquadsToEmptyCanons
        {
            get => canSendSquadsToEmptyCanons;
            set => canSendSquadsToEmptyCanons = value;
        }

        public bool SquadCanGoBack
        {
            get => squadCanGoBack;
            set => squadCanGoBack = value;
        }

        public bool AISpawnGetSlower
        {
            get => aiSpawnGetSlower;
            set => aiSpawnGetSlower = value;
        }

        public bool AIGetLessAccurate
        {
            get => aiGetLessAccurate;
            set => aiGetLessAccurate = value;
        }

        public float SlowPerMinute
        {
            get => slowPerMinute;
            set => slowPerMinute = value;
        }

        public float AccurateMinusPerMinute
        {
            get => accurateMinusPerMinute;
            set => accurateMinusPerMinute = value;
        }

        #endregion

        #region FindTargets

        /// <summary>
        /// Zone map along x: the base zones, the flag zone, spikes and ultra danger zones are added
        /// here, and GetRushPosition reads it to decide where squads may advance.
        /// </summary>
        private AiTargets targets = new AiTargets();
        public float canonRange = 50f;
        [Space]
        [SerializeField] private List<AiSquad> pvtSquads = new List<AiSquad>(16);
        [Space]
        [SerializeField] private List<AiSquad> sniperSquads = new List<AiSquad>(16);
        [Space]
        [SerializeField] private List<AiSquad> grenadierSquads = new List<AiSquad>(16);
        [Space]
        [SerializeField] private List<AiSquad> shotgunSquads = new List<AiSquad>(16);
        [Space]
        [SerializeField] private List<AiCanon> canonSquads = new List<AiCanon>(16);
        [Space]
        [SerializeField] private List<Transform> buildTargets = new List<Transform>();
        /// <summary>
        /// Artillery weights. The first four, copied into coeffs in Start, are per enemy soldier by
        /// squad type; the rest are per enemy canon health point, per civil and per spike set.
        /// FindTargets sums them into canonZones, so with the defaults a 10-man enemy sniper squad
        /// adds 30 to its zone and a 10-man line squad adds 10.
        /// </summary>
        [SerializeField] private int coeffPvt = 1;
        [SerializeField] private int coeffSniper = 3;
        [SerializeField] private int coeffGrenadier = 2;
        [SerializeField] private int coeffShotguns = 2;
        [SerializeField] private int coeffCanonHp = 3;
        [SerializeField] private int coeffCivil = 4;
        [SerializeField] private int coeffSpikes = 15;
        #endregion

        #region MainInfantrySettings
        /// <summary>
        /// The sign flips the random offset in GetRushPosition, so a squad halts on its own side of
        /// a danger zone whichever way it is marching.
        /// </summary>
        private int teamMultiplyIndex = 1; //1 для второй команды, -1 для первой.
        private float waitTimeCoefficient = 1f;
        /// <summary>
        /// Fraction of list price the AI pays for squads and artillery fire. The property clamps
        /// new values to 0..1, and civil purchases in TryAddNewCivils do not apply it.
        /// </summary>
        private float priceCoeff = 0.8f;
        /// <summary>
        /// When false, NeedDefendBase returns false at once, so new squads are never marked as base
        /// defenders.
        /// </summary>
        private bool canDefendBase = true;

        public static AiManager GetAiManager(bool team1Manger) => team1Manger ? team1 : team2;
        public float WaitTimeCoefficient
        {
            get => waitTimeCoefficient;
            set => waitTimeCoefficient = value;
        }
        /// <summary>
        /// Registering in Awake sets the statics before the Start methods of scene objects run. A
        /// manager without team1Ai and without a Team1AiCreator becomes team2; every other one
        /// becomes team1.
        /// </summary>
        private void Awake()
        {
            if (team1Ai == false)
            {
                if (GetComponent<Team1AiCreator>() == null)
                {
                    team2 = this;
                    return;
                }
            }
            team1 = this;
        }
        public float PriceCoefficient { get => priceCoeff; set => priceCoeff = Mathf.Clamp01(value); }
        public bool CanDefendBase
        {
            get => canDefendBase;
            set => canDefendBase = value;
        }
        /// <summary>
        /// allSquads is resolved first because enemyCivils, SubscribeToUltraEvents, the HasSpace
        /// checks and the coroutines all read it. Attack waits one second before its first pass, so
        /// the side fields set below are in place by then.
        /// </summary>
        private void Start()
        {
            allSquads = GetComponent<AllSquadsController>();
            // A manager without its own AllSquadsController falls back to the global instance.
            if(allSquads == null) allSquads = AllSquadsController.instance;
            // Order matters: FindTargets indexes this array with the squad type's integer value,
            // so the entries follow line infantry, snipers, grenadiers, shotguns.
            coeffs = new int[]
            { coeffPvt, coeffSniper, coeffGrenadier, coeffShotguns };
            if (team1Ai)
            {
                squadEngineers = SquadEngineer.team1;
                teamRecources = RecourceOfTeam.team1;
                prices = LevelSettings.instance.team1Prices;
                teamOwner = CaptureFlag.VillageOwner.France;
                // Team 1 starts at x = 0 and attacks the far end. Its enemy base zone spans end -
                // 30 to end + 5, and its artillery is switched off.
                teamMultiplyIndex = -1;
                baseStartPosition = 0;
                enemyBasePosition = LevelSettings.instance.CameraEndPose;
                enemyBaseMinPosition = enemyBasePosition - 30;
                enemyBaseMaxPosition = enemyBasePosition + 5;
                ArtilleryAviable = false;
                enemyCivils = allSquads.Team2CivilSquad;
            }
            else
            {
                squadEngineers = SquadEngineer.team2;
                teamRecources = RecourceOfTeam.team2;
                prices = LevelSettings.instance.team2Prices;
                teamOwner = CaptureFlag.VillageOwner.Russia;
                // Team 2 starts at the far end and attacks x = 0, with an enemy base zone spanning
                // -5 to 30.
                teamMultiplyIndex = 1;
                baseStartPosition = LevelSettings.instance.CameraEndPose;
                enemyBasePosition = 0;
                enemyBaseMinPosition = enemyBasePosition - 5;
                enemyBaseMaxPosition = enemyBasePosition + 30;
                // Only this branch sets the spawn rate here. For team 1, medianWaitTime and
                // minusWaitTime keep their default 0 until SetNewAiSpawnRate runs, either from
                // outside or from SquadsGetWeaker after its first minute.
                SetNewAiSpawnRate(LevelSettings.instance.AiSpawnRate);
                enemyCivils = allSquads.Team1CivilSquad;
            }
            // zoneWidth is half the span. For team 2, min -5 and max 30 give a centre of 12.5 and
            // a half-width of 17.5; the own base zone uses a fixed half-width of 8.
            float basePos = (enemyBaseMinPosition + enemyBaseMaxPosition) / 2;
            float zoneWidth = Mathf.Abs(enemyBaseMinPosition - enemyBaseMaxPosition) / 2;
            targets.AddZone(basePos, zoneWidth, ZoneType.EnemyBase);
            targets.AddZone(baseStartPosition, 8, ZoneType.TeamBase);
            // Every subscription made here is undone in OnDestroy.
            if (enemyCivils != null)
                enemyCivils.NewSoldiersSpawned += OnEnemyCivilsCreated;
            Pool.instance.SpikesCreated += OnNewSpikesCraeted;
            Pool.instance.SpikesDestroyed += OnSpikesDestroyed;
            StartCoroutine(Attack());
            StartCoroutine(AiUpdate());
            StartCoroutine(SquadsGetWeaker());
            // The flag zone is added only while the flag belongs to the other side; later changes
            // go through OnFlagOwnerChanged, which is also the only place that sets
            // needCaptureFlag. Civils are only produced on levels that have a flag.
            if (CaptureFlag.instance)
            {
                CaptureFlag flag = CaptureFlag.instance;
                if (flag.villageOwner != teamOwner)
                {
                    flagCaptureZone = targets.AddZone(flag.FlagPositionX, flag.SearchRadius, ZoneType.CaptureFlag);
                }
                StartCoroutine(CreateCivils());
            }
            // canonsCanShoot starts false, so this normally launches the first 20-second reload,
            // and artillery can fire from about 20 seconds in.
            if (!canonsCanShoot && !reloadStarted)
            {
                StartCoroutine(ReloadCanons());
            }
            // One 10-unit bucket per zone, with the first and last buckets open-ended (see
            // AddValueToCanon). A size matching no case keeps the serialized array.
            switch (LevelSettings.instance.sizeOfLevel)
            {
                case LevelSettings.LevelSize.Small: canonZones = new int[5]; break;
                case LevelSettings.LevelSize.Medium: canonZones = new int[9]; break;
                case LevelSettings.LevelSize.Big: canonZones = new int[11]; break;
                case LevelSettings.LevelSize.Giant: canonZones = new int[16]; break;
            }
            positionCalculator = SquadsMaxPositionCalculator.Instance;
            SubscribeToUltraEvents();
            // Spikes already in the scene go through the same handler as SpikesCreated, so they
            // count as danger from the start.
            FindStartSpikes();
        }

        /// <summary>
        /// Called once by Attack after its first one-second wait. It is the only place soldiersBase
        /// and basePrices are set, and CheckBaseStatus needs both; squadEngineers and teamRecources
        /// are read again from the static team instances.
        /// </summary>
        private void LateStart()
        {
            if (team1Ai)
            {
                squadEngineers = SquadEngineer.team1;
                teamRecources = RecourceOfTeam.team1;
                soldiersBase = SoldiersBase.team1;
            }
            else
            {
                squadEngineers = SquadEngineer.team2;
                teamRecources = RecourceOfTeam.team2;
                soldiersBase = SoldiersBase.team2;
            }
            basePrices = LevelSettings.instance.basePrices;
        }

        //Замедленное появление бойцов и потеря точности стрельбы
        IEnumerator SquadsGetWeaker()
        {
            // The loop condition is checked before each minute's wait. If both flags are off at a
            // check, the coroutine ends, and turning them back on later does not restart it.
            WaitForSeconds waitTime = new WaitForSeconds(60f);
            while (!LevelSettings.instance.GameEnded && (aiSpawnGetSlower || aiGetLessAccurate))
            {
                yield return waitTime;
                if (aiSpawnGetSlower)
                {
                    // SetNewAiSpawnRate clamps the result to at least 0.1, so the median wait
                    // between purchases never exceeds 15 / 0.1 = 150 seconds.
                    SetNewAiSpawnRate(clampedSpawnRate - slowPerMinute);
                }
                if (aiGetLessAccurate)
                {
                    LevelSettings.instance.AiShootCoefficient -= accurateMinusPerMinute;
                }
            }
        }
        private void Update()
        {
            // Advances the zone timers in targets by the frame's elapsed time.
            targets.UpdateZoneAliveTime(Time.deltaTime);
        }

        /// <summary>
        /// Tick counter for AiUpdate's slower jobs. It counts seconds, not frames.
        /// </summary>
        private int updateTime = 0;
        private int movingSoldiers = 0;
        public int MovingSoldiers => movingSoldiers;
        /// <summary>
        /// Обновление отрядов
        /// </summary>
        IEnumerator AiUpdate()
        {
            // Every second: update each squad, then run the jobs due on this tick. The slower jobs
            // sit inside the every-5-ticks block, so they only run on multiples of 5.
            while (!LevelSettings.instance.GameEnded)
            {
                yield return CachedWaitTime.OneSecond;
                AiSquad squad;
                // Each count is read before its loop, so a squad appended during a pass is first
                // updated on the next tick.
                int count = pvtSquads.Count;
                for (int i = 0; i < count; i++)
                {
                    squad = pvtSquads[i];
                    if (squad != null)
                        squad.AiUpdate();
                }
                count = sniperSquads.Count;
                for (int i = 0; i < count; i++)
                {
                    squad = sniperSquads[i];
                    if (squad != null)
                        squad.AiUpdate();
                }
                count = grenadierSquads.Count;

                for (int i = 0; i < count; i++)
                {
                    squad = grenadierSquads[i];
                    if (squad != null)
                        squad.AiUpdate();
                }
                count = shotgunSquads.Count;

                for (int i = 0; i < count; i++)
                {
                    squad = shotgunSquads[i];
                    if (squad != null)
                        squad.AiUpdate();
                }

                count = canonSquads.Count;

                for (int i = 0; i < count; i++)
                {
                    if (canonSquads[i] != null)
                        canonSquads[i].AiUpdate();
                }

                // Unity's object truth test is also false for a destroyed civils object, not only
                // for null.
                if (civils)
                {
                    civils.AiUpdate();
                }

                // With the reset below at 105, jobs run on ticks 5, 10, ..., 100 and then start
                // again from 0. The gap across the reset is 15 seconds for the 10-tick jobs (100
                // to 115) and 25 seconds for the 20-tick jobs (100 to 125).
                updateTime++;
                if (updateTime % 5 == 0)
                {
                    CalculateMovingSoldiers();
                    if (updateTime % 10 == 0)
                    {
                        if (aiEnabled && !team1Ai)
                        {
                            // Only the team-2 AI searches for traps, starting from its team's
                            // furthest position.
                            TrapsFinderTeam2.instance.FindTraps(positionCalculator.GetTeamMaxPosition(team1Ai));
                        }
                        if (aiEnabled && canSendSquadsToEmptyCanons && allSquads.emptyCanons.Count != 0)
                        {
                            CheckEmptyCanons();
                        }
                    }
                    if (updateTime % 20 == 0 && aiEnabled)
                    {
                        

                        // The fire price is deducted here, before FindTargetForCanons checks
                        // whether the guns are reloaded or a search is already running.
                        if (artilleryAviable && teamRecources.TryMinusMoneyAndWood((int)(priceCoeff * prices.canonFireM), (int)(priceCoeff * prices.canonFireW)))
                        {
                            FindTargetForCanons();
                        }

                        if (canCreateEngineers)
                        {
                            TryCreateEngineers();
                        }

                        // Only team 2 feeds build targets, because TryAddBuildTarget sends them to
                        // BuildingManager.team2.
                        if (!team1Ai)
                        {
                            TryAddBuildTarget();
                        }
                        CheckBaseStatus();
                    }
                    // The reset happens on the first multiple of 5 above 100, which is 105.
                    if (updateTime > 100)
                    {
                        updateTime = 0;
                    }
                }
            }
        }
        /// <summary>
        /// If the base is under-guarded, the new squad becomes a defender and moves to a random
        /// point within 5 units of its base. Otherwise it plans its first rush from the base x.
        /// NeedDefendBase also recounts the defender fields as a side effect.
        /// </summary>
        void SetSquadTargetToMove(AiSquad squad)
        {
            if (NeedDefendBase())
            {
                squad.DefendBase = true;
                squad.TargetToMove = RandomPositionNearBase;
                return;
            }
            squad.TargetToMove = GetRushPosition(squad, baseStartPosition);
        }

        /// <summary>
        /// Re-plans every squad that is not defending, starting from where it stands now. The
        /// target is replaced, and its wait time reset, only when the squad's
        /// NewTargetToMoveIsRushing accepts the new x. Used after ultras start and after dangerous
        /// spikes appear.
        /// </summary>
        void UpdateAllSoldiersTargetToMove<T>(List<T> squads) where T : AiAbstract
        {
            for (int count = squads.Count, i = 0; i < count; i++)
            {
                T squad = squads[i];
                if (squad.DefendBase == false)
                {
                    Vector2 position = GetRushPosition(squad, squad.CurrentPositionX);
                    if (squad.NewTargetToMoveIsRushing(position.x))
                    {
                        squad.SetTargetToMoveAndResetWaitTime(position);
                    }
                }
            }
        }

        /// <summary>
        /// Single-squad form of the method above, used for the civils squad.
        /// </summary>
        void UpdateSoldiersTargetToMove<T>(T squad) where T : AiAbstract
        {
            if (squad.DefendBase)
                return;
            Vector2 position = GetRushPosition(squad, squad.CurrentPositionX);
            if (squad.NewTargetToMoveIsRushing(position.x))
            {
                squad.SetTargetToMoveAndResetWaitTime(position);
            }
        }

        /// <summary>
        /// Uses a random y in -5..2, the same band as the other random positions below.
        /// </summary>
        public Vector2 GetRushPosition(AiAbstract squad, float currentPosition)
        {
            return GetRushPosition(squad, currentPosition, RandomPositionY);
        }

        /// <summary>
        /// Returns where a squad should head next. A squad standing inside the capture-flag zone
        /// stays at its x. Otherwise it takes the zone AiTargets returns for this position, team
        /// and the squad's danger-passing power. The enemy base or flag zone is a destination, so a
        /// random x inside it is returned. Any other zone is dangerous, so the squad stops just
        /// short of it. With no zone, the squad goes to the flag if it must capture it, or else
        /// near the enemy base.
        /// </summary>
        public Vector2 GetRushPosition(AiAbstract squad, float currentPosition, float yPosition)
        {
            Vector2 resultPosition = new Vector2(0, yPosition);
            Zone zoneInCurrentPosition = targets.TryGetCurrentZoneInPosition(currentPosition);
            if (zoneInCurrentPosition != null && zoneInCurrentPosition.Type == ZoneType.CaptureFlag)
            {
                resultPosition.x = currentPosition;
                return resultPosition;
            }
            Zone zone = targets.TryGetRushZoneByTeam(currentPosition, team1Ai, true, squad.DangerPassingPower);
            if (zone != null)
            {
                if (zone.Type == ZoneType.EnemyBase || zone.Type == ZoneType.CaptureFlag)
                {
                    resultPosition.x = Random.Range(zone.LeftPosition, zone.RightPosition);
                    return resultPosition;
                }
                // Offset from the zone's rush bound toward the squad's own side. For team 2 (index
                // 1) with a bound of 40 and MaxOffsetFromDeadlyZone 12, x lands in 45..52. For
                // team 1 the same values give 28..35.
                float minX = 5 * teamMultiplyIndex;
                float maxX = squad.MaxOffsetFromDeadlyZone * teamMultiplyIndex;
                resultPosition.x = zone.GetRushBoundPosition(team1Ai) + Random.Range(minX, maxX);
                return resultPosition;
            }
            if (needCaptureFlag)
            {
                resultPosition.x = RandomPositionInCaptureFlagZone.x;
            }
            else
            {
                resultPosition.x = RandomPositionNearEnemyBase.x;
            }
            return resultPosition;
        }

        #endregion

        #region InstantiateSoldiers

        /// <summary>
        /// Hand-off between the TryCreate methods and the second half of an Attack pass: a creator
        /// stores the spawned squad here, and Attack files it after half a second. Attack clears
        /// both at the start of every pass, and defend holds that pass's NeedDefendBase result for
        /// TryCreateCanonSquad.
        /// </summary>
        InfantrySquadType newSquadType;
        AiSquad newSquad = null;
        AiCanon newCanon = null;
        bool defend = false;

        /// <summary>
        /// Создание и отправка нового отряда
        /// </summary>
        public void InstantiatePvtSquad(int count, bool officer, bool flagman, bool fleitman)
        {
            // This public path checks only for space; it does not touch teamRecources or the
            // canCreate flags.
            if (HasSpaceForPvtSoldiers)
            {
                StartCoroutine(InstantiatePvtSquadRoutine(count, officer, flagman, fleitman));
            }
        }

        IEnumerator InstantiatePvtSquadRoutine(int count, bool officer, bool flagman, bool fleitman)
        {
            // Size caps per type: line infantry 25, snipers 18, grenadiers 15, shotguns 18.
            if (count > 25) count = 25;
            var squad = allSquads.AiInstantiateSquad(InfantrySquadType.LineInfantry, count, officer, flagman, fleitman,
                                                                    team1Ai, baseStartPosition);
            // The squad gets its target and is filed only after half a second, the same delay
            // Attack uses before registering its purchases.
            yield return CachedWaitTime.HalfSecond;
            SetSquadTargetToMove(squad);
            pvtSquads.Add(squad);
        }

        public void InstantiateSniperSquad(int count, bool officer, bool fleitman)
        {
            if (HasSpaceForSniperSoldiers)
            {
                StartCoroutine(InstantiateSniperSquadRoutine(count, officer, fleitman));
            }
        }

        IEnumerator InstantiateSniperSquadRoutine(int count, bool officer, bool fleitman)
        {
            if (count > 18) count = 18;
            // Snipers are always spawned without a flagman.
            var squad = allSquads.AiInstantiateSquad(InfantrySquadType.Snipers, count, officer, false, fleitman,
                                                                    team1Ai, baseStartPosition);
            yield return CachedWaitTime.HalfSecond;
            SetSquadTargetToMove(squad);
            sniperSquads.Add(squad);
        }

        public void InstantiateGrenadierSquad(int count, bool officer, bool flagman, bool fleitman)
        {
            if (HasSpaceForGrenadierSoldiers)
            {
                StartCoroutine(InstantiateGrenadierSquadRoutine(count, officer, flagman, fleitman));
            }
        }

        IEnumerator InstantiateGrenadierSquadRoutine(int count, bool officer, bool flagman, bool fleitman)
        {
            if (count > 15) count = 15;
            var squad = allSquads.AiInstantiateSquad(InfantrySquadType.Grenadiers, count, officer, flagman, fleitman,
                                                                    team1Ai, baseStartPosition);
            yield return CachedWaitTime.HalfSecond;
            SetSquadTargetToMove(squad);
            grenadierSquads.Add(squad);
        }

        public void InstantiateShotgunSquad(int count, bool officer, bool flagman, bool fleitman)
        {
            if (HasSpaceForShotgunSoldiers)
            {
                StartCoroutine(InstantiateShotgunSquadRoutine(count, officer, flagman, fleitman));
            }
        }

        IEnumerator InstantiateShotgunSquadRoutine(int count, bool officer, bool flagman, bool fleitman)
        {
            if (count > 18) count = 18;
            var squad = allSquads.AiInstantiateSquad(InfantrySquadType.Shotgun, count, officer, flagman, fleitman, 
                                                                    team1Ai, baseStartPosition);                
            yield return CachedWaitTime.HalfSecond;
            SetSquadTargetToMove(squad);
            shotgunSquads.Add(squad);
        }

        /// <summary>
        /// Succeeds only when canons are allowed, the team has room and the discounted price was
        /// deducted; the canon spawns near its own base. A success outside defence clears
        /// needCanon, so the next pass no longer puts canons first even while needSnipers lasts.
        /// </summary>
        bool TryCreateCanonSquad()
        {
            if (canCreateCanons && HasSpaceForCanons && teamRecources.TryMinusMoneyAndWood((int)(priceCoeff * prices.canonSquadM),
                                                                                (int)(priceCoeff * prices.canonSquadW)))
            {
                newCanon = allSquads.AiInstantiateCanonSquad(FieldCanonType.StandartShrapnel, team1Ai, RandomPositionNearBase);
                if (defend == false && needCanon == true)
                {
                    needCanon = false;
                }
                return true;
            }
            return false;
        }

        bool TryCreatePvtSquad(int count, bool officer, bool flagman, bool fleitman)
        {
            // The cost scales with the requested count before the 25 cap. With priceCoeff 0.8,
            // count 25 and a per-soldier price of 10, (int)(0.8 * 25 * 10) = 200 is deducted.
            if (canCreatePvtSoldiers && HasSpaceForPvtSoldiers && teamRecources.TryMinusMoneyAndWood((int)(priceCoeff * count * prices.pvtM),
                                                                                            (int)(priceCoeff * count * prices.pvtW)))
            {
                if (count > 25) count = 25;
                newSquadType = InfantrySquadType.LineInfantry;
                newSquad = allSquads.AiInstantiateSquad(newSquadType, count, officer, flagman, fleitman, team1Ai, baseStartPosition);
                return true;
            }
            return false;
        }

        bool TryCreateSniperSquad(int count, bool officer, bool fleitman)
        {
            if (canCreateSnipers && HasSpaceForSniperSoldiers && teamRecources.TryMinusMoneyAndWood((int)(priceCoeff * count * prices.sniperM), 
                                                                                            (int)(priceCoeff * count * prices.sniperW)))
            {
                if (count > 18) count = 18;
                newSquadType = InfantrySquadType.Snipers;
                newSquad = allSquads.AiInstantiateSquad(newSquadType, count, officer, false, fleitman, team1Ai, baseStartPosition);
                return true;
            }
            return false;
        }

        bool TryCreateGrenadierSquad(int count, bool officer, bool flagman, bool fleitman)
        {
            if (canCreateGrenadiers && HasSpaceForGrenadierSoldiers && teamRecources.TryMinusMoneyAndWood((int)(priceCoeff * count * prices.grenadierM), 
                                                                                                    (int)(priceCoeff * count * prices.grenadierW)))
            {
                if (count > 15) count = 15;
                newSquadType = InfantrySquadType.Grenadiers;
                newSquad = allSquads.AiInstantiateSquad(newSquadType, count, officer, flagman, fleitman, team1Ai, baseStartPosition);
                return true;
            }
            return false;
        }

        bool TryCreateShotgunSquad(int count, bool officer, bool flagman, bool fleitman)
        {
            if (canCreateShotguns && HasSpaceForShotgunSoldiers && teamRecources.TryMinusMoneyAndWood((int)(priceCoeff * count * prices.shotgunM), 
                                                                                              (int)(priceCoeff * count * prices.shotgunW)))
            {
                if (count > 18) count = 18;
                newSquadType = InfantrySquadType.Shotgun;
                newSquad = allSquads.AiInstantiateSquad(newSquadType, count, officer, flagman, fleitman, team1Ai, baseStartPosition);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Purchase loop. Each pass buys at most one squad or canon, waits half a second, registers
        /// and routes it, then waits a random time set by the spawn rate. The first wait lets
        /// LateStart run after other objects have started.
        /// </summary>
        IEnumerator Attack()
        {
            yield return CachedWaitTime.OneSecond;
            LateStart();
            while (!LevelSettings.instance.GameEnded)
            {
                // Computed once per pass; the defend branch below relies on the defender counters
                // this call refreshes.
                defend = NeedDefendBase();
                newCanon = null;
                newSquad = null;
                if (aiEnabled)
                {
                    // Each chain tries types in order, and the first successful purchase ends it.
                    // Canon-first applies after a canon squad has retreated (CanonSquadGoBack);
                    // defence takes precedence over both need flags.
                    if (defend == false && needCanon == true)
                    {
                        if (!TryCreateCanonSquad())
                        {
                            if (!TryCreateGrenadierSquad(15, true, true, true))
                            {
                                if (!TryCreateShotgunSquad(18, false, false, false))
                                {
                                    if (!TryCreateSniperSquad(18, true, true))
                                    {
                                        TryCreatePvtSquad(25, true, true, true);
                                    }
                                }
                            }
                        }
                    }
                    else if (defend == false && needSnipers == true)
                    {
                        // Sniper-first while NeedSnipersDelay is active after a retreat.
                        if (!TryCreateSniperSquad(18, true, true))
                        {
                            if (!TryCreateGrenadierSquad(15, true, true, true))
                            {
                                if (!TryCreateCanonSquad())
                                {
                                    if (!TryCreatePvtSquad(25, true, true, true))
                                    {
                                        TryCreateShotgunSquad(18, false, false, false);
                                    }
                                }
                            }
                        }
                    }
                    else if (defend)
                    {
                        // The empty bodies mean the purchase already happened inside the
                        // condition, so the chain stops there. Snipers are bought while at most 2
                        // sniper squads defend, canons while defending canons number fewer than
                        // MaxCanons / 2 in integer division (with a max of 5, fewer than 2).
                        if (snipersDefenders <= 2 && TryCreateSniperSquad(18, true, true))
                        {
                        }
                        else if (canonsDefenders < MaxCanons / 2 && TryCreateCanonSquad())
                        {
                        }
                        else if (!TryCreatePvtSquad(25, true, true, true))
                        {
                            if (!TryCreateGrenadierSquad(15, true, true, true))
                            {
                                TryCreateShotgunSquad(18, false, false, false);
                            }
                        }
                    }
                    else if (needShotguns)
                    {
                        // Shotgun-first while enemy civils have recently spawned
                        // (NeedShotgunsWait).
                        if (!TryCreateShotgunSquad(18, false, false, false))
                        {
                            if (!TryCreateGrenadierSquad(15, true, true, true))
                            {
                                if (!TryCreateCanonSquad())
                                {
                                    if (!TryCreateSniperSquad(18, true, true))
                                    {
                                        TryCreatePvtSquad(25, true, true, true);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The first roll is 0 one time in four and goes straight to line infantry.
                        // Otherwise a second roll in 0..4 picks a type, with 0 also meaning line
                        // infantry. Line infantry therefore has a 0.25 + 0.75 × 0.2 = 0.4 chance,
                        // and each other type 0.15.
                        int number = Random.Range(0, 4);
                        if (number != 0)
                        {
                            number = Random.Range(0, 5);
                        }
                        int count;
                        switch (number)
                        {
                            case 1:
                                // Integer Random.Range excludes its upper bound, so this yields
                                // 8..18; the grenadier creator then caps the squad at 15.
                                count = Random.Range(8, 19);
                                TryCreateGrenadierSquad(count, RandBool, RandBool, RandBool);
                                break;
                            case 2:
                                count = Random.Range(6, 16);
                                TryCreateSniperSquad(count, RandBool, RandBool);
                                break;
                            case 3:
                                TryCreateCanonSquad();
                                break;
                            case 4:
                                count = Random.Range(8, 18);
                                TryCreateShotgunSquad(count, false, false, false);
                                break;
                            default:
                                count = Random.Range(10, 26);
                                TryCreatePvtSquad(count, RandBool, RandBool, RandBool);
                                break;
                        }
                        // If the randomly chosen type failed (no money, no space or disabled), try
                        // every type in a fixed order once.
                        if (newCanon == null && newSquad == null)
                        {
                            if (!TryCreatePvtSquad(Random.Range(10, 26), RandBool, RandBool, RandBool))
                            {
                                if (!TryCreateGrenadierSquad(Random.Range(6, 16), RandBool, RandBool, RandBool))
                                {
                                    if (!TryCreateSniperSquad(Random.Range(8, 19), RandBool, RandBool))
                                    {
                                        if (!TryCreateShotgunSquad(Random.Range(8, 18), false, false, false))
                                        {
                                            TryCreateCanonSquad();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The new squad is filed into its type list only after this wait, so AiUpdate and
                // NeedDefendBase see it from the next tick.
                yield return CachedWaitTime.HalfSecond;
                if (newSquad)
                {
                    switch (newSquadType)
                    {
                        case InfantrySquadType.LineInfantry: pvtSquads.Add(newSquad); break;
                        case InfantrySquadType.Snipers: sniperSquads.Add(newSquad); break;
                        case InfantrySquadType.Grenadiers: grenadierSquads.Add(newSquad); break;
                        case InfantrySquadType.Shotgun: shotgunSquads.Add(newSquad); break;
                    }
                    SetSquadTargetToMove(newSquad);
                }
                else if (newCanon)
                {
                    canonSquads.Add(newCanon);
                    // Spreads canons vertically by their count. With MaxCanons 5, each step is 2
                    // units, so the third canon gets 3.2 - 3 × 2 = -2.8.
                    newCanon.yPos = 3.2f - (canonSquads.Count * (10f / MaxCanons));

                    // A defending canon is parked within 5 units of its own base x; an attacking
                    // one plans a rush from the base.
                    if (defend)
                    {
                        newCanon.DefendBase = true;
                        newCanon.TargetToMove = new Vector2(baseStartPosition + Random.Range(-5f, 5f),
                            newCanon.yPos + Random.Range(-1f, 1f));
                    }
                    else
                    {
                        newCanon.TargetToMove = GetRushPosition(newCanon, baseStartPosition, newCanon.yPos + Random.Range(-1f, 1f));
                    }
                }


                // With a spawn rate of 1 the median is 15 and the minus is 5, so the next pass
                // comes after 10..20 seconds; at rate 0.5 it is 20..35.
                yield return CachedWaitTime.GetRandomWaitTimeInRange(medianWaitTime - minusWaitTime, medianWaitTime + 5);
            }
        }

        /// <summary>
        /// Civils are bought only while this team owns the flag. The wait is 1.5 times the purchase
        /// median clamped to 20..50, so at spawn rate 1 it is 22.5..27.5 seconds.
        /// </summary>
        IEnumerator CreateCivils()
        {
            while (!LevelSettings.instance.GameEnded)
            {
                float medWaitTime = Mathf.Clamp(medianWaitTime * 1.5f, 20, 50);
                yield return CachedWaitTime.GetRandomWaitTimeInRange(medWaitTime, medWaitTime + 5);
                if (aiEnabled && CaptureFlag.instance.villageOwner == teamOwner)
                {
                    TryAddNewCivils();
                }
            }
        }

        /// <summary>
        /// Integer range 0..1, so each value has a one-in-two chance.
        /// </summary>
        bool RandBool => Random.Range(0, 2) == 1;
        #endregion

        #region DefendBase

        /// <summary>
        /// Refilled by NeedDefendBase on every call; Attack's defend branch reads snipersDefenders
        /// and canonsDefenders right after.
        /// </summary>
        int defendsCount = 0;

        int snipersDefenders = 0;
        int grenadiersDefenders = 0;
        int shotgunDefenders = 0;
        int lineInfDefenders = 0;
        int canonsDefenders = 0;

        /// <summary>
        /// Counts squads already flagged as defenders and asks for one more while there are fewer
        /// defenders than one per eight infantry squads.
        /// </summary>
        bool NeedDefendBase()
        {
            if (!canDefendBase)
                return false;

            defendsCount = 0;

            snipersDefenders = 0;
            grenadiersDefenders = 0;
            lineInfDefenders = 0;
            canonsDefenders = 0;

            // With no infantry at all, the base always needs defending, whatever canons exist; the
            // counters stay at zero in that case.
            if (sniperSquads.Count == 0 && pvtSquads.Count == 0 && grenadierSquads.Count == 0 && shotgunSquads.Count == 0)
                return true;
            int count = pvtSquads.Count;
            for (int i = 0; i < count; i++)
            {
                if (pvtSquads[i].DefendBase)
                {
                    lineInfDefenders++;
                    defendsCount++;
                }
            }
            count = sniperSquads.Count;
            for (int i = 0; i < count; i++)
            {
                if (sniperSquads[i].DefendBase)
                {
                    snipersDefenders++;
                    defendsCount++;
                }
            }
            count = grenadierSquads.Count;
            for (int i = 0; i < count; i++)
            {
                if (grenadierSquads[i].DefendBase)
                {
                    grenadiersDefenders++;
                    defendsCount++;
                }
            }
            count = shotgunSquads.Count;
            for (int i = 0; i < count; i++)
            {
                if (shotgunSquads[i].DefendBase)
                {
                    shotgunDefenders++;
                    defendsCount++;
                }
            }
            count = canonSquads.Count;
            for (int i = 0; i < count; i++)
            {
                if (canonSquads[i].DefendBase)
                {
                    canonsDefenders++;
                    defendsCount++;
                }
            }
            // Canons count as defenders, but only infantry counts toward the total, in integer
            // division. With 7 squads the threshold is 0, so no defence is needed; with 16 squads,
            // fewer than 2 defenders triggers it.
            return defendsCount < (pvtSquads.Count + sniperSquads.Count + grenadierSquads.Count + shotgunSquads.Count) / 8;
        }

        #endregion

        #region FlagCapturing
        /// <summary>
        /// The zone added while the flag must be captured; kept so it can be removed once the team
        /// owns the flag.
        /// </summary>
        Zone flagCaptureZone = null;
        public void OnFlagOwnerChanged(CaptureFlag.VillageOwner oldOwner, CaptureFlag.VillageOwner newOwner)
        {
            // Adds or removes the flag zone so GetRushPosition only sends squads to the flag while
            // it belongs to the other side. Repeated calls with the same owner change nothing.
            needCaptureFlag = (newOwner != teamOwner);
            if (needCaptureFlag == false && flagCaptureZone != null)
            {
                targets.RemoveZone(flagCaptureZone);
                flagCaptureZone = null;
            }
            else if (needCaptureFlag && flagCaptureZone == null)
            {
                CaptureFlag flag = CaptureFlag.instance;
                flagCaptureZone = targets.AddZone(flag.FlagPositionX, flag.SearchRadius, ZoneType.CaptureFlag);
            }
        }
        #endregion

        #region Artillery

        /// <summary>
        /// Выстрел из пушки по позиции.
        /// </summary>
        /// <param name="enemyPos">Позиция выстрела</param>
        /// <param name="addRange">Рандомное смещение выстрела</param>
        public void TryCanonShoot(Vector3 enemyPos, bool addRange = true)
        {
            // One shot per reload: the gun flag is cleared before firing and set again 20 seconds
            // later by ReloadCanons.
            if (canonsCanShoot && artilleryAviable)
            {
                canonsCanShoot = false;
                if (addRange)
                {
                    // Random scatter of up to ±5 in x and ±2 in y; FindTargets passes false
                    // because GetTargetInZone already adds its own jitter.
                    enemyPos.x += Random.Range(-5f, 5f);
                    enemyPos.y += Random.Range(-2f, 2f);
                }
                ExplosiveManager.instance.StartExplosions(enemyPos, team1Ai);
                StartCoroutine(ReloadCanons());
            }
        }

        /// <summary>
        /// Subscribed on both teams' ultra handlers. Only fire and massive artillery ultras matter:
        /// each adds a timed danger zone and re-plans all squads once the ultra's start delay has
        /// passed.
        /// </summary>
        private void OnUltraStarted(Vector2 position, UltraBase ultra)
        {
            UltraType type = ultra.Type;
            switch (type)
            {
                case UltraType.Fire:
                case UltraType.MassiveArtillery:
                    {

                        ZoneType zoneType = ZoneType.Fire;
                        if (type == UltraType.MassiveArtillery)
                        {
                            zoneType = ZoneType.MassiveArtillery;
                        }
                        // The zone uses the ultra's dangerous radius as its half-width and its
                        // working time as its lifetime.
                        targets.AddZone(position.x, ultra.DangerousRadius, zoneType, ultra.WorkingTime);
                        StartCoroutine(UpdateAllSoldiersTargetToMoveWithDelay(ultra.StartDelay));
                    }
                    break;
            }
        }

        /// <summary>
        /// Spreads the re-planning over several frames, one squad type per frame, after the given
        /// delay.
        /// </summary>
        IEnumerator UpdateAllSoldiersTargetToMoveWithDelay(float startDelay)
        {
            yield return CachedWaitTime.GetWaitTime(startDelay);
            UpdateAllSoldiersTargetToMove(pvtSquads);
            yield return null;
            UpdateAllSoldiersTargetToMove(shotgunSquads);
            yield return null;
            UpdateAllSoldiersTargetToMove(sniperSquads);
            yield return null;
            UpdateAllSoldiersTargetToMove(grenadierSquads);
            yield return null;
            UpdateAllSoldiersTargetToMove(canonSquads);
            yield return null;
            if (civils != null)
                UpdateSoldiersTargetToMove(civils);
        }

        /// <summary>
        /// findTargetStarted stops a second search from starting while one is still waiting or
        /// running.
        /// </summary>
        void FindTargetForCanons()
        {
            if (canonsCanShoot && !findTargetStarted && artilleryAviable)
            {
                StartCoroutine(FindTargets());
            }
        }

        /// <summary>
        /// Scores each 10-unit bucket by enemy strength, then fires at a concrete target inside the
        /// heaviest bucket. The random 3..12 second wait and the yields spread the work, so the
        /// reload and availability flags are checked again before shooting.
        /// </summary>
        IEnumerator FindTargets()
        {
            findTargetStarted = true;
            yield return CachedWaitTime.GetRandomWaitTimeInRange(3f, 12f);
            if (canonsCanShoot && artilleryAviable)
            {
                for (int i = 0; i < canonZones.Length; i++)
                {
                    canonZones[i] = 0;
                }
                var teamSquads = allSquads.GetTeamInfantrySquads(!team1Ai);
                for (int squadsIndex = 0; squadsIndex < teamSquads.Length; squadsIndex++)
                {
                    var squad = teamSquads[squadsIndex];
                    for (int soldierIndex = squad.Count - 1; soldierIndex >= 0; soldierIndex--)
                    {
                        // Weight per enemy squad is soldier count times its type coefficient; with
                        // the default coefficients, 12 grenadiers add 24.
                        AddValueToCanon(squad[soldierIndex].ActualCenterOfSquadX(), squad[soldierIndex].Soldiers.Count * coeffs[(int)squad.type]);
                    }
                    yield return null;
                }
                yield return null;

                TrapsFinderTeam2 tr2 = TrapsFinderTeam2.instance;
                // Iterates backwards so destroyed spikes can be removed from the shared list
                // without skipping entries.
                for (int spikesIndex = tr2.spikes.Count - 1; spikesIndex >= 0; spikesIndex--)
                {
                    if (tr2.spikes[spikesIndex] != null)
                        AddValueToCanon(tr2.spikes[spikesIndex].position.x, coeffSpikes);
                    else
                        tr2.spikes.RemoveAt(spikesIndex);
                }
                yield return null;

                CanonSquad canon = null;
                for (int i = allSquads.GetTeamCanonSquads(!team1Ai).Count - 1; i >= 0; i--)
                {
                    canon = allSquads.GetTeamCanonSquads(!team1Ai)[i];
                    // Enemy canons weigh their remaining health times coeffCanonHp, 3 by default.
                    AddValueToCanon((canon.GetCanonPosition()).x, canon.CanonScript.Health * coeffCanonHp);                    
                }

                // Civils are weighed from team 1's civil squad, counting its civilians times
                // coeffCivil.
                if (allSquads.Team1CivilSquad && allSquads.Team1CivilSquad.civilians.Count != 0)
                {
                    yield return null;
                    AddValueToCanon(allSquads.Team1CivilSquad.PositionX, allSquads.Team1CivilSquad.civilians.Count * coeffCivil);
                }


                if (canonsCanShoot && artilleryAviable)
                {
                    // Only a strictly larger total replaces the best, so the lowest-index bucket
                    // wins ties and all-zero buckets mean no shot.
                    int maxWeightZone = -1;
                    int maxCount = 0;
                    for (int i = 0; i < canonZones.Length; i++)
                    {
                        if (canonZones[i] > maxCount)
                        {
                            maxCount = canonZones[i];
                            maxWeightZone = i;
                        }
                    }
                    if (maxWeightZone >= 0)
                    {
                        Vector3 shootTarget;
                        // Bucket 0 covers x ≤ 0 and searches -40..0. The last bucket searches from
                        // the camera end position to 40 beyond it. Bucket i in between searches (i
                        // - 1) × 10 to i × 10, so bucket 3 searches 20..30.
                        if (maxWeightZone == 0)
                        {
                            shootTarget = GetTargetInZone(-40, 0);
                        }
                        else if (maxWeightZone == canonZones.Length - 1)
                        {
                            float endPos = LevelSettings.instance.CameraEndPose;
                            shootTarget = GetTargetInZone(endPos, endPos + 40);
                        }
                        else
                        {
                            shootTarget = GetTargetInZone((maxWeightZone - 1) * 10, maxWeightZone * 10);
                        }
                        TryCanonShoot(shootTarget, false);

                    }
                }
            }
            findTargetStarted = false;
        }

        /// <summary>
        /// Picks a target in [minPos, maxPos], in order: any spikes, an enemy canon with more than
        /// 2 health, then a sniper squad over 3 men, a grenadier or shotgun squad over 4, and a
        /// line squad over 5. The result gets ±1 jitter; if nothing qualifies, it returns a random
        /// point in the range with y in -6..2.
        /// </summary>
        Vector3 GetTargetInZone(float minPos, float maxPos)
        {

            if (TrapsFinderTeam2.instance.spikes.Count != 0)
            {
                TrapsFinderTeam2 tr2 = TrapsFinderTeam2.instance;
                for (int spikesIndex = 0; spikesIndex < tr2.spikes.Count; spikesIndex++)
                {
                    Vector3 pos;
                    if (tr2.spikes[spikesIndex] != null)
                    {
                        pos = tr2.spikes[spikesIndex].position;
                        if (pos.x >= minPos && pos.x <= maxPos)
                        {
                            return new Vector3(pos.x + Random.Range(-1f, 1f), pos.y + Random.Range(-1f, 1f));
                        }
                    }
                }

            }

            var canonSquads = allSquads.GetTeamCanonSquads(!team1Ai);
            CanonSquad canon = null;
            for (int i = canonSquads.Count - 1; i >= 0; i--)
            {
                canon = canonSquads[i];
                Vector3 pos = canon.GetCanonPosition();
                if (pos.x >= minPos && pos.x <= maxPos && canon.CanonScript.Health > 2)
                {
                    return new Vector3(pos.x + Random.Range(-1f, 1f), pos.y + Random.Range(-1f, 1f));
                }
            }

            var squadz = allSquads.GetTeamInfantrySquadsOfType(!team1Ai, InfantrySquadType.Snipers);
            for (int i = 0; i < squadz.Count; i++)
            {
                var squad = squadz[i];
                Vector3 pos = squad.ActualCenterOfSquad();
                if (pos.x >= minPos && pos.x <= maxPos && squad.Soldiers.Count > 3)
                {
                    return new Vector3(pos.x + Random.Range(-1f, 1f), pos.y + Random.Range(-1f, 1f));
                }
            }

            squadz = allSquads.GetTeamInfantrySquadsOfType(!team1Ai, InfantrySquadType.Grenadiers);
            for (int i = 0; i < squadz.Count; i++)
            {
                var squad = squadz[i];
                Vector3 pos = squad.ActualCenterOfSquad();
                if (pos.x >= minPos && pos.x <= maxPos && squad.Soldiers.Count > 4)
                {
                    return new Vector3(pos.x + Random.Range(-1f, 1f), pos.y + Random.Range(-1f, 1f));
                }
            }

            squadz = allSquads.GetTeamInfantrySquadsOfType(!team1Ai, InfantrySquadType.Shotgun);
            for (int i = 0; i < squadz.Count; i++)
            {
                var squad = squadz[i];
                Vector3 pos = squad.ActualCenterOfSquad();
                if (pos.x >= minPos && pos.x <= maxPos && squad.Soldiers.Count > 4)
                {
                    return new Vector3(pos.x + Random.Range(-1f, 1f), pos.y + Random.Range(-1f, 1f));
                }
            }

            squadz = allSquads.GetTeamInfantrySquadsOfType(!team1Ai, InfantrySquadType.LineInfantry);
            for (int i = 0; i < squadz.Count; i++)
            {
                var squad = squadz[i];
                Vector3 pos = squad.ActualCenterOfSquad();
                if (pos.x >= minPos && pos.x <= maxPos && squad.Soldiers.Count > 5)
                {
                    return new Vector3(pos.x + Random.Range(-1f, 1f), pos.y + Random.Range(-1f, 1f));
                }
            }
            return new Vector3(Random.Range(minPos, maxPos), Random.Range(-6f, 2f));
        }

        /// <summary>
        /// Puts xPos into the first bucket whose upper edge i × 10 is at or above it: x = -12 goes
        /// to bucket 0, and x = 23 to bucket 3. Anything past the last edge goes to the last
        /// bucket, so on a medium level (9 buckets) x = 95 lands in bucket 8.
        /// </summary>
        void AddValueToCanon(float xPos, int value)
        {
            for (int i = 0; i < canonZones.Length; i++)
            {
                if (xPos <= i * 10)
                {
                    TryAddValueToCanonsZone(i, value);
                    return;
                }
            }
            TryAddValueToCanonsZone(canonZones.Length - 1, value);
        }

        void TryAddValueToCanonsZone(int index, int value)
        {
            // Any out-of-range index is folded into the last bucket.
            if (index >= 0 && index < canonZones.Length)
            {
                canonZones[index] += value;
            }
            else
            {
                canonZones[canonZones.Length - 1] += value;
            }
        }

        #endregion

        #region CanonCanShoot

        /// <summary>
        /// Start sets this to false for team 1, so only team 2 fires artillery unless it is enabled
        /// through the property.
        /// </summary>
        bool artilleryAviable = true;
        public bool ArtilleryAviable { get => artilleryAviable; set => artilleryAviable = value; }

        [Space]
        [SerializeField] int[] canonZones;
        /// <summary>
        /// canonsCanShoot is set by ReloadCanons and cleared by each shot; reloadStarted stops
        /// Start from launching a second reload; findTargetStarted guards FindTargets.
        /// </summary>
        private bool canonsCanShoot = false;
        private bool reloadStarted = false;
        private bool findTargetStarted = false;

        /// <summary>
        /// Fixed 20-second reload, after which the next search or TryCanonShoot may fire.
        /// </summary>
        IEnumerator ReloadCanons()
        {
            reloadStarted = true;
            yield return CachedWaitTime.GetWaitTime(20f);
            canonsCanShoot = true;
            reloadStarted = false;
        }
        #endregion

        #region CalculateMovingSoldiers
        void CalculateMovingSoldiers()
        {
            // Cached every 5 ticks from allSquads and exposed as MovingSoldiers.
            movingSoldiers = allSquads.AllMovingSoldiers;
        }

        #endregion

        #region Taktika

        /// <summary>
        /// Only a retreating squad of 8 or more soldiers opens a 30-second sniper-first window. If
        /// a window is already running, it is restarted with canons first as well.
        /// </summary>
        public void SquadGoBack(AiSquad squad)
        {
            if (squad.SoldiersCount >= 8)
            {
                if (snipersDelayStarted)
                {
                    StopCoroutine(snipersDelay);
                    snipersDelay = StartCoroutine(NeedSnipersDelay(true));
                }
                else
                {
                    snipersDelay = StartCoroutine(NeedSnipersDelay());
                }
            }
        }

        /// <summary>
        /// A retreating canon with at least 2 HP always restarts the window with canons first.
        /// </summary>
        public void CanonSquadGoBack(AiCanon squad)
        {
            if (squad.HP >= 2)
            {
                if (snipersDelayStarted)
                {
                    StopCoroutine(snipersDelay);
                }
                snipersDelay = StartCoroutine(NeedSnipersDelay(true));
            }
        }

        /// <summary>
        /// Need flags read by Attack's chains. needCaptureFlag also decides GetRushPosition's
        /// fallback destination.
        /// </summary>
        bool snipersDelayStarted = false;
        bool needSnipers = false;
        bool needCanon = false;
        bool needCaptureFlag = false;
        Coroutine snipersDelay = null;

        //Время,в течении которого бот будет нанимать только кананов/снайперов.
        IEnumerator NeedSnipersDelay(bool needCanon = false)
        {
            // The flags hold for 30 seconds. Stopping and restarting the coroutine opens a fresh
            // 30-second window and overwrites needCanon with the new argument.
            snipersDelayStarted = true;
            needSnipers = true;
            this.needCanon = needCanon;
            yield return CachedWaitTime.GetWaitTime(30f);
            this.needCanon = false;
            needSnipers = false;
            snipersDelayStarted = false;
        }
        #endregion

        public void DestroySquad(AiSquad squad, InfantrySquadType type)
        {
            switch (type)
            {
                // Removes only from the list for the given type; a squad filed under another type
                // stays where it is.
                case InfantrySquadType.LineInfantry: pvtSquads.Remove(squad); break;
                case InfantrySquadType.Snipers: sniperSquads.Remove(squad); break;
                case InfantrySquadType.Grenadiers: grenadierSquads.Remove(squad); break;
                case InfantrySquadType.Shotgun: shotgunSquads.Remove(squad); break;
            }
        }

        public void DestroyCanon(AiCanon canon)
        {
            canonSquads.Remove(canon);
        }
        void CheckEmptyCanons()
        {
        }
        #region Civils

        /// <summary>
        /// Accumulates between CreateCivils ticks; a purchase is considered once it reaches 16.
        /// </summary>
        int newCivils = 0;
        private void TryAddNewCivils()
        {
            // Each call adds 4..12, so the threshold of 16 is reached after two to four calls.
            newCivils += Random.Range(4, 13);
            if (newCivils >= 16 && civils.CivilsCount < 30)
            {
                int willSpawn = Random.Range(10, 25);
                // The price scales with willSpawn (10..24) at full list price, without priceCoeff,
                // and nothing is bought while 30 or more civils exist.
                if (teamRecources.TryMinusMoneyAndWood(willSpawn * prices.civilM, willSpawn * prices.civilW))
                {
                    if (civils.CivilsCount + newCivils > 30) newCivils = Mathf.Clamp(30 - civils.CivilsCount, 0, 30);
                    else newCivils = 0;
                    Vector2 civilTargetToMove;
                    // The first civils gather near the own base; later ones join the current
                    // civils target with up to ±2 units of scatter in x.
                    if (civils.CivilsCount == 0)
                    {
                        civilTargetToMove = new Vector2(baseStartPosition + Random.Range(-5f, 5f), Random.Range(-5f, 2f));
                    }
                    else
                    {
                        civilTargetToMove = new Vector2(civils.TargetToMove.x + Random.Range(-2f, 2f), Random.Range(-5f, 2f));
                    }
                    // The civils are created through allSquads, and the squad set by SetCivils
                    // then gets its new target.
                    allSquads.AiInstantiateCivilsSquads(willSpawn, team1Ai);
                    civils.TargetToMove = civilTargetToMove;
                }
            }
        }
        #endregion

        #region Engineers

        private void TryCreateEngineers()
        {
            StartCoroutine(CreateEngineers());
        }

        IEnumerator CreateEngineers()
        {
            // With engineers already present, wait 2..15 seconds and add 3 more only while under
            // the team's maximum. With none, create 3 at once without a wait or cap check.
            if (squadEngineers.EngineersCount != 0)
            {
                yield return CachedWaitTime.GetRandomWaitTimeInRange(2, 15);
                if (squadEngineers.EngineersCount < MaxEngineers)
                    allSquads.CreateEngineers(team1Ai, 3);
            }
            else
            {
                allSquads.CreateEngineers(team1Ai, 3);
            }
        }
        #endregion

        #region BuildTraps

        /// <summary>
        /// Takes the last entry of the sorted list. Once its x is above the team's furthest
        /// position minus 7 (above 43 when that position is 50), it is handed to
        /// BuildingManager.team2 and removed. The next entry is handed over in the same call only
        /// if it carries an AiTrapGroup.
        /// </summary>
        void TryAddBuildTarget()
        {
            if (buildTargets.Count == 0) return;
            int index = buildTargets.Count - 1;
            if (buildTargets[index].position.x > positionCalculator.GetTeamMaxPosition(team1Ai) - 7f)
            {
                BuildingManager.team2.AddObjectToBuild(buildTargets[index].GetComponent<IBuildable>());
                buildTargets.RemoveAt(index);
                if (buildTargets.Count == 0) return;
                index = buildTargets.Count - 1;
                if (buildTargets[index].GetComponent<AiTrapGroup>())
                {
                    BuildingManager.team2.AddObjectToBuild(buildTargets[index].GetComponent<IBuildable>());
                    buildTargets.RemoveAt(index);
                }
            }
        }

        public void SetCivils(AiCivils civils)
        {
            this.civils = civils;
        }

        /// <summary>
        /// Canons added here get no yPos or move target from this class, unlike those bought in
        /// Attack.
        /// </summary>
        public void AddNewAiCanon(AiCanon canon)
        {
            if (canon)
            {
                canonSquads.Add(canon);
            }
        }

        public void AddBuildingObject(Transform target)
        {
            // Null targets are ignored. Several additions in the same frame share a single sort,
            // because waitForSort blocks further coroutines until it runs.
            if (target == null) return;
            buildTargets.Add(target);
            if (!waitForSort)
            {
                StartCoroutine(WaitForSort());
            }
        }
        bool waitForSort = false;
        IEnumerator WaitForSort()
        {
            waitForSort = true;
            // Sorting one frame later lets a burst of additions be sorted together.
            yield return null;
            Sort.Components(buildTargets, 0, buildTargets.Count - 1);
            waitForSort = false;
        }

        #endregion

        public void SetNewAiSpawnRate(float value)
        {
            // Clamped to 0.1..10; the median wait is 15 / rate and the minus a third of it. Rate 3
            // gives median 5 and minus about 1.67, so Attack waits roughly 3.3..10 seconds.
            value = Mathf.Clamp(value, 0.1f, 10f);
            clampedSpawnRate = value;
            medianWaitTime = 15f / value;
            minusWaitTime = medianWaitTime / 3;
        }
        float clampedSpawnRate;
        float medianWaitTime;
        float minusWaitTime;

        /// <summary>
        /// Repairs only while at least twice the repair price in wood is available, and pays for a
        /// single repair, so a wood reserve is always kept. Runs every 20 ticks and needs LateStart
        /// to have set soldiersBase and basePrices.
        /// </summary>
        void CheckBaseStatus()
        {
            if (soldiersBase.NeedFix && teamRecources.HasEnoughWood(basePrices.BaseRepairPriceWood * 2))
            {
                soldiersBase.FixBase(10, false);
                teamRecources.TryMinusWood(basePrices.BaseRepairPriceWood);
            }
        }

        public void SetNewAiShootCoefficient(float newShootCoefficient)
        {
            // Clamped to 0.1..10 and applied to every infantry squad that has a squad script.
            // Canons are not touched, and squads bought later do not get the value from here.
            newShootCoefficient = Mathf.Clamp(newShootCoefficient, 0.1f, 10f);
            int count = pvtSquads.Count;
            for (int i = 0; i < count; i++)
            {
                var squad = pvtSquads[i];
                if (squad.SquadScript != null)
                {
                    squad.SquadScript.ShootCoefficient = newShootCoefficient;
                }
            }

            count = sniperSquads.Count;
            for (int i = 0; i < count; i++)
            {
                var squad = sniperSquads[i];
                if (squad.SquadScript != null)
                {
                    squad.SquadScript.ShootCoefficient = newShootCoefficient;
                }
            }

            count = grenadierSquads.Count;
            for (int i = 0; i < count; i++)
            {
                var squad = grenadierSquads[i];
                if (squad.SquadScript != null)
                {
                    squad.SquadScript.ShootCoefficient = newShootCoefficient;
                }
            }

            count = shotgunSquads.Count;
            for (int i = 0; i < count; i++)
            {
                var squad = shotgunSquads[i];
                if (squad.SquadScript != null)
                {
                    squad.SquadScript.ShootCoefficient = newShootCoefficient;
                }
            }
        }

        /// <summary>
        /// Empty until Start fills it; FindTargets indexes it by squad type.
        /// </summary>
        private int[] coeffs = new int[0];

        /// <summary>
        /// Each batch of enemy civils makes shotguns the priority for totalCount / 4 seconds, so 20
        /// civils give 5 seconds. A new batch replaces any running window instead of extending it.
        /// </summary>
        private void OnEnemyCivilsCreated(int totalCount)
        {
            if (needShotgunsCoroutine != null)
            {
                StopCoroutine(needShotgunsCoroutine);
                needShotgunsCoroutine = null;
            }
            float time = totalCount / 4f;
            needShotgunsCoroutine = StartCoroutine(NeedShotgunsWait(time));
        }

        bool needShotguns = false;
        Coroutine needShotgunsCoroutine = null;
        /// <summary>
        /// Clears the coroutine handle when the window ends, so OnEnemyCivilsCreated only stops a
        /// window that is still running.
        /// </summary>
        IEnumerator NeedShotgunsWait(float needTime)
        {
            needShotguns = true;
            yield return CachedWaitTime.GetWaitTime(needTime);

            needShotguns = false;
            needShotgunsCoroutine = null;
        }

        /// <summary>
        /// Space is judged per type by the team's squad collections in allSquads, not by the lists
        /// in this class.
        /// </summary>
        private bool HasSpaceForPvtSoldiers => allSquads.GetTeamInfantrySquadsOfType(team1Ai, InfantrySquadType.LineInfantry).HasSpaceForNewSoldiers;
        private bool HasSpaceForSniperSoldiers => allSquads.GetTeamInfantrySquadsOfType(team1Ai, InfantrySquadType.Snipers).HasSpaceForNewSoldiers;
        private bool HasSpaceForGrenadierSoldiers => allSquads.GetTeamInfantrySquadsOfType(team1Ai, InfantrySquadType.Grenadiers).HasSpaceForNewSoldiers;
        private bool HasSpaceForShotgunSoldiers => allSquads.GetTeamInfantrySquadsOfType(team1Ai, InfantrySquadType.Shotgun).HasSpaceForNewSoldiers;
        private bool HasSpaceForCanons => allSquads.GetTeamCanonSquads(team1Ai).HasSpaceForNewCanons;

        public Vector2 RandomPositionNearBase => new Vector2(baseStartPosition + Random.Range(-5f, 5f), Random.Range(-5f, 2f));

        public float RandomPositionY => Random.Range(-5f, 2f);
        /// <summary>
        /// Centred on the flag object's x with ±8 units of scatter, independent of the flag zone's
        /// radius.
        /// </summary>
        public Vector2 RandomPositionInCaptureFlagZone => new Vector2(CaptureFlag.instance.transform.position.x + Random.Range(-8f, 8f), Random.Range(2f, -5f));
        public Vector2 RandomPositionNearEnemyBase => new Vector2(Random.Range(enemyBaseMinPosition, enemyBaseMaxPosition), Random.Range(-5f, 2f));
        /// <summary>
        /// Also the divisor in Attack's canon y spacing, so it must not be 0 when a canon is filed.
        /// </summary>
        int MaxCanons => allSquads.GetTeamCanonSquads(team1Ai).MaxCount;
        int MaxEngineers => team1Ai ? allSquads.maxEngineersTeam1
                : allSquads.maxEngineersTeam2;


        /// <summary>
        /// soldiersBase and basePrices are filled in LateStart, the others in Start. civils comes
        /// from the inspector or from SetCivils.
        /// </summary>
        SoldiersBase soldiersBase = null;
        RecourceOfTeam teamRecources = null;
        PriceList prices = null;
        BaseInfoPrices basePrices = null;
        [Space]
        [SerializeField] private AiCivils civils = null;
        float baseStartPosition;

        CaptureFlag.VillageOwner teamOwner;

        float enemyBasePosition;
        float enemyBaseMinPosition;
        float enemyBaseMaxPosition;
        SquadCivils enemyCivils = null;
        #region SubscribeUltraEvents
        /// <summary>
        /// Listens to both teams' handlers, so ultras cast by either side create danger zones for
        /// this team.
        /// </summary>
        void SubscribeToUltraEvents()
        {
            UltrasHandler team2Handler = allSquads.GetTeamUltrasHandler(false);
            UltrasHandler team1Handler = allSquads.GetTeamUltrasHandler(true);
            team2Handler.UltraStarted += OnUltraStarted;
            team1Handler.UltraStarted += OnUltraStarted;
        }

        /// <summary>
        /// Mirrors SubscribeToUltraEvents for OnDestroy.
        /// </summary>
        void UnSubscribeToUltraEvents()
        {
            UltrasHandler team2Handler = allSquads.GetTeamUltrasHandler(false);
            UltrasHandler team1Handler = allSquads.GetTeamUltrasHandler(true);

            team2Handler.UltraStarted -= OnUltraStarted;
            team1Handler.UltraStarted -= OnUltraStarted;
        }
        #endregion

        /// <summary>
        /// Unity's FindObjectsOfType returns active objects only, so inactive spikes are not
        /// counted here.
        /// </summary>
        private void FindStartSpikes()
        {
            foreach (var item in FindObjectsOfType<Spikes>())
            {
                OnNewSpikesCraeted(item);
            }
        }

        private void OnNewSpikesCraeted(Spikes spikes)
        {
            // Spikes built by this manager's own team are not a danger to it and are skipped.
            if (spikes.ByTeam1 == team1Ai)
                return;
            
            // Once a spot's danger passes 10, squads re-plan a tenth of a second later so they
            // stop before it.
            if (targets.AddSpikesToZone(spikes.transform.position.x, spikes.spikesCount).DangerAmount > 10)
            {
                StartCoroutine(UpdateAllSoldiersTargetToMoveWithDelay(0.1f));
            }
        }

        private void OnSpikesDestroyed(Spikes spikes) 
        {
            // Mirrors OnNewSpikesCraeted: only the other team's spikes are taken out of the danger
            // zones.
            if (spikes.ByTeam1 == team1Ai)
                return;

            targets.ReduceSpikesInZone(spikes.transform.position.x, spikes.spikesCount);
        }

        AllSquadsController allSquads;
        private SquadsMaxPositionCalculator positionCalculator;
        SquadEngineer squadEngineers = null;


        /// <summary>
        /// Undoes the subscriptions made in Start, so the Pool and ultra handlers stop calling into
        /// a destroyed manager.
        /// </summary>
        private void OnDestroy()
        {
            if (enemyCivils != null)
                enemyCivils.NewSoldiersSpawned -= OnEnemyCivilsCreated;
            Pool.instance.SpikesCreated -= OnNewSpikesCraeted;
            Pool.instance.SpikesDestroyed -= OnSpikesDestroyed;
            UnSubscribeToUltraEvents();
        }
    }
}
