using System.Collections.Generic;
using Nito.Collections;
using UnityEngine;

/// <summary>
/// Holds up to MaxDetailsCount details sorted by left bound; DetailVisualizer shows only the ones
/// near the camera.
/// </summary>
public class DetailPool : MonoBehaviour
{
    public const int MaxDetailsCount = 4096;

    private DetailVisualizer detailVisualizer;

    private ResetableList<StaticDetailInfo> staticDetails = new ResetableList<StaticDetailInfo>(MaxDetailsCount);
    /// <summary>
    /// Scratch entry reused by every AddDetail call; its fields are copied into the list slot.
    /// </summary>
    private StaticDetailInfo newDetail = new StaticDetailInfo();

    private static Dictionary<Sprite, float> cachedSpritesSize = new Dictionary<Sprite, float>(128);

    private void Start()
    {
        // 512 renderer objects are created here, up front.
        detailVisualizer = new DetailVisualizer(512, staticDetails, transform);
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        detailVisualizer.Update(deltaTime);
    }

    public void AddDetail(Sprite sprite, Vector2 position, bool flipX)
    {
        AddDetail(sprite, position, flipX, 0);
    }

    public void AddDetail(Sprite sprite, Vector2 position, bool flipX, int sortingOrder)
    {
        float horizontalSize = GetDetailHorizontalSize(sprite);
        newDetail.Set(sprite, position, flipX, sortingOrder, horizontalSize);

        // Compares by left bound through CompareTo; the complement of a negative result is the
        // insertion point that keeps the list sorted.
        int insertIndex = staticDetails.BinarySearch(newDetail);
        int count = staticDetails.Count;
        if (insertIndex < 0)
        {
            insertIndex = ~insertIndex;
        }

        StaticDetailInfo detail;
        // Once the list is full nothing is inserted. The entry at the insertion point, or the last
        // one past the end, is overwritten; the count stays the same and the order stays sorted.
        if (count != MaxDetailsCount)
        {
            staticDetails.Insert(insertIndex, out detail);
            detail.SetByCopyFrom(newDetail);
            return;
        }

        int replaceIndex = insertIndex;
        if (insertIndex == count)
        {
            replaceIndex = count - 1;
        }

        staticDetails[replaceIndex].SetByCopyFrom(newDetail);
    }

    /// <summary>
    /// Half-width is the longer pivot-to-edge distance, so the bounds hold for either flip.
    /// Example: 40 px wide, pivot.x 10, 100 pixels per unit gives max(30, 10) / 100 = 0.3.
    /// </summary>
    private float GetDetailHorizontalSize(Sprite sprite)
    {
        if (cachedSpritesSize.ContainsKey(sprite))
        {
            return cachedSpritesSize[sprite];
        }

        Rect rect = sprite.rect;
        float horizontalCoordOfPivot = rect.xMin + sprite.pivot.x;

        float distanceToRightBorder = Mathf.Abs(rect.xMax - horizontalCoordOfPivot);
        float distanceToLeftBorder = Mathf.Abs(rect.xMin - horizontalCoordOfPivot);
        float horizontalSize = System.Math.Max(distanceToRightBorder, distanceToLeftBorder);
        horizontalSize /= sprite.pixelsPerUnit;

        cachedSpritesSize.Add(sprite, horizontalSize);
        return horizontalSize;
    }

    /// <summary>
    /// Ordered by leftBoundPosition; both bounds are always recomputed from position and
    /// horizontalSize in Set.
    /// </summary>
    public class StaticDetailInfo : System.IComparable<StaticDetailInfo>, IResetable, ICopyable<StaticDetailInfo>
    {
        public Sprite sprite;
        public Vector2 position;
        public bool flipX;
        public int sortingOrder;
        public float horizontalSize;
        public float leftBoundPosition;
        public float rightBoundPosition;

        public StaticDetailInfo()
        {
        }

        public StaticDetailInfo(Sprite sprite, Vector2 position, bool flipX, int sortingOrder, float horizontalSize)
        {
            Set(sprite, position, flipX, sortingOrder, horizontalSize);
        }

