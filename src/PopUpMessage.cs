using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One chat pop-up of MessageChatPopUp. It glides to its target position, stays for the wait time,
/// fades out over the fade time and then hands itself back to its MessageChatPopUp.
/// </summary>
public class PopUpMessage : MonoBehaviour
{
    [SerializeField] private RectTransform rectTransform;
    [SerializeField] private Text messageText;

    private MessageChatPopUp popUpController;
    private Color textColor;

    private Vector2 startPosition;
    private Vector2 targetPosition;
    private float moveTime;
    private float moveTimePassed;

    private float waitTime;
    private float fadeTime;
    private float shownTime;

    public float Height => rectTransform.rect.height;
    public Vector2 TargetPosition => targetPosition;

    public void Initialize(MessageChatPopUp popUpController)
    {
        this.popUpController = popUpController;
        textColor = messageText.color;
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    public void SetMessage(string message)
    {
        messageText.text = message;
    }

    /// <summary>
    /// Team 1's messages sit on the left, team 2's on the right.
    /// </summary>
    public void SetPosition(TextAlignment alignment)
    {
        if (alignment == TextAlignment.Left)
            messageText.alignment = TextAnchor.MiddleLeft;
        else if (alignment == TextAlignment.Right)
            messageText.alignment = TextAnchor.MiddleRight;
        else
            messageText.alignment = TextAnchor.MiddleCenter;
    }

    /// <summary>
    /// Starts the wait, shown fully opaque.
    /// </summary>
    public void SetFadeTime(float waitTime, float fadeTime)
    {
        this.waitTime = waitTime;
        this.fadeTime = fadeTime;
        shownTime = 0f;
        messageText.color = textColor;
    }

    /// <summary>
    /// Moves from where it is now to targetPosition in moveTime seconds.
    /// </summary>
    public void SetTargetPosition(Vector2 targetPosition, float moveTime)
    {
        startPosition = rectTransform.anchoredPosition;
        this.targetPosition = targetPosition;
        this.moveTime = moveTime;
        moveTimePassed = 0f;
    }

    public void TeleportTo(Vector2 position)
    {
        rectTransform.anchoredPosition = position;
        startPosition = position;
        targetPosition = position;
        moveTimePassed = moveTime;
    }

    public void UpdatePosition(float deltaTime)
    {
        if (moveTimePassed < moveTime)
        {
            moveTimePassed += deltaTime;
            rectTransform.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, moveTimePassed / moveTime);
        }

        shownTime += deltaTime;
        if (shownTime <= waitTime)
            return;

        float fade = Mathf.Clamp01((shownTime - waitTime) / fadeTime);
        Color color = textColor;
        color.a *= 1f - fade;
        messageText.color = color;
        if (fade >= 1f)
            popUpController.PopUpEneded(this);
    }
}
