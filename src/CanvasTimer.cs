/*
 * Shows a countdown as a bar that widens from zero to maxCanvasSize while a text shows the whole
 * seconds left. The owner calls Start to run it and must call Update every frame. Stop hides both
 * objects, and the constructor calls Stop so the timer begins hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasTimer
{
    //Ссылки
    private readonly RectTransform line;
    private readonly Text secondsCounter;

    //Состояния
    private bool enabled;
    private float currentTime;
    private float targetTime;

    //Ресайз
    private readonly Vector2 startSize;
    private readonly Vector2 maxSize;

    public CanvasTimer(RectTransform line, Text secondsCounter, float maxCanvasSize)
    {
        this.line = line;
        this.secondsCounter = secondsCounter;

        // The current height is kept so that only the width animates.
        float height = line.sizeDelta.y;

        startSize = new Vector2(0f, height);
        maxSize = new Vector2(maxCanvasSize, height);

        Stop();
    }

    public void Update(float deltaTime)
    {
        //Если оключено
        if (!enabled)
        {
            return;
        }

        //Приращение, ресайзы
        currentTime += deltaTime;
        // Lerp clamps the fraction, so with targetTime 10 and currentTime 4 the width is 40% of
        // the maximum, and it never grows past the maximum.
        line.sizeDelta = Vector2.Lerp(startSize, maxSize, currentTime / targetTime);
        // The cast truncates, so 10 - 2.5 shows 7.
        secondsCounter.text = ((int)(targetTime - currentTime)).ToString();

        //Стоп, если прошло время
        if (currentTime > targetTime)
        {
            Stop();
        }
    }

    public void Start(float time)
    {
        //Приращение и выставление размеров
        currentTime = 0f;
        targetTime = time;
        line.sizeDelta = startSize;
        secondsCounter.text = ((int)targetTime).ToString();

        //Включение и включение gameObject
        enabled = true;
        line.gameObject.SetActive(true);
        secondsCounter.gameObject.SetActive(true);
    }

    public void Stop()
    {
        //Состояние остановки
        enabled = false;
        line.gameObject.SetActive(false);
        secondsCounter.gameObject.SetActive(false);
    }
}
