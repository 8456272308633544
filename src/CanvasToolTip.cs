/*
 * Shows a tooltip that slides in from the left. The background and the text each get an ItemMover
 * that animates them from one own width left of their scene position into that position.
 * ShowToolTip starts the slides and a countdown. Update, which the owner must call every frame,
 * advances both movers and, once the countdown passes, slides only the background back out.
 * HideToolTip slides the background out at once. The scene positions at construction count as the
 * shown positions, and both objects are deactivated then.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasToolTip
{
    //Ссылки
    private readonly RectTransform background;
    private readonly Text text;

    //Movers
    private readonly ItemMover backgroundMover;
    private readonly ItemMover textMover;

    //Times
    private float secondsToShow;
    private float timer;
    private bool countTimer;

    //Static
    private readonly float backgroundShowTime = 0.25f;

    private readonly float textShowTime = 0.15f;

    public CanvasToolTip(RectTransform background, Text text)
    {
        //Backgorund
        this.background = background;
        // Example: a background at x 100 with width 200 is hidden at x -100.
        Vector2 backgroundShowedPosition = background.anchoredPosition;
        Vector2 backgroundHidedPosition = backgroundShowedPosition;
        backgroundHidedPosition.x -= background.sizeDelta.x;
        backgroundMover = new ItemMover(background, backgroundShowTime, backgroundHidedPosition,
            backgroundShowedPosition);

        //Text
        this.text = text;
        RectTransform textRect = text.GetComponent<RectTransform>();
        Vector2 textShowedPosition = textRect.anchoredPosition;
        Vector2 textHidedPosition = textShowedPosition;
        textHidedPosition.x -= textRect.sizeDelta.x;
        textMover = new ItemMover(textRect, textShowTime, textHidedPosition, textShowedPosition);
    }

    public void Update(float deltaTime)
    {
        //Moves
        backgroundMover.Update(deltaTime);
        textMover.Update(deltaTime);

        if (!countTimer)
        {
            return;
        }

        //Timer private
        timer += deltaTime;

        //Выключаем, если прошло время
        if (timer > secondsToShow)
        {
            backgroundMover.MoveFromShowedPosition();
            countTimer = false;
        }
    }

    public void ShowToolTip(string message, float secondsToShow)
    {
        //Timer
        timer = 0f;
        this.secondsToShow = secondsToShow;
        countTimer = true;

        //Background
        if (!backgroundMover.Showed)
        {
            backgroundMover.MoveFromHidedPosition();
        }

        //Text
        text.text = message;
        textMover.MoveFromHidedPosition();
    }

    public void HideToolTip()
    {
        countTimer = false;
        backgroundMover.MoveFromShowedPosition();
    }

    //Extensions, using only near
    //Additional class
    private sealed class ItemMover
    {
        //Somethings
        public bool Showed
        {
            get { return showed; }
        }

        //Privates
        private bool enabled;
        private bool showed;

        private Vector2 startPosiiton;
        private Vector2 targetPosition;
        private float t;

        //Static
        private readonly float showTime;
        private readonly RectTransform rectTransform;
        private readonly GameObject gameObject;
        private readonly Vector2 hidedPosition;
        private readonly Vector2 showedPosition;

        public ItemMover(RectTransform rectTransform, float showTime, Vector2 hidedPosition, Vector2 showedPosition)
        {
            this.rectTransform = rectTransform;
            gameObject = rectTransform.gameObject;
            gameObject.SetActive(false);

            this.showTime = showTime;
            this.hidedPosition = hidedPosition;
            this.showedPosition = showedPosition;
        }

        public void Update(float deltaTime)
        {
            if (!enabled)
            {
                return;
            }

            // t grows by deltaTime/showTime, so with showTime 0.25 and 0.05-second frames it
            // passes 1 after five or six frames. Lerp clamps t, so the last frame lands exactly on
            // the target.
            t += deltaTime / showTime;
            rectTransform.anchoredPosition = Vector2.Lerp(startPosiiton, targetPosition, t);

            //return
            if (t > 1f)
            {
                enabled = false;

                // The direction is read from the target position, and Vector2 == compares
                // approximately.
                if (targetPosition == hidedPosition)
                {
                    OnHided();
                }
                else
                {
                    OnShowed();
                }
            }
        }

        public void MoveFromHidedPosition()
        {
            enabled = true;
            showed = true;

            //Выставления
            gameObject.SetActive(true);
            rectTransform.anchoredPosition = hidedPosition;
            startPosiiton = hidedPosition;
            targetPosition = showedPosition;
            t = 0f;
        }

        /// <summary>
        /// Does nothing unless the item is shown. The move starts from the shown position, so
        /// calling it mid-slide jumps the item there first.
        /// </summary>
        public void MoveFromShowedPosition()
        {
            if (!showed)
            {
                return;
            }

            enabled = true;

            //Выставления
            startPosiiton = showedPosition;
            targetPosition = hidedPosition;
            t = 0f;
        }

        private void OnHided()
        {
            //Начало
            gameObject.SetActive(false);
            showed = false;
        }

        private void OnShowed()
        {
        }
    }
}
