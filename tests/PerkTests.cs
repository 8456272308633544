/*
 * Tests perks in three groups. The first builds PerkScriptable assets by reflection and checks
 * what each team's perks change on the level managers. The second checks how every PerkType maps
 * to a perk class, and how the shoot-range perk follows the selected squad. The third drives a
 * PerkChooser menu built from plain UI objects. Perk fills a fresh asset's serialized fields.
 * Level wakes ExplosiveManager and Pool and sets AllSquadsController.instance. Chooser boots the
 * program before building the menu, so ChangeLevel.instance exists when StartLevel hands over the
 * chosen perks. Results are read back through the Get and Set helpers.
 */
using System;
using System.Collections.Generic;
using MainMenu;
using Perks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Perks chosen before a level, perks applied in a level for a team, then the rules they rest on.
/// The menu sits beside the boot object of the first scene (ChangeLevel, AudioManager) as the main menu holds it.
/// </summary>
public class PerkTests : World
{
    /// <summary>
    /// notCompatible is params, so a perk given no clashes gets an empty array. ruName also takes
    /// the type name, giving the menu a text to show.
    /// </summary>
    private static PerkScriptable Perk(PerkType type, int price = 0, bool forTeam2 = true, params PerkScriptable[] notCompatible)
    {
        PerkScriptable perk = ScriptableObject.CreateInstance<PerkScriptable>();
        perk.name = type.ToString();
        Set(perk, "perkType", type);
        Set(perk, "ruName", type.ToString());
        Set(perk, "priceBeforeLevel", price);
        Set(perk, "aviableForTeam2", forTeam2);
        Set(perk, "notCompatiblePerks", notCompatible);
        return perk;
    }

    /// <summary>The level's managers that perks change, awake as a level scene holds them (Start not run).</summary>
    private static (AllSquadsController, ExplosiveManager, Pool) Level()
    {
        // Both managers share one object, and activating it runs their Awake.
        GameObject managers = Make("Managers", typeof(ExplosiveManager), typeof(Pool));
        managers.SetActive(true);
        // The controller is added and its static instance set directly; the perks below reach it
        // through that static.
        AllSquadsController.instance = Make("Squads").AddComponent<AllSquadsController>();
        return (AllSquadsController.instance, managers.GetComponent<ExplosiveManager>(), managers.GetComponent<Pool>());
    }

    [Fact]
    public void PerksOfEachTeamChangeOnlyWhatTheySayForThatTeam()
    {
        var (squads, explosions, pool) = Level();
        // Baselines taken before any perk, so the asserts can check the change alone.
        int farReload1 = explosions.Team1FarCanonReloadTime, farReload2 = explosions.Team2FarCanonReloadTime;
        int fieldReload2 = explosions.Team2FieldCanonReloadTime;

        // As LevelSettings.InitializePerks: a fresh NewPerk per asset, true for team 1.
        foreach (PerkScriptable asset in new[] { Perk(PerkType.DecreaseCanonReloadTime), Perk(PerkType.GodRifles) })
            asset.NewPerk.Initialize(true);
        foreach (PerkScriptable asset in new[] { Perk(PerkType.TrapsDoubleHp), Perk(PerkType.DecreaseSmallFieldCanonReloadTime) })
            asset.NewPerk.Initialize(false);

        // DecreaseCanonReloadTime took 5 from team 1's far reload only, and
        // DecreaseSmallFieldCanonReloadTime took 3 from team 2's field reload.
        Assert.Equal((farReload1 - 5, farReload2), (explosions.Team1FarCanonReloadTime, explosions.Team2FarCanonReloadTime));
        Assert.Equal(fieldReload2 - 3, explosions.Team2FieldCanonReloadTime);
        // GodRifles leaves the rifle shoot coefficient at 1000 and reload at 0.3. TrapsDoubleHp
        // for team 2 raises only team 2's trap start hp from 1 to 2.
        Assert.Equal((1000f, 0.3f), (squads.rifleShootCoefficient, squads.rifleReloadCoefficient));
        Assert.Equal((1, 2), (pool.TrapsStartHpTeam1, pool.TrapsStartHpTeam2));
        Assert.Empty(Errors);
    }

    [Fact]
    public void EveryPerkTypeMakesItsOwnPerkAndAnUnknownTypeLogsAnErrorAndGivesNull()
    {
        var made = new HashSet<string>();
        foreach (PerkType type in Enum.GetValues(typeof(PerkType)))
        {
            // No type may give null here, since any null would fail before the count check.
            Perk perk = Perk(type).NewPerk;
            Assert.NotNull(perk);
            made.Add(perk.GetType().Name);
        }
        // Two types share IncreaseWoodInEngineerHand, and two each the far and field reload classes.
        Assert.Equal(Enum.GetValues(typeof(PerkType)).Length - 3, made.Count);
        Assert.IsType<ShowSoldiersShootRange>(Perk(PerkType.ShowSoldiersShootRange).NewPerk);
        // Each read builds a new perk.
        PerkScriptable asset = Perk(PerkType.GodRifles);
        Assert.NotSame(asset.NewPerk, asset.NewPerk);
        Assert.Empty(Errors);

        // 99 is cast to PerkType outside its declared values. That case yields null and logs
        // exactly one error.
        Assert.Null(Perk((PerkType)99).NewPerk);
        Assert.Single(Errors);
    }

