/*
 * Asset that gathers the scene-building resources the game needs in one editable place: prefabs,
 * sprites, animator controllers, materials and curves for bases, cover, traps, fire, trees,
 * artillery, decals, pickups, build placeholders, end screens and the camera. It has no methods,
 * so any code holding the asset reads the public fields directly, and a field left empty in the
 * inspector stays null. Instances are made from the Managers/EnviormentManager entry of the asset
 * creation menu, and the fields under each header belong to one feature.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EviormentManager", menuName = "Managers/EnviormentManager")]
public class EnviormentManagerSO : ScriptableObject
{
    /// <summary>
    /// Points to the separate prop-sprite asset, so code holding this asset can also reach shop,
    /// box, timber and well sprites through it.
    /// </summary>
    public StuffManagerSO stuff;


    [Header("Префаб пустышки базы и её части")]
    public GameObject BasePrefab;
    /// <summary>
    /// Base backdrop pieces come in four sets: a French and a Russian set, each with an open-ground
    /// and a city variant.
    /// </summary>
    public GameObject[] BaseBackgroundFrench;
    public GameObject[] BaseBackgroundCityFrench;
    public GameObject[] BaseBackgroundRussian;
    public GameObject[] BaseBackgroundCityRussian;
    [Space]
    public GameObject StonePrefab; 
    public GameObject GabionCoverPrefab;
    public GameObject GabionEmptyPrefab;
    public GameObject FenceMakePrefab;
    public GameObject RifleSmokePrefab;
    public GameObject HitSmokePrefab;
    public Sprite bulletTrailSprite;
    public Sprite canonTrailSprite;
    public GameObject GrenadePrefab;
    public GameObject GrenadeExplosion;
    public Sprite[] GrenadeVisuals;
    /// <summary>
    /// Typed as the FireDamage component rather than a GameObject, so the inspector only accepts an
    /// object that carries that component.
    /// </summary>
    public FireDamage fireDamagePrefab;
    public SpriteAnimatorController GrenadeSmokeController;
    public SpriteAnimatorController[] molotovExplosionControllers;
    public GameObject ExplosionBigPrefab;
    public GameObject DirtExplosionPrefab;
    public GameObject FallingArtilleryPrefab;
    public GameObject UnmineFieldPrefab;
    public GameObject Team2TrapsFinder;
    public GameObject GlowPrefab;




    [Header("Fire Controllers")]
    public SpriteAnimatorController SmallFireController;
    public SpriteAnimatorController MediumFireController;
    public SpriteAnimatorController BigFireController;



    [Header("Fire Burned Pit")]
    public Sprite[] FirePits;

    [Space]
    public GameObject SoldierShadow;
    [Space]
    public Sprite[] MiddleStonesSprites;


    [Header("Tree Stuff")]
    public GameObject TreePrefab;
    public GameObject TreeFallPrefab;
    public SpriteAnimatorController[] TreeControllers;
    public RuntimeAnimatorController[] TreeFallControllers;
    public Sprite[] EmptyTrees;


    [Header("Tree Shadows")]
    public Sprite[] OakShadowSprites;
    public Sprite[] PineShadowSprites;
    public Sprite[] BirchShadowSprites;
    public Sprite[] TallPineShadowSprites;
    public Sprite[] WalnutShadowSprites;

    [Space]
    public Sprite[] FencesSprites;
    public Sprite[] WheatDestroy;
    public Sprite[] ShopWindowsEmpty;

    [Header("Шип и спрайты")]
    public GameObject Spikes;
    public GameObject SpikePrefab;
    public Sprite DestroyedSpike;

    [Header("Спрайты габиона")]
    public Sprite GabionHited;
    public Sprite GabionDestroyed;

    [Header("Волчьей яма")]
    public GameObject TrapPrefab;
    public Sprite FriendTrapSprite;
    public Sprite FriendTrapSpriteGround;
    public Sprite EnemyTrapSprite;
    public Sprite EnemyTrapSpriteGround;
    public GameObject DestroyedTrap;
    public Sprite NoMinesSign;


    [Header("Мешки с песком")]
    public GameObject SandbagsFront;
    public GameObject SandbagsSide;
    public Sprite[] SandBagsFrontSprites;
    public Sprite[] SandBagsSideUpSprites;
    public Sprite[] SandGabsSideDownSprites;


    [Header("Мусорные укрытия")]
    public GameObject GarbagePrefab;
    public Sprite[] GarbageSprites;
    public Sprite DestroyedGarbage;

    [Header("Артиллерия")]
    public GameObject CanonHillPrefab;
    public GameObject CanonPrefab;
    public GameObject SquadCanon;
    public GameObject DestroyedCanonPrefab;
    public GameObject EmptyCanonPrefab;
    public SpriteAnimatorController ShootTargetZoneAnimator;
    public GameObject CanonSmokePrefab;

    [Header("Декали")]
    public Sprite BurnedSprite;
    public Sprite ExplodedBarrelPitSprite;
    public Sprite ExplodedGrenadelPitSprite;
    public Sprite BulletHitedGroundPitSprite;
    public Sprite[] CityGroundDecals;




    [Header("Декали деревьев")]
    public Sprite[] OakDestroyedDecals;
    public Sprite[] PineDestroyedDecals;
    public Sprite[] BirchDestroyedDecals;
    public Sprite[] WalnutDestroyedDecals;
    public Sprite[] TallPineDestroyedDecals;

    [Header("Ультра атаки")]
    public GameObject[] ultraAttacks;



    [Header("Предметы из Pool'a")]
    public GameObject CoinPickUpPrefab;
    public GameObject WoodPickUpPrefab;
    public GameObject ExplosiveBarrelPrefab;

    [Space]
    public Sprite CoinIconSprite;
    public Sprite WoodIconSprite;
    public Sprite DestroyedCoinPickUpSprite;
    [Space]
    public Sprite ExplosiveBarrelSprite;
    public Sprite ExplodedExplosiveBarrelSprite;





    [Header("Объекты для строительства")]
    public GameObject GabionWallGroup;
    public GameObject UncreatedGabion;
    public GameObject UncreatedGabionEmpty;
    public GameObject SpikesGroup;
    public GameObject UncreatedSpikes3Group;
    public GameObject UncreatedSpikes4Group;
    public GameObject UncreatedSpikes5Group;
    public GameObject TrapGroup;
    public GameObject SandbagsGroup;
    public GameObject UncreatedSandbagsFront;
    public GameObject UncreatedSandbagsSide;
    public GameObject GarbageGroup;
    public GameObject UncreatedGarbage;
    public GameObject UnmineGroup;



    [Header("Объекты для окна победы")]
    public GameObject EndScreenCanvas;
    public GameObject WinnerScreenLevel;
    public GameObject WinnerScreenMultiplayer;
    public GameObject WinnerScreenField;
    public GameObject WinnerScreenVillage;
    public GameObject WinnerScreenCity;
    public GameObject SmallDeadHill;
    public GameObject MediumDeadHill;
    public GameObject BigDeadHill;
    public GameObject CemeteryHill;
    public GameObject CemeteryHillCity;
    public GameObject CemeteryHillVillage;
    public GameObject CemeteryHillForest;
    public GameObject CemeteryHillSwamp;
    public GameObject CemeteryHillGreenwood;
    public GameObject CemeteryHillBurnedForest;


    public GameObject canvasElementHighlighter;

    [Header("Разрушеные дома")]
    public Sprite[] Yellow3;
    public Sprite[] Red3;
    public Sprite[] RedLong4;
    public Sprite[] Grey3;
    public Sprite[] Grey4;
    public Sprite[] GreyFlat4;

    [Header("Projectiles")]
    public GroundSpritesContainer[] groundSpritesContainers;
    /// <summary>
    /// The curve's shape is edited in the inspector and stored in the asset.
    /// </summary>
    public AnimationCurve projectileCurve;


    [Header("Sprite Atlases")]
    public UnityEngine.U2D.SpriteAtlas[] DecalAtlases;
    public SpritesContainer DecalSprites;
    public Material shadowCloudsMaterial;
    public Material standartSpriteMaterial;

    [Header("Контроллеры камеры")]
    public AnimationCurve selectionCurve;
    /// <summary>
    /// Camera resources: a selection curve and separate animator controllers for city levels and
    /// for all other levels.
    /// </summary>
    public RuntimeAnimatorController CityAnimator;
    public RuntimeAnimatorController NonCityAnimatorController;

    [Space]
    public GameObject FlagToMovePrefab;
    public GameObject FlagToMoveAllPrefab;

    [Header("Флаг")]
    public Sprite frenchFlag;
    public Sprite russianFlag;



    [Header("Разное")]
    public GameObject SoldiersShootZone;
    public GameObject CircleSelectorPrefab;
}
