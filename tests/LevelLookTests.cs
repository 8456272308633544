using System.Linq;
using UnityEngine;
using Xunit;

// J23: the level look. Clouds drift at their speed and, on the slow check, wrap to the other side of the view.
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
}