        public void Set(Sprite sprite, Vector2 position, bool flipX, int sortingOrder, float horizontalSize)
        {
            this.sprite = sprite;
            this.flipX = flipX;
            this.sortingOrder = sortingOrder;
            this.position = position;
            this.horizontalSize = horizontalSize;
            // Example: position.x 5 and horizontalSize 0.3 give bounds 4.7 and 5.3.
            leftBoundPosition = position.x - horizontalSize;
            rightBoundPosition = position.x + horizontalSize;
        }

        public void Reset()
        {
            sprite = null;
            flipX = false;
            sortingOrder = 0;
            position.x = 0f;
            position.y = 0f;
            leftBoundPosition = 0f;
            rightBoundPosition = 0f;
        }

        public int CompareTo(StaticDetailInfo other)
        {
            return leftBoundPosition.CompareTo(other.leftBoundPosition);
        }

        public void SetByCopyFrom(StaticDetailInfo source)
        {
            Set(source.sprite, source.position, source.flipX, source.sortingOrder, source.horizontalSize);
        }
    }
}

/// <summary>
/// Shows details whose indexes fall between a left and a right index found by binary search; the
/// deque front holds the lowest shown index and the back the highest.
/// </summary>
[System.Serializable]
public class DetailVisualizer : IUpdate
{
    private readonly int maxVisibleCount;
    private readonly ResetableList<DetailPool.StaticDetailInfo> allDetails;
    private readonly Deque<StaticDetailObject> visibleDetailObjects;
    private readonly Stack<StaticDetailObject> freeDetailObjects;
    private readonly Transform thisTransform;

    /// <summary>
    /// Starts at 0, so nothing updates until the camera x differs from 0 or details are added.
    /// </summary>
    private float oldCameraPosition;

    [Space]
    private int activeCount = 0;

    public DetailVisualizer(int maxVisibleCount, ResetableList<DetailPool.StaticDetailInfo> allDetails, Transform thisTransform)
    {
        this.maxVisibleCount = maxVisibleCount;
        this.allDetails = allDetails;
        this.thisTransform = thisTransform;
        visibleDetailObjects = new Deque<StaticDetailObject>(maxVisibleCount + 1);
        freeDetailObjects = new Stack<StaticDetailObject>(maxVisibleCount + 1);

        CreateDetailObjects();
    }

    public void Update(float deltaTime)
    {
        float newCameraPosition = CachedMath.CameraPositionX;

        // Inserted details shift indexes, so the shown window is rebuilt from scratch.
        if (allDetails.Count != lastDetailsCount)
        {
            lastDetailsCount = allDetails.Count;
            oldCameraPosition = newCameraPosition;
            HideAllVisibleDetails();
            UpdateVisibleDetails();
            return;
        }

        //No need to do anything if camera hasnt moved
        if (newCameraPosition == oldCameraPosition)
        {
            return;
        }

        oldCameraPosition = newCameraPosition;
        UpdateVisibleDetails();
    }

    /// <summary>
    /// Reused search key; each search sets only the bound its comparer reads.
    /// </summary>
    private DetailPool.StaticDetailInfo sortingDetailInfoHelper = new DetailPool.StaticDetailInfo();
    private int oldLeftObjectIndex = -1;
    private int oldRightObjectIndex = -1;
    private int lastDetailsCount = 0;

