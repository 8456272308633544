using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial overlay: frames over highlighted UI elements, a countdown bar (CanvasTimer) and a
/// sliding tool tip (CanvasToolTip), both owned and updated here. Created on first use from the
/// environment's highlighter canvas.
/// </summary>
public class ElementHighlighter : MonoBehaviour
{
    private static ElementHighlighter instance;
    public static ElementHighlighter Instance => instance;

    public static ElementHighlighter GetOrCreateInstance
    {
        get
        {
            // Awake of the new copy sets instance.
            if (instance == null)
            {
                Instantiate(EnviormentManager.instance.GetCanvasElementHighlihter());
            }

            return instance;
        }
    }

    [SerializeField] private RectTransform highlightFrame;
    [Space]
    [SerializeField] private RectTransform timerLine;
    [SerializeField] private Text timerSeconds;
    [SerializeField] private float timerMaxSize = 600f;
    [Space]
    [SerializeField] private RectTransform toolTipBackground;
    [SerializeField] private Text toolTipText;

    private readonly List<RectTransform> frames = new List<RectTransform>();
    private CanvasTimer timer;
    private CanvasToolTip toolTip;

    private void Awake()
    {
        instance = this;

        highlightFrame.gameObject.SetActive(false);
        frames.Add(highlightFrame);

        timer = new CanvasTimer(timerLine, timerSeconds, timerMaxSize);
        toolTip = new CanvasToolTip(toolTipBackground, toolTipText);
    }

    private void Update()
    {
        timer.Update(Time.deltaTime);
        toolTip.Update(Time.deltaTime);
    }

    public void Highlight(RectTransform element)
    {
        HighlightElements(new RectTransform[] { element });
    }

    /// <summary>
    /// One frame per element, placed and sized like it; frames beyond the elements are hidden.
    /// </summary>
    public void HighlightElements(RectTransform[] elements)
    {
        for (int i = frames.Count; i < elements.Length; i++)
        {
            frames.Add(Instantiate(highlightFrame, highlightFrame.parent));
        }

        for (int i = 0; i < frames.Count; i++)
        {
            bool used = i < elements.Length;

            if (used)
            {
                frames[i].position = elements[i].position;
                frames[i].sizeDelta = elements[i].sizeDelta;
            }

            frames[i].gameObject.SetActive(used);
        }
    }

    public void DisableHighliht()
    {
        for (int i = 0; i < frames.Count; i++)
        {
            frames[i].gameObject.SetActive(false);
        }
    }

    public void StartTimer(float seconds)
    {
        timer.Start(seconds);
    }

    public void ShowToolTip(string message, float secondsToShow)
    {
        toolTip.ShowToolTip(message, secondsToShow);
    }
}
