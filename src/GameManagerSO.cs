/*
 * Asset storing the unit data read through GameManager: soldier and squad prefabs, per-side sprite
 * info and animator controllers, civilian variants, price lists, hanged soldier sprites and squad
 * sign sprites. It has no logic; array layout matters because GameManager indexes these arrays by
 * fixed positions.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameManager", menuName = "Managers/GameManager")]
public class GameManagerSO : ScriptableObject
{
    [Header("Префабы солдат")]
    public GameObject PvtPrefab;
    public GameObject SniperPrefab;
    public GameObject GrenadierPrefab;
    public GameObject ShotgunnerPrefab;
    public GameObject PvtArtilleryPrefab;
    public GameObject OfficerPrefab;
    public GameObject FlagManPrefab;
    public GameObject FleitManPrefab;
    public GameObject EngineerPrefab;
    public GameObject CivilsPrefab;
    public GameObject CivilRunPrefab;


    [Header("Солдаты артиллерии")]
    public GameObject ArtillerySoldierPrefab;
    public GameObject SimpleSpriteSoldier;


    [Header("Типы отрядов")]
    public GameObject PvtSquadPrefab;
    public GameObject SniperSquadPrefab;
    public GameObject GrenadierSquadPrefab;
    public GameObject ShotgunSquadPrefab;
    public GameObject ArtilleryCanonSquadPrefab;
    public GameObject EngineerSquadPrefab;
    public GameObject CanonSquadPrefab;
    public GameObject ArtillerySquad;
    public GameObject CivilsSquadPrefab;

    [Header("Squad Soldiers Info")]
    public SquadSoldiersInfoSprites[] LineInfSquadsInfo;
    public SquadSoldiersInfoSprites[] SniperSquadsInfo;
    public SquadSoldiersInfoSprites[] GrenadierSquadsInfo;
    public SquadSoldiersInfoSprites[] ShotgunnerSquadsInfo;
    public SquadSoldiersInfoSprites[] ArtillerySquadsInfo;


    [Header("Контроллеры специальных солдат")]
    public RuntimeAnimatorController[] EngineersControellers;
    /// <summary>
    /// Both artillery arrays need four entries ordered first-side soldier, first-side officer,
    /// second-side soldier, second-side officer.
    /// </summary>
    public RuntimeAnimatorController[] ArtilleryControllers;
    public RuntimeAnimatorController[] RunArtilleryControllers;


    [Header("Контроллеры партизан")]
    public SoldierSpritesInfo[] civilsInfo;
    public SoldierSpritesInfo CivilFranceFlagInfo;
    public SoldierSpritesInfo CivilRussianFlagInfo;

    public RuntimeAnimatorController[] CivilsControllers;
    public RuntimeAnimatorController CivilFranceFlag;
    public RuntimeAnimatorController CivilRussianFlag;
    /// <summary>
    /// Must hold at least one controller, since a random index is drawn from its length when no
    /// valid index is given.
    /// </summary>
    public RuntimeAnimatorController[] CivilsRunControllers;




    [Header("Цены на солдат")]
    public PriceList StandartPrice;
    public BuildingPriceList StandartBuildingPrices;
    public BaseInfoPrices StandartBasePrices;



    [Header("Повешеные солдаты")]
    public Sprite[] HangedSoldiers;
    public Sprite[] HangedFalledSoldiers;



    [Header("Дополнительные части для солдат")]
    public Sprite attentionSignSmallSprite;
    public Sprite attentionSignBigSprite;
    public Sprite addSquadSignSprite;
    public Sprite squadIsActiveSignSprite;

}
