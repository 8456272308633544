/*
 * Gives the rest of the game one scene-wide access point, through the static instance set in
 * Awake, to the prefabs, sprites, materials, animator controllers and curves held on the
 * serialized manager asset. Most members return one field of that asset unchanged. The others
 * choose an entry by enum, level type, size or packed index, or pick one at random with
 * UnityEngine.Random.Range. Every lookup reads manager at call time, so the asset must be assigned
 * in the inspector, and the methods that read LevelSettings.instance also need that object to
 * exist when they are called. No state is kept apart from the instance and the asset reference.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.U2D;


public class EnviormentManager : MonoBehaviour
{
    /// <summary>
    /// Holds the most recently awakened component. Callers reach every lookup through it, so it is
    /// null until an Awake has run.
    /// </summary>
    public static EnviormentManager instance;

    /// <summary>
    /// Asset that owns every returned resource; the code here only reads and indexes it.
    /// </summary>
    [SerializeField] private EnviormentManagerSO manager;

    private void Awake()
    {
        // Assigned in Awake so that other components can use instance from their Start onward; a
        // second component in the scene would replace the first.
        instance = this;
    }


    /// <summary>
    /// Every branch, default included, returns a random element of MiddleStonesSprites, so the
    /// sprite returned does not depend on stoneSize. The int overload of Random.Range excludes its
    /// upper bound, so any index from 0 to Length - 1 can come back.
    /// </summary>
    public Sprite GetStoneSprite(int stoneSize)
    {
        switch (stoneSize)
        {
            case 2:
                //Вернуть средний камень
                return manager.MiddleStonesSprites[UnityEngine.Random.Range(0, manager.MiddleStonesSprites.Length)];

            case 3:
                return manager.MiddleStonesSprites[UnityEngine.Random.Range(0, manager.MiddleStonesSprites.Length)];

            default:
                return manager.MiddleStonesSprites[UnityEngine.Random.Range(0, manager.MiddleStonesSprites.Length)];
        }
    }

    public GameObject CoinPickUpPrefab => manager.CoinPickUpPrefab;

    public GameObject ExplosiveBarrelPrefab => manager.ExplosiveBarrelPrefab;
    public GameObject WoodPickUpPrefab => manager.WoodPickUpPrefab;

    /// <summary>
    /// FencesSprites is packed four per fence type in the order intact 0°, destroyed 0°, intact
    /// 45°, destroyed 45°. Fence type 2 therefore owns indices 8 to 11, and this method returns
    /// index 8.
    /// </summary>
    public Sprite Get0DegFence(int fenceType) => manager.FencesSprites[fenceType * 4];


    /// <summary>
    /// Second slot of the fence type's block, e.g. fenceType 2 gives 2 * 4 + 1 = 9.
    /// </summary>
    public Sprite GetDestroyed0DegFence(int fenceType) => manager.FencesSprites[fenceType * 4 + 1];

    /// <summary>
    /// Third slot of the block; fenceType 1 gives 1 * 4 + 2 = 6.
    /// </summary>
    public Sprite Get45DegFence(int fenceType) => manager.FencesSprites[fenceType * 4 + 2];
    public FireDamage GetFireDamagePrefab() => manager.fireDamagePrefab;

    /// <summary>
    /// Last slot of the block, so the highest index read for a type is fenceType * 4 + 3; fenceType
    /// 0 gives 3.
    /// </summary>
    public Sprite GetDestroyed45DegFence(int fenceType) => manager.FencesSprites[fenceType * 4 + 3];

    /// <summary>
    /// Indexes WheatDestroy directly, so the caller must keep index inside the array.
    /// </summary>
    public Sprite GetWheatSprite(int index) => manager.WheatDestroy[index];

    public GameObject GetCanonHill() => manager.CanonHillPrefab;
    /// <summary>
    /// EmptyTrees holds five states per tree type, so treeType 1 with treeState 3 reads 1 * 5 + 3 =
    /// 8. treeState must stay in 0 to 4, or it lands in the next type's block.
    /// </summary>
    public Sprite GetTreeEmpty(int treeType, int treeState) => manager.EmptyTrees[treeType * 5 + treeState];

    /// <summary>
    /// Uses the same five-per-type packing as GetTreeEmpty: windowType 2 with state 4 reads 2 * 5 +
    /// 4 = 14.
    /// </summary>
    public Sprite GetShopWindowEmpty(int windowType, int state) => manager.ShopWindowsEmpty[windowType * 5 + state];


    public GameObject GetTreePrefab() => manager.TreePrefab;
    public Material GetShadowCloudsMaterial() => manager.shadowCloudsMaterial;
    public Material GetStandartSpriteMaterial() => manager.standartSpriteMaterial;


    public Sprite[] GetCityGroundDecals() => manager.CityGroundDecals;

    /// <summary>
    /// Shifts state up by one before indexing the per-type shadow array, so state 0 reads element 1
    /// and state 3 reads element 4. State 4 or more returns null without touching any array. Pine,
    /// Birch, Walnut and TallPine each have their own array, and every other tree type uses
    /// OakShadowSprites.
    /// </summary>
    public Sprite GetTreeShadowSprite(Tree.TreeType treeType, int state)
    {
        int realState = state + 1;
        if (state >= 4)
            return null;

        switch (treeType)
        {
            case Tree.TreeType.Pine:
                return manager.PineShadowSprites[realState];

            case Tree.TreeType.Birch:
                return manager.BirchShadowSprites[realState];

            case Tree.TreeType.Walnut:
                return manager.WalnutShadowSprites[realState];

            case Tree.TreeType.TallPine:
                return manager.TallPineShadowSprites[realState];

            default:
                return manager.OakShadowSprites[realState];

        }

    }

    public GameObject GetTreeFallPrefab() => manager.TreeFallPrefab;

    public GameObject GetStonePrefab() => manager.StonePrefab;

    public GameObject GetFenceMakePrefab() => manager.FenceMakePrefab;

    public GameObject GetGabionCoverPrefab() => manager.GabionCoverPrefab;
    public GameObject GetGabionEmptyPrefab() => manager.GabionEmptyPrefab;

    /// <summary>
    /// treeType is used as a plain int index into TreeControllers.
    /// </summary>
    public SpriteAnimatorController GetTreeController(int treeType) => manager.TreeControllers[treeType];

    public SpriteAtlas[] GetDecalsAtlases() => manager.DecalAtlases;
    /// <summary>
    /// Returns the sprites array held by the DecalSprites object on the asset, not that object
    /// itself.
    /// </summary>
    public Sprite[] GetDecalSprites() => manager.DecalSprites.sprites;

    /// <summary>
    /// Small, Medium and Big map to their own controllers; any other value falls back to the small
    /// fire controller.
    /// </summary>
    public SpriteAnimatorController GetFireControllerBySize(Fire.Type fireType)
    {
        switch (fireType)
        {
            case Fire.Type.Small:
                return manager.SmallFireController;

            case Fire.Type.Medium:
                return manager.MediumFireController;

            case Fire.Type.Big:
                return manager.BigFireController;

            default:
                return manager.SmallFireController;

        }
    }
    /// <summary>
    /// Indexes FirePits by the enum's underlying integer, so the array order must follow the
    /// Fire.Type values.
    /// </summary>
    public Sprite GetFirePitSprite(Fire.Type fireType) => manager.FirePits[(int)fireType];

    /// <summary>
    /// Gives the exploded variant when exploded is true and the intact barrel sprite otherwise.
    /// </summary>
    public Sprite GetExplosiveBarrelSprite(bool exploded)
    {
        if (exploded)
        {
            return manager.ExplodedExplosiveBarrelSprite;
        }
        else
        {
            return manager.ExplosiveBarrelSprite;
        }
    }

    public Sprite GetWoodIconSprite() => manager.WoodIconSprite;

    public Sprite GetCoinIconSprite() => manager.CoinIconSprite;

    public Sprite DestroyedCoinPickUpSprite => manager.DestroyedCoinPickUpSprite;

    public GameObject GetSoldierShadow() => manager.SoldierShadow;

    public RuntimeAnimatorController[] GetTreeFallAnimators() => manager.TreeFallControllers;

    public GameObject GetCanonPrefab() => manager.CanonPrefab;
    public GameObject GetFallingArtilleryPrefab() => manager.FallingArtilleryPrefab;
    public GameObject GetRifleSmokePrefab() => manager.RifleSmokePrefab;
    public SpriteAnimatorController GetGrenadeSmokeController() => manager.GrenadeSmokeController;
    public GameObject GetSmokeHitPrefab() => manager.HitSmokePrefab;

    public Sprite GetBulletTrail() => manager.bulletTrailSprite;

    public Sprite GetCanonShootTrail() => manager.canonTrailSprite;


    public GameObject GetCanonSquadPrefab() => manager.SquadCanon;

    public GameObject GetDestroyedCanonPrefab() => manager.DestroyedCanonPrefab;

    public GameObject GetUncreatedGabionPrefab() => manager.UncreatedGabion;
    public GameObject GetGabionWallGroup() => manager.GabionWallGroup;
    public GameObject GetUncreatedGabionEmptyPrefab() => manager.UncreatedGabionEmpty;

    /// <summary>
    /// Only 3, 4 and 5 spikes have their own group. Any other count logs an error and still returns
    /// the three-spike group, so callers get an object rather than null.
    /// </summary>
    public GameObject GetUncreatedSpikes(int spikes)
    {
        switch (spikes)
        {
            case 3:
                return manager.UncreatedSpikes3Group;

            case 4:
                return manager.UncreatedSpikes4Group;

            case 5:
                return manager.UncreatedSpikes5Group;

            default:
                UnityEngine.Debug.LogError("Попытка получения шипов для постройки с неправильным количеством!");
                return manager.UncreatedSpikes3Group;
        }
    }

    public GameObject GetSpikesGroup() => manager.SpikesGroup;


    public GameObject GetEmptyCanonPrefab() => manager.EmptyCanonPrefab;

    public Sprite GetGabionHitedSprite() => manager.GabionHited;

    public Sprite GetGabionDestroyedSprite() => manager.GabionDestroyed;

    public GameObject GetSpikes() => manager.Spikes;

    public GameObject GetSpikePrefab() => manager.SpikePrefab;

    public Sprite GetDestroyedSpikeSprite() => manager.DestroyedSpike;

    public GameObject GetSelectionCircle() => manager.CircleSelectorPrefab;

    /// <summary>
    /// Forest levels use the ground variant of the friendly trap sprite; every other level type
    /// gets FriendTrapSprite.
    /// </summary>
    public Sprite GetFriendTrapSprite(LevelSettings.LevelType levelType)
    {
        switch (levelType)
        {
            case LevelSettings.LevelType.Forest:
                return manager.FriendTrapSpriteGround;

            default:
                return manager.FriendTrapSprite;
        }

    }

    /// <summary>
    /// Works like GetFriendTrapSprite for the enemy side: only Forest switches to
    /// EnemyTrapSpriteGround.
    /// </summary>
    public Sprite GetEnemyTrapSprite(LevelSettings.LevelType levelType)
    {
        switch (levelType)
        {
            case LevelSettings.LevelType.Forest:
                return manager.EnemyTrapSpriteGround;

            default:
                return manager.EnemyTrapSprite;
        }
    }

    public GameObject GetDestroyedTrap() => manager.DestroyedTrap;

    public GameObject GetTrapPrefab() => manager.TrapPrefab;
    public GameObject GetTrapGroup() => manager.TrapGroup;
    public Sprite GetNoMinesSignSprite() => manager.NoMinesSign;

    /// <summary>
    /// hp is used as the array index as it stands, so the array needs one entry for every possible
    /// hp value, starting at 0.
    /// </summary>
    public Sprite GetSandBagsFrontSprite(int hp)
    {
        return manager.SandBagsFrontSprites[hp];
    }

    public Sprite GetSandBagsSideUpSprites(int hp)
    {
        return manager.SandBagsSideUpSprites[hp];
    }

    /// <summary>
    /// Reads the asset field SandGabsSideDownSprites, with the same rule that hp is the index.
    /// </summary>
    public Sprite GetSandBagsSideDownSprites(int hp)
    {
        return manager.SandGabsSideDownSprites[hp];
    }

    public GameObject GetSandbagsFront() => manager.SandbagsFront;

    public GameObject GetSandbagsSide() => manager.SandbagsSide;

    public GameObject GetSandbagsGroup() => manager.SandbagsGroup;

    public GameObject GetUncreatedSandbagsFront() => manager.UncreatedSandbagsFront;

    public GameObject GetUncreatedSandbagsSide() => manager.UncreatedSandbagsSide;

    /// <summary>
    /// Returns a random element of GarbageSprites; the int overload of Random.Range excludes its
    /// upper bound, so Length - 1 is the largest index picked.
    /// </summary>
    public Sprite GetRandomGarbageSprite() => manager.GarbageSprites[UnityEngine.Random.Range(0, manager.GarbageSprites.Length)];

    public Sprite GetDestroyedGarbageSprite() => manager.DestroyedGarbage;

    public GameObject GetGarbagePrefab() => manager.GarbagePrefab;

    public GameObject GetGarbageGroup() => manager.GarbageGroup;

    public GameObject GetUnmineFieldGroup() => manager.UnmineGroup;

    public GameObject GetUnmineFieldPrefab() => manager.UnmineFieldPrefab;

    public GameObject GetUncreatedGarbage() => manager.UncreatedGarbage;

    public GameObject GetGrenadePrefab() => manager.GrenadePrefab;

    public GameObject GetGrenadeExplosionPrefab() => manager.GrenadeExplosion;

    /// <summary>
    /// The enum's integer value is the index into GrenadeVisuals, so the array order must match the
    /// GrenadeType values.
    /// </summary>
    public Sprite GetGrenadeVisual(GrenadeType grenadeType)
    {
        return manager.GrenadeVisuals[(int)grenadeType];
    }

    public SpriteAnimatorController[] GetMolotovControllers()
    {
        return manager.molotovExplosionControllers;
    }

    /// <summary>
    /// Maps each listed VillageStuffType to its destroyed sprite on manager.stuff; the two tent
    /// cases read the TentSideDestroyed and TentFrontDestroyed fields. Any value not listed falls
    /// through the switch and returns null, so callers must handle a missing sprite.
    /// </summary>
    public Sprite GetDestroyedVillageStuffSprite(VillageStuffType stuff)
    {
        switch (stuff)
        {
            case VillageStuffType.ShopFront:
                {
                    return manager.stuff.ShopFront;
                }

            case VillageStuffType.ShopSide:
                {
                    return manager.stuff.ShopSide;
                }
            case VillageStuffType.BoxOne:
                {
                    return manager.stuff.BoxOne;
                }

            case VillageStuffType.BoxThree:
                {
                    return manager.stuff.BoxThree;
                }

            case VillageStuffType.ColumnWooden:
                {
                    return manager.stuff.ColumnWooden;
                }

            case VillageStuffType.TimberOneFront:
                {
                    return manager.stuff.TimberOneFront;
                }

            case VillageStuffType.TimberThreeFront:
                {
                    return manager.stuff.TimberThreeFront;
                }

            case VillageStuffType.TimberOneSide:
                {
                    return manager.stuff.TimberOneSide;
                }
            case VillageStuffType.TimberThreeSide:
                {
                    return manager.stuff.TimberThreeSide;
                }

            case VillageStuffType.HaystackSmall:
                {
                    return manager.stuff.HaystackSmall;
                }

            case VillageStuffType.HaystackBig:
                {
                    return manager.stuff.HaystackBig;
                }

            case VillageStuffType.BenchFront:
                {
                    return manager.stuff.BenchFront;
                }

            case VillageStuffType.WellWoodenCircle:
                {
                    return manager.stuff.WellWoodenCircle;
                }

            case VillageStuffType.WellStoneCircle:
                {
                    return manager.stuff.WellStoneCircle;
                }

            case VillageStuffType.WellWoodenBox:
                {
                    return manager.stuff.WellWoodenBox;
                }

            case VillageStuffType.Shadoof:
                {
                    return manager.stuff.Shadoof;
                }

            case VillageStuffType.CityLamp:
                {
                    return manager.stuff.CityLamp;
                }

            case VillageStuffType.TentSide:
                {
                    return manager.stuff.TentSideDestroyed;
                }

            case VillageStuffType.TentFront:
                {
                    return manager.stuff.TentFrontDestroyed;
                }

        }

        return null;
    }

    public GameObject GetBasePrefab() => manager.BasePrefab;

    /// <summary>
    /// City levels pick at random from the city backgrounds, and every other level type from
    /// BaseBackgroundFrench. The level type comes from LevelSettings.instance, which must already
    /// exist.
    /// </summary>
    public GameObject GetFrenchBaseBackground()
    {
        if (LevelSettings.instance.levelType == LevelSettings.LevelType.City)
        {
            return manager.BaseBackgroundCityFrench[UnityEngine.Random.Range(0, manager.BaseBackgroundCityFrench.Length)];
        }
        return manager.BaseBackgroundFrench[UnityEngine.Random.Range(0, manager.BaseBackgroundFrench.Length)];

    }

    /// <summary>
    /// Makes the same city-or-not choice as GetFrenchBaseBackground, using the Russian arrays.
    /// </summary>
    public GameObject GetRussianBaseBackground()
    {
        if (LevelSettings.instance.levelType == LevelSettings.LevelType.City)
        {
            return manager.BaseBackgroundCityRussian[UnityEngine.Random.Range(0, manager.BaseBackgroundCityRussian.Length)];
        }
        return manager.BaseBackgroundRussian[UnityEngine.Random.Range(0, manager.BaseBackgroundRussian.Length)];
    }

    /// <summary>
    /// Only Field, Village and City have their own screens; any other level type gets the field
    /// screen.
    /// </summary>
    public GameObject GetWinnerScreen(LevelSettings.LevelType levelType)
    {
        switch (levelType)
        {
            case LevelSettings.LevelType.Field:
                return manager.WinnerScreenField;

            case LevelSettings.LevelType.Village:
                return manager.WinnerScreenVillage;

            case LevelSettings.LevelType.City:
                return manager.WinnerScreenCity;

            default:
                return manager.WinnerScreenField;

        }
    }

    public GameObject GetWinnerScreenInLevel() => manager.WinnerScreenLevel;

    public GameObject GetWinnerScreenMultiplayer() => manager.WinnerScreenMultiplayer;

    /// <summary>
    /// size 1 gives the medium hill and 2 the big one; 0, negative values and anything above 2 give
    /// the small hill.
    /// </summary>
    public GameObject GetDeadHill(int size)
    {
        switch (size)
        {
            case 1:
                return manager.MediumDeadHill;

            case 2:
                return manager.BigDeadHill;

            default:
                return manager.SmallDeadHill;
        }
    }

    public GameObject GetEndScreenCanvas() => manager.EndScreenCanvas;

    /// <summary>
    /// Unlike GetWinnerScreen, this method takes the level type from LevelSettings.instance, not
    /// from a parameter. Seven level types have their own hill, and any other type falls back to
    /// CemeteryHill, the same hill Field uses.
    /// </summary>
    public GameObject GetCemeteryHill()
    {
        switch (LevelSettings.instance.levelType)
        {
            case LevelSettings.LevelType.Field:
                return manager.CemeteryHill;

            case LevelSettings.LevelType.Village:
                return manager.CemeteryHillVillage;

            case LevelSettings.LevelType.City:
                return manager.CemeteryHillCity;

            case LevelSettings.LevelType.Forest:
                return manager.CemeteryHillForest;

            case LevelSettings.LevelType.Swamp:
                return manager.CemeteryHillSwamp;


            case LevelSettings.LevelType.Greenwood:
                return manager.CemeteryHillGreenwood;

            case LevelSettings.LevelType.BurnedForest:
                return manager.CemeteryHillBurnedForest;

            default:
                return manager.CemeteryHill;
        }
    }

    /// <summary>
    /// Picks the array by building type, with every unlisted type using Yellow3, then indexes it by
    /// damage, so damage must lie within that array's length.
    /// </summary>
    public Sprite GetDestroyedBuildingSprite(int damage, BuildingDestroy.BuildingType buildingType)
    {
        switch (buildingType)
        {
            case BuildingDestroy.BuildingType.Red3:
                return manager.Red3[damage];

            case BuildingDestroy.BuildingType.RedLong4:
                return manager.RedLong4[damage];

            case BuildingDestroy.BuildingType.Grey3:
                return manager.Grey3[damage];

            case BuildingDestroy.BuildingType.Grey4:
                return manager.Grey4[damage];

            case BuildingDestroy.BuildingType.GreyFlat4:
                return manager.GreyFlat4[damage];

            default:
                return manager.Yellow3[damage];
        }
    }



    public RuntimeAnimatorController GetCityWinCameraController() => manager.CityAnimator;
    public RuntimeAnimatorController GetNonCityWinCameraController() => manager.NonCityAnimatorController;

    public SpriteAnimatorController GetShootTargetZoneAnimator() => manager.ShootTargetZoneAnimator;

    public GameObject GetTeam2TrapsFinder() => manager.Team2TrapsFinder;

    public GameObject GetFlagToMovePrefab() => manager.FlagToMovePrefab;
    public GameObject GetFlagToMoveAllPrefab() => manager.FlagToMoveAllPrefab;
    public GameObject GetCanonSmokePrefab() => manager.CanonSmokePrefab;
    public GameObject GetDirtExplosionBigPrefab() => manager.DirtExplosionPrefab;
    public GameObject GetExplosionBigPrefab() => manager.ExplosionBigPrefab;
    public GameObject GetGlowPrefab() => manager.GlowPrefab;

    public GameObject[] GetUltraAttacks() => manager.ultraAttacks;

    public Sprite GetBurnedGroundSprite() => manager.BurnedSprite;

    public Sprite GetExplodedBarrelPitSprite() => manager.ExplodedBarrelPitSprite;
    public Sprite GetExplodedGrenadePitSprite() => manager.ExplodedGrenadelPitSprite;

    public Sprite GetBulletHitedGroundPitSprite() => manager.BulletHitedGroundPitSprite;

    /// <summary>
    /// Four tree types have their own decal array; any other type returns OakDestroyedDecals, the
    /// same fallback GetTreeShadowSprite uses.
    /// </summary>
    public Sprite[] GetDestroyedTreeDecals(Tree.TreeType treeType)
    {
        switch (treeType)
        {
            case Tree.TreeType.Pine:
                return manager.PineDestroyedDecals;

            case Tree.TreeType.Birch:
                return manager.BirchDestroyedDecals;

            case Tree.TreeType.Walnut:
                return manager.WalnutDestroyedDecals;

            case Tree.TreeType.TallPine:
                return manager.TallPineDestroyedDecals;

            default:
                return manager.OakDestroyedDecals;
        }
    }

    /// <summary>
    /// team1 selects the French flag; otherwise the Russian flag is returned.
    /// </summary>
    public Sprite GetFlagSprite(bool team1)
    {
        if (team1) return manager.frenchFlag;
        else return manager.russianFlag;
    }

    public GameObject GetShootZonePrefab() => manager.SoldiersShootZone;

    public GameObject GetCanvasElementHighlihter() => manager.canvasElementHighlighter;

    /// <summary>
    /// GroundType's integer value indexes groundSpritesContainers, so the array must list its
    /// containers in enum order.
    /// </summary>
    public GroundSpritesContainer GetGroundSpritesContainer(GroundType groundType)
    {
        return manager.groundSpritesContainers[(int)groundType];
    }

    public AnimationCurve GetSelectionCurve() => manager.selectionCurve;
    public AnimationCurve GetProjectileCurve() => manager.projectileCurve;

}
