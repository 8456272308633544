/*
 * Keeps team money flowing during a match through the static instance. One frame after Start it
 * caches both teams' resources and price lists. Then, every 10 seconds until the game ends, it
 * grants both teams the same random sum and raises CoinsAdded. Kill handlers first call SetKiller,
 * which fills the shared killer, opposite and killedPrices fields from the dead unit's team, and
 * then pay fractions of that unit's price to both sides.
 */
using System.Collections;
using System;
using UnityEngine;

public class MoneyManager : MonoBehaviour
{
    public static MoneyManager instance;

    public bool PlayCoinsSound = true;

    public event Action<int> CoinsAdded;

    public bool AddNewCoins { get { return addNewCoins; } set { addNewCoins = value; } }

    private bool addNewCoins = true;

    private RecourceOfTeam team1Rec;
    private RecourceOfTeam team2Rec;
    private RecourceOfTeam killer;
    private RecourceOfTeam opposite;
    private PriceList killedPrices;
    private PriceList team1Prices;
    private PriceList team2Prices;

    /// <summary>
    /// Seconds counted by MoneyUpdate in steps of 10; OwnerChanged pays only when it exceeds 20 and
    /// then resets it.
    /// </summary>
    private int timeSinceNewOwner = 0;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        StartCoroutine(Initialize());
    }

    private void OnDestroy()
    {
        // Drops every subscriber, so none is called or kept alive through this destroyed manager.
        CoinsAdded = null;
    }

    private IEnumerator Initialize()
    {
        // Waits one frame, so the team resources and LevelSettings price lists are read after
        // every object's Start has run.
        yield return null;

        team1Rec = RecourceOfTeam.team1;
        team2Rec = RecourceOfTeam.team2;
        team1Prices = LevelSettings.instance.team1Prices;
        team2Prices = LevelSettings.instance.team2Prices;

        StartCoroutine(MoneyUpdate());
    }

    private IEnumerator MoneyUpdate()
    {
        while (!LevelSettings.instance.GameEnded)
        {
            yield return CachedWaitTime.GetWaitTime(10f);

            timeSinceNewOwner += 10;

            if (addNewCoins && LevelSettings.instance.IsMainPlayer)
            {
                // Integer Range excludes the maximum, so each grant is 75 to 124 coins.
                int moneyToAdd = UnityEngine.Random.Range(75, 125);
                AddMoneyToTeams(moneyToAdd, PlayCoinsSound);
                CoinsAdded?.Invoke(moneyToAdd);
            }
        }
    }

    public void AddMoneyToTeams(int value, bool playSound)
    {
        team1Rec.ChangeMoneyCount(value);
        team2Rec.ChangeMoneyCount(value);

        if(playSound)
            AudioManager.instance.PlayCoinsSound();
    }

    public void OwnerChanged(CaptureFlag.VillageOwner newOwner)
    {
        // Because the timer moves in 10-second steps, a reward needs three ticks, 30 seconds,
        // since the last one. An owner other than France or Russia pays nothing and leaves the
        // timer running.
        if (timeSinceNewOwner > 20)
        {
            RecourceOfTeam recTeam = null;

            switch (newOwner)
            {
                case CaptureFlag.VillageOwner.France:
                    recTeam = team1Rec;

                    if(PlayCoinsSound)
                        AudioManager.instance.PlayCoinsSound();

                    break;
                case CaptureFlag.VillageOwner.Russia:
                    recTeam = team2Rec;
                    break;
            }

            if (recTeam == null)
                return;

            timeSinceNewOwner = 0;
            // Both teams' rewards are priced from team1Prices: 25 times the private's money price
            // and 25 times the civilian's wood price.
            recTeam.ChangeMoneyCount(team1Prices.pvtM * 25);
            recTeam.ChangeWoodCount(team1Prices.civilW * 25);
        }
    }

    public void OnSoldierKilled(bool inTeam1, InfantrySquadType squadType)
    {
        // inTeam1 is the dead unit's team, so the other team is the killer and the dead unit's
        // team is opposite, with prices from the dead unit's list.
        SetKiller(inTeam1);

        switch (squadType)
        {
            case InfantrySquadType.LineInfantry:
                // Integer division: a private price of 50 pays the killer 12 and the dead unit's
                // team 6.
                killer.ChangeMoneyCount(killedPrices.pvtM / 4);
                opposite.ChangeMoneyCount(killedPrices.pvtM / 8);
                break;
            case InfantrySquadType.Snipers:
                killer.ChangeMoneyCount(killedPrices.sniperM / 3);
                opposite.ChangeMoneyCount(killedPrices.sniperM / 6);
                break;
            case InfantrySquadType.Grenadiers:
                killer.ChangeMoneyCount(killedPrices.grenadierM / 3);
                opposite.ChangeMoneyCount(killedPrices.grenadierM / 6);
                break;
            case InfantrySquadType.Shotgun:
                killer.ChangeMoneyCount(killedPrices.shotgunM / 4);
                opposite.ChangeMoneyCount(killedPrices.shotgunM / 8);
                break;
            case InfantrySquadType.Artillery:
                killer.ChangeMoneyCount(killedPrices.canonArtillerySquadM / 4);
                opposite.ChangeMoneyCount(killedPrices.canonArtillerySquadM / 8);
                break;
        }
    }

    public void OnCanonKilled(bool inTeam1, bool canonExploded = false)
    {
        SetKiller(inTeam1);

        // An exploded cannon pays the killer a sixth instead of a quarter; the other side gets an
        // eighth either way.
        if (canonExploded)
        {
            killer.ChangeMoneyCount(killedPrices.canonSquadM / 6);
            opposite.ChangeMoneyCount(killedPrices.canonSquadM / 8);
        }
        else
        {
            killer.ChangeMoneyCount(killedPrices.canonSquadM / 4);
            opposite.ChangeMoneyCount(killedPrices.canonSquadM / 8);
        }
    }

    public void OnEngineerKilled(bool inTeam1)
    {
        SetKiller(inTeam1);

        killer.ChangeMoneyCount(killedPrices.engineerM / 4);
        opposite.ChangeMoneyCount(killedPrices.engineerM / 8);
    }

    private void SetKiller(bool inTeam1)
    {
        if (inTeam1)
        {
            killer = team2Rec;
            opposite = team1Rec;
            killedPrices = team1Prices;
        }
        else
        {
            killer = team1Rec;
            opposite = team2Rec;
            killedPrices = team2Prices;
        }
    }

    public void BaseHited(bool inTeam1)
    {
        // The team named by inTeam1 gets 375 to 424, the other 75 to 124.
        if (inTeam1)
        {
            team1Rec.ChangeMoneyCount(UnityEngine.Random.Range(375, 425));
            team2Rec.ChangeMoneyCount(UnityEngine.Random.Range(75, 125));
        }
        else
        {
            team1Rec.ChangeMoneyCount(UnityEngine.Random.Range(75, 125));
            team2Rec.ChangeMoneyCount(UnityEngine.Random.Range(375, 425));
        }
    }

    public void UnskipableWallDestroyed(bool team1Wall, int moneyAmount)
    {
        if(team1Wall)
        {
            team1Rec.ChangeMoneyCount(moneyAmount);
        }
        else
        {
            team2Rec.ChangeMoneyCount(moneyAmount);
        }
    }
}