    private static SquadScript Squad(float range)
    {
        SquadScript squad = Make("Squad", typeof(SquadScript)).GetComponent<SquadScript>();
        // Each squad gets a fresh holder transform, under which the range strip is parented when
        // shown.
        squad.SetShootRange(new GameObject("Range Of Shoot").transform, range);
        return squad;
    }

    private static void Select(SelectedSquads selected, ISquadShootInfo squad)
    {
        // The event SelectedSquads raises on SetActiveSquad (the squad) and UnSelectAllSquads (null).
        Get<Action<ISquadShootInfo>>(selected, "squadChanged")?.Invoke(squad);
    }

    [Fact]
    public void ShootRangeShowsUnderThePlayersSelectedSoldiersAndFollowsTheirRange()
    {
        var (squads, _, _) = Level();
        var selected = new SelectedSquads();
        // The SelectedSquads property is written through its backing field by reflection.
        Set(squads, "<SelectedSquads>k__BackingField", selected);
        // The player is team 1, so the perk initialized for team 2 on the next line must leave the
        // selected squad without a strip.
        squads.CurrentTeamIs1 = true;
        Perk(PerkType.ShowSoldiersShootRange).NewPerk.Initialize(false);
        SquadScript first = Squad(20f), second = Squad(16f);
        Select(selected, first);
        Assert.Equal(0, first.ShootRangeTransform.childCount);

        Perk perk = Perk(PerkType.ShowSoldiersShootRange).NewPerk;
        perk.Initialize(true);
        Select(selected, first);
        // The strip's x scale equals the squad's shoot range, 20 here, and follows SetNewRange to
        // 26.
        Transform strip = first.ShootRangeTransform.GetChild(0);
        Assert.True(strip.gameObject.activeSelf);
        Assert.Equal(20f, strip.localScale.x);
        first.SetNewRange(26f);
        Assert.Equal(26f, strip.localScale.x);

        // Selecting another squad moves the same strip under it and scales it to 16. After that, a
        // range change on the unselected first squad no longer reaches the strip.
        Select(selected, second);
        Assert.Same(second.ShootRangeTransform, strip.parent);
        Assert.Equal(16f, strip.localScale.x);
        first.SetNewRange(30f);
        Assert.Equal(16f, strip.localScale.x);

        // Selecting null hides the strip. After LevelEnded, a new selection no longer shows it.
        Select(selected, null);
        Assert.False(strip.gameObject.activeSelf);
        perk.LevelEnded();
        Select(selected, second);
        Assert.False(strip.gameObject.activeSelf);
    }

    // ---------- the perk menu before a level ----------

    private static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        // RectTransform is appended, so every UI object gets one whatever components are passed.
        var list = new List<Type>(components) { typeof(RectTransform) };
        GameObject go = new GameObject(name, list.ToArray());
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>A list whose item is laid out as PerkChooser's buttons expect.</summary>
    private static StaticListUI List(Transform menu, int items, bool selectedList)
    {
        // The item prototype lives under the background. The selected list's item holds only a
        // Name text. The offered list's item adds an icon background with price and icon, plus a
        // Not Compatible marker.
        GameObject background = Ui("Background", menu);
        GameObject item = Ui("Item", background.transform, typeof(Image), typeof(Button));
        if (selectedList)
            Ui("Name", item.transform, typeof(Text));
        else
        {
            GameObject iconBackground = Ui("Icon Background", item.transform, typeof(Image));
            Ui("Price", Ui("Price Background", iconBackground.transform).transform, typeof(Text));
            Ui("Icon", iconBackground.transform, typeof(Image));
            Ui("Name", item.transform, typeof(Text));
            Ui("Not Compatible", item.transform);
        }
        // The list gets its item prototype, its item count per page and its background through
        // reflection.
        StaticListUI list = Ui("List", menu, typeof(StaticListUI)).GetComponent<StaticListUI>();
        Set(list, "item", item);
        Set(list, "itemsInList", items);
        Set(list, "listBackground", background.GetComponent<RectTransform>());
        return list;
    }

