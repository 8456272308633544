/*
 * Shows sprite decals at once while a background DecalBakerThread bakes them into decal textures,
 * and hides each decal when its awaited results have all come back. Initialize builds a fixed pool
 * of TempDecal objects and starts the thread. AddSpriteToBakeInThread shows a pooled decal with a
 * rising sorting order and queues one bake item per texture found for it. Each Update drains up to
 * BakePerFrameCount results, applies each touched texture once and counts down the decals' pending
 * results. A decal whose count reaches zero goes back to the free stack through the static
 * TempDecal.baker, and OnDestroy tells the thread no more items will come.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DecalsGroupBaker : MonoBehaviour
{
    private DecalTexturesGroup decalsGenerator;

    /// <summary>
    /// Every decal object created by CreateAllTempDecals; when the free stack is empty it is also
    /// used as a ring indexed by currentNewDecalIndex.
    /// </summary>
    private TempDecal[] allDecals;
    /// <summary>
    /// Decals not currently shown; DecalBaked pushes a decal back here once it has no pending
    /// results.
    /// </summary>
    private Stack<TempDecal> freeDecals;
    private int currentNewDecalIndex;

    private DecalBakerThread threadedBaker;
    private System.Threading.Thread bakeThread;

    /// <summary>
    /// Upper bound on results read per frame; 0 stops draining and resets the sorting order on
    /// every frame.
    /// </summary>
    public int BakePerFrameCount { get; set; } = 1;


    private Stack<DecalTexture> tempTexturesToBakeOn = new Stack<DecalTexture>(32);
    /// <summary>
    /// Textures touched by this frame's results, each listed once; emptied at the end of every
    /// Update.
    /// </summary>
    private List<DecalTexture> tempTexturesToBake= new List<DecalTexture>(32);

    private int startSortingOrder = -15000;
    public int StartSortingOrder
    {
        get
        {
            return startSortingOrder;
        }
        // Setting the start also restarts the running order, so the next decal gets value + 1.
        set
        {
            startSortingOrder = value;
            currentSortingOrder = value;
        }
    }

    private int currentSortingOrder = -10000;
    public int CurrentSortingOrder
    {
        get
        {
            return currentSortingOrder;
        }
    }
    /// <summary>
    /// Increments before returning, so after StartSortingOrder = -15000 the first decal gets -14999
    /// and each later decal draws above the earlier ones.
    /// </summary>
    private int NextSortingOrder
    {
        get
        {
            currentSortingOrder++;
            return currentSortingOrder;
        }
    }

    public void Initialize(DecalTexturesGroup decalsGenerator, int startDecalsCount)
    {
        this.decalsGenerator = decalsGenerator;

        CreateAllTempDecals(startDecalsCount);
        threadedBaker = new DecalBakerThread();

        bakeThread = new System.Threading.Thread(threadedBaker.BakeSprites);
        bakeThread.Name = "Bake Thread. Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        bakeThread.Start();

        Debug.Log("Thread Started. Name: " + bakeThread.Name);
    }

    private void OnDestroy()
    {
        threadedBaker.CompleteAdding();
        Debug.Log("Thread Ended In Main Thread. Name: " + bakeThread.Name);
    }

    private void Update()
    {
        // Both limits cap the loop; only when the minimum is exactly 0 are no results read and the
        // sorting order restarted from StartSortingOrder.
        var resultCount = Mathf.Min(BakePerFrameCount, threadedBaker.MaxResultItemsCount);
        if (resultCount == 0)
        {
            currentSortingOrder = StartSortingOrder;
        }

        for (int i = 0; i < resultCount; i++)
        {
            BakeResult result;
            if (threadedBaker.TryDequeBakeResult(out result))
            {
                // Several results can target one texture; listing it once means its changes are
                // applied once this frame.
                if (!tempTexturesToBake.Contains(result.resultTexture))
                {
                    tempTexturesToBake.Add(result.resultTexture);
                }

                var sprite = result.spriteDecalInfo.sprite;
                result.tempDecal.Baked(sprite);
            }
        }

        // Walks backwards so RemoveAt never shifts an entry still to be visited; the list is empty
        // afterwards.
        for (int i = tempTexturesToBake.Count - 1; i >= 0; i--)
        {
            var texture = tempTexturesToBake[i];
            texture.ApplyTextureChangesFromThread();
            tempTexturesToBake.RemoveAt(i);
        }
    }

    public void AddSpriteToBakeInThread(Vector2 position, Sprite decalSprite, bool flipX, Color decalColor)
    {
        int sortingOrder = NextSortingOrder;

        position = RoundPositionToPixelPerfect(position, decalSprite);

        // Fills tempTexturesToBakeOn with the target textures; their count becomes the decal's
        // usedCount, so the sprite stays visible until every texture reports back.
        decalsGenerator.FindTexturesToBakeDecal(tempTexturesToBakeOn, position, decalSprite, flipX, decalColor);
        var decal = ShowDecal(currentNewDecalIndex, position, decalSprite, flipX, decalColor, sortingOrder, tempTexturesToBakeOn.Count);

        currentNewDecalIndex++;
        if (currentNewDecalIndex >= allDecals.Length)
        {
            currentNewDecalIndex = 0;
        }

        // Captured before the loop because each Pop lowers Count.
        int itemsToBakeCount = tempTexturesToBakeOn.Count;
        var spriteInfo = SpritesForDecals.GetSpriteDecalInfo(decalSprite);

        for (int i = 0; i < itemsToBakeCount; i++)
        {
            // Each queued item carries the shown decal so the main thread can count it down when
            // its result returns.
            var texture = tempTexturesToBakeOn.Pop();
            var infoForThread = texture.GetBakeThreadInfo(position, spriteInfo, flipX, decalColor, decal);
            threadedBaker.AddItemToBake(infoForThread);
        }
    }

    public static DecalsGroupBaker CreateDecalsBaker(DecalTexturesGroup texturesGroup, int startDecalsCount, int startSoringOrder)
    {
        var gameObject = new GameObject("Decals Baker", new System.Type[] {typeof(DecalsGroupBaker) });
        var decalsBaker = gameObject.GetComponent<DecalsGroupBaker>();
        decalsBaker.StartSortingOrder = startSoringOrder;
        decalsBaker.Initialize(texturesGroup, startDecalsCount);
        return decalsBaker;
    }

    public void DecalBaked(TempDecal decal)
    {
        freeDecals.Push(decal);
    }

    private TempDecal ShowDecal(int index, Vector2 position, Sprite decalSprite, bool flipX, Color decalColor, int sortingOrder, int usedCount)
    {
        TempDecal decal;
        // With nothing free, the visible decal at the ring index is taken over; Show resets its
        // count, and results still pending for its old sprite are ignored by Baked when the new
        // sprite differs.
        if (freeDecals.Count == 0)
        {
            decal = allDecals[index];
        }
        else
        {
            decal = freeDecals.Pop();
        }

        decal.Show(position, decalSprite, flipX, decalColor, sortingOrder, usedCount);

        return decal;
    }

    private void CreateAllTempDecals(int count)
    {
        allDecals = new TempDecal[count];
        freeDecals = new Stack<TempDecal>(count + 1);

        var material = EnviormentManager.instance.GetShadowCloudsMaterial();
        for (int i = 0; i < count; i++)
        {
            var gameObject = new GameObject("Decal", new System.Type[] { typeof(SpriteRenderer) });
            var decal = new TempDecal(gameObject, transform, material);
            allDecals[i] = decal;
            freeDecals.Push(decal);
        }

        // Static, so all TempDecal instances report to the baker that created decals most
        // recently.
        TempDecal.baker = this;
    }

    /// <summary>
    /// Moves the position by the fractional part of the sprite pivot in world units: with pivot
    /// (16.3, 8.7) and 100 pixels per unit the rounded pivot is (16, 9), so x gains 0.003 and y
    /// loses 0.003.
    /// </summary>
    private Vector2 RoundPositionToPixelPerfect(Vector2 position, Sprite sprite)
    {
        float pixelInWorldUnit = 1f / sprite.pixelsPerUnit;
        var pivot = sprite.pivot;
        var fakePivot = pivot;
        fakePivot.x = Mathf.RoundToInt(fakePivot.x);
        fakePivot.y = Mathf.RoundToInt(fakePivot.y);
        float pivotOffsetX = pivot.x - fakePivot.x;
        float pivotOffsetY = pivot.y - fakePivot.y;
        position.x += pivotOffsetX * pixelInWorldUnit;
        position.y += pivotOffsetY * pixelInWorldUnit;
        return position;
    }

    [System.Serializable]
    public class TempDecal
    {
        public readonly GameObject gameObject;
        public readonly Transform transform;
        public readonly SpriteRenderer spriteRenderer;

        public static DecalsGroupBaker baker;

        /// <summary>
        /// Number of bake results still awaited for the sprite now shown.
        /// </summary>
        private int usedCount;

        public TempDecal(GameObject gameObject, Transform parent, Material material)
        {
            this.gameObject = gameObject;
            this.transform = gameObject.transform;
            this.spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            this.spriteRenderer.material = material;
            transform.SetParent(parent);
            gameObject.SetActive(false);
        }

        public void Show(Vector2 position, Sprite decalSprite, bool flipX, Color decalColor, int sortingOrder, int usedCount)
        {
            spriteRenderer.sprite = decalSprite;
            spriteRenderer.color = decalColor;
            spriteRenderer.flipX = flipX;
            spriteRenderer.sortingOrder = sortingOrder;
            transform.position = position;
            this.usedCount = usedCount;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Results whose sprite no longer matches the renderer belong to an earlier use of this
        /// decal and leave the count unchanged.
        /// </summary>
        public void Baked(Sprite sprite)
        {
            if (spriteRenderer.sprite != sprite)
            {
                return;
            }

            usedCount--;
            if (usedCount <= 0)
            {
                Disable();
            }
        }

        public void Disable()
        {
            gameObject.SetActive(false);
            baker.DecalBaked(this);
        }
    }

    private struct BakingSpriteInfo
    {
        public Sprite sprite;
        public Vector2 position;
        public bool flipX;
        public Color color;
        public TempDecal showedDecal;

        public BakingSpriteInfo(Vector2 position, Sprite sprite, bool flipX, Color color, TempDecal decal)
        {
            this.sprite = sprite;
            this.position = position;
            this.flipX = flipX;
            this.color = color;
            this.showedDecal = decal;
        }
    }
}
