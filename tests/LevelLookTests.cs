using System.Linq;
using UnityEngine;
using Xunit;

// the level look. Hills line the level in two layers, trees fade over units behind them; clouds drift
// at their speed and, on the slow check, wrap to the other side of the view.
public class LevelLookTests : World
{
    [Fact]
    public void CloudsDriftAndWrapPastTheView()
    {
        GameObject camera = Make("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        camera.SetActive(true);
        // The level as loaded, without its own start-up: clouds only read which holes it uses.
        LevelSettings.instance = Make("Level", typeof(LevelSettings)).GetComponent<LevelSettings>();

        CloudsSO cloudsSO = ScriptableObject.CreateInstance<CloudsSO>();
        cloudsSO.Clouds = new[] { Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)) };
        GameObject sky = Make("Clouds", typeof(CloudsManager));
        CloudsManager clouds = sky.GetComponent<CloudsManager>();
        Set(clouds, "cloudsManager", cloudsSO);
        Set(clouds, "CloudsCount", 6);
        Set(clouds, "TimeDelay", 1f);
        clouds.CloudPrefab = new GameObject("Cloud", typeof(SpriteRenderer));
        clouds.RandY1 = 3f;
        clouds.RandY2 = 5f;
        clouds.RandSpeed1 = clouds.RandSpeed2 = 2f;
        sky.SetActive(true);
        Frames(1, 0f);

        Transform[] cloud = Enumerable.Range(0, 6).Select(i => sky.transform.GetChild(i)).ToArray();
        // Spawned across the big view (camera half-width 8.9 plus 5); they wrap 8 past a camera of size 9.
        Assert.All(cloud, c => Assert.InRange(c.localPosition.x, -13.9f, 13.9f));
        float wrapX = 9f * 16f / 9f + 8f;
        Assert.Equal(wrapX, clouds.MaxDistanceToFlyX, 3);

        int wraps = 0;
        float[] before = cloud.Select(c => c.localPosition.x).ToArray();
        for (int frame = 0; frame < 40; frame++)
        {
            Frames(1, 0.5f);
            for (int i = 0; i < cloud.Length; i++)
            {
                float x = cloud[i].localPosition.x;
                if (x < before[i])
                {
                    wraps++;
                    Assert.InRange(x, -wrapX + 1f, -wrapX + 4f);
                }
                else
                    Assert.Equal(before[i] + 1f, x, 3);
                // Checked once a second, so a cloud may drift up to speed x TimeDelay past the edge.
                Assert.True(x <= wrapX + 2f);
                before[i] = x;
            }
        }
        Assert.True(wraps >= 6);
    }
    [Fact]
    public void HillsLineTheLevelInTwoLayersAndATreeFadesWhileAnEngineerStandsBehindIt()
    {
        BattleScene battle = BattleScene.Build();
        battle.Level.backgroundCreateType = BackGrondCreateType.Dinamic;
        HillsSO hillsSO = BattleScene.Fill(ScriptableObject.CreateInstance<HillsSO>());
        hillsSO.HillPrefab = BattleScene.Seal(BattleScene.Prefab("Hill", typeof(SpriteRenderer)));
        GameObject hills = BattleScene.Child(battle.Root.transform, "Hills", typeof(BackGroundHills));
        BattleScene.Child(hills.transform, "Near");
        BattleScene.Child(hills.transform, "Far");
        BackGroundHills look = hills.GetComponent<BackGroundHills>();
        Set(look, "manager", hillsSO);
        Set(look, "MinSortinOrder", -100);
        Set(look, "MaxSortingOrder", -200);
        Set(look, "MinDistBetwX", 4f);
        Set(look, "MaxDistBetwX", 8f);
        Set(look, "MinColor", 0.5f);
        Set(look, "MaxColor", 0.9f);
        battle.Start();
        Frames(3);

        // Hills from the start to the level's end (80), the lower-drawn half on the far layer the camera pans slower.
        Transform near = hills.transform.GetChild(0), far = hills.transform.GetChild(1);
        Assert.Same(near, battle.MoveCamera.NearNear);
        SpriteRenderer[] all = hills.GetComponentsInChildren<SpriteRenderer>();
        Assert.InRange(all.Length, 80 / 8, 80 / 4 + 1);
        Assert.All(all, h => Assert.InRange(h.transform.position.x, -1f, 81f)); // the layers pan a little with the camera
        Assert.All(far.GetComponentsInChildren<SpriteRenderer>(), h => Assert.True(h.sortingOrder < -150));
        Assert.All(near.GetComponentsInChildren<SpriteRenderer>(), h => Assert.True(h.sortingOrder >= -150));
        Assert.True(near.childCount > 0 && far.childCount > 0);

        // A tree whose crown covers an engineer turns see-through over a second, and back once he has gone.
        battle.Squads.CreateEngineers(true, 1);
        Frames(240); // he walks out of the base and waits
        Engineer engineer = SquadEngineer.team1.Engineers[0];
        GameObject tree = BattleScene.Inactive("Tree", typeof(SpriteRenderer), typeof(TreeFadeCover));
        tree.transform.position = (Vector2)engineer.transform.position - new Vector2(0f, 2.1f);
        tree.SetActive(true);
        Frames(90);
        Assert.Equal(0.6f, tree.GetComponent<SpriteRenderer>().color.a, 3);
        engineer.transform.position += new Vector3(0f, 5f);
        Frames(90);
        Assert.Equal(1f, tree.GetComponent<SpriteRenderer>().color.a, 3);
        Assert.Empty(Errors);
    }
}