    private PerkChooser Chooser(PerkScriptable[] perks, int selectable = 3)
    {
        // Boot must run first, since StartLevel hands perks to ChangeLevel.instance.
        Program.Boot();
        GameObject menu = Make("Perk Menu", typeof(RectTransform), typeof(PerkChooser));
        Transform t = menu.transform;
        PerkChooser chooser = menu.GetComponent<PerkChooser>();
        // The offered list shows two perks per page, so with three perks the third sits at index 0
        // of the next page.
        Set(chooser, "staticPerkItemsList", List(t, 2, false));
        Set(chooser, "staticSelectedPerkItemsList", List(t, selectable, true));
        foreach (string button in new[] { "addPerkButton", "removePerkButton", "clearAllPerksButton", "nextPage", "previousPage" })
            Set(chooser, button, Ui(button, t, typeof(Button), typeof(Image)).GetComponent<Button>());
        foreach (string text in new[] { "page", "infoPerkName", "infoPerkDescription", "infoPerkPrice", "levelName", "totalPriceText" })
            Set(chooser, text, Ui(text, t, typeof(Text)).GetComponent<Text>());
        foreach (string image in new[] { "infoPerkIconBackground", "infoPerkIcon" })
            Set(chooser, image, Ui(image, t, typeof(Image)).GetComponent<Image>());
        Set(chooser, "infoPerkPriceBackground", Ui("Price", t));
        Set(chooser, "franceButton", Ui("France", t, typeof(Image)).GetComponent<RectTransform>());
        Set(chooser, "russianButton", Ui("Russia", t, typeof(Image)).GetComponent<RectTransform>());
        Set(chooser, "aviablePerks", perks);
        // One frame after activation the chooser is inactive again, as the first menu test
        // asserts, until OpenMenu.
        menu.SetActive(true);
        Frames(1);
        return chooser;
    }

    [Fact]
    public void ChosenPerksArePricedAndHandedToTheLevelWhenItStarts()
    {
        PerkScriptable start = Perk(PerkType.GodRifles, 3), traps = Perk(PerkType.TrapsDoubleHp, 5), giant = Perk(PerkType.GiantExplosion, 2);
        PerkChooser chooser = Chooser(new[] { start, traps, giant });
        Assert.False(chooser.gameObject.activeSelf);

        // The third argument is an empty array.
        chooser.OpenMenu(new LevelInfo(LevelType.Level, "Level3", 3), new[] { start }, new PerkScriptable[0]);
        Assert.True(chooser.InMenu);
        // Index 1 on page one is traps. After NextPage, index 0 is giant.
        chooser.SelectPerk(1);
        chooser.AddPerk();
        chooser.NextPage();
        chooser.SelectPerk(0);
        chooser.AddPerk();
        // The starting perk is free: (3 + 5 + 2) - 3.
        Assert.Equal("7", Get<Text>(chooser, "totalPriceText").text);

        chooser.StartLevel();
        // The handed list keeps the order start, traps, giant, and team 2 gets nothing.
        Assert.Equal(new[] { start, traps, giant }, ChangeLevel.instance.GetTeamPerks(true));
        Assert.Empty(ChangeLevel.instance.GetTeamPerks(false));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ClashingPerksCannotBeAddedStartingPerksCannotBeRemovedAndTheListFills()
    {
        // clash names start as not compatible, and b is not offered to team 2.
        PerkScriptable start = Perk(PerkType.GodRifles), clash = Perk(PerkType.ExplodeTrap, 0, true, start);
        PerkScriptable a = Perk(PerkType.GiantExplosion), b = Perk(PerkType.TrapsDoubleHp, 0, false);
        PerkChooser chooser = Chooser(new[] { start, clash, a, b }, 2);
        chooser.OpenMenu(new LevelInfo(LevelType.Level, "Level1", 1), new[] { start }, new PerkScriptable[0]);
        Button add = Get<Button>(chooser, "addPerkButton"), remove = Get<Button>(chooser, "removePerkButton");

        // Index 1 is clash, which cannot be added while start is selected. The starting perk at
        // selected index 0 cannot be removed.
        chooser.SelectPerk(1);
        Assert.False(add.interactable);
        chooser.SelectSelectedPerk(0);
        Assert.False(remove.interactable);

        // Adding a fills the two-slot selected list. After that, no perk can be added, either by
        // button or by AddNewSelectedPerk.
        chooser.NextPage();
        chooser.SelectPerk(0);
        chooser.AddPerk();
        chooser.SelectPerk(1);
        Assert.False(add.interactable);
        Assert.False(chooser.AddNewSelectedPerk(b, false));

        // Team 2 is offered only the perks flagged for it, and its own list starts empty.
        chooser.ChangeTeam(false);
        // b is hidden from team 2 and reports -1; a keeps id 2.
        Assert.Equal(-1, chooser.IdOfPerk(b));
        Assert.Equal(2, chooser.IdOfPerk(a));
        // ClearAll empties team 2's list. Back on team 1, start is still first in the selected
        // list.
        chooser.ClearAll();
        chooser.ChangeTeam(true);
        chooser.SelectSelectedPerk(0);
        Assert.Same(start, Get<List<PerkScriptable>>(chooser, "selectedPerks")[0]);
    }
}
