using System.Collections.Generic;

/// <summary>
/// One team's infantry squads of one type, with the type's limits and prices and the running count
/// of its soldiers on the field.
/// </summary>
public class SoldiersSquadInfo
{
    public readonly GeneralSquadInfo squadData;
    public readonly InfantrySquadType type;
    public readonly int maxSquadSize;
    public readonly int priceMoney;
    public readonly int priceWood;
    public readonly AviableAdditionalSoldiers aviableAdditionalSoldiers;

    public readonly List<SquadScript> squads = new List<SquadScript>();

    private int currentSoldiersCount;
    private ushort newSoldierMultiplayerId;

    public SoldiersSquadInfo(GeneralSquadInfo squadData)
    {
        this.squadData = squadData;
        type = squadData.SquadType;
        maxSquadSize = squadData.MaxSquadSize;
        priceMoney = squadData.AllInfo.PriceMoney;
        priceWood = squadData.AllInfo.PriceWood;
        aviableAdditionalSoldiers = squadData.AviableAdditionalSoldiers;
    }

    public int Count => squads.Count;

    public SquadScript this[int index] => squads[index];

    public int CurrentSoldiersCount => currentSoldiersCount;

    /// <summary>
    /// The type's soldiers on the field are fewer than its total limit.
    /// </summary>
    public bool HasSpaceForNewSoldiers => currentSoldiersCount < squadData.MaxSoldiersTotalCount;

    public void AddSquad(SquadScript squad, int soldiersCount)
    {
        squads.Add(squad);
        currentSoldiersCount += soldiersCount;
    }

    public bool RemoveSquad(SquadScript squad)
    {
        return squads.Remove(squad);
    }

    public void SoldierKilled()
    {
        currentSoldiersCount--;
    }

    /// <summary>
    /// Null when the type has no squads; the battle cry then tries another type.
    /// </summary>
    public SquadScript GetRandomSquad()
    {
        return squads.Count == 0 ? null : squads.RandomItem();
    }

    /// <summary>
    /// Ids run on for the whole match, so a soldier's id is unique within its team and type.
    /// </summary>
    public ushort GetUniqueSoldierMultiplayerIndex()
    {
        newSoldierMultiplayerId++;
        return newSoldierMultiplayerId;
    }

    /// <summary>
    /// The last id handed out; the next squad's soldiers follow it.
    /// </summary>
    public ushort GetCurrentNewSoldierMultiplayerId()
    {
        return newSoldierMultiplayerId;
    }
}
