/*
 * Drives one infantry squad made of regular soldiers and optional officer, flagman and fleitman
 * leaders: it spawns them from seeded random state, lays them out in two staggered lines around a
 * move target, and ticks their update, targeting and position-check work through timed repeating
 * actions. Initialize must run first. It reads the leader flags, startSize and MultiplayerSquadId
 * and builds every list and timer that Update, FixedUpdate and the public methods use later. Other
 * squads are tracked through AllSquadsController, with destroy callbacks subscribed and removed as
 * they enter or leave range. Double-click handling, endurance, scare and merge logic all feed back
 * into CalculatePosOfSoldier, which reports each move to the controller and assigns new targets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Implements the squad, shoot-info, multiplayer and position interfaces from the same state.
/// Subclasses can hook initialization, per-frame updates and target changes through the protected
/// virtual methods.
/// </summary>
public class SquadScript : MonoBehaviour, ISquad, ISquadShootInfo, IMultiplayerSquadObject, IPosition
{
	public bool createdInField;
	/// <summary>
	/// Seed derived in Initialize from the level seed, team and MultiplayerSquadId. It reseeds
	/// UnityEngine.Random for spawning, random formation offsets and fight-position picks, so the
	/// same inputs reproduce the same layout.
	/// </summary>
	[SerializeField]
	private int squadSeed;
	public InfantrySquadType squadSpawnType;
	[SerializeField]
	private SquadInfo.SquadType squadInfoType;
	[SerializeField]
	private InfantrySquadType actualSoldiersType;
	[SerializeField]
	private SquadActiveState currentActiveState;
	/// <summary>
	/// Upper bound used both as the initial capacity of Soldiers and as the size limit in
	/// CanAddSquad.
	/// </summary>
	[HeaderAttribute("Максимальное количество солдат в отряде")]
	[SerializeField]
	private int MaxSolidersInSquad = 25;
	[HideInInspector]
	public GameObject SquadClickPosition;
	/// <summary>
	/// Two-step flag for hiding the click marker. The first idle check sets it, the next idle check
	/// hides the marker, and any new target clears it again.
	/// </summary>
	private bool needToTurnOffClickPosition;
	private bool formRandomPositionsWithOfficer;
	public List<PvtSoldier> Soldiers;
	[HideInInspector]
	public Officer officer;
	[HideInInspector]
	public FlagMan flagman;
	[HideInInspector]
	public FleitMan fleitman;
	[HideInInspector]
	public bool HasOfficer;
	[HideInInspector]
	public bool HasFlagMan;
	[HideInInspector]
	public bool HasFleitMan;
	/// <summary>
	/// Individual enemies registered through AddNewEnemy and RemoveEnemy. It is created in
	/// Initialize, so it is null until then.
	/// </summary>
	private List<Killable> nearEnemies;
	private bool EnemyIsNearSquad;
	public float DistBetwXto45 = 0.2f;
	public float DistBetwX = 1f;
	public float DistBetwY = 0.3f;
	[HideInInspector]
	public int startSize;
	private float spawnTime;
	/// <summary>
	/// Enemy squads whose center lies within half the shoot range. FindEnemySquads maintains this
	/// list, and each entry has onSquadDestroyedAction subscribed on that squad.
	/// </summary>
	private List<SquadScript> nearEnemySquads = new List<SquadScript>(40);
	private float shootCoefficient = 1f;
	public float friendSearchRadius = 20f;
	[SerializeField]
	private float DistanceForOfficer;
	/// <summary>
	/// Recomputed on every CalculatePosOfSoldier call from the soldier count, so the inspector
	/// value is overwritten before the flagman is placed.
	/// </summary>
	[SerializeField]
	private float DistanceForFlagMan;
	[SerializeField]
	private float DistanceForFleitMan;
	public Vector2 startTargetToMove;
	public bool activateOnStart;
	private Vector2 squadTargetToMove;
	/// <summary>
	/// Vertical band the formation is kept inside. CalculatePosOfSoldier pins the line to these
	/// edges, and ScareByExplosion pulls scattered soldiers back within them.
	/// </summary>
	private const float MaxHeightUpForSoldier = 2.6f;
	private const float MinHeightUpForSoldier = -6.9f;
	private const float maxSquadHeightUp = 3f;
	private const float maxHeightUpForClick = 4f;
	[HideInInspector]
	public AllSquadsController AllSquadsScript;
	public int FriendsNear;
	public SquadRangeOfShootScript rangeOfShoot;
	/// <summary>
	/// Drains by one per second while rushing and refills at enduranceRecovery per second
	/// otherwise. Initialize starts it at maxEndurance.
	/// </summary>
	private float currentEndurance;
	private bool infiniteEndurance;
	[HeaderAttribute("Выносливость")]
	[SerializeField]
	private float timeBetweenRushVoice = 2f;
	/// <summary>
	/// These three inspector values are replaced in Initialize by the values from GeneralSquadInfo.
	/// </summary>
	[SerializeField]
	private float maxEndurance = 10f;
	[SerializeField]
	private float enduranceToStartRush = 4f;
	[SpaceAttribute]
	[SerializeField]
	private float enduranceRecovery = 0.5f;
	[SerializeField]
	private float maxDistanceToScare = 5f;
	[SerializeField]
	private float delayBetweenScares = 0.4f;
	[SerializeField]
	private float timeToRecoverFromScare = 5f;
	[SerializeField]
	private Vector2 scareDistanceRange = new Vector2(2f, 7f);
	[SerializeField]
	private Vector2 yScareMinMaxMultiplyer = new Vector2(0.4f, 0.8f);
	/// <summary>
	/// Only allows explosion scares when set. CanBeScaredByExplosion also requires single-player
	/// and no living officer or fleitman.
	/// </summary>
	[HeaderAttribute("Пугливость")]
	[SerializeField]
	private bool canScare;
	/// <summary>
	/// Time since the last scare. It gates how often ScareByExplosion can fire and, through
	/// timeToRecoverFromScare, blocks TryFindCovers right after a scare.
	/// </summary>
	private float timeSinceLastScare;
	private float timeToDoubleClick = 0.5f;
	private float lastVoiceTime;
	public bool isRushing;
	public bool HasMusic;
	private bool AddRoutineStarted;
	private const float HoldTimeForAdd = 0.2f;
	private bool canAddSquad;
	private Vector2 firstClickPosition;
	/// <summary>
	/// Countdown that Update lowers each frame. MoveTo treats a positive value as the open
	/// double-click window that can start a rush.
	/// </summary>
	private float timeToPerfomDoubleClick;
	private float SquadStartPos;
	private float maxDistanceBetweenClicksToStartRush = 3f;
	public bool inTeam1;
	private VoiceLanguage language;
	protected SquadMultplayerInfo multiplayerInfo;
	private bool visible;
	private Transform shootRangeTransform;
	private float shootRange;
	public bool initializationFinished;
	private Vector2 actualPositionOfSquad;
	protected GeneralSquadInfo generalSquadInfo;
	private SquadSoldiersInfoSprites squadSpritesInfo;
	/// <summary>
	/// Cached delegate, so the same instance can be both added to and removed from other squads'
	/// destroy-action lists.
	/// </summary>
	private Action<SquadScript> onSquadDestroyedAction;
	/// <summary>
	/// Stays empty until Initialize fills it, so the Update loop has nothing to tick before
	/// initialization.
	/// </summary>
	private RepeatingAction[] repeatingActions = Array.Empty<RepeatingAction>();
	public const float SoldiersUpdateDeltaTime = 0.15f;
	/// <summary>
	/// Target x of the previous move. Comparing against it decides which way soldiers face. The
	/// start values -20 and 1000 make team 1 first face right and team 2 first face flipped.
	/// </summary>
	private float xPrevPos;
	/// <summary>
	/// Set once the squad has emptied, so CheckSquadSize runs its destroy handling only once.
	/// </summary>
	private bool destroyed;
	private bool SecondClick;
	/// <summary>
	/// Right-hand kill boundary used by CheckSoldiersPositions: CameraEndPose plus 30.
	/// </summary>
	private float endPos;
	private int MoraleFromStart;
	private bool playSurrender;
	/// <summary>
	/// Scratch corners reused by each rectangle search to avoid allocating per soldier.
	/// </summary>
	private Vector2 topLeftPosition;
	private Vector2 bottomRightPosition;
	/// <summary>
	/// Cached info object refreshed by the SquadInfo getter on each read.
	/// </summary>
	private SquadInfo squadInfo = new SquadInfo(SquadInfo.SquadType.LineInf, 0, false, false, false, 1f, false);
	/// <summary>
	/// Callbacks run when the squad empties or is destroyed. They are iterated backwards so a
	/// callback that removes itself does not shift unvisited entries.
	/// </summary>
	private List<Action<SquadScript>> squadDestroyedActions = new List<Action<SquadScript>>(16);
	/// <summary>
	/// Reusable buffer filled by FillClosestEnemies each time TryFindCloserEnemies runs.
	/// </summary>
	private List<Killable> closestEnemies = new List<Killable>(200);

	public SquadSoldiersInfoSprites SquadSpritesInfo => squadSpritesInfo;

	public VoiceLanguage Language => language;

	public SquadMultplayerInfo MultiplayerInfo => multiplayerInfo;

	public bool TeleportToPosition { get; set; }

	/// <summary>
	/// Refreshes the cached squadInfo with live counts, leader flags, the endurance ratio and a
	/// tired flag before returning it. For example, endurance 3 of 10 with a rush threshold of 4
	/// gives 0.3 and tired = true.
	/// </summary>
	public SquadInfo SquadInfo
	{
		get
		{
			squadInfo.Set(squadInfoType, Soldiers.Count, HasOfficer, HasFlagMan, HasFleitMan, 
				currentEndurance / maxEndurance, currentEndurance < enduranceToStartRush);
			squadInfo.squadIconType = (SquadInfo.SquadType)actualSoldiersType;
			return squadInfo;
		}
	}

	public SquadActiveState IsActive
	{
		get => currentActiveState;
		set => currentActiveState = value;
	}

	/// <summary>
	/// True while any individual enemy or enemy squad is registered as near.
	/// </summary>
	public bool HasEnemies => nearEnemies.Count > 0 || nearEnemySquads.Count > 0;
	/// <summary>
	/// Weighs each nearby enemy squad as ten individuals. For example, 4 single enemies and 2
	/// squads give 24.
	/// </summary>
	public int ApproximatelyEnemiesCount => nearEnemies.Count + nearEnemySquads.Count * 10;
	public float SpawnTime => spawnTime;

	public List<SquadScript> NearEnemySquads => nearEnemySquads;

	/// <summary>
	/// The setter clamps the new target to the field via CheckSquadTargetToMove. For an active
	/// squad it also shows the click marker and restarts the two-step hide.
	/// </summary>
	public Vector2 SquadTargetToMove
	{
		get => squadTargetToMove;
		set
		{
			squadTargetToMove = value;
			CheckSquadTargetToMove();
			if (currentActiveState == SquadActiveState.Active)
			{
				SquadClickPosition.SetActive(true);
				needToTurnOffClickPosition = false;
			}
		}
	}

	public float ShootCoefficient
	{
		get => shootCoefficient;
		set => shootCoefficient = value;
	}

	public Transform ShootRangeTransform => shootRangeTransform;

	public float ShootRange => shootRange;

	public event Action<ISquadShootInfo> RangeUpdated;

	public event Action<float> RangeChanged;

	/// <summary>
	/// A living officer or fleitman holds the squad steady. Without both, and outside multiplayer,
	/// the squad can be scattered when canScare is set.
	/// </summary>
	public bool CanBeScaredByExplosion =>
		canScare &&
		!LevelSettings.instance.IsMultiplayerLevel &&
		(!HasOfficer || !officer.IsAlive) && (!HasFleitMan || !fleitman.IsAlive);

	public GeneralSquadInfo GeneralSquadInfo => generalSquadInfo;

	/// <summary>
	/// Defaults to 255 until assigned. It must be set before Initialize, because the seed and
	/// multiplayerInfo are built from it, and AddSquad uses it to choose which squad survives a
	/// merge.
	/// </summary>
	public byte MultiplayerSquadId { get; set; } = byte.MaxValue;

	public InfantrySquadType ActualSoldiersType => actualSoldiersType;

	/// <summary>
	/// When true, each soldier independently gets IsLineStay with a one-in-three chance, since
	/// Range(0, 3) yields 0, 1 or 2. When false, every soldier gets IsLineStay = true. The draws
	/// use whatever random state is current.
	/// </summary>
	public bool FormRandomPositionsWithOfficer
	{
		get => formRandomPositionsWithOfficer;
		set
		{
			formRandomPositionsWithOfficer = value;
			int count = Soldiers.Count;
			for (int i = 0; i < count; i++)
			{
				bool isLineStay = true;
				if (value)
				{
					isLineStay = UnityEngine.Random.Range(0, 3) == 1;
				}
				Soldiers[i].IsLineStay = isLineStay;
			}
		}
	}

	private void Start()
	{
		DefaultInitialize();
	}

	/// <summary>
	/// Fallback used from Start. It looks up this team's squad data by tag and spawn type, then
	/// runs the full Initialize. It does nothing if initialization already happened.
	/// </summary>
	public void DefaultInitialize()
	{
		if (initializationFinished)
		{
			return;
		}

		SoldiersSquadInfo info = AllSquadsController.instance.GetTeamInfantrySquadsOfType(CompareTag("Team1"), squadSpawnType);
		Initialize(info.squadData, squadSpawnType);
		Debug.LogError("Squad Initialized In Start o_O");
	}

	/// <summary>
	/// Sets up the squad once; later calls return at the guard. The order matters: the seed is
	/// fixed before any random draw, soldiers are spawned before the leaders, and the repeating
	/// actions and formation are set up after all members exist.
	/// </summary>
	public void Initialize(GeneralSquadInfo generalSquadInfo, InfantrySquadType spawnType)
	{
		if (initializationFinished)
		{
			return;
		}

		spawnTime = Time.timeSinceLevelLoad;
		onSquadDestroyedAction = OnSquadDestroyed;
		this.squadSpawnType = spawnType;
		this.generalSquadInfo = generalSquadInfo;
		squadSpritesInfo = generalSquadInfo.Sprites;
		actualSoldiersType = generalSquadInfo.SquadType;
		language = generalSquadInfo.Language;
		// Relies on InfantrySquadType and SquadInfo.SquadType sharing integer values.
		squadInfoType = (SquadInfo.SquadType)(int)spawnType;
		endPos = LevelSettings.instance.CameraEndPose + 30;
		AllSquadsScript = AllSquadsController.instance;
		nearEnemies = new List<Killable>(200);
		string tag;
		if (CompareTag("Team1"))
		{
			tag = "Team1";
			inTeam1 = true;
			SquadStartPos = LevelSettings.instance.Team1StartPos;
			xPrevPos = -20;
		}
		else
		{
			tag = "Team2";
			SquadStartPos = LevelSettings.instance.Team2StartPos;
			xPrevPos = 1000;
			inTeam1 = false;
			if (AI.AiManager.team2 != null)
			{
				shootCoefficient = LevelSettings.instance.AiShootCoefficient;
			}
		}

		// The seed multiplies the level seed by 2 for team 1 or 1 for team 2, then by the square
		// of (MultiplayerSquadId + 1). For example, with level seed 3, team 1 and id 0, the result
		// is 3 × 2 × 1 × 1 = 6.
		squadSeed = LevelSettings.instance.LevelSeed * (Convert.ToInt32(inTeam1) + 1) * (MultiplayerSquadId + 1) * (MultiplayerSquadId + 1);
		UnityEngine.Random.InitState(squadSeed);
		if (language == VoiceLanguage.RuOrUa)
		{
			// The Ru/Ua choice is drawn after reseeding, so the same seed always gives the same
			// voice language.
			bool ukr = CachedMath.RandomBool;
			language = ukr ? VoiceLanguage.Ua : VoiceLanguage.Ru;
		}

		maxEndurance = generalSquadInfo.MaxEndurance;
		enduranceToStartRush = generalSquadInfo.EnduranceToStartRush;
		enduranceRecovery = generalSquadInfo.EnduranceRecovery;
		currentEndurance = maxEndurance;

		// Built after the team and type are known; it carries the identity sent with every move
		// and merge report.
		multiplayerInfo = new SquadMultplayerInfo(inTeam1, squadInfoType, MultiplayerSquadId);

		rangeOfShoot = transform.GetChild(0).GetComponent<SquadRangeOfShootScript>();
		rangeOfShoot.Initialize(generalSquadInfo, this);

		// A start offset drawn from the seeded state and shared by all five repeating actions
		// below. InstantiateSoldiers reseeds afterwards, so this draw must come first.
		int delay = UnityEngine.Random.Range(0, 6);
		InstantiateSoldiers(squadSeed, tag);
		SetAndInstantiateOfficer(squadSeed, tag);
		SetAndInstantiateFlagMan(squadSeed, tag);
		SetAndInstantiateFleitMan(squadSeed, tag);
		FormRandomPositionsWithOfficer = generalSquadInfo.FormRandomPositionsWithOfficer;

		// Staggered periodic work: member updates every 0.15 s, enemy-squad search every 0.5 s,
		// movement and rush check every second, targeting every 2 s, and enemy-near and friend
		// counts every 5 s.
		repeatingActions = new RepeatingAction[]
		{
			new RepeatingAction(SoldiersUpdateDeltaTime, UpdateSoldiersFixedUpdate, delay),
			new RepeatingAction(0.5f, FindEnemySquads, delay),
			new RepeatingAction(1f, UpdateIsMovingAndRushing, delay),
			new RepeatingAction(2f, UpdateSoldiersTargetToKill, delay),
			new RepeatingAction(5f, FiveSecondsUpdate, delay),
		};

		// Goes through the setter so the start target is clamped to the field before the first
		// layout.
		SquadTargetToMove = startTargetToMove;
		if (!createdInField)
		{
			AudioManager.instance.PlayVoiceStartBattleCry(Language, HasOfficer, inTeam1);
		}

		CheckSquadTargetToMove();
		CalculatePosOfSoldier();
		CheckIfSquadCanShoot();
		StartCoroutine(StartMoraleUp());
		// Squads spawned mid-battle repeat the clamp and layout and can jump straight to their
		// slots when TeleportToPosition is set.
		if (createdInField)
		{
			CheckSquadTargetToMove();
			CalculatePosOfSoldier();

			if (TeleportToPosition)
			{
				TeleportSquadToPosition();
			}
		}
		
		initializationFinished = true;
		SetAnimatorVisible(true);
		firstClickPosition = squadTargetToMove;
		timeToPerfomDoubleClick = timeToDoubleClick;
		if (activateOnStart)
		{
			ActivateThisSquad();
		}
		else
		{
			SetSelected(false);
		}
		// In multiplayer, squads of the team that is not locally controlled skip endurance drain
		// and recovery.
		if (LevelSettings.instance.IsMultiplayerLevel && AllSquadsScript.CurrentTeamIs1 != inTeam1)
		{
			infiniteEndurance = true;
		}

		CalculateCurrentSquadPosition();
		OnInitialize();
	}

	protected virtual void OnInitialize()
	{
	}
	
	protected virtual void OnUpdate(float deltaTime)
	{
	}

	protected virtual void OnSquadTargetToMoveChanged()
	{
	}

	/// <summary>
	/// Per-frame order: timed actions, shoot-range updaters, endurance, live center, double-click
	/// and scare timers, then the subclass hook.
	/// </summary>
	private void Update()
	{
		float deltaTime = Time.deltaTime;
		for (int i = 0; i < repeatingActions.Length; i++)
		{
			repeatingActions[i].Update(deltaTime);
		}

		rangeOfShoot.UpdateUpdaters(deltaTime);
		UpdateEndurance(deltaTime);
		CalculateCurrentSquadPosition();

		timeToPerfomDoubleClick -= deltaTime;
		timeSinceLastScare += deltaTime;
		OnUpdate(deltaTime);
	}

	/// <summary>
	/// Forwards the physics step to regular soldiers only; leaders get no CustomFixedUpdate call
	/// here.
	/// </summary>
	private void FixedUpdate()
	{
		float fixedDeltaTime = Time.fixedDeltaTime;
		for (int i = 0, count = Soldiers.Count; i < count; i++)
		{
			Soldiers[i].CustomFixedUpdate(fixedDeltaTime);
		}
	}

	/// <summary>
	/// Clears event subscribers and timers, then gives destroy callbacks a last run. Callbacks that
	/// already removed themselves during CheckSquadSize are not called twice.
	/// </summary>
	private void OnDestroy()
	{
		RangeUpdated = null;
		RangeChanged = null;
		for (int i = 0; i < repeatingActions.Length; i++)
		{
			repeatingActions[i] = null;
		}

		for (int i = squadDestroyedActions.Count - 1; i >= 0; i--)
		{
			squadDestroyedActions[i].Invoke(this);
		}

		squadDestroyedActions.Clear();
	}

	public void AddActionOnDestroy(Action<SquadScript> action)
	{
		squadDestroyedActions.Add(action);
	}

	public void RemoveActionOnDestroy(Action<SquadScript> action)
	{
		squadDestroyedActions.Remove(action);
	}

	/// <summary>
	/// Draws from [0, individual count + 10 × squad count). Indices below the individual count pick
	/// that enemy; the rest pick a random near squad and one of its members. For example, with 4
	/// individuals and 2 squads, the chance of an individual is 4 in 24. With both lists empty, the
	/// range is 0 to 0 and the result is null.
	/// </summary>
	public Killable GetRandomEnemy()
	{
		int nearEnemiesCount = nearEnemies.Count;
		int nearEnemySquadsCount = nearEnemySquads.Count;
		int randomIndex = UnityEngine.Random.Range(0, nearEnemiesCount + nearEnemySquadsCount * 10);
		if (nearEnemiesCount > 0 && randomIndex < nearEnemiesCount)
		{
			return nearEnemies[randomIndex];
		}
		if (nearEnemySquadsCount > 0)
		{
			return nearEnemySquads[UnityEngine.Random.Range(0, nearEnemySquadsCount)].GetRandomSoldier();
		}

		return null;
	}

	/// <summary>
	/// Draws across soldiers plus one slot per present leader. A value inside the soldier range
	/// returns that soldier. Otherwise, the distance from the range end picks a leader, falling
	/// back to the first present of fleitman, flagman and officer. Null is returned only when the
	/// squad has no members.
	/// </summary>
	public Killable GetRandomSoldier()
	{
		int soldiersCount = Soldiers.Count;
		int randomRange = soldiersCount + Convert.ToInt32(HasOfficer) + 
			Convert.ToInt32(HasFlagMan) + Convert.ToInt32(HasFleitMan);
		int randomValue = UnityEngine.Random.Range(0, randomRange);
		if (soldiersCount > 0 && randomValue < soldiersCount)
		{
			return Soldiers[randomValue];
		}

		int randomEndValue = randomRange - randomValue;
		if (randomEndValue == 0 && HasOfficer)
		{
			return officer;
		}

		if (randomEndValue == 1 && HasFlagMan)
		{
			return flagman;
		}

		if (randomEndValue == 2 && HasFleitMan)
		{
			return fleitman;
		}
		
		if (HasFleitMan)
		{
			return fleitman;
		}

		if (HasFlagMan)
		{
			return flagman;
		}
		
		if (HasOfficer)
		{
			return officer;
		}

		return null;
	}

	public void AddNewEnemy(Killable enemy)
	{
		nearEnemies.Add(enemy);
	}

	public bool RemoveEnemy(Killable enemy)
	{
		return nearEnemies.Remove(enemy);
	}

	/// <summary>
	/// Adds every living soldier, and each non-null leader, whose click zone contains the point. It
	/// returns early when the click is more than 25 units in x from the squad center.
	/// </summary>
	public void TryGetClickedSoldier(Vector2 clickPos, ref List<IClickable> clickedTargets)
	{
		if (Mathf.Abs(ActualCenterOfSquadX() - clickPos.x) > 25) return; // optimization!
		int soldiersCount = Soldiers.Count;
		for (int i = 0; i < soldiersCount; i++)
		{
			PvtSoldier soldier = Soldiers[i];
			if (soldier.IsAlive && soldier.ClickInSoldiersClickZone(clickPos))
			{
				clickedTargets.Add(soldier);
			}
		}

		if (officer != null && officer.ClickInSoldiersClickZone(clickPos)) clickedTargets.Add(officer);
		if (flagman != null && flagman.ClickInSoldiersClickZone(clickPos)) clickedTargets.Add(flagman);
		if (fleitman != null && fleitman.ClickInSoldiersClickZone(clickPos)) clickedTargets.Add(fleitman);
	}

	private void FiveSecondsUpdate()
	{
		UpdateEnemyIsNearState();
		CalculateFriendsNear();
	}

	/// <summary>
	/// Once per second: ends a finished rush, and for an active squad that has stopped, hides the
	/// click marker on the second consecutive idle check.
	/// </summary>
	private void UpdateIsMovingAndRushing()
	{
		bool isMoving = IsMoving();
		UpdateSquadIsRushing(isMoving);
		if (!isMoving && currentActiveState == SquadActiveState.Active)
		{
			if (needToTurnOffClickPosition)
			{
				SquadClickPosition.SetActive(false);
			}
			needToTurnOffClickPosition = true;
		}
	}

	/// <summary>
	/// A rush ends only when no member is moving any more. The soldiers drop back to normal speed,
	/// and the new state is reported without recomputing the layout.
	/// </summary>
	private void UpdateSquadIsRushing(bool isMoving)
	{
		if (!isRushing || isMoving)
		{
			return;
		}

		isRushing = false;
		SetRushSpeedForSoldiers(false);
		CalculatePosOfSoldier(true);
	}

	private bool IsMoving()
	{
		for (int i = Soldiers.Count, j = 0; j < i; j++)
		{
			if (Soldiers[j].IsMoving) return true;
		}

		if (HasOfficer && officer.IsMoving) return true;
		if (HasFlagMan && flagman.IsMoving) return true;
		if (HasFleitMan && fleitman.IsMoving) return true;

		return false;
	}

	/// <summary>
	/// Example with the inspector defaults: rushing drains 10 endurance in 10 s, and recovery at
	/// 0.5 per second refills it in 20 s. If endurance drops below zero, it is clamped and rush
	/// speed is switched off.
	/// </summary>
	private void UpdateEndurance(float deltaTime)
	{
		if (infiniteEndurance) return;
		float endurenceBeforeUpdate = currentEndurance;
		if (isRushing)
		{
			currentEndurance -= deltaTime;
			if (currentEndurance < 0)
			{
				currentEndurance = 0;
				SetRushSpeedForSoldiers(false);
				CalculatePosOfSoldier(true);
			}
		}
		else
		{
			currentEndurance += enduranceRecovery * deltaTime;
			if (currentEndurance > maxEndurance) currentEndurance = maxEndurance;
		}

		// The UI is touched only when the value actually changed, so a full, idle squad causes no
		// updates.
		if (endurenceBeforeUpdate != currentEndurance)
		{
			UpdateEnduranceInUI();
		}
	}

	/// <summary>
	/// Run every 0.15 s by a repeating action. Soldiers are walked from the end of the list, so one
	/// removing itself during its update does not skip another.
	/// </summary>
	private void UpdateSoldiersFixedUpdate()
	{
		for (int i = Soldiers.Count - 1; i >= 0; i--)
		{
			Soldiers[i].DoInFixedUpdate();
		}

		if (HasOfficer) officer.DoInFixedUpdate();
		if (HasFlagMan) flagman.DoInFixedUpdate();
		if (HasFleitMan) fleitman.DoInFixedUpdate();
	}

	/// <summary>
	/// Every 2 s: refreshes each member's kill target, rechecks the officer's fire permission while
	/// enemies are near, and then kills members that left the field.
	/// </summary>
	private void UpdateSoldiersTargetToKill()
	{
		for (int i = Soldiers.Count - 1; i >= 0; i--)
		{
			Soldiers[i].DoInSetTargetForKill();
		}

		if (HasOfficer)
		{
			officer.DoInSetTargetForKill();
			if (EnemyIsNearSquad)
			{
				CheckIfSquadCanShoot();
			}
		}

		if (HasFlagMan) flagman.DoInSetTargetForKill();
		if (HasFleitMan) fleitman.DoInSetTargetForKill();

		CheckSoldiersPositions();
	}

	/// <summary>
	/// Caches HasEnemies and pushes it to each regular soldier. Both the 0.5 s squad search and the
	/// 5 s update call it.
	/// </summary>
	private void UpdateEnemyIsNearState()
	{
		EnemyIsNearSquad = HasEnemies;
		for (int i = 0; i < Soldiers.Count; i++)
		{
			Soldiers[i].SetEnemyIsNear(EnemyIsNearSquad);
		}
	}

	/// <summary>
	/// Spawns startSize soldiers near the team start x. Each index reseeds Random, so its x jitter
	/// (±1) and y (−6.5 to 2.5) depend only on the seed and the index. Index 0 always reseeds with
	/// 0.
	/// </summary>
	private void InstantiateSoldiers(int squadSeed, string squadTag)
	{
		Soldiers = new List<PvtSoldier>(MaxSolidersInSquad);
		Func<Vector2, Transform, PvtSoldier> soldierCreationFunction = Pool.instance.GetSoldierCreationFunction(actualSoldiersType);
		SoldiersSquadInfo squadInfos = AllSquadsScript.GetTeamInfantrySquadsOfType(inTeam1, squadSpawnType);
		for (int i = 0; i < startSize; i++)
		{
			UnityEngine.Random.InitState(squadSeed / startSize * i);
			Vector2 soldierPosition = new Vector2(SquadStartPos + UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-6.5f, 2.5f));
			PvtSoldier soldier = soldierCreationFunction(soldierPosition, transform);
			Soldiers.Add(soldier);
			soldier.tag = squadTag;
			// Each soldier gets its own seed, the squad seed times its one-based index, and a
			// unique id from the team's squad info.
			soldier.seed = squadSeed * (i + 1);
			soldier.MultiplayerId = squadInfos.GetUniqueSoldierMultiplayerIndex();
			soldier.Initialize();
			soldier.SetFaceDirection();
		}
	}

	/// <summary>
	/// The officer spawns at the start x with a y drawn from the random state left by soldier
	/// spawning. Its presence clears the regular soldiers' CanShoot; CheckIfSquadCanShoot then sets
	/// the officer's SquadCanShoot.
	/// </summary>
	private void SetAndInstantiateOfficer(int squadSeed, string squadTag)
	{
		if (HasOfficer)
		{
			officer = Pool.instance.GetOfficer(new Vector3(SquadStartPos, UnityEngine.Random.Range(-6.5f, 2.5f), 0),
				transform).GetComponent<Officer>();
			officer.tag = squadTag;
			officer.seed = squadSeed * 65530;
			officer.MultiplayerId = 65530;
			officer.Initialize();
			SetSoldiersCanShootBool(false);
			officer.GetComponent<Animator>().runtimeAnimatorController = squadSpritesInfo.OfficerController;
		}
	}

	private void SetAndInstantiateFlagMan(int squadSeed, string squadTag)
	{
		if (HasFlagMan)
		{
			flagman = Pool.instance.GetFlagMan(new Vector3(SquadStartPos, UnityEngine.Random.Range(-6.5f, 2.5f), 0),
				transform).GetComponent<FlagMan>();
			flagman.tag = squadTag;
			flagman.seed = squadSeed * 65531;
			flagman.MultiplayerId = 0xFFFB;
			flagman.Initialize();
			flagman.GetComponent<Animator>().runtimeAnimatorController = squadSpritesInfo.FlagManController;
		}
	}

	private void SetAndInstantiateFleitMan(int squadSeed, string squadTag)
	{
		if (HasFleitMan)
		{
			fleitman = Pool.instance.GetFleitMan(new Vector3(SquadStartPos, UnityEngine.Random.Range(-6.5f, 2.5f), 0),
				transform).GetComponent<FleitMan>();
			fleitman.tag = squadTag;
			fleitman.seed = squadSeed * 65532;
			fleitman.MultiplayerId = 65532;
			fleitman.Initialize();
			fleitman.GetComponent<Animator>().runtimeAnimatorController = squadSpritesInfo.FleitManController;
		}
	}

	/// <summary>
	/// Handles a move order with double-click rush detection. If the window has expired, this click
	/// starts a new window at normal speed. A click inside the window starts a rush only when
	/// endurance exceeds the rush threshold and the click lands within 3 units of the first click.
	/// </summary>
	public void MoveTo(Vector2 position)
	{
		SquadTargetToMove = position;
		
		if (timeToPerfomDoubleClick <= 0)
		{
			SetRushSpeedForSoldiers(false);
			firstClickPosition = position;
			timeToPerfomDoubleClick = timeToDoubleClick;
		}
		else if (timeToPerfomDoubleClick > 0 && currentEndurance > enduranceToStartRush && VectorExtentions.Distance2D(firstClickPosition, position) < maxDistanceBetweenClicksToStartRush)
		{
			timeToPerfomDoubleClick = timeToDoubleClick;
			SetRushSpeedForSoldiers(true);
			float time = Time.time;
			// The charge voice is limited to once per timeBetweenRushVoice and plays only when the
			// first soldier is in camera view.
			if (lastVoiceTime + timeBetweenRushVoice < time && Soldiers.Count != 0 && 
				CachedMath.InCameraView(Soldiers[0].PositionX))
			{
				lastVoiceTime = time;
				AudioManager.instance.PlayVoiceCharge(Language);
			}
		}
		
		CalculatePosOfSoldier();
		ResetSoldiersCover();
	}

	/// <summary>
	/// Reports the move to the controller first, so a call with onlySendMultiplayerCall = true
	/// sends the state without laying out members. Otherwise it places two interleaved lines: even
	/// indices form one line and odd indices a second line shifted by DistBetwX. Leaders are then
	/// placed relative to the first soldier, the line center and the last soldier.
	/// </summary>
	public void CalculatePosOfSoldier(bool onlySendMultiplayerCall = false)
	{
		AllSquadsScript.SquadMoved(multiplayerInfo, squadTargetToMove, isRushing);
		if (onlySendMultiplayerCall)
		{
			return;
		}

		if (SquadClickPosition)
		{
			SquadClickPosition.transform.position = SquadTargetToMove;
		}

		int count = Soldiers.Count;
		if (count != 0)
		{
			bool isTeam2 = !inTeam1;
			bool isNotSitInSecondLine = !isTeam2;
			// Team 2 sits the even-indexed line and team 1 sits the odd-indexed line. Artillery
			// squads keep everyone standing.
			if (squadSpawnType == InfantrySquadType.Artillery)
			{
				isTeam2 = false;
				isNotSitInSecondLine = false;
			}

			float distanceToMoveOnXTo45;
			int halfCount = Soldiers.Count / 2;
			// The flagman offset grows with squad size: 10 soldiers give 2.4, negated for team 2.
			DistanceForFlagMan = 2.0f + Soldiers.Count*0.04f;
			if (CompareTag("Team2"))
			{
				DistanceForFlagMan = -DistanceForFlagMan;
			}
			float halfXDistance = DistBetwX / 2;
			// If the column would rise past 2.6, it is pinned to hang down from that edge, and the
			// diagonal offset is derived from how far the target sits from y = 3.
			if (SquadTargetToMove.y + halfCount * DistBetwY >= MaxHeightUpForSoldier)
			{
				distanceToMoveOnXTo45 = (Mathf.Abs(3f - SquadTargetToMove.y) / DistBetwY) * DistBetwXto45;
				for (int i = 0; i < count; i++)
				{
					Soldiers[i].FinalPosition.y = MaxHeightUpForSoldier - DistBetwY * i;
				}
			}
			else if (SquadTargetToMove.y - halfCount * DistBetwY <= MinHeightUpForSoldier)
			{
				// If the column would sink past −6.9, it is rebuilt upward from the bottom edge,
				// and the diagonal offset is derived from that shifted center.
				float fixedSquadPosY = MinHeightUpForSoldier + Soldiers.Count * DistBetwY;
				distanceToMoveOnXTo45 = (Mathf.Abs(fixedSquadPosY - SquadTargetToMove.y) / DistBetwY) * DistBetwXto45;
				for (int i = 0; i < count; i++)
				{
					Soldiers[i].FinalPosition.y = fixedSquadPosY - DistBetwY * i;
				}
			}
			else
			{
				// Normal case example: 10 soldiers, DistBetwY 0.3 and target y 0 give y values
				// 1.5, 1.2 and so on down to −1.2, with a diagonal offset of 0.2 × 5 = 1.0.
				distanceToMoveOnXTo45 = DistBetwXto45 * halfCount;
				for (int i = 0; i < count; i++)
				{
					Soldiers[i].FinalPosition.y = SquadTargetToMove.y + halfCount * DistBetwY - DistBetwY * i;
				}
			}

			// Facing is taken from the target moving right or left of the previous target, not
			// from the members' current positions.
			bool flip;
			//передвинули
			if (SquadTargetToMove.x > xPrevPos)
			{
				flip = false;
			}
			else
			{
				flip = true;
			}

			if (FormRandomPositionsWithOfficer)
			{
				// Reseeding from the seed plus the truncated target x makes the same target
				// reproduce the same random offsets.
				UnityEngine.Random.InitState(squadSeed + (int)squadTargetToMove.x);
				for (int i = 0; i < count; i += 2)
				{
					var soldier = Soldiers[i];
					soldier.IsSitting = isTeam2;
					soldier.SetFlipX(flip);
					soldier.FinalPosition.x = SquadTargetToMove.x + DistBetwXto45 * i -
						distanceToMoveOnXTo45 - halfXDistance + UnityEngine.Random.Range(-1.5f, 1f);
					soldier.TargetToMove = soldier.FinalPosition;
				}

				for (int i = 1; i < count; i += 2)
				{
					var soldier = Soldiers[i];
					soldier.IsSitting = isNotSitInSecondLine;
					soldier.SetFlipX(flip);
					soldier.FinalPosition.x = SquadTargetToMove.x + DistBetwXto45 * i + DistBetwX -
						distanceToMoveOnXTo45 - halfXDistance + UnityEngine.Random.Range(-1f, 1.5f);
					soldier.TargetToMove = soldier.FinalPosition;
				}
			}
			else
			{
				// With the defaults, soldier 0 lands at target.x − 1.5 and soldier 1 at target.x −
				// 0.3, a 1.2 gap between the two lines.
				for (int i = 0; i < count; i += 2)
				{
					var soldier = Soldiers[i];
					soldier.IsSitting = isTeam2;
					soldier.SetFlipX(flip);
					soldier.FinalPosition.x = SquadTargetToMove.x + DistBetwXto45 * i -
						distanceToMoveOnXTo45 - halfXDistance;
					soldier.TargetToMove = soldier.FinalPosition;
				}

				for (int i = 1; i < count; i += 2)
				{
					var soldier = Soldiers[i];
					soldier.IsSitting = isNotSitInSecondLine;
					soldier.SetFlipX(flip);
					soldier.FinalPosition.x = SquadTargetToMove.x + DistBetwXto45 * i + DistBetwX -
						distanceToMoveOnXTo45 - halfXDistance;
					soldier.TargetToMove = soldier.FinalPosition;
				}
			}

			if (HasOfficer)
			{
				Vector2 officerPos = Soldiers[0].TargetToMove;
				officerPos.x += CalculateDistanceForOfficer();
				officer.FinalPosition = officerPos;
				officer.TargetToMove = officerPos;
			}

			if (HasFlagMan)
			{
				Vector2 centerOfSquadTargetToMove = GetCenterOfSquadTargetToMove();
				centerOfSquadTargetToMove.x += DistanceForFlagMan;
				flagman.FinalPosition = centerOfSquadTargetToMove;
				flagman.TargetToMove = centerOfSquadTargetToMove;
			}

			if (HasFleitMan)
			{
				Vector2 lastSoldierPos = Soldiers[Soldiers.Count - 1].TargetToMove;
				lastSoldierPos.x += GetDistanceForFleitMan();
				fleitman.FinalPosition = lastSoldierPos;
				fleitman.TargetToMove = lastSoldierPos;
			}
		}
		else
		{
			// With no regular soldiers left, leaders gather around the target directly. The
			// officer goes 1.5 units to the right, and the fleitman is offset by
			// GetDistanceForFleitMan.
			if (HasFlagMan)
			{
				flagman.FinalPosition = SquadTargetToMove;
				flagman.TargetToMove = flagman.FinalPosition;
			}

			if (HasFleitMan)
			{
				fleitman.FinalPosition = new Vector2(SquadTargetToMove.x - GetDistanceForFleitMan(), SquadTargetToMove.y);
				fleitman.TargetToMove = fleitman.FinalPosition;
			}

			if (HasOfficer)
			{
				officer.FinalPosition = new Vector2(SquadTargetToMove.x + 1.5f, SquadTargetToMove.y);
				officer.TargetToMove = officer.FinalPosition;
			}
		}

		// Saved after the layout so the next move compares its facing against this target.
		xPrevPos = SquadTargetToMove.x;
		OnSquadTargetToMoveChanged();
	}

	/// <summary>
	/// Moves all members straight to their assigned slots, informs the shoot-range object, and
	/// fixes draw order over the next frames.
	/// </summary>
	private void TeleportSquadToPosition()
	{
		for (int i = 0; i < Soldiers.Count; i++)
		{
			Soldiers[i].Teleport(!inTeam1);
		}

		if (HasOfficer)
		{
			officer.Teleport(!inTeam1);
		}

		if (HasFlagMan)
		{
			flagman.Teleport(!inTeam1);
		}

		if (HasFleitMan)
		{
			fleitman.Teleport(!inTeam1);
		}

		rangeOfShoot.Teleport();

		StartCoroutine(SetLateSortingOrder());
	}

	private IEnumerator SetLateSortingOrder()
	{
		// разбиты на 2к кадра DistributedSortingOrder плавающие занчения которые нужно поправить разными кадрами
		yield return null;
		yield return null;
		for (int i = 0; i < Soldiers.Count; i++)
		{
			Soldiers[i].LayerOrder();
		}

		if (HasOfficer)
		{
			officer.LayerOrder();
		}

		if (HasFlagMan)
		{
			flagman.LayerOrder();
		}

		if (HasFleitMan)
		{
			fleitman.LayerOrder();
		}
	}

	/// <summary>
	/// Team 1 uses the inspector distance directly. Team 2 mirrors it and adds one line spacing,
	/// because the first soldier stands in the back line.
	/// </summary>
	private float CalculateDistanceForOfficer()
	{
		float offset;
		if (gameObject.CompareTag("Team1"))
		{
			offset = DistanceForOfficer;
		}
		else
		{
			offset = -DistanceForOfficer + DistBetwX;
		}

		return offset;
	}

	/// <summary>
	/// Adds or subtracts one extra unit depending on which line the last soldier stands in, decided
	/// by the parity of the count. Odd counts end on an even index, even counts on an odd index.
	/// Team 2 mirrors the sign.
	/// </summary>
	private float GetDistanceForFleitMan()
	{
		float distance;
		if (inTeam1)
		{
			if (Soldiers.Count % 2 == 1)
			{
				distance = 1f + DistanceForFleitMan;
			}
			else
			{
				distance = DistanceForFleitMan;
			}
		}
		else
		{
			if (Soldiers.Count % 2 == 0)
			{
				distance = -DistanceForFleitMan;
				distance -= 1;
			}
			else
			{
				distance = -DistanceForFleitMan;
			}
		}

		return distance;
	}

	/// <summary>
	/// Midpoint of the first and last soldiers' targets, or the zero vector when there are none.
	/// </summary>
	public Vector2 GetCenterOfSquadTargetToMove()
	{
		Vector2 returnPos = Vector2.zero;
		int count = Soldiers.Count;
		if (count != 0)
		{
			Vector2 startSoldierPosition = Soldiers[0].TargetToMove;
			Vector2 endSoldierPosition = Soldiers[count - 1].TargetToMove;
			returnPos.x = (startSoldierPosition.x + endSoldierPosition.x) * 0.5f;
			returnPos.y = (startSoldierPosition.y + endSoldierPosition.y) * 0.5f;
		}

		return returnPos;
	}

	public float DistanceBetweenFirstAndLastSoldier
	{
		get
		{
			if (Soldiers.Count == 0)
			{
				return 0;
			}

			return Mathf.Abs(Soldiers[0].PositionX - Soldiers[Soldiers.Count - 1].PositionX);
		}
	}

	public Vector2 Position => actualPositionOfSquad;
	public float PositionX => actualPositionOfSquad.x;

	public float ActualCenterOfSquadX()
	{
		return actualPositionOfSquad.x;
	}

	public Vector2 ActualCenterOfSquad()
	{
		return actualPositionOfSquad;
	}

	/// <summary>
	/// Live center as the midpoint of the first and last soldiers' actual positions. Empty squads
	/// fall back to the officer, then fleitman, then flagman. With no members at all, the previous
	/// value is kept.
	/// </summary>
	private void CalculateCurrentSquadPosition()
	{
		if (Soldiers.Count != 0)
		{
			Vector2 startSoldierPosition = Soldiers[0].Position;
			Vector2 endSoldierPosition = Soldiers[Soldiers.Count - 1].Position;
			actualPositionOfSquad.x = (startSoldierPosition.x + endSoldierPosition.x) * 0.5f;
			actualPositionOfSquad.y = (startSoldierPosition.y + endSoldierPosition.y) * 0.5f;
		}
		else if (HasOfficer)
		{
			actualPositionOfSquad = officer.Position;
		}
		else if (fleitman)
		{
			actualPositionOfSquad = fleitman.Position;
		}
		else if (flagman)
		{
			actualPositionOfSquad = flagman.Position;
		}
	}

	public void ResetSoldiersCover()
	{
		for (int i = 0; i < Soldiers.Count; i++)
		{
			Soldiers[i].ResetCover();
		}

		if (HasFlagMan) flagman.ResetCover();
		if (HasFleitMan) fleitman.ResetCover();
		if (HasOfficer) officer.ResetCover();
	}

	/// <summary>
	/// Skipped while recovering from a scare. Covers within 12.5 units in x of the center are
	/// offered to every member not yet fully covered. The early break assumes AllCovers is ordered
	/// by increasing x.
	/// </summary>
	public void TryFindCovers()
	{
		if (timeSinceLastScare < timeToRecoverFromScare)
		{
			return;
		}
		int coversCount = AllCoversManager.instance.AllCovers.Count;
		int soldiersCount = Soldiers.Count;
		float squadPosX = ActualCenterOfSquadX();
		for (int i = 0; i < coversCount; i++)
		{
			CoverManager cover = AllCoversManager.instance.AllCovers[i];
			float coverX = cover.PositionX;
			if (coverX < squadPosX - 12.5f)
			{
				continue;
			}

			if (coverX > squadPosX + 12.5f)
			{
				break;
			}
			
			for (int j = 0; j < soldiersCount; j++)
			{
				PvtSoldier soldier = Soldiers[j];
				if (!soldier.HasFullCover)
					soldier.TryGoToCover(cover);
			}

			if (HasFlagMan && !flagman.HasFullCover) flagman.TryGoToCover(cover);
			if (HasFleitMan && !fleitman.HasFullCover) fleitman.TryGoToCover(cover);
			if (HasOfficer && !officer.HasFullCover) officer.TryGoToCover(cover);
		}
	}

	/// <summary>
	/// Rebuilds each bayonet-capable member's list of enemies in reach and returns a rough work
	/// count. For example, 3 near entries, 8 candidates, 10 soldiers and an officer give 3 + 80 + 8
	/// = 91.
	/// </summary>
	public int TryFindCloserEnemies()
	{
		if (!initializationFinished)
		{
			return 0;
		}

		int complexity = FillClosestEnemies();
		int soldiersCount = Soldiers.Count;
		int enemiesCount = closestEnemies.Count;
		for (int i = 0; i < soldiersCount; i++)
		{
			PvtSoldier soldier = Soldiers[i];
			soldier.ClearAllCloserEnemies();
			FindCloserEnemiesFor(soldier);
		}

		complexity += enemiesCount * soldiersCount;

		if (HasFlagMan)
		{
			flagman.ClearAllCloserEnemies();
			FindCloserEnemiesFor(flagman);
			complexity += enemiesCount;
		}

		if (HasFleitMan)
		{
			fleitman.ClearAllCloserEnemies();
			FindCloserEnemiesFor(fleitman);
			complexity += enemiesCount;
		}

		if (HasOfficer)
		{
			officer.ClearAllCloserEnemies();
			FindCloserEnemiesFor(officer);
			complexity += enemiesCount;
		}

		return complexity;
	}

	/// <summary>
	/// Collects candidates within 6 units in x: individual enemies, skipping nulls, plus every
	/// member of near enemy squads. It returns the number of entries scanned, not the number kept.
	/// </summary>
	private int FillClosestEnemies()
	{
		int result = 0;
		float squadX = ActualCenterOfSquadX();
		closestEnemies.Clear();
		int nearEnemiesCount = nearEnemies.Count;
		result += nearEnemiesCount;
		for (int i = 0; i < nearEnemiesCount; i++)
		{
			Killable enemy = nearEnemies[i];
			if (enemy == null)
			{
				continue;
			}
			
			if (CachedMath.PositionInBounds(enemy.Position.x, squadX, 6f))
			{
				closestEnemies.Add(enemy);
			}
		}

		int nearEnemySquadsCount = nearEnemySquads.Count;
		result += nearEnemySquadsCount;
		for (int i = 0; i < nearEnemySquadsCount; i++)
		{
			SquadScript squad = nearEnemySquads[i];
			if (CachedMath.PositionInBounds(squad.ActualCenterOfSquadX(), squadX, 6f))
			{
				squad.FillListWithSoldiers(ref closestEnemies);
			}
		}

		return result;
	}

	/// <summary>
	/// Appends members in a fixed order: soldiers first, then officer, flagman and fleitman.
	/// </summary>
	public void FillListWithSoldiers(ref List<Killable> list)
	{
		int soldiersCount = Soldiers.Count;
		for (int i = 0; i < soldiersCount; i++)
		{
			list.Add(Soldiers[i]);
		}

		if (HasOfficer) list.Add(officer);
		if (HasFlagMan) list.Add(flagman);
		if (HasFleitMan) list.Add(fleitman);
	}

	/// <summary>
	/// Checks candidates against a rectangle centered on the member and sized by its bayonet search
	/// area. For example, a member at (10, 0) with size (2, 1) spans x 9–11 and y −0.5 to 0.5.
	/// Candidates flagged IgnoreBayonet are skipped.
	/// </summary>
	private void FindCloserEnemiesFor<T>(T soldier) where T : GeneralSettings
	{
		if (!soldier.hasBayonetScript)
		{
			return;
		}

		Vector2 soldierPosition = soldier.Position;
		Vector2 searchSize = soldier.BayonetScript.SearchSize;
		topLeftPosition.x = soldierPosition.x - searchSize.x / 2;
		topLeftPosition.y = soldierPosition.y + searchSize.y / 2;
		bottomRightPosition.x = topLeftPosition.x + searchSize.x;
		bottomRightPosition.y = topLeftPosition.y - searchSize.y;
		int closestEnemiesCount = closestEnemies.Count;
		for (int i = 0; i < closestEnemiesCount; i++)
		{
			Killable enemy = closestEnemies[i];
			if (enemy.IgnoreBayonet)
			{
				continue;
			}
			Vector2 enemyPosition = enemy.Position;

			if (CachedMath.PositionInsideRectangleCorners(enemyPosition, topLeftPosition, bottomRightPosition))
			{
				soldier.AddSoldierToCloserEnemies(enemy);
			}
		}
	}

	/// <summary>
	/// When the squad is selected, the click marker shows only while members are still moving. When
	/// it is deselected, the marker is always hidden.
	/// </summary>
	public void SetSelected(bool value)
	{
		SetRenderOfActiveSprite(value);
		if (value) // делаем отряд выбранным
		{
			if (IsMoving())
			{
				SquadClickPosition.SetActive(true);
				SquadClickPosition.transform.position = SquadTargetToMove;
				needToTurnOffClickPosition = false;
			}
		}
		else
		{
			SquadClickPosition.SetActive(false);
		}
	}

	private void SetRenderOfActiveSprite(bool value)
	{
		for (int i = 0; i < Soldiers.Count; i++)
		{
			Soldiers[i].SetRenderOfActiveSprite(value);
		}

		if (HasFlagMan) flagman.SetRenderOfActiveSprite(value);
		if (HasFleitMan) fleitman.SetRenderOfActiveSprite(value);
		if (HasOfficer) officer.SetRenderOfActiveSprite(value);
	}

	/// <summary>
	/// Sets the squad flag and each member's speed mode, and passes the state to the shoot-range
	/// object.
	/// </summary>
	public void SetRushSpeedForSoldiers(bool rush)
	{
		isRushing = rush;
		for (int i = 0; i < Soldiers.Count; i++)
		{
			Soldiers[i].SetRush(rush);
		}

		if (HasOfficer) officer.SetRush(rush);
		if (HasFlagMan) flagman.SetRush(rush);
		if (HasFleitMan) fleitman.SetRush(rush);
		rangeOfShoot.SetRush(rush);
	}

	/// <summary>
	/// Destroy callback subscribed on enemy squads. It drops the dying squad from the near list and
	/// unsubscribes itself from that squad.
	/// </summary>
	private void OnSquadDestroyed(SquadScript squad)
	{
		nearEnemySquads.Remove(squad);
		squad.RemoveActionOnDestroy(onSquadDestroyedAction);
	}

	/// <summary>
	/// Every 0.5 s, scans all enemy squads within half the current shoot range. Newcomers are added
	/// once with a destroy callback and trigger a fire-permission check; squads that have left are
	/// removed and unsubscribed.
	/// </summary>
	private void FindEnemySquads()
	{
		float squadRange = rangeOfShoot.CurrentSize / 2;
		float squadX = ActualCenterOfSquadX();
		IReadOnlyList<SoldiersSquadInfo> enemySquads = AllSquadsScript.GetTeamInfantrySquads(!inTeam1);
		foreach (SoldiersSquadInfo enemySquadsCollection in enemySquads)
		{
			for (int i = enemySquadsCollection.Count - 1; i >= 0; i--)
			{
				SquadScript squad = enemySquadsCollection[i];
				if (CachedMath.PositionInBounds(squad.ActualCenterOfSquadX(), squadX, squadRange))
				{
					if (!nearEnemySquads.Contains(squad))
					{
						nearEnemySquads.Add(squad);
						squad.AddActionOnDestroy(onSquadDestroyedAction);
						CheckIfSquadCanShoot();
					}
				}
				else if (nearEnemySquads.Remove(squad))
				{
					squad.RemoveActionOnDestroy(onSquadDestroyedAction);
				}
			}
		}
		UpdateEnemyIsNearState();
	}

	/// <summary>
	/// Every 5 s, counts this squad's members plus weighted friendly squads nearby.
	/// </summary>
	private void CalculateFriendsNear()
	{
		FriendsNear = Soldiers.Count + Convert.ToInt32(HasOfficer) + Convert.ToInt32(HasFlagMan)
			+ Convert.ToInt32(HasFleitMan);
		float squadPosition = ActualCenterOfSquadX();
		FriendsNear += FriendsCountInArea(AllSquadsScript.GetTeamInfantrySquads(inTeam1), squadPosition);
	}

	/// <summary>
	/// Skips itself and weighs each friendly squad within friendSearchRadius in x as soldiers + 7
	/// per officer + 2 per flagman + 3 per fleitman. For example, 12 soldiers with an officer count
	/// as 19.
	/// </summary>
	private int FriendsCountInArea(SoldiersSquadInfo[] allInfantrySquads, float currentSquadPosition)
	{
		int friendsNearCount = 0;
		for (int i = 0; i < allInfantrySquads.Length; i++)
		{
			SoldiersSquadInfo allInfantrySquad = allInfantrySquads[i];
			for (int j = allInfantrySquad.Count - 1; j >= 0; j--)
			{
				SquadScript squad = allInfantrySquad[j];
				if (squad == this)
				{
					continue;
				}

				if (CachedMath.PositionInBounds(squad.ActualCenterOfSquadX(), currentSquadPosition, friendSearchRadius))
				{
					friendsNearCount += squad.Soldiers.Count + Convert.ToInt32(squad.HasOfficer) * 7 +
						Convert.ToInt32(squad.HasFlagMan) * 2 + Convert.ToInt32(squad.HasFleitMan) * 3;
				}
			}
		}

		return friendsNearCount;
	}

	/// <summary>
	/// Runs the empty-squad check first. For a selected squad it then refreshes the UI: the exact
	/// counts for a single selection, or type totals for a multiple selection.
	/// </summary>
	public void ResetCountSoldierInSquad()
	{
		CheckSquadSize();
		if (IsActive == SquadActiveState.NotActive)
		{
			return;
		}
		
		int squadsCount = SelectedSquads.SquadsCount;
		SquadInfo squadInfo = SquadInfo;
		if (squadsCount == 1)
		{
			SquadInformationUI.Instance.UpdateSoldiersCount(squadInfo);
		}
		else if (squadsCount > 1)
		{
			SquadInformationUI.Instance.UpdateMultipleSquadsInfoOfType(squadInfoType);
		}
	}

	/// <summary>
	/// When every member is gone, this runs once: it invokes destroy callbacks, tells the
	/// controller to destroy the squad, and drops it from the selection.
	/// </summary>
	public void CheckSquadSize()
	{
		if (Soldiers.Count == 0 && !HasFlagMan && !HasFleitMan && !HasOfficer && !destroyed)
		{
			destroyed = true;
			for (int i = squadDestroyedActions.Count - 1; i >= 0; i--)
			{
				squadDestroyedActions[i](this);
			}

			AllSquadsScript.DestroySquad(this, true);
			if (IsActive != SquadActiveState.NotActive)
			{ 
				AllSquadsScript.SelectedSquads.RemoveSquad(this);
			}
		}
	}

	public void CheckOtherSquadsForEmptySlots()
	{
		StartCoroutine(CheckOtherSquadsForEmptySlotsRoutine());
	}

	/// <summary>
	/// Waits 0.2 s, then asks the controller which squads of this team could merge with this
	/// composition near this x.
	/// </summary>
	private IEnumerator CheckOtherSquadsForEmptySlotsRoutine()
	{
		yield return CachedWaitTime.PointTwoSeconds;
		AllSquadsScript.CheckSquadsForAddSoldiers(inTeam1, Soldiers.Count, HasFlagMan,
			HasFleitMan, HasOfficer, squadSpawnType,
			ActualCenterOfSquadX());
	}

	public bool CanAddSquad(SquadScript squadToAdd)
	{
		return CanAddSquad(squadToAdd.Soldiers.Count, squadToAdd.HasFlagMan, squadToAdd.HasFleitMan, 
			squadToAdd.HasOfficer, squadToAdd.ActualCenterOfSquadX());
	}

	/// <summary>
	/// A merge needs a combined soldier count no larger than the limit, centers less than 30 units
	/// apart, and no leader role held by both squads. For example, 20 + 6 soldiers fail the 25
	/// limit, and two officers also fail.
	/// </summary>
	public bool CanAddSquad(int soldiersAdd, bool otherSquadHasFlagMan, bool otherSquadHasFleitMan,
		bool otherSquadHasOfficer, float squadPositionX)
	{
		if (Soldiers.Count + soldiersAdd <= MaxSolidersInSquad && Math.Abs(squadPositionX - ActualCenterOfSquadX()) < 30)
		{
			if ((!HasFlagMan && !otherSquadHasFlagMan) || HasFlagMan != otherSquadHasFlagMan)
			{
				if ((!HasFleitMan && !otherSquadHasFleitMan) || HasFleitMan != otherSquadHasFleitMan)
				{
					if ((!HasOfficer && !otherSquadHasOfficer) || HasOfficer != otherSquadHasOfficer)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	public void CheckIfSquadCanAddSoldiers(int soldiersAdd, bool otherSquadHasFlagMan, bool otherSquadHasFleitMan, 
		bool otherSquadHasOfficer, float squadPositionX)
	{
		if (CanAddSquad(soldiersAdd, otherSquadHasFlagMan, otherSquadHasFleitMan, otherSquadHasOfficer, squadPositionX))
		{
			SetRenderOfAddSquad(true);
		}
	}

	/// <summary>
	/// Stores the merge flag read by DoubleClickAddSquads and toggles the merge sign on every
	/// member.
	/// </summary>
	public void SetRenderOfAddSquad(bool value)
	{
		canAddSquad = value;
		for (int i = 0; i < Soldiers.Count; i++)
		{
			Soldiers[i].SetRenderOfAddSquadSign(value);
		}

		if (HasFlagMan)
		{
			flagman.SetRenderOfAddSquadSign(value);
		}

		if (HasFleitMan && fleitman != null)
		{
			fleitman.SetRenderOfAddSquadSign(value);
		}

		if (HasOfficer)
		{
			officer.SetRenderOfAddSquadSign(value);
		}
	}

	/// <summary>
	/// The first call starts a 0.2 s window. Any further call inside that window marks a second
	/// click, so a double click merges the first selected squad into this one.
	/// </summary>
	public void TryAddSquads()
	{
		if (!AddRoutineStarted)
		{
			StartCoroutine(DoubleClickAddSquads());
			SecondClick = false;
		}
		else
		{
			SecondClick = true;
		}
	}

	private IEnumerator DoubleClickAddSquads()
	{
		AddRoutineStarted = true;
		yield return CachedWaitTime.GetWaitTime(HoldTimeForAdd);
		if (SecondClick && canAddSquad)
		{
			AddSquad((SquadScript)AllSquadsScript.SelectedSquads.FirstSquad, true, true, true);
			SecondClick = false;
		}

		AddRoutineStarted = false;
	}

	/// <summary>
	/// Merges another squad's members into this one and then removes the other squad. If the other
	/// squad has the smaller multiplayer id, the call is reversed, so the survivor is always the
	/// lower id whichever squad starts the merge. Leaders are adopted only for roles this squad
	/// lacks.
	/// </summary>
	public void AddSquad(SquadScript addingSquad, bool activateNewSquad, bool updatePosition, bool invokeEvent)
	{
		if (addingSquad != null)
		{
			if (addingSquad.MultiplayerSquadId < MultiplayerSquadId)
			{
				addingSquad.AddSquad(this, activateNewSquad, updatePosition, invokeEvent);
				return;
			}
			SetAnimatorVisible(true);
			
			if (invokeEvent)
			{
				AllSquadsScript.SquadsAdded(addingSquad.MultiplayerInfo, multiplayerInfo, updatePosition);
			}

			// Each soldier is reparented and pointed at this squad's object, so it reports to this
			// squad from now on.
			for (int i = 0; i < addingSquad.Soldiers.Count; i++)
			{
				Soldiers.Add(addingSquad.Soldiers[i]);
				addingSquad.Soldiers[i].transform.SetParent(transform);
				addingSquad.Soldiers[i].SetHeadSquadForSoldier(gameObject);
			}

			if (!HasFlagMan && addingSquad.HasFlagMan)
			{
				HasFlagMan = true;
				flagman = addingSquad.flagman;
				flagman.transform.SetParent(transform);
				flagman.SetHeadSquadForSoldier(gameObject);
			}

			if (!HasFleitMan && addingSquad.HasFleitMan)
			{
				HasFleitMan = true;
				fleitman = addingSquad.fleitman;
				fleitman.transform.SetParent(transform);
				fleitman.SetHeadSquadForSoldier(gameObject);
			}

			if (!HasOfficer && addingSquad.HasOfficer)
			{
				HasOfficer = true;
				officer = addingSquad.officer;
				officer.transform.SetParent(transform);
				officer.SetHeadSquadForSoldier(gameObject);
				SetSoldiersCanShootBool(false);
			}

			ResetCountSoldierInSquad();
			if (updatePosition)
			{
				CalculatePosOfSoldier();
				ResetSoldiersCover();
			}
			// Removed only after all members have moved over and the layout is refreshed.
			addingSquad.DestroyThisGameObject();
			if (activateNewSquad)
			{
				ActivateThisSquad();
			}
		}
	}

	/// <summary>
	/// Asks the controller to remove the squad with a false flag, unlike the emptied-squad path,
	/// and clears it from the selection if it was selected.
	/// </summary>
	public void DestroyThisGameObject()
	{
		AllSquadsScript.DestroySquad(this, false);
		if (IsActive != SquadActiveState.NotActive)
		{ 
			AllSquadsScript.SelectedSquads.RemoveSquad(this);
		}
	}

	public void ActivateThisSquad()
	{
		AllSquadsScript.SelectedSquads.SetActiveSquad(this);
		CheckOtherSquadsForEmptySlots();
	}

	private SelectedSquads SelectedSquads => AllSquadsController.instance.SelectedSquads;

	public void SetSoldiersCanShootBool(bool value)
	{
		int soldierCount = Soldiers.Count;
		for (int i = 0; i < soldierCount; i++)
		{
			Soldiers[i].CanShoot = value;
		}
	}

	/// <summary>
	/// With an officer present, the squad may fire once at least 70% of its soldiers have ammo. For
	/// example, 10 soldiers need 7 with ammo. A squad with no soldiers is refused, and squads
	/// without an officer are left unchanged.
	/// </summary>
	public void CheckIfSquadCanShoot()
	{
		if (!initializationFinished)
		{
			return;
		}

		int howMuchSoldiersCanShoot = 0;
		if (HasOfficer)
		{
			int soldiersCount = Soldiers.Count;
			for (int i = 0; i < soldiersCount; i++)
			{
				if (Soldiers[i].HasAmmo)
				{
					howMuchSoldiersCanShoot++;
				}
			}

			if (soldiersCount != 0 && howMuchSoldiersCanShoot >= (soldiersCount * 0.7f))
			{
				officer.SquadCanShoot = true;
			}
			else
			{
				officer.SquadCanShoot = false;
			}
		}
	}

	/// <summary>
	/// Clamps the target y to [−7, 3]. A target left of x = −6 or right of CameraEndPose + 6 is
	/// mapped through CachedMath to the field's bottom-left or top-right edge and replaced when it
	/// is still outside.
	/// </summary>
	private void CheckSquadTargetToMove()
	{
		squadTargetToMove.y = Mathf.Clamp(SquadTargetToMove.y, -7f, 3f);
		float x = 6f;
		float startPosX = 0 - x;
		float endPosX = LevelSettings.instance.CameraEndPose + x;
		if (SquadTargetToMove.x < startPosX) // если слишком влево
		{
			Vector2 mitXminY = CachedMath.PositionInNonStraightLoineToOrigin(squadTargetToMove, -7f);
			if (mitXminY.x < startPosX)
			{
				Vector2 point = new Vector2(startPosX, -7f);
				squadTargetToMove = CachedMath.GetPositionInNonstarightLine(point, squadTargetToMove.y);
			}
		}
		else if (SquadTargetToMove.x > endPosX) // если слишком вправо
		{
			Vector2 maxXmaxY = CachedMath.PositionInNonStraightLoineToOrigin(squadTargetToMove, maxHeightUpForClick);
			if (maxXmaxY.x > endPosX)
			{
				Vector2 point = new Vector2(endPosX, maxHeightUpForClick);
				squadTargetToMove = CachedMath.GetPositionInNonstarightLine(point, squadTargetToMove.y);
			}
		}
	}

	/// <summary>
	/// Writes x to −35 or CameraEndPose + 35 directly, bypassing the setter's clamp. Members
	/// walking there cross the kill lines that CheckSoldiersPositions enforces.
	/// </summary>
	private void SquadGoToBase()
	{
		if (inTeam1)
		{
			squadTargetToMove.x = -35;
			CalculatePosOfSoldier();
			ResetSoldiersCover();
		}
		else
		{
			squadTargetToMove.x = LevelSettings.instance.CameraEndPose + 35;
			CalculatePosOfSoldier();
			ResetSoldiersCover();
		}
	}

	/// <summary>
	/// Members beyond endPos on the right or below −30 on the left are killed through Shooted,
	/// passing whether this is the main player.
	/// </summary>
	private void CheckSoldiersPositions()
	{
		bool mainPlayer = LevelSettings.instance.IsMainPlayer;
		for (int i = 0; i < Soldiers.Count; i++)
		{
			if (Soldiers[i].PositionX > endPos || Soldiers[i].PositionX < -30)
			{
				Soldiers[i].Shooted(mainPlayer);
			}
		}

		if (HasOfficer)
		{
			if (officer.PositionX > endPos || officer.PositionX < -30)
			{
				officer.Shooted(mainPlayer);
			}
		}

		if (HasFlagMan)
		{
			if (flagman.PositionX > endPos || flagman.PositionX < -30)
			{
				flagman.Shooted(mainPlayer);
			}
		}

		if (HasFleitMan)
		{
			if (fleitman.PositionX > endPos || fleitman.PositionX < -30)
			{
				fleitman.Shooted(mainPlayer);
			}
		}
	}

	/// <summary>
	/// Starts at 15 plus the soldier count and drops by 2 every 5 s until it turns negative. For
	/// example, 10 soldiers give 25, which takes 13 steps, or 65 s.
	/// </summary>
	private IEnumerator StartMoraleUp()
	{
		MoraleFromStart = 15 + Soldiers.Count;
		while (MoraleFromStart >= 0)
		{
			yield return CachedWaitTime.GetWaitTime(5f);
			MoraleFromStart -= 2;
		}
	}

	private IEnumerator PlaySurrenderSounds()
	{
		playSurrender = true;
		yield return CachedWaitTime.PointOneSeconds;
		// The loop bound is a fresh random draw each time the condition is checked, up to 35% of
		// the soldier count.
		for (int i = 0; i < UnityEngine.Random.Range(0, (int)(Soldiers.Count * 0.35f)); i++)
		{
			yield return CachedWaitTime.GetRandomWaitTimeInRange(0, 1f);
			if (CachedMath.InCameraView(Soldiers[0].transform.position.x))
			{
				AudioManager.instance.PlayVoiceSurrender(Language);
			}
		}

		yield return CachedWaitTime.GetWaitTime(5f);
		playSurrender = false;
	}

	/// <summary>
	/// Seeded by the index and squad seed, so the same index gives the same choice. Branch 0 scans
	/// first to last, then the officer; branch 1 scans last to first, then the officer; branch 2
	/// checks the officer first.
	/// </summary>
	public Vector2 GetFightPosition(int multiplayerIndex)
	{
		UnityEngine.Random.InitState(multiplayerIndex * squadSeed);
		int rand = UnityEngine.Random.Range(0, 3);

		if (rand == 0)
		{
			for (int i = 0; i < Soldiers.Count; i++)
			{
				if (Soldiers[i].BayonetFighting)
				{
					return Soldiers[i].GetEnemyPosition();
				}
			}

			if (HasOfficer && officer.BayonetFighting)
			{
				return officer.GetEnemyPosition();
			}
		}
		else if (rand == 1)
		{
			for (int i = Soldiers.Count - 1; i >= 0; i--)
			{
				if (Soldiers[i].BayonetFighting)
				{
					return Soldiers[i].GetEnemyPosition();
				}
			}

			if (HasOfficer && officer.BayonetFighting)
			{
				return officer.GetEnemyPosition();
			}
		}
		else
		{
			if (HasOfficer && officer.BayonetFighting)
			{
				return officer.GetEnemyPosition();
			}

			for (int i = 0; i < Soldiers.Count; i++)
			{
				if (Soldiers[i].BayonetFighting)
				{
					return Soldiers[i].GetEnemyPosition();
				}
			}
		}

		// Sentinel position returned when no member is in a bayonet fight.
		return new Vector2(-100, -100);
	}

	/// <summary>
	/// Throttled by delayBetweenScares and seeded, so the same seed scatters soldiers the same way.
	/// Each soldier whose slot or current target lies within maxDistanceToScare is pushed directly
	/// away from the blast.
	/// </summary>
	public void ScareByExplosion(Vector2 explosionPosition, int scareSeed)
	{
		if (timeSinceLastScare < delayBetweenScares)
		{
			return;
		}
		UnityEngine.Random.InitState(scareSeed);
		timeSinceLastScare = 0;
		float maxSquaredDistance = maxDistanceToScare * maxDistanceToScare;
		int soldiersCount = Soldiers.Count;
		for (int i = 0; i < soldiersCount; i++)
		{
			PvtSoldier soldier = Soldiers[i];
			Vector2 positionInField;
			Vector2 finalPosition = soldier.FinalPosition;
			if (VectorExtentions.SqrDistance2D(explosionPosition, finalPosition) <= maxSquaredDistance)
			{
				positionInField = finalPosition;
			}
			else
			{
				Vector2 targetToMove = soldier.TargetToMove;
				if (VectorExtentions.SqrDistance2D(targetToMove, explosionPosition) <= maxSquaredDistance)
				{
					positionInField = targetToMove;
				}
				else
				{
					continue;
				}
			}

			Vector2 direction = (positionInField - explosionPosition).normalized;

			// The vertical push is damped to 40–80% and the distance is drawn from 2–7. For
			// example, a soldier at (10, 0) hit from (8, 0) with distance 4 heads to (14, 0).
			direction.y *= UnityEngine.Random.Range(yScareMinMaxMultiplyer.x, yScareMinMaxMultiplyer.y);

			float distance = UnityEngine.Random.Range(scareDistanceRange.x, scareDistanceRange.y);
			Vector2 scareMove;
			scareMove.x = positionInField.x + direction.x * distance;
			scareMove.y = positionInField.y + direction.y * distance;

			// A push past the vertical band is reflected back inside by a random amount up to the
			// maximum scare distance.
			if (scareMove.y > MaxHeightUpForSoldier)
			{
				scareMove.y = MaxHeightUpForSoldier - UnityEngine.Random.Range(0, scareDistanceRange.y);
			}
			else if (scareMove.y < MinHeightUpForSoldier)
			{
				scareMove.y = MinHeightUpForSoldier + UnityEngine.Random.Range(0, scareDistanceRange.y);
			}
			
			// Only TargetToMove changes; FinalPosition keeps the formation slot.
			soldier.TargetToMove = scareMove;
		}
	}

	/// <summary>
	/// Runs only on the main player. Between 1 and enemysNear soldiers, inclusive, accept the help
	/// request; soldiers are tried in list order and stop once that many accept.
	/// </summary>
	public void SoldierNeedHelp(Vector2 pos, int soldierSeed, int enemysNear)
	{
		if (!LevelSettings.instance.IsMainPlayer)
		{
			return;
		}
		int howMuchCanHelp = UnityEngine.Random.Range(1, enemysNear + 1);
		int helped = 0;
		for (int i = 0; i < Soldiers.Count; i++)
		{
			if (Soldiers[i].TryHelpSoldierAt(pos))
			{
				helped++;
				if (helped == howMuchCanHelp)
					break;
			}
		}
	}

	/// <summary>
	/// Propagates to soldiers only when the value changes. It starts false, so the call in
	/// Initialize reaches every soldier.
	/// </summary>
	public void SetAnimatorVisible(bool value)
	{
		if (visible != value)
		{
			int soldiersCount = Soldiers.Count;
			for (int i = 0; i < soldiersCount; i++)
			{
				Soldiers[i].SetAnimatorVisible(value);
			}
		}

		visible = value;
	}

	public int MovingSoldiers // определить кол-во двигающихся солдат
	{
		get
		{
			int number = 0;
			for (int i = 0; i < Soldiers.Count; i++)
			{
				if (Soldiers[i].IsMoving)
				{
					number++;
				}
			}

			return number;
		}
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not skip the entry that shifts into the removed slot.
	/// </summary>
	public void CheckEnemys()
	{
		// remove null enemies in list => high optimization
		for (int i = nearEnemies.Count - 1; i >= 0; i--)
		{
			if (nearEnemies[i] == null)
			{
				nearEnemies.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Appends individual near enemies inside a rectangle around the given position to the caller's
	/// list. Enemy squads are not included, and the list is not cleared first.
	/// </summary>
	public void FindCloserEnemiesToSodlier(List<Killable> closerEnemies, Vector2 soldierPosition, Vector2 searchSize)
	{
		topLeftPosition = new Vector2(soldierPosition.x - searchSize.x / 2, soldierPosition.y + searchSize.y / 2);
		bottomRightPosition = new Vector2(topLeftPosition.x + searchSize.x, topLeftPosition.y - searchSize.y);
		int nearEnemiesCount = nearEnemies.Count;
		for (int i = 0; i < nearEnemiesCount; i++)
		{
			Killable enemy = nearEnemies[i];
			Vector2 enemyPosition = enemy.Position;

			if (CachedMath.PositionInsideRectangleCorners(enemyPosition, topLeftPosition, bottomRightPosition))
			{
				closerEnemies.Add(enemy);
			}
		}
	}

	/// <summary>
	/// Stores the range and notifies RangeUpdated listeners with this squad as the source.
	/// </summary>
	public void SetShootRange(Transform rangeTransform, float range)
	{
		shootRangeTransform = rangeTransform;
		shootRange = range;
		RangeUpdated?.Invoke(this);
	}

	public void SetNewRange(float newRange)
	{
		RangeChanged?.Invoke(newRange);
	}

	/// <summary>
	/// Pushes the endurance ratio and tired flag only when this is the single active selected
	/// squad.
	/// </summary>
	private void UpdateEnduranceInUI()
	{
		if (IsActive != SquadActiveState.Active || SelectedSquads.SquadsCount != 1)
		{
			return;
		}

		float percent = currentEndurance / maxEndurance;
		bool isTired = currentEndurance < enduranceToStartRush;
		SquadInformationUI.Instance.SetEndurance(percent, isTired);
	}

	/// <summary>
	/// Linear search over regular soldiers only; leaders are not matched.
	/// </summary>
	public PvtSoldier TryGetSoldierByMultiplayerIndex(ushort index)
	{
		for (int i = Soldiers.Count - 1; i >= 0; i--)
		{
			if (Soldiers[i].MultiplayerId == index)
			{
				return Soldiers[i];
			}
		}

		return null;
	}
	
	/// <summary>
	/// Artillery squads are killed by a hit equal to their starting hp. Other squads kill every
	/// member without sending multiplayer notifications.
	/// </summary>
	[ContextMenu("Kill Squad Without Notify")]
	public void MultiplayerKillSquad()
	{
		if (squadSpawnType == InfantrySquadType.Artillery)
		{
			SquadScriptArtillery squad = (SquadScriptArtillery)this;
			squad.Hit(squad.StartHp, 0);
			return;
		}
		
		for (int i = Soldiers.Count - 1; i >= 0; i--)
		{
			Soldiers[i].KillWithoutNotifyMultiplayer();
		}

		if (HasOfficer) officer.KillWithoutNotifyMultiplayer();
		if (HasFlagMan) flagman.KillWithoutNotifyMultiplayer();
		if (HasFleitMan) fleitman.KillWithoutNotifyMultiplayer();
	}
}
