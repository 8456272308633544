using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>scenery that breaks under blasts, feet and bullets, on the battle scene of BattleScene.</summary>
public class SceneryTests : World
{
    private static readonly int destroyableLayer = LayerMask.NameToLayer("DestroyableCover");

    /// <summary>A prop as a level holds it: sprite, a box on the destroyable layer, its scripts; awake at (x, y).</summary>
    private static T Prop<T>(float x, float y, params Type[] more) where T : Component
    {
        GameObject go = BattleScene.Inactive(typeof(T).Name, new[] { typeof(SpriteRenderer), typeof(BoxCollider2D) }.Concat(more).Append(typeof(T)).ToArray());
        go.layer = destroyableLayer;
        go.transform.position = new Vector3(x, y);
        go.SetActive(true);
        return go.GetComponent<T>();
    }

    /// <summary>The level's cannon blasts break scenery on the destroyable layer (as the explosive manager is set in the scene).</summary>
    private static void BlastsBreakScenery()
    {
        KillZone zone = Get<KillZone>(ExplosiveManager.instance, "explosion");
        Set(zone, "canDestroyDestroyable", true);
        Set(zone, "destroyableLayer", (LayerMask)LayerMask.GetMask("DestroyableCover"));
    }

    private static void Blast(Vector2 at) =>
        ExplosiveManager.instance.ExplodeCanonHitExplosion(at, true, playSound: false, showDirt: false, makePit: false, visual: false);

    private static CowYard Yard(Vector2 at, int cows)
    {
        GameObject cow = BattleScene.Prefab("Cow", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(Animator), typeof(CircleCollider2D), typeof(Cow));
        cow.layer = destroyableLayer;
        GameObject yard = BattleScene.Inactive("Cow Yard", typeof(BoxCollider2D), typeof(CowYard));
        yard.transform.position = at;
        yard.GetComponent<BoxCollider2D>().size = new Vector2(10f, 4f);
        Set(cow.GetComponent<Cow>(), "runSpeed", 10f);
        Set(yard.GetComponent<CowYard>(), "cowPrefab", BattleScene.Seal(cow));
        Set(yard.GetComponent<CowYard>(), "cowCount", cows);
        Set(yard.GetComponent<CowYard>(), "cowAnimators", new[] { new RuntimeAnimatorController() });
        yard.SetActive(true);
        return yard.GetComponent<CowYard>();
    }

