/*
 * Shows a floating icon when something enters its trigger and hides it on exit, fading the alpha
 * and sliding between two local heights. While the icon is up and clicking is allowed, a
 * click-zone object is active, and a finished single click invokes onClick. Update runs only while
 * an animation is in progress: the trigger handlers enable the component, and Update disables it
 * once colour and position both reach their targets. The initialized guard lets
 * SetCanBeTriggeredByClick run before Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class ClickTrigger : MonoBehaviour, IClickable
{
    public int ClickPriority => 0;
    public Vector2 Position => transform.position;

    public UnityEvent onClick = new UnityEvent();
    private bool canBeTriggeredByClick = true;
    [Space]
    [SerializeField] private bool setSortingOrder;
    [Space]
    [SerializeField] private GameObject clickZone;
    [Space]
    [SerializeField] private Transform icon;

    private SpriteRenderer iconSprite;
    private Color targetColor;
    private Color visible = new Color(1f, 1f, 1f, 1f);
    private Color invisible = new Color(1f, 1f, 1f, 0f);
    private static Vector3 upPos = new Vector3(0f, 1.5f, 0f);
    private static Vector3 downPos = new Vector3(0f, 0.75f, 0f);
    private Vector3 targetPos;
    private CircleCollider2D searchCollider;

    private float timer;

    private bool initialized;

    private void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        if(initialized)
        {
            return;
        }

        initialized = true;
        searchCollider = GetComponent<CircleCollider2D>();
        iconSprite = icon.GetComponent<SpriteRenderer>();
        // The field initialisers are replaced here: the visible colour becomes the sprite's own
        // colour, and invisible is that same colour with zero alpha.
        visible = iconSprite.color;
        invisible = visible;
        invisible.a = 0f;
        if (setSortingOrder)
        {
            // The icon is sorted 200 steps below the order that the object's y position would give
            // it.
            iconSprite.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y) - 200;
        }
        icon.gameObject.SetActive(false);

        icon.localPosition = downPos;
        iconSprite.color = invisible;
        clickZone.SetActive(false);
        // The component stays disabled until a trigger event starts an animation.
        enabled = false;
    }

    private void Update()
    {
        // The timer grows by 3 per second and serves as the Lerp factor. Color.Lerp clamps it at
        // 1, so the colour lands exactly on the target within about a third of a second.
        timer += Time.deltaTime * 3f;
        iconSprite.color = Color.Lerp(iconSprite.color, targetColor, timer);
        // At 2 units per second the 0.75-unit climb between downPos and upPos takes about 0.375
        // seconds, and MoveTowards ends exactly on the target.
        icon.localPosition = Vector3.MoveTowards(icon.localPosition, targetPos, Time.deltaTime * 2f);

        if (iconSprite.color == targetColor && icon.localPosition == targetPos)
        {
            enabled = false;
            timer = 0f;
            if (targetColor == invisible)
            {
                icon.gameObject.SetActive(false);
            }

            // When clicks are disabled, the whole object turns off once the current fade finishes.
            if (!canBeTriggeredByClick)
            {
                gameObject.SetActive(false);
            }
        }
    }

    void IClickable.OnClick(ClickState clickState)
    {
        if(clickState == ClickState.EndSingle)
        {
            onClick?.Invoke();
        }
    }

    public void SetCanBeTriggeredByClick(bool value)
    {
        Initialize();

        canBeTriggeredByClick = value;
        // Turning the circle collider off with the flag stops it from reacting to further entries
        // while clicks are disabled.
        searchCollider.enabled = value;

        // Only true reactivates the object; false leaves it active until the next completed fade
        // in Update.
        if(value)
        {
            gameObject.SetActive(true);
        }
    }

    private void OnTriggerEnter2D()
    {
        targetPos = upPos;
        targetColor = visible;
        timer = 0f;
        // The icon still appears when clicks are disabled, but the click zone does not.
        if (canBeTriggeredByClick)
        {
            clickZone.SetActive(true);
        }
        enabled = true;

        icon.gameObject.SetActive(true);
    }

    private void OnTriggerExit2D()
    {
        targetPos = downPos;
        targetColor = invisible;
        timer = 0f;

        clickZone.SetActive(false);
        enabled = true;
    }
}
