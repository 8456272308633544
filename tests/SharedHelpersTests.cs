/*
 * Checks the shared helpers through results the tests can see. Props are generated under a real
 * object and read back through position and sortingOrder, colours go through the int conversion
 * and back, and shuffles are compared under equal seeds. The partial sort is traced on a small
 * list whose ends stay put.
 */
using System.Collections.Generic;
using System.Linq;
using Skins;
using UnityEngine;
using Xunit;

// Random props and the shared rules the game rests on: draw order by height, skin colours saved as packed ints,
// seeded shuffles that both players repeat, and the in-place sorts by x.
public class SharedHelpersTests : World
{
    [Fact]
    public void RandomPropsScatterInTheirRectAndLowerOnesDrawInFront()
    {
        GameObject props = Make("Props", typeof(GenerateRandomSprites));
        props.transform.position = new Vector3(10f, 0f, 0f);
        GenerateRandomSprites generator = props.GetComponent<GenerateRandomSprites>();
        Set(generator, "sprites", new[] { Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)) });
        Set(generator, "spritesCount", 40);
        props.SetActive(true);
        // Once the first frame has run, the generator has switched its own object off.
        Frames(1);

        // Hidden on start, shown on request.
        Assert.False(props.activeSelf);
        generator.SetSpritesVisible(true);
        SpriteRenderer[] sprites = props.GetComponentsInChildren<SpriteRenderer>();
        Assert.Equal(40, sprites.Length);
        // The bounds form a 5 by 5 rectangle centred on the object at x 10, y 0.
        Assert.All(sprites, s => Assert.InRange(s.transform.position.x, 7.5f, 12.5f));
        Assert.All(sprites, s => Assert.InRange(s.transform.position.y, -2.5f, 2.5f));
        SpriteRenderer[] byHeight = sprites.OrderBy(s => s.transform.position.y).ToArray();
        for (int i = 1; i < byHeight.Length; i++)
            Assert.True(byHeight[i - 1].sortingOrder >= byHeight[i].sortingOrder);
        Assert.True(byHeight[0].sortingOrder > byHeight[^1].sortingOrder);
        // Things lying on the ground draw below anything standing anywhere on the field.
        Assert.True(CachedMath.GetSortingOrderForBackgroundOnGround(-7f) < CachedMath.GetSortingOrderByPosition(3f));
    }

    [Fact]
    public void SkinColoursSurviveSavingAsPackedInts()
    {
        SkinPart part = ScriptableObject.CreateInstance<SkinPart>();
        Color red = new Color32(200, 40, 12, 255);
        Set(part, "possibleColors", new[] { red, Color.white });

        int saved = red.ColorToInt();
        // A saved colour converts back and still matches an allowed colour, while a grey that is
        // not in the list does not.
        Assert.True(part.ContainsIntColor(saved.IntToColor().ColorToInt()));
        Assert.False(part.ContainsIntColor(new Color(0.5f, 0.5f, 0.5f).ColorToInt()));
        // The top bit is set, so the value is negative; the round trip must keep all 32 bits.
        int packed = unchecked((int)0x80FF0001);
        Assert.Equal(packed, packed.IntToColor().ColorToInt());
    }

    [Fact]
    public void SeededShufflesRepeatAndSortsOrderTheirRangeByX()
    {
        int[] first = Enumerable.Range(0, 20).ToArray(), second = Enumerable.Range(0, 20).ToArray();
        first.Shuffle(new System.Random(42));
        // The same seed gives the same order, and the result is still a permutation of 0 to 19.
        second.Shuffle(new System.Random(42));
        Assert.Equal(first, second);
        Assert.NotEqual(Enumerable.Range(0, 20), first);
        Assert.Equal(Enumerable.Range(0, 20), first.OrderBy(i => i));

        float[] xs = { 5f, 3f, 9f, 1f, 7f, 2f, 8f, 0f };
        List<Transform> list = xs.Select(x => { Transform t = new GameObject().transform; t.position = new Vector3(x, 0f, 0f); return t; }).ToList();
        // Only the six elements from index 1 to index 6 (3, 9, 1, 7, 2, 8) are sorted, into 1, 2,
        // 3, 7, 8, 9; the 5 at the front and the 0 at the end stay in place.
        Sort.Components(list, 1, 6);
        Assert.Equal(new[] { 5f, 1f, 2f, 3f, 7f, 8f, 9f, 0f }, list.Select(t => t.position.x));
    }
}
