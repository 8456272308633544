/*
 * Interactive message marker. Entering its 2D trigger fades in and raises a child icon and enables
 * a click zone, and leaving reverses this. A click that ends a single press starts a dialog
 * through the shared DialogSystem, but only once the icon has finished moving and the reload delay
 * has passed. A marker shows one dialog, a sequence, random picks, or a sequence followed by
 * random picks. When a non-random mode runs out, the trigger collider is disabled and the object
 * deactivates at the end of a later fade. Update runs only while a fade is in progress.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Message : MonoBehaviour, IClickable
{
    [SerializeField] private MessageType messageType = MessageType.Single;

    /// <summary>
    /// Keeps the configured mode, because messageType changes at runtime.
    /// </summary>
    private MessageType startType;

    [Space]
    [SerializeField] private bool instantInvoke = true;

    [Range(0.05f, 10f)]
    [SerializeField] private float reloadTime = 0.1f;

    private int currentMessage = 0;

    [Space]
    [SerializeField] private bool setSortingOrder = false;

    [Space]
    [SerializeField] private Dialog singleMessage = null;

    [Space]
    [SerializeField] private Dialog[] messages = null;

    [Space]
    [SerializeField] private Dialog[] randomMessages = null;

    [Space]
    public UnityEvent onMessageShowed = new UnityEvent();
    public UnityEvent onLastMessageShowed = new UnityEvent();

    private GameObject clickZone;
    private Transform icon;
    private SpriteRenderer iconSprite;

    private Color targetColor;
    private Vector3 targetPos;
   
    private static Vector3 upPos = new Vector3(0, 1.5f, 0);
    private static Vector3 downPos = new Vector3(0, 0.75f, 0);

    private static Color alpha = new Color(1, 1, 1, 0);
    private static Color white = new Color(1, 1, 1, 1);

    private float timer;

    private bool canShowMessages = true;
    private bool reloading;

    /// <summary>
    /// Static, so all markers share it. It is reassigned in every Start.
    /// </summary>
    private static DialogSystem dialog = null;

    public int ClickPriority { get; } = 0;

    public Vector2 Position => transform.position;

    private void Start()
    {
        dialog = DialogSystem.instance;

        startType = messageType;
        // MultipleThenRandom runs as Multiple until the sequence is used up, then switches to
        // Random.
        if (messageType == MessageType.MultipleThenRandom)
            messageType = MessageType.Multiple;

        // Child 0 must be the icon with a SpriteRenderer, and child 1 the click zone.
        icon = transform.GetChild(0);
        iconSprite = icon.GetComponent<SpriteRenderer>();
        if (setSortingOrder)
            iconSprite.sortingOrder = (int)(transform.position.y * -1000) - 200;

        icon.gameObject.SetActive(false);
        icon.localPosition = downPos;

        iconSprite.color = alpha;

        clickZone = transform.GetChild(1).gameObject;
        clickZone.SetActive(false);

        // Keeps Update idle until a trigger event enables it.
        enabled = false;
    }

    private void Update()
    {
        // The lerp factor rises by 3 per second and reaches 1 after about a third of a second,
        // which snaps the color exactly onto the target. The icon moves at 2 units per second, so
        // the 0.75 gap takes about 0.375 s.
        timer += Time.deltaTime * 3;
        iconSprite.color = Color.Lerp(iconSprite.color, targetColor, timer);
        icon.localPosition = Vector3.MoveTowards(icon.localPosition, targetPos, Time.deltaTime * 2);

        // Both values land exactly on their targets (the lerp factor reaches 1 and MoveTowards
        // stops on the target), so the exact comparison does end the fade.
        if (iconSprite.color == targetColor && icon.localPosition == targetPos)
        {
            enabled = false;
            timer = 0;

            if (targetColor == alpha)
                icon.gameObject.SetActive(false);

            if (!canShowMessages)
                gameObject.SetActive(false);
        }
    }

    void IClickable.OnClick(ClickState clickState)
    {
        if (clickState == ClickState.EndSingle)
            StartMessage();
    }

    /// <summary>
    /// Takes no collider parameter, so any collider entering the trigger causes this.
    /// </summary>
    private void OnTriggerEnter2D()
    {
        targetPos = upPos;
        targetColor = white;
        timer = 0;

        if (canShowMessages)
            clickZone.SetActive(true);
        
        enabled = true;
        icon.gameObject.SetActive(true);


    }

    private void OnTriggerExit2D()
    {
        targetPos = downPos;
        targetColor = alpha;
        timer = 0;

        clickZone.SetActive(false);
        enabled = true;
    }

    void StartMessage()
    {
        // The icon must have reached its current target, so clicks during a fade are ignored.
        if (!reloading && icon.localPosition == targetPos)
            ShowMessage();
    }

    /// <summary>
    /// Public, and checks only canShowMessages, so direct callers bypass the reload and icon
    /// position checks.
    /// </summary>
    public void ShowMessage()
    {
        if (!canShowMessages)
            return;

        switch (messageType)
        {
            case MessageType.Single:
                {
                    dialog.StartDialog(singleMessage);
                    // In this mode, onLastMessageShowed fires before onMessageShowed.
                    onLastMessageShowed?.Invoke();
                    canShowMessages = false;
                }
                break;
            case MessageType.Multiple:
                {
                    // With 3 messages, clicks show 0, 1 and 2. After the third, currentMessage is
                    // 3 and the marker either switches to Random or stops.
                    dialog.StartDialog(messages[currentMessage]);

                    currentMessage++;

                    if (currentMessage >= messages.Length)
                    {
                        if (startType == MessageType.MultipleThenRandom)
                            messageType = MessageType.Random;
                        else
                        {
                            canShowMessages = false;
                            onLastMessageShowed?.Invoke();
                        }
                    }
                }
                break;
            case MessageType.Random:
                {
                    // The integer Range excludes its maximum, so any valid index can be picked.
                    dialog.StartDialog(randomMessages[UnityEngine.Random.Range(0, randomMessages.Length)]);
                }
                break;
        }

        if (instantInvoke)
            onMessageShowed?.Invoke();
        else
            StartCoroutine(InvokeEventDelayed());

        // Stops further trigger enter and exit events.
        if (!canShowMessages)
            GetComponent<CircleCollider2D>().enabled = false;

        StartCoroutine(WaitBeforeNextMessage());
    }

    private IEnumerator InvokeEventDelayed()
    {
        yield return CachedWaitTime.PointOneSeconds;
        onMessageShowed?.Invoke();
    }

    private IEnumerator WaitBeforeNextMessage()
    {
        // Blocks StartMessage for reloadTime seconds after each message.
        reloading = true;
        yield return CachedWaitTime.GetWaitTime(reloadTime);
        reloading = false;
    }

    private enum MessageType
    {
        Single,
        Multiple,
        Random,
        MultipleThenRandom
    }
}
