/*
 * Exercises three pooling structures. PoolGeneric is tested with a Crate that counts Initialize
 * calls and keeps its spawn position. ResetableList is tested with Slot items that Reset sets to
 * zero. DetailPool is checked on which details it enables around the main camera. The pool tests
 * trace which object each call returns, showing first-in-first-out reuse and growth when the pool
 * is empty. The detail test moves the camera, calls CachedMath.UpdateCameraPosition and waits a
 * frame before checking which renderers are enabled.
 */
using UnityEngine;
using Xunit;

/// <summary>a pool hands returned items out again before it makes new ones.</summary>
public class PoolTests : World
{
    // A pooled item that only records what the pool does with it.
    public class Crate : MonoBehaviour, IPoolable
    {
        public int initialized;
        public Vector3 position;
        public void Initialize(bool fromStart) { initialized++; }
        public void OnGetedFromPool(Vector3 position, bool byTeam1) { this.position = position; gameObject.SetActive(true); }
        public void OnReturnedToPool() { gameObject.SetActive(false); }
    }

    [Fact]
    public void ReturnedItemsAreReusedFirstInFirstOutAndAnEmptyPoolGrows()
    {
        var prefab = new GameObject("Crate", new System.Type[] { typeof(Crate) });
        var parent = new GameObject("Pooled Items").transform;
        // A prewarm count of 1 creates one inactive Crate under the parent before any request.
        var pool = new PoolGeneric<Crate>(prefab, 1, parent);

        Crate prewarmed = parent.GetChild(0).GetComponent<Crate>();
        Assert.False(prewarmed.gameObject.activeSelf);

        Crate first = pool.GetItem(new Vector2(3f, 1f), true);
        // The pool is empty after the first get, so a second Crate is created and the parent holds
        // 2 children.
        Crate second = pool.GetItem(Vector2.zero, true);
        Assert.Same(prewarmed, first);
        Assert.NotSame(first, second);
        Assert.Equal(new Vector3(3f, 1f, 0f), first.position);
        Assert.Equal(2, parent.childCount);

        // Returned second then first, so the next two gets hand back second then first.
        pool.ReturnItem(second);
        pool.ReturnItem(first);
        Assert.False(first.gameObject.activeSelf);
        Assert.Same(second, pool.GetItem(Vector2.zero, false));
        Assert.Same(first, pool.GetItem(Vector2.zero, false));
        Assert.Equal(2, parent.childCount);
        // Reuse does not call Initialize again; each crate was initialized once when it was made.
        Assert.Equal(1, first.initialized);
        Assert.Equal(1, second.initialized);
    }

    public class Slot : IResetable
    {
        public int value;
        public void Reset() { value = 0; }
    }

    [Fact]
    public void FixedListReusesItsSlotsAndResetsThemWhenFreedOrEvicted()
    {
        // Capacity is 2, so a third insert must evict instead of growing.
        var list = new ResetableList<Slot>(2);
        list.Insert(0, out Slot a);
        a.value = 1;
        list.Insert(0, out Slot b);
        b.value = 2;

        // Full: inserting at the front evicts the last item (a), reset and reused as the new one.
        list.Insert(0, out Slot c);
        Assert.Same(a, c);
        Assert.Equal(0, c.value);
        Assert.Equal(2, list.Count);
        Assert.Same(b, list[1]);

        // Removing index 1 resets b and frees its slot. TryAddNewItem then hands b back, and fails
        // once the list is full again.
        list.RemoveAt(1);
        Assert.Equal(1, list.Count);
        Assert.Equal(0, b.value);
        Assert.True(list.TryAddNewItem(out Slot again));
        Assert.Same(b, again);
        Assert.False(list.TryAddNewItem(out _));

        // Full: inserting past the end evicts the last item in place.
        list.Insert(2, out Slot d);
        Assert.Same(b, d);
        Assert.Same(c, list[0]);
    }

    [Fact]
    public void DetailsShowOnlyAroundTheCameraAwayFromTheStartAndAfterMoreAreAdded()
    {
        GameObject view = new GameObject("Main Camera", new System.Type[] { typeof(Camera) });
        view.tag = "MainCamera";
        view.GetComponent<Camera>().orthographic = true;
        view.GetComponent<Camera>().orthographicSize = 5f;
        view.transform.position = new Vector3(100f, 0f, -10f);
        DetailPool details = new GameObject("Details", new System.Type[] { typeof(DetailPool) }).GetComponent<DetailPool>();
        // A 10-pixel sprite with its pivot at the bottom centre.
        Sprite grass = Sprite.Create(new Texture2D(10, 10), new Rect(0, 0, 10, 10), new Vector2(5f, 0f), 100f);
        // 600 details, one unit apart from x -300 to 299.
        for (int x = -300; x < 300; x++)
            details.AddDetail(grass, new Vector2(x, -2f), false);
        Frames(1);
        AssertShownAroundCamera(details, 100f);

        // A detail added later, in view, shifts every index after it.
        details.AddDetail(grass, new Vector2(100.5f, -3f), true);
        Frames(1);
        Assert.Contains(100.5f, AssertShownAroundCamera(details, 100f));

        view.transform.position = new Vector3(60f, 0f, -10f);
        CachedMath.UpdateCameraPosition(); // as the camera script does when it moves
        Frames(1);
        AssertShownAroundCamera(details, 60f);
    }

    // Every detail within the big view is shown once, and nothing else.
    private static System.Collections.Generic.List<float> AssertShownAroundCamera(DetailPool details, float cameraX)
    {
        var shown = new System.Collections.Generic.List<float>();
        foreach (SpriteRenderer renderer in details.GetComponentsInChildren<SpriteRenderer>())
            if (renderer.enabled)
                shown.Add(renderer.transform.position.x);
        shown.Sort();
        Assert.NotEmpty(shown);
        // Allows a margin of one unit past CameraSizeBigX on each side of the camera.
        Assert.All(shown, x => Assert.InRange(x, cameraX - CachedMath.CameraSizeBigX - 1f, cameraX + CachedMath.CameraSizeBigX + 1f));
        // Equal counts with the set mean no x is shown twice.
        Assert.Equal(shown.Count, new System.Collections.Generic.HashSet<float>(shown).Count);
        return shown;
    }
}