    private void UpdateVisibleDetails()
    {
        float cameraCenter = CachedMath.CameraPositionX;
        // The visible window is camera x plus or minus CameraSizeBigX.
        float cameraLeftBound = cameraCenter - CachedMath.CameraSizeBigX;
        float cameraRightBound = cameraCenter + CachedMath.CameraSizeBigX;

        int maxLeftDetailIndexInclusive = GetMaxLeftDetailIndexInclusive(cameraLeftBound);
        int maxRightDetailIndexExclusive = GetMaxRightDetailIndexExclusive(cameraRightBound);

        //First we deactive the unnecesere game objects and only asleft-right position
        //We do to always have free game objects and to not spawn new game objects
        if (maxLeftDetailIndexInclusive > oldLeftObjectIndex)
        {
            // Drops one object from the front for each index the left edge moved past.
            for (int i = oldLeftObjectIndex; i < maxLeftDetailIndexInclusive; i++)
            {
                if (visibleDetailObjects.Count == 0)
                {
                    //Means that left right yet not updated and only up down, or Camera.Pos != Player.Pos
                    break;
                }
                var detailObject = visibleDetailObjects.RemoveFromFront();
                detailObject.Disable();
                activeCount--;
                freeDetailObjects.Push(detailObject);
            }
        }
        else if(oldLeftObjectIndex > maxLeftDetailIndexInclusive)
        {
            // Walks downwards, so each AddToFront keeps the front at the lowest index.
            for (int i = oldLeftObjectIndex - 1; i >= maxLeftDetailIndexInclusive; i--)
            {
                // Indexes past the end of the list are skipped.
                if (i < allDetails.Count)
                {
                    var detailInfo = allDetails[i];
                    var detailObject = freeDetailObjects.Pop();
                    detailObject.SetNewInfo(detailInfo);
                    activeCount++;
                    visibleDetailObjects.AddToFront(detailObject);
                }
            }
        }

        if (oldRightObjectIndex > maxRightDetailIndexExclusive)
        {
            // Drops one object from the back for each index the right edge moved back.
            for (int i = oldRightObjectIndex; i > maxRightDetailIndexExclusive; i--)
            {
                if (visibleDetailObjects.Count == 0)
                {
                    break;
                }

                var detailObject = visibleDetailObjects.RemoveFromBack();
                detailObject.Disable();
                activeCount--;

                freeDetailObjects.Push(detailObject);
            }
        }
        else if(maxRightDetailIndexExclusive > oldRightObjectIndex)
        {
            // Walks upwards, so each AddToBack keeps the back at the highest index.
            for (int i = Mathf.Max(oldRightObjectIndex + 1, maxLeftDetailIndexInclusive); i <= maxRightDetailIndexExclusive; i++)
            {
                if (i >= allDetails.Count)
                {
                    break;
                }

                var detailInfo = allDetails[i];
                var detailObject = freeDetailObjects.Pop();
                detailObject.SetNewInfo(detailInfo);
                activeCount++;
                visibleDetailObjects.AddToBack(detailObject);
            }
        }

        // Kept so the next update works only on the difference.
        oldLeftObjectIndex = maxLeftDetailIndexInclusive;
        oldRightObjectIndex = maxRightDetailIndexExclusive;
    }

    /// <summary>
    /// Max index with detail's RightPosition less or equal to cameraLeftBound
    /// </summary>
    private int GetMaxLeftDetailIndexInclusive(float cameraLeftBound)
    {
        sortingDetailInfoHelper.rightBoundPosition = cameraLeftBound;
        var searchIndex = allDetails.BinarySearch(sortingDetailInfoHelper, DetailComparers.ByRightSide);
        //If there 1 element in all decals array and search index is negative we need to return index 0
        //Otherwise it will return 0
        if (searchIndex < 0)
        {
            searchIndex = ~searchIndex;
        }

        /*************************BINARY SEARCH DIFFERENT CASES********************************/
        /***********************************LESS OR EQUAL**********************************/
        //1 ELEMEMNT (list.Count) (index BinarySearchIndex)
        //3 ELEMEMNTS
        //0 1 2 (index BinarySearchIndex)
        //  |
        //  |
        //result is 0 - 1

        //1 2 2 (index BinarySearchIndex)
        //| | |
        //result is (0 - 1)

        //1 3 2(index BinarySearchIndex)
        //| | |
        //result is 1 - 2

        //1 1 2 2(index BinarySearchIndex)
        //| | | |
        //result is 1 - 2

        //1 1 1 1(index BinarySearchIndex)
        //| | | |
        //result is (0 - 3)

        /***********************************GREATER INCLUSIVE*****************************/
        //1 ELEMEMNT (list.Count) (index BinarySearchIndex)
        //3 ELEMEMNTS
        //0 1 2 (index BinarySearchIndex)
        //      |
        //      |
        //result is list.Count - 1

        //0 0 2 2(index BinarySearchIndex)
        //| | | |
        //result is 2 - 3

        //0 1 1 2(index BinarySearchIndex)
        //| | | |
        //result is 2 - 4

        //0 0 1 2(index BinarySearchIndex)
        //| | | |
        //result is 2 - 3

        //0 0 0 0(index BinarySearchIndex)
        //| | | |
        //result is 4 - 4
        return searchIndex;
    }

