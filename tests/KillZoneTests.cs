using UnityEngine;
using Xunit;

/// <summary>explosion kill zones hurt what stands inside them and nothing outside.</summary>
public class KillZoneTests : World
{
    // A team's standing flag as a level holds it: pole with renderer, animated cloth, one hit part
    // that Start moves to the team's AZ layer and tags ActiveZone.
    internal static SurroundedFlag Flag(float x, bool inTeam1 = false)
    {
        GameObject pole = Make("Flag pole", typeof(SpriteRenderer), typeof(SurroundedFlag));
        pole.transform.position = new Vector3(x, 0f);
        GameObject cloth = Make("Flag", typeof(SpriteRenderer), typeof(Animator));
        cloth.transform.SetParent(pole.transform, false);
        GameObject hit = Make("Hit part", typeof(BoxCollider2D));
        hit.transform.SetParent(pole.transform, false);
        var flag = pole.GetComponent<SurroundedFlag>();
        Set(flag, "inTeam1", inTeam1);
        Set(flag, "flag", cloth.transform);
        Set(flag, "hitParts", new[] { hit });
        Set(flag, "flagManager", ScriptableObject.CreateInstance<FlagManagerSO>());
        cloth.SetActive(true);
        hit.SetActive(true);
        pole.SetActive(true);
        return flag;
    }

    private static KillZone Zone()
    {
        MoveCamera.instance = Make("Main Camera", typeof(MoveCamera)).GetComponent<MoveCamera>();
        var zone = new KillZone();
        Set(zone, "team1KillLayerMask", (LayerMask)LayerMask.GetMask("Team1AZ"));
        Set(zone, "team2KillLayerMask", (LayerMask)LayerMask.GetMask("Team2AZ"));
        return zone;
    }

    [Fact]
    public void AnExplosionHurtsTheEnemyInsideItsZoneAndNotTheOneOutside()
    {
        KillZone zone = Zone();
        SurroundedFlag inside = Flag(1f), outside = Flag(6f);
        Frames(1);

        zone.Kill(Vector2.zero, true, true, true, false, true);

        Assert.Equal(98, Get<int>(inside, "hp")); // 1 damage x 2 per explosion
        Assert.Equal(100, Get<int>(outside, "hp"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void OwnTeamIsSparedOnlyWhenAskedUnarmedCannotDieAndGiantBlastsReachFartherAndHitHarder()
    {
        KillZone zone = Zone();
        SurroundedFlag near = Flag(1f), middle = Flag(2.2f);
        Frames(1);

        zone.Kill(Vector2.zero, true, false, true, false, true);  // team 2's own blast, teammates spared
        zone.Kill(Vector2.zero, false, true, true, false, true);  // cannot kill
        Assert.Equal(100, Get<int>(near, "hp"));

        zone.Kill(Vector2.zero, true, false, false, false, true); // own blast, teammates not spared
        Assert.Equal(98, Get<int>(near, "hp"));
        Assert.Equal(100, Get<int>(middle, "hp"));                // 3.3 wide: ends at 1.65

        zone.Kill(Vector2.zero, true, true, true, true, true);    // giant: 5 wide, 2 damage
        Assert.Equal(94, Get<int>(near, "hp"));
        Assert.Equal(96, Get<int>(middle, "hp"));
    }
}
