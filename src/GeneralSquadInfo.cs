/*
 * Defines one infantry squad type as an asset: voice language, size limits, optional extra
 * soldiers, sprites, speeds, endurance, shooting, bayonet and survival chances, timing ranges and
 * grenade settings. Values are read through getters, and only UID and SquadType can be set. The
 * asset is shared, so setting SquadType changes it for every holder of the same reference. UID is
 * not serialized, so it is zero after each load.
 */
using UnityEngine;
using NaughtyAttributes;
using System;

/// <summary>
/// Общая информация по отряду
/// </summary>
[CreateAssetMenu(fileName = "New General Squad Info", menuName = "Managers/Squad/General Info")]
public class GeneralSquadInfo : ScriptableObject, IDescriptable
{
    [SerializeField] private DescriptionSO description;

    [Space]
    [SerializeField] private VoiceLanguage language;
    [SerializeField] private InfantrySquadType squadType;

    [Space]
    [SerializeField] private int maxSoldiersTotalCount;
    [SerializeField] private int maxSquadSize; // Без офицера, флагмана и очереди
    /// <summary>
    /// Flags combine with |. The default enables Officer, Flagman and Music together.
    /// </summary>
    [SerializeField] private AviableAdditionalSoldiers aviableAdditionalSoldiers = AviableAdditionalSoldiers.Officer | AviableAdditionalSoldiers.Flagman | AviableAdditionalSoldiers.Music;

    [Space]
    [SerializeField] private SquadSoldiersInfoSprites sprites;

    [Header("Main Settings")]
    [SerializeField] private int maxHealh = 1;

    [Space]
    [MinMaxSlider(1, 10)]
    [SerializeField] private Vector2 runSpeedRange;
    [MinMaxSlider(1, 10)]
    [SerializeField] private Vector2 rushSpeedRange;

    [Header("Squad Settings")]
    [SerializeField] private float maxShootRangeDistance;

    [SerializeField] private bool formRandomPositionsWithOfficer = false;

    [Space]

    [SerializeField] float maxEndurance;

    [SerializeField] private float enduranceToStartRush;

    [SerializeField] private float enduranceRecovery = 0.5f;

    [Space]
    [Header("Pvt Settings")]
    [SerializeField] private float chanceToShoot;

    [Space]
    [SerializeField] private int minChanceBayonet;
    [SerializeField] private int bayonetSkill;
    [SerializeField] private int chanceToKillOnCharge;

    [Space]
    [SerializeField] private int coverChanceToSurvive;
    [SerializeField] private int movingChanceToSurvive;
    [SerializeField] private int additionalChanceToSurvive = 0;

    [Space]
    [SerializeField] private DeathType ignoreDeathFlags;

    [Space]
    [MinMaxSlider(0.1f, 3f)]
    [SerializeField] private Vector2 waitBeforeShoot;
    [MinMaxSlider(0.1f, 3f)]
    [SerializeField] private Vector2 waitBeforeStartReload;

    [Space]

    [MinMaxSlider(1f, 25f)]
    [SerializeField] private Vector2 reloadTimeWithoutOfficer;
    [MinMaxSlider(1f, 25f)]
    [SerializeField] private Vector2 reloadTimeWithOfficer;

    [Space]
    [SerializeField] private int maxAmmoCount = 1;

    [MinMaxSlider(0.1f, 5f)]
    [SerializeField] private Vector2 timeBetweenShots;

    [Space]
    [Header("Grenadier Settings")]
    [SerializeField] private GrenadeInfo grenadeStats;

    private Vector3Int uid;
    public Vector3Int UID { get => uid; set => uid = value; }
    public VoiceLanguage Language => language;
    public InfantrySquadType SquadType { get => squadType; set => squadType = value; }
    public int MaxSoldiersTotalCount => maxSoldiersTotalCount;
    public int MaxSquadSize => maxSquadSize;
    public AviableAdditionalSoldiers AviableAdditionalSoldiers => aviableAdditionalSoldiers;
    public SquadSoldiersInfoSprites Sprites => sprites;
    public int MaxHealh => maxHealh;
    public Vector2 RunSpeedRange => runSpeedRange;
    public Vector2 RushSpeedRange => rushSpeedRange;
    public float MaxShootRangeDistance => maxShootRangeDistance;
    public bool FormRandomPositionsWithOfficer => formRandomPositionsWithOfficer;
    public float MaxEndurance => maxEndurance;
    public float EnduranceToStartRush => enduranceToStartRush;
    public float EnduranceRecovery => enduranceRecovery;
    public float ChanceToShoot => chanceToShoot;
    public int MinChanceBayonet => minChanceBayonet;
    public int BayonetSkill => bayonetSkill;
    public int ChanceToKillOnCharge => chanceToKillOnCharge;
    public int CoverChanceToSurvive => coverChanceToSurvive;
    public int MovingChanceToSurvive => movingChanceToSurvive;
    public int AdditionalChanceToSurvive => additionalChanceToSurvive;
    public DeathType IgnoreDeathFlags => ignoreDeathFlags;
    public Vector2 WaitBeforeShoot => waitBeforeShoot;
    public Vector2 WaitBeforeStartReload => waitBeforeStartReload;
    public Vector2 ReloadTimeWithoutOfficer => reloadTimeWithoutOfficer;
    public Vector2 ReloadTimeWithOfficer => reloadTimeWithOfficer;
    public int MaxAmmoCount => maxAmmoCount;
    public Vector2 TimeBetweenShots => timeBetweenShots;
    public GrenadeInfo GrenadeStats => grenadeStats;

    public DescriptionSO AllInfo => description;

    [Serializable]
    public class GrenadeInfo
    {
        [SerializeField] private GrenadeType grenadeType;

        [MinMaxSlider(0.1f, 30)]
        [SerializeField] private Vector2 reloadTimeRange = new Vector2(13, 16);
        /// <summary>
        /// This field has no slider, so the inspector gives its two components no min/max meaning.
        /// It defaults to (1.5, 0.75).
        /// </summary>
        [SerializeField] private Vector2 randomSpread = new Vector2(1.5f, 0.75f);
        [MinMaxSlider(0.1f, 50)]
        [SerializeField] private Vector2 throwRange = new Vector2(9, 24);

        public GrenadeType GrenadeType => grenadeType;
        public Vector2 ReloadTimeRange => reloadTimeRange;
        public Vector2 RandomSpread => randomSpread;
        public Vector2 ThrowRange => throwRange;
    }
}