    /// <summary>
    /// Max index with detail's LeftPosition greater than cameraRightBound
    /// </summary>
    private int GetMaxRightDetailIndexExclusive(float cameraRightBound)
    {
        // An empty list gives -1, so nothing is added on the right.
        if (allDetails.Count == 0)
        {
            return -1;
        }

        sortingDetailInfoHelper.leftBoundPosition = cameraRightBound;
        var searchIndex = allDetails.BinarySearch(sortingDetailInfoHelper, DetailComparers.ByLeftSide);

        //If there 1 element in all decals array and search index is negative we need to return index 0
        //Otherwise it will return 1
        if (searchIndex < 0)
        {
            searchIndex =  ~searchIndex;
        }

        // When even the first detail starts right of the camera, -1 keeps every detail hidden.
        if (searchIndex == 0 && allDetails[0].leftBoundPosition > cameraRightBound)
        {
            return -1;
        }

        /*************************BINARY SEARCH DIFFERENT CASES***************************/
        /***********************************LESS OR EQUAL**********************************/
        //1 ELEMEMNT (list.Count) (index BinarySearchIndex)
        //3 ELEMEMNTS
        //0 1 2 (index BinarySearchIndex)
        //  |
        //  |
        //result is -1 (we return all time -1 because it is exclusive we want to -1 anyway 
        //becaue if not in by cameraCenter camera middle canot see this deatil 

        //1 2 2 (index BinarySearchIndex)
        //| | |
        //result is -1 - 1

        //1 3 2 (index BinarySearchIndex)
        //| | |
        //result is -1 - 0

        //1 1 2 2 (index BinarySearchIndex)
        //| | | |
        //result is -1 - 0

        //1 1 1 1 (index BinarySearchIndex)
        //| | | |
        //result is -1 - -1

        /***********************************GREATER INCLUSIVE*****************************/
        //1 ELEMEMNT (list.Count) (index BinarySearchIndex)
        //3 ELEMEMNTS
        //0 1 2 (index BinarySearchIndex)
        //      |
        //      |
        //result is list.Count - 1 (or (list.Count + 1) - 2)

        //0 0 2 2 (index BinarySearchIndex)
        //| | | |
        //result is 3 - 1

        //0 1 1 2(index BinarySearchIndex)
        //| | | |
        //result is 3 - 1

        //0 0 1 2 (index BinarySearchIndex)
        //| | | |
        //result is 3 - 1

        //0 0 0 0 (index BinarySearchIndex)
        //| | | |
        //result is 3 - 1
        return searchIndex - 1;
    }

    private void HideAllVisibleDetails()
    {
        while (visibleDetailObjects.Count > 0)
        {
            var detailObject = visibleDetailObjects.RemoveFromFront();
            detailObject.Disable();
            activeCount--;
            freeDetailObjects.Push(detailObject);
        }

        oldLeftObjectIndex = -1;
        oldRightObjectIndex = -1;
    }

    /// <summary>
    /// All objects are made here; later updates only reuse them from the free stack.
    /// </summary>
    private void CreateDetailObjects()
    {
        for (int i = 0; i < maxVisibleCount; i++)
        {
            var gameObject = new GameObject("Detail", new System.Type[] {typeof(SpriteRenderer)});
            freeDetailObjects.Push(new StaticDetailObject(gameObject, thisTransform));
        }
    }

    /// <summary>
    /// Shows and hides by toggling renderer.enabled instead of the GameObject's active state.
    /// </summary>
    private class StaticDetailObject
    {
        public readonly GameObject gameObject;
        public readonly Transform transform;
        public readonly SpriteRenderer spriteRenderer;

        private bool isActive;

        public StaticDetailObject(GameObject gameObject, Transform parent)
        {
            this.gameObject = gameObject;
            this.transform = gameObject.GetComponent<Transform>();
            this.spriteRenderer = gameObject.GetComponent<SpriteRenderer>();

            transform.SetParent(parent);
            spriteRenderer.enabled = false;
            isActive = false;
        }

        public void SetNewInfo(DetailPool.StaticDetailInfo detailInfo)
        {
            transform.position = detailInfo.position;
            spriteRenderer.sprite = detailInfo.sprite;
            spriteRenderer.flipX = detailInfo.flipX;
            spriteRenderer.sortingOrder = detailInfo.sortingOrder;

            // The flag skips writing enabled when the object is already shown.
            if (!isActive)
            {
                isActive = true;
                spriteRenderer.enabled = true;
            }
        }

        public void Disable()
        {
            isActive = false;
            spriteRenderer.enabled = false;
        }
    }
}
