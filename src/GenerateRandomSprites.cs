/*
 * On Start, scatters spritesCount new sprite objects at random points inside a rectangle of the
 * given size centred on this object. Each one gets a random sprite from the array, a random
 * horizontal flip, and either the fixed color or a random blend between minColor and maxColor. Its
 * sorting order comes from one of three modes. Every created object is parented to this object, so
 * SetSpritesVisible shows or hides them all at once by toggling this game object, and Start ends
 * by hiding them when hideSpritesOnStart is set.
 */
using UnityEngine;

public class GenerateRandomSprites : MonoBehaviour
{


    enum ColorType { Constant, RandomBetweenTwo}

    [SerializeField] private Sprite[] sprites = new Sprite[0];
    [Space]
    [SerializeField] private int spritesCount = 300;

    [SerializeField] private Vector2 size = new Vector2(5, 5);

    [Space]
    [SerializeField] private ColorType colorType = ColorType.Constant;
    [SerializeField] private Color color = Color.white;
    [SerializeField] private Color maxColor = Color.white;
    [SerializeField] private Color minColor = Color.white;   

    enum SortingOrderType { BasedOnPosition, Constant, StartsFromAndIncrease}

    [Space]
    [SerializeField] private SortingOrderType sortingOrderType = SortingOrderType.BasedOnPosition;

    [SerializeField] private int constantSortingOrder;

    [SerializeField] private int startSortingOrder;
    [SerializeField] private int increaseAmount;

    [Space]
    [SerializeField] private bool hideSpritesOnStart = true;

    private void Start()
    {
        Transform parent = transform;
        // Example: with the object at (10, 0) and a size of (5, 5), the max corner is (12.5, 2.5)
        // and the min corner is (7.5, -2.5).
        Vector2 maxPositionOffset = (Vector2)transform.position + size / 2;
        Vector2 minPositionOffset = maxPositionOffset - size;

        for (int i = 0; i < spritesCount; i++)
        {
            // In RandomBetweenTwo mode a uniform blend factor in [0, 1] is drawn for each sprite.
            // The local variable shadows the color field, which is why the field is read through
            // this.color.
            Color color = colorType == ColorType.Constant ? this.color : Color.Lerp(minColor, maxColor, Random.Range(0f, 1f));
            // The integer overload of Random.Range excludes its upper bound, so any index it
            // returns is valid. An empty sprites array throws here as soon as spritesCount is
            // above zero.
            Sprite sprite = sprites[Random.Range(0, sprites.Length)];

            Vector2 randPosition = new Vector2(Random.Range(minPositionOffset.x, maxPositionOffset.x), 
                Random.Range(minPositionOffset.y, maxPositionOffset.y));

            int sortingOrder;
            switch (sortingOrderType)
            {
                case SortingOrderType.BasedOnPosition:
                    sortingOrder = CachedMath.GetSortingOrderByPosition(randPosition.y);
                    break;
                case SortingOrderType.Constant:
                    sortingOrder = constantSortingOrder;
                    break;
                // Any unrecognised mode also lands here. The serialized startSortingOrder field is
                // advanced in place: a start of 0 and an increase of 2 gives 0, 2, 4 and so on,
                // and the field keeps the advanced value after Start.
                case SortingOrderType.StartsFromAndIncrease:
                default:
                    sortingOrder = startSortingOrder;
                    startSortingOrder += increaseAmount;
                    break;
            }

            CreateSprite(sprite, color, randPosition, sortingOrder, CachedMath.RandomBool, parent);
        }

        SetSpritesVisible(!hideSpritesOnStart);
    }

    public void SetSpritesVisible(bool value)
    {
        // Because every created sprite is a child of this object, deactivating it hides all of
        // them together.
        gameObject.SetActive(value);
    }

    public static void CreateSprite(Sprite sprite, Color color, Vector2 position, int sortingOrder, bool flipX, Transform parent)
    {
        Transform spriteTransform = new GameObject("Created Sprite", typeof(SpriteRenderer)).transform;

        spriteTransform.position = position;
        // Passing true keeps the world position assigned just above, rather than reinterpreting it
        // as a local offset under the parent.
        spriteTransform.SetParent(parent, true);

        var spriteRenderer = spriteTransform.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        spriteRenderer.color = color;
        spriteRenderer.flipX = flipX;
        spriteRenderer.sortingOrder = sortingOrder;
    }
}
