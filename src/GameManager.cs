/*
 * Scene component that exposes the game's unit resources through one static instance: each getter
 * reads a field of the GameManagerSO asset assigned in the inspector, so callers never touch that
 * asset directly. Most methods return a field unchanged; the rest pick an array entry by side,
 * rank, hiding state or chance. Awake stores the component in instance, so the getters are
 * reachable through it only after that Awake has run.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and used by callers as the shared access point; null until an Awake has run.
    /// </summary>
    public static GameManager instance;

    [SerializeField]
    GameManagerSO manager;


    public GameObject GetPvtPrefab()
    {
        return manager.PvtPrefab;
    }
    public GameObject GetSniperPrefab()
    {
        return manager.SniperPrefab;
    }
    public GameObject GetOfficerPrefab()
    {
        return manager.OfficerPrefab;
    }
    public GameObject GetFlagManPrefab()
    {
        return manager.FlagManPrefab;
    }
    public GameObject GetFleitManPrefab()
    {
        return manager.FleitManPrefab;
    }
    public GameObject GetEngineerPrefab()
    {
        return manager.EngineerPrefab;
    }
    public SquadSoldiersInfoSprites GetSquadSoldiersInfo(InfantrySquadType squadType, bool inTeam1)
    {
        // team becomes 0 for the first side and 1 for the second, so each squad-info array needs
        // at least two entries in that order.
        int team;
        if (inTeam1) team = 0;
        else team = 1;
        switch (squadType)
        {
            case InfantrySquadType.LineInfantry:
                return manager.LineInfSquadsInfo[team];
            case InfantrySquadType.Snipers:
                return manager.SniperSquadsInfo[team];
            case InfantrySquadType.Grenadiers:
                return manager.GrenadierSquadsInfo[team];
            case InfantrySquadType.Shotgun:
                return manager.ShotgunnerSquadsInfo[team];
            case InfantrySquadType.Artillery:
                return manager.ArtillerySquadsInfo[team];
            // Any other squad type logs an error and falls back to line infantry for the same
            // side, so the caller still gets usable info.
            default:
                Debug.LogError("No SUCH SQUAD TYPE", this);
                return manager.LineInfSquadsInfo[team];
        }
    }
    public RuntimeAnimatorController GetEngineerController(bool inTeam1)
    {
        // Convert.ToInt32 of the negated flag gives 0 for the first side and 1 for the second.
        int team = System.Convert.ToInt32(!inTeam1);
        // Reads the static engineer squad of the requested side; a missing squad counts as not
        // hiding.
        SquadEngineer teamEngineers = inTeam1 ? SquadEngineer.team1 : SquadEngineer.team2;
        if (teamEngineers != null && teamEngineers.IsHiding)
        {
            // The array holds both sides' normal controllers first, then both sides' hiding ones;
            // a hiding engineer of the second side gives 1 + 2 = index 3.
            return manager.EngineersControellers[team + 2];
        }
        return manager.EngineersControellers[team];
    }
    public GameObject GetPvtSquadPrefab()
    {
        return manager.PvtSquadPrefab;
    }
    public GameObject GetSniperSquadPrefab()
    {
        return manager.SniperSquadPrefab;
    }
    public GameObject GetEngineerSquadPrefab()
    {
        return manager.EngineerSquadPrefab;
    }
    public GameObject GetCanonSquadPrefab()
    {
        return manager.CanonSquadPrefab;
    }
    public GameObject GetSimpleSoldierPrefab()
    {
        return manager.ArtillerySoldierPrefab;
    }
    public GameObject GetSimpleSpriteSoldierPrefab()
    {
        return manager.SimpleSpriteSoldier;
    }
    public RuntimeAnimatorController GetArtilleryController(bool inTeam1, bool isOfficer)
    {
        // The controller arrays are ordered first-side soldier, first-side officer, second-side
        // soldier, second-side officer, so each needs four entries; the run controllers below use
        // the same order.
        if (inTeam1)
        {
            if (isOfficer) return manager.ArtilleryControllers[1];
            return manager.ArtilleryControllers[0];
        }

        if (isOfficer) return manager.ArtilleryControllers[3];
        return manager.ArtilleryControllers[2];
    }
    public GameObject GetArtillerySquad()
    {
        return manager.ArtillerySquad;
    }
    public RuntimeAnimatorController GetArtillerySquadControllers(bool inTeam1, bool officer)
    {
        if (inTeam1)
        {
            if (officer) return manager.RunArtilleryControllers[1];
            return manager.RunArtilleryControllers[0];
        }

        if (officer) return manager.RunArtilleryControllers[3];
        return manager.RunArtilleryControllers[2];
    }
    public GameObject GetShotgunnerPrefab()
    {
        return manager.ShotgunnerPrefab;
    }

    public GameObject GetPvtArtilleryPrefab()
    {
        return manager.PvtArtilleryPrefab;
    }
    public GameObject GetGrenadierPrefab()
    {
        return manager.GrenadierPrefab;
    }
    public GameObject GetGrenadierSquadPrefab()
    {
        return manager.GrenadierSquadPrefab;
    }


    public GameObject GetShotgunSquadPrefab()
    {
        return manager.ShotgunSquadPrefab;
    }

    public GameObject GetArtilleryCanonSquadPrefab()
    {
        return manager.ArtilleryCanonSquadPrefab;
    }
    public RuntimeAnimatorController GetRandomCilvilController(bool inTeam1)
    {
        // Random.Range with integers excludes the upper bound, giving 0 to 99, so values below 85
        // make an 85 percent chance of a random plain civilian and 15 percent of the flag carrier
        // for the side.
        if(Random.Range(0, 100) < 85)
        {
            return manager.CivilsControllers.RandomItem();
        }

        if(inTeam1)
        {
            return manager.CivilFranceFlag;
        }
        return manager.CivilRussianFlag;
    }
    public SoldierSpritesInfo GetRandomCivilInfo(bool inTeam1)
    {
        // Same 85 to 15 split as the controller pick, but drawn separately, so it does not follow
        // the result of an earlier controller pick.
        if (Random.Range(0, 100) < 85)
        {
            return manager.civilsInfo.RandomItem();
        }

        if (inTeam1)
        {
            return manager.CivilFranceFlagInfo;
        }
        return manager.CivilRussianFlagInfo;
    }
    public GameObject GetCivilSquadPrefab()
    {
        return manager.CivilsSquadPrefab;
    }
    public GameObject GetCivilsPrefab()
    {
        return manager.CivilsPrefab;
    }
    public PriceList GetStandartPriceList()
    {
        return manager.StandartPrice;
    }
    public BuildingPriceList GetStandartBuildingPriceList()
    {
        return manager.StandartBuildingPrices;
    }
    public BaseInfoPrices GetStandartBasePrices()
    {
        return manager.StandartBasePrices;
    }
    public RuntimeAnimatorController GetCivilRunController(int index = -1)
    {
        // A valid index selects that controller; the default -1 or any out-of-range index falls
        // through to a random one, so index 5 with three controllers gives a random pick of 0, 1
        // or 2.
        if(index >= 0 && index < manager.CivilsRunControllers.Length)
        {
            return manager.CivilsRunControllers[index];
        }
        return manager.CivilsRunControllers[Random.Range(0, manager.CivilsRunControllers.Length)];
    }
    public GameObject GetCivilRunPrefab()
    {
        return manager.CivilRunPrefab;
    }
    public Sprite GetRandomHangedSoldier()
    {
        // The integer upper bound is exclusive, so every sprite in the array can be chosen and no
        // index runs past its end.
        return manager.HangedSoldiers[Random.Range(0, manager.HangedSoldiers.Length)];
    }
    public Sprite GetHangedSoldierFalled()
    {
        return manager.HangedFalledSoldiers[Random.Range(0, manager.HangedFalledSoldiers.Length)];
    }
    public Sprite GetSmallAttentionSignSprite()
    {
        return manager.attentionSignSmallSprite;
    }
    public Sprite GetBigAttentionSignSprite()
    {
        return manager.attentionSignBigSprite;
    }
    public Sprite GetAddSquadSignSprite()
    {
        return manager.addSquadSignSprite;
    }
    public Sprite GetSquadIsActiveSignSprite()
    {
        return manager.squadIsActiveSignSprite;
    }

    private void Awake()
    {
        // Overwrites any earlier reference, so with more than one GameManager in a scene the
        // getters use whichever woke last.
        instance = this;
    }
}
