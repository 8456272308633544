/*
 * Builds two ground tiles through DecalTexturesGroup, adds sprites to a DecalsGroupBaker, and then
 * reads ground pixels once the baking is done. Each added decal is first shown as an active child
 * of the baker. The tests step frames with short sleeps until no such child is active, which they
 * take as the sign the bake thread has written the tiles.
 */
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>decals are baked into the ground textures on the bake thread and shown until then.</summary>
public class DecalBakingTests : World
{
    private DecalTexturesGroup group;
    private DecalsGroupBaker baker;

    // Two 10 x 10 ground tiles at 10 pixels per unit, side by side from (0, 0), as Pool lays them out.
    private void MakeGround()
    {
        var environment = Make("Enviorment", typeof(EnviormentManager));
        Set(environment.GetComponent<EnviormentManager>(), "manager", ScriptableObject.CreateInstance<EnviormentManagerSO>());
        environment.SetActive(true);

        group = new GameObject("Decal Textures Group", new System.Type[] { typeof(DecalTexturesGroup) }).GetComponent<DecalTexturesGroup>();
        // Initialize is called by hand below, so it is not started automatically.
        group.InitializeOnStart = false;
        group.TextureCountX = 2;
        group.TextureCountY = 1;
        group.TexturePixelOffset = 0;
        group.TexturePixelsPerUnit = 10;
        group.TextureSizeInPixels = new Vector2Int(10, 10);
        group.TexturePivot = Vector2.zero;
        // Unbaked ground starts as transparent white, so an alpha of 0 marks a pixel no decal
        // reached.
        group.StartColor = new Color32(255, 255, 255, 0);
        group.StartSortingOrder = -100;
        group.Initialize();
        baker = DecalsGroupBaker.CreateDecalsBaker(group, 4, -90);
        // The baker may take up to four decals each frame.
        baker.BakePerFrameCount = 4;
    }

    private static Sprite Decal(params Color32[] pixels)
    {
        var texture = new Texture2D(pixels.Length, 1);
        texture.SetPixels32(pixels);
        // Ten pixels per unit matches the ground, so one decal pixel covers one ground pixel, with
        // its pivot at the lower left.
        return Sprite.Create(texture, new Rect(0, 0, pixels.Length, 1), Vector2.zero, 10);
    }

    private Color32 Ground(int tile, int x, int y) =>
        group.transform.GetChild(tile).GetComponent<SpriteRenderer>().sprite.texture.GetPixels32()[x + 10 * y];

    private void RunUntilBaked(GameObject tempDecals)
    {
        // At most 500 frames; each 2 ms sleep gives the bake thread time to work.
        for (int i = 0; i < 500 && HasShownDecal(tempDecals); i++)
        {
            Thread.Sleep(2);
            Frames(1);
        }
        Assert.False(HasShownDecal(tempDecals));
    }

    private static bool HasShownDecal(GameObject baker)
    {
        foreach (Transform decal in baker.transform)
            if (decal.gameObject.activeSelf) return true;
        return false;
    }

    [Fact]
    public void DecalAcrossTwoTilesIsShownThenBakedIntoBoth()
    {
        MakeGround();
        var red = new Color32(255, 0, 0, 255);
        Sprite decal = Decal(red, red, red, red);

        // Placed at (0.8, 0.3), the four pixels start at pixel 8 of row 3: pixels 8 and 9 on tile
        // 0, then 0 and 1 on tile 1.
        baker.AddSpriteToBakeInThread(new Vector2(0.8f, 0.3f), decal, false, Color.white);
        // The decal is shown at once, before it is baked.
        Assert.True(HasShownDecal(baker.gameObject));
        RunUntilBaked(baker.gameObject);

        Assert.Equal(red, Ground(0, 8, 3));
        Assert.Equal(red, Ground(0, 9, 3));
        Assert.Equal(red, Ground(1, 0, 3));
        Assert.Equal(red, Ground(1, 1, 3));
        Assert.Equal(0, Ground(1, 2, 3).a);
        Assert.Equal(0, Ground(0, 8, 4).a);
        Assert.Empty(Errors);
    }

    [Fact]
    public void FlippedTintedAndHalfTransparentDecalsBlendOverTheGround()
    {
        MakeGround();
        var white = new Color32(255, 255, 255, 255);
        var clear = new Color32(0, 0, 0, 0);
        // Flipped about its pivot at x 0.2, the sprite covers x 0 to 0.2 mirrored: the opaque pixel,
        // tinted green, lands at pixel 0 and the clear one at pixel 1.
        baker.AddSpriteToBakeInThread(new Vector2(0.2f, 0f), Decal(clear, white), true, new Color(0f, 1f, 0f, 1f));
        RunUntilBaked(baker.gameObject);
        Assert.Equal(new Color32(0, 255, 0, 255), Ground(0, 0, 0));
        Assert.Equal(0, Ground(0, 1, 0).a);

        // Half-transparent black over that opaque green gives half green, still opaque.
        baker.AddSpriteToBakeInThread(new Vector2(0f, 0f), Decal(new Color32(0, 0, 0, 128)), false, Color.white);
        RunUntilBaked(baker.gameObject);
        Color32 blended = Ground(0, 0, 0);
        Assert.Equal(255, blended.a);
        Assert.InRange((int)blended.g, 125, 129);
        Assert.Equal(0, blended.r);
    }
}