    [Fact]
    public void ACannonBlastInAFarmyardBreaksCoverKillsTheCowsItHitsAndScaresTheRestOffTheField()
    {
        BattleScene battle = BattleScene.Booted();
        BlastsBreakScenery();
        GameObject gabion = Prop<GabionDestroy>(5f, -1f, typeof(CoverManager)).gameObject;
        GameObject haystack = Prop<StuffDestroy>(5.5f, -1.5f, typeof(CoverManager)).gameObject;
        GameObject farHaystack = Prop<StuffDestroy>(12f, -1f, typeof(CoverManager)).gameObject;
        UnityEngine.Random.InitState(7); // the herd's places are drawn: the same whatever the scene's start has drawn
        CowYard yard = Yard(new Vector2(5f, -2f), 3);
        Frames(2);
        Assert.Equal(3, AllCoversManager.instance.AllCovers.Count);
        GameObject[] herd = yard.GetComponentsInChildren<Cow>().Select(c => c.gameObject).ToArray();

        Blast(gabion.transform.position);
        Assert.Equal(battle.Enviorment.GabionHited, gabion.GetComponent<SpriteRenderer>().sprite);
        Frames(1);
        Blast(gabion.transform.position);
        Blast(herd[1].transform.position); // two cows stand in it; the first blast has scared the herd

        // The gabion takes two hits, the haystack breaks on the first; both stop covering. The far haystack stands.
        Assert.Equal(battle.Enviorment.GabionDestroyed, gabion.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(battle.Enviorment.stuff.HaystackBig, haystack.GetComponent<SpriteRenderer>().sprite);
        Frames(1);
        Assert.Null(haystack.GetComponent<Collider2D>());
        Assert.Null(gabion.GetComponent<GabionDestroy>());
        Assert.Equal(new[] { farHaystack.GetComponent<CoverManager>() }, AllCoversManager.instance.AllCovers);

        // The cows hit lie dead and grey out; the one that escaped runs off the field and is gone, and so is the
        // emptied yard (too small a herd to respawn).
        Frames(60, 0.1f);
        Assert.Equal(new[] { false, true, true }, herd.Select(c => c != null));
        Assert.All(herd.Skip(1), c => Assert.Equal(new Color(0.6f, 0.6f, 0.6f), c.GetComponent<SpriteRenderer>().color));
        Assert.True(yard == null);
        Assert.Empty(Errors);
    }
    private static Sprite Art() => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));

    private static Sprite[] Arts(int count) => Enumerable.Range(0, count).Select(_ => Art()).ToArray();

    [Fact]
    public void CoverWearsDownHitByHitAndStopsCoveringOnlyWhenBroken()
    {
        BattleScene battle = BattleScene.Booted();
        EnviormentManagerSO env = battle.Enviorment;
        SandbagsDestroy front = Prop<SandbagsDestroy>(0f, -1f);
        SandbagsDestroy side = Prop<SandbagsDestroy>(3f, -1f, typeof(CoverManager));
        Set(side, "sandBagsType", SandbagsDestroy.SandBags.Side);
        SpriteRenderer[] bags = { BattleScene.Child(side.transform, "Up", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>(),
            BattleScene.Child(side.transform, "Down", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>() };
        VillageHouseDestroy house = Prop<VillageHouseDestroy>(6f, -1f, typeof(CircleCollider2D));
        Sprite[] states = Arts(3);
        GameObject[] parts = { new GameObject("Roof hole"), new GameObject("Wall hole") };
        Set(house, "houseStates", states);
        Set(house, "destroyedParts", parts);
        int housesDown = 0;
        house.HouseDestroyed.AddListener(() => housesDown++);
        GabionDestroy gabion = Prop<GabionDestroy>(9f, 1.5f);
        Frames(2);
        Assert.False(parts[0].activeSelf || parts[1].activeSelf);
        Assert.Equal(-1600, gabion.GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Single(AllCoversManager.instance.AllCovers);
        GameObject[] props = { front.gameObject, side.gameObject, house.gameObject, gabion.gameObject };

        // Sandbags show the sprite of their hp left (3 to start) and give way at 0; side bags on both halves.
        for (int hp = 2; hp >= 0; hp--)
        {
            front.Eliminate(default, true);
            side.Eliminate(default, true);
            Assert.Equal(env.SandBagsFrontSprites[hp], front.GetComponent<SpriteRenderer>().sprite);
            Assert.All(bags, b => Assert.Equal(env.SandBagsSideUpSprites[hp], b.sprite));
        }
        // A house opens one part per hit and is down at its last picture, once.
        house.Eliminate(default, true);
        Assert.Equal((true, false, states[1]), (parts[0].activeSelf, parts[1].activeSelf, house.GetComponent<SpriteRenderer>().sprite));
        house.Eliminate(default, true);
        house.Eliminate(default, true); // the same frame: the script is only gone at its end
        Assert.Equal((true, states[2], new Color(0.6f, 0.6f, 0.6f)), (parts[1].activeSelf, house.GetComponent<SpriteRenderer>().sprite, house.GetComponent<SpriteRenderer>().color));
        Assert.Equal(1, housesDown);
        // Three blasts in one frame: hit, broken, then nothing more.
        for (int i = 0; i < 3; i++)
            gabion.Eliminate(default, true);
        Assert.Equal(env.GabionDestroyed, gabion.GetComponent<SpriteRenderer>().sprite);
        Frames(1);

        // Broken, each drops its script and the collider that blasts and bullets hit; the side bags their cover.
        Assert.True(front == null && side == null && house == null && gabion == null);
        Assert.Empty(AllCoversManager.instance.AllCovers);
        Assert.Equal(new[] { 0, 0, 1, 0 }, props.Select(p => p.GetComponents<Collider2D>().Length)); // the house keeps its box
        Assert.Empty(Errors);
    }
    /// <summary>A soldier's ActiveZone: the trigger box on his body that scenery feels him by.</summary>
    private static GameObject Feet()
    {
        GameObject feet = BattleScene.Inactive("Active Zone", typeof(Rigidbody2D), typeof(BoxCollider2D));
        feet.tag = "ActiveZone";
        feet.GetComponent<BoxCollider2D>().isTrigger = true;
        feet.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        feet.transform.position = new Vector3(-50f, -50f);
        feet.SetActive(true);
        return feet;
    }

    private static void StepOn(GameObject feet, Vector2 at, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            feet.transform.position = at;
            Frames(1, 0.05f);
            feet.transform.position = new Vector3(-50f, -50f);
            Frames(1, 0.05f);
        }
    }

    [Fact]
    public void WheatFlattensInStagesUnderFeetAndBlastsAndFencesFallWithTheirOwnBrokenSprite()
    {
        BattleScene battle = BattleScene.Booted();
        EnviormentManagerSO env = battle.Enviorment;
        env.FencesSprites = Arts(12);
        WheatDestroy wheat = Prop<WheatDestroy>(0f, -1f, typeof(SpriteAnimator));
        WheatDestroy trampled = Prop<WheatDestroy>(0f, -1f, typeof(SpriteAnimator));
        WheatDestroy shelled = Prop<WheatDestroy>(3f, -1f, typeof(SpriteAnimator));
        WheatDestroy far = Prop<WheatDestroy>(6f, 4f, typeof(SpriteAnimator));
        GameObject fence = BattleScene.Inactive("Fence", typeof(FenceMaker));
        fence.transform.position = new Vector3(20f, -1f);
        FenceDestroy[] templates = { Fence(fence, Vector2.zero), Fence(fence, new Vector2(-0.75f, -0.95f)) };
        templates[1].Is45Deg = true;
        Set(fence.GetComponent<FenceMaker>(), "Fence0DegPrefab", templates[0].gameObject);
        Set(fence.GetComponent<FenceMaker>(), "Fence45DegPrefab", templates[1].gameObject);
        Set(fence.GetComponent<FenceMaker>(), "CountOfFences", new Vector2Int(2, 1));
        fence.GetComponent<FenceMaker>().fenceType = FenceMaker.FenceType.Horizontal;
        fence.SetActive(true);
        GameObject feet = Feet();
        Frames(1);

        // Far up the field wheat is only a picture; the fence stands as two rails, a slant, and two rails below.
        Assert.True(far == null);
        Assert.Equal(6, fence.GetComponentsInChildren<FenceDestroy>().Length);
        Assert.Equal(env.FencesSprites[10], fence.transform.GetChild(3).GetComponent<SpriteRenderer>().sprite);

        // Trampled: bent at 8 steps, 16, 20 (drawn lower), flat at 24 and done with.
        GameObject wheatBody = wheat.gameObject;
        var seen = new System.Collections.Generic.List<Sprite>();
        for (int step = 1; step <= 24; step++)
        {
            StepOn(feet, new Vector2(0f, -1f));
            if (step == 13)
                trampled.Eliminate(default, true); // past 12 steps a blast flattens it at once
            if (!seen.Contains(wheatBody.GetComponent<SpriteRenderer>().sprite))
                seen.Add(wheatBody.GetComponent<SpriteRenderer>().sprite);
        }
        Assert.Equal(new[] { env.WheatDestroy[0], env.WheatDestroy[1], env.WheatDestroy[2], env.WheatDestroy[3] }, seen.Skip(1));
        Assert.True(wheat == null && trampled == null);
        Assert.Equal(env.WheatDestroy[3], trampled.GetComponent<SpriteRenderer>().sprite);
        // A blast bends standing wheat; the next flattens it.
        shelled.Eliminate(default, true);
        Assert.Equal(env.WheatDestroy[1], shelled.GetComponent<SpriteRenderer>().sprite);
        shelled.Eliminate(default, true);
        Assert.Equal(env.WheatDestroy[3], shelled.GetComponent<SpriteRenderer>().sprite);

        // Walking into a fence knocks down just that piece, with the broken sprite of its kind and slant.
        StepOn(feet, new Vector2(23.2f, -1f));
        StepOn(feet, new Vector2(21.6f, -1f), 2);
        Assert.Equal(new[] { 8, 10, 9, 11, 8, 8 }, fence.GetComponentsInChildren<SpriteRenderer>().Select(r => Array.IndexOf(env.FencesSprites, r.sprite)));
        Assert.Equal(4, fence.GetComponentsInChildren<FenceDestroy>().Length);
        Assert.Empty(Errors);
    }

    private static FenceDestroy Fence(GameObject maker, Vector2 local)
    {
        GameObject piece = BattleScene.Child(maker.transform, "Fence", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(FenceDestroy));
        piece.transform.localPosition = local;
        piece.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
        piece.layer = destroyableLayer;
        return piece.GetComponent<FenceDestroy>();
    }
    [Fact]
    public void ShotPropsShowEachHitOnceAndThenLetBulletsThrough()
    {
        BattleScene.Booted();
        GameObject building = BattleScene.Inactive("Shop", typeof(SpriteRenderer)); // out of view: no hit smoke shown
        building.transform.position = new Vector3(40f, 0f);
        building.GetComponent<SpriteRenderer>().sortingOrder = 50;
        GameObject window = BattleScene.Child(building.transform, "Window", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(WindowShootable));
        SpriteChangerShootable sign = Prop<SpriteChangerShootable>(42f, 0f);
        Sprite[] holes = Arts(2);
        Set(sign, "hitedSprites", holes);
        CityLampShootabe lamp = Prop<CityLampShootabe>(44f, 0f);
        GameObject glow = BattleScene.Child(lamp.transform, "Glow");
        Set(lamp, "lamp", BattleScene.Child(lamp.transform, "Lamp", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
        Set(lamp, "glow", glow);
        building.SetActive(true);
        Frames(1);
        Assert.Equal((false, 51), (window.GetComponent<SpriteRenderer>().enabled, window.GetComponent<SpriteRenderer>().sortingOrder));

        foreach (IShootable prop in new IShootable[] { window.GetComponent<WindowShootable>(), sign, lamp })
            for (int shot = 0; shot < 3; shot++)
            {
                prop.Shooted(((Component)prop).transform.position);
                if (prop == (IShootable)sign && shot < 2)
                    Assert.Equal((holes[shot], shot == 0), (sign.GetComponent<SpriteRenderer>().sprite, sign.GetComponent<Collider2D>().enabled));
            }
        // The broken window shows; the sign keeps its last hole; the lamp goes dark and grey; none takes more bullets.
        Assert.True(window.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(holes[1], sign.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal((false, Color.grey), (glow.activeSelf, lamp.GetComponentsInChildren<SpriteRenderer>()[1].color));
        Assert.All(new Component[] { window.transform, sign, lamp }, c => Assert.False(c.GetComponent<Collider2D>().enabled));
        Assert.Empty(Errors);
    }

    [Fact]
    public void AWallCrumblesByQuartersFacesTheEnemyAndTakesNoHitsOnceDown()
    {
        BattleScene.Booted();
        GameObject wall = BattleScene.Inactive("Wall", typeof(UnskipableWall));
        wall.transform.position = new Vector3(10f, 0f);
        UnskipableWall body = wall.GetComponent<UnskipableWall>();
        GameObject hitBox = BattleScene.Child(wall.transform, "Hit Box", typeof(BoxCollider2D));
        GameObject killZone = BattleScene.Child(wall.transform, "Kill Zone", typeof(BoxCollider2D));
        Sprite[] looks = Arts(3);
        DestroyableSpritesManagerSO sprites = ScriptableObject.CreateInstance<DestroyableSpritesManagerSO>();
        sprites.destroyableSprites = new[] { new DestroyableSprites { destroyableSprites = looks, onlyRotateOnTeam2 = true } };
        Set(body, "sprites", sprites);
        Set(body, "hp", 8);
        Set(body, "itemsCount", 40);
        Set(body, "hitBoxes", new[] { hitBox });
        Set(body, "killZone", killZone);
        wall.SetActive(true);
        Frames(1);

        // Team 2's wall: its boxes mirrored toward team 1 on team 2's layers, its stones flipped to face left.
        Assert.Equal((-1.2f, LayerMask.NameToLayer("Team2AZ")), (hitBox.transform.localPosition.x, hitBox.layer));
        Assert.Equal((1f, LayerMask.NameToLayer("FindTeam1AndSoldier")), (killZone.transform.localPosition.x, killZone.layer));
        SpriteRenderer[] stones = wall.GetComponentsInChildren<SpriteRenderer>();
        Assert.Equal(40, stones.Length);
        Assert.All(stones, s => Assert.True(s.flipX && s.sprite == looks[0]));
        Assert.Same(body, MultiplayerObjectManager.Instance.GetObjectsHandler<UnskipableWall>().GetObjectByIdOfType(body.MultiplayerId));

        body.ShrapnelHit(false, true);  // shrapnel counts only from cannons
        body.Shooted(false);            // an unarmed shot does not count
        body.Shooted(true);             // 7: above the first quarter mark (6)
        Assert.All(stones, s => Assert.Same(looks[0], s.sprite));
        body.ShrapnelHit(true, true);   // 6 ... and grenade: 5, past it: some stones crack
        body.ExplodedByGrenade(true);
        Assert.Contains(stones, s => s.sprite == looks[1]);
        body.Exploded(9, true);
        body.Hit(-100);                 // down: nothing more is counted
        Assert.Equal((false, -4), (body.IsAlive, Get<int>(body, "hp")));
        Assert.All(stones, s => Assert.Same(looks[2], s.sprite));
        Frames(1);
        Assert.True(hitBox == null && killZone == null);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ASurroundedFlagSinksWithItsHpAndItsFallLosesTheBattle()
    {
        BattleScene.Booted();
        SurroundedFlag[] flags = new SurroundedFlag[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject pole = BattleScene.Inactive("Pole", typeof(SpriteRenderer), typeof(SurroundedFlag));
            GameObject cloth = BattleScene.Child(pole.transform, "Flag", typeof(SpriteRenderer), typeof(Animator));
            flags[i] = pole.GetComponent<SurroundedFlag>();
            Set(flags[i], "flag", cloth.transform);
            Set(flags[i], "hitParts", new[] { BattleScene.Child(pole.transform, "Hit", typeof(BoxCollider2D)) });
            Set(flags[i], "flagManager", BattleScene.Fill(ScriptableObject.CreateInstance<FlagManagerSO>()));
            pole.SetActive(true);
        }
        Frames(1);
        Transform cloth0 = flags[0].GetComponentInChildren<Animator>().transform;
        Assert.Equal(("Team1", 2.8f), (flags[0].tag, cloth0.localPosition.y));

        flags[0].Shooted(true);         // 99
        flags[0].Exploded(3, true);     // 93
        flags[0].Shooted(false);
        Assert.Equal(2.8f * 0.93f, cloth0.localPosition.y, 4);
        flags[1].HideFlag();            // taken down by the story: no loss
        Assert.False(LevelSettings.instance.GameEnded);
        flags[0].Exploded(50, true);
        Assert.False(cloth0.gameObject.activeSelf);
        Assert.True(LevelSettings.instance.GameEnded && !LevelSettings.instance.Team1Win);
        Assert.Empty(Errors);
    }
}
