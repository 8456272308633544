/*
 * Slides one objective banner up from one background height below its resting spot when an
 * objective is set, and back down when it is completed. The component stays enabled only while a
 * slide is in progress. The banner appears only outside cannon mode and outside the building menu;
 * those two flags arrive through listeners registered in Start. Awake records the resting
 * position, parks the banner lower and deactivates it, and any later duplicate destroys itself.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Objective : MonoBehaviour
{
    public static Objective instance;

    [Range(0.1f, 2f),SerializeField] 
    private float showTime = 0.5f;
    [SerializeField] 
    private Text text;

    [SerializeField] 
    private AnimationCurve moveCurve;

    /// <summary>
    /// These values also serve as the sign of t's step in Update: -1 moves toward hidden, +1 toward
    /// shown and 0 stops.
    /// </summary>
    private enum ShowState
    {
        Hiding = -1,
        Waiting = 0,
        Showing = 1
    }

    private GameObject gameObject;
    private RectTransform rectTransform;

    private ShowState showState;
    
    private float backgroundHeight;

    private Vector2 hidedPosition;

    private Vector2 showedPosition;

    private float t;

    private float targetT;
    private float hideT = 0f;
    private float showT = 1f;

    private bool inCanonMode;
    private CanvasManager.MenuType menuType;

    public void Complete()
    {
        showState = ShowState.Hiding;
        targetT = hideT;
        enabled = true;
    }

    public void Set(string objectiveDescription)
    {
        targetT = showT;
        gameObject.SetActive(IsVisible);
        showState = ShowState.Showing;
        text.text = objectiveDescription;
        enabled = true;
    }

    private void Update()
    {
        if (showState == ShowState.Waiting)
            return;

        // Clamp01 makes t land exactly on 0 or 1, so the equality test below can end the move. For
        // example, with showTime 0.5 at 0.1 s per frame, t advances by 0.2 per frame and the move
        // finishes in five frames.
        t = Mathf.Clamp01(t + Time.deltaTime * (int) showState / showTime);
        rectTransform.anchoredPosition = Vector2.Lerp(hidedPosition, showedPosition, moveCurve.Evaluate(t));

        if (t != targetT) return;

        if (showState == ShowState.Hiding)
        {
            // Only a finished hide turns the banner off; a finished show leaves it as Set left it.
            gameObject.SetActive(false);
        }
        
        showState = ShowState.Waiting;
        enabled = false;
    }

    private void SetVisible()
    {
        // Mode and menu changes are applied only while the banner is meant to be shown, so a
        // hidden or hiding banner is not switched back on by them.
        if (targetT == showT)
        {
            gameObject.SetActive(IsVisible);
        }
    }

    private void InCanonModeActiceChanged(bool isShow)
    {
        inCanonMode = isShow;
        SetVisible();
    }

    private void MenuChanged(CanvasManager.MenuType newMenu)
    {
        menuType = newMenu;
        SetVisible();
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            gameObject = base.gameObject;
            rectTransform = gameObject.GetComponent<RectTransform>();
            backgroundHeight = rectTransform.sizeDelta.y;
            hidedPosition = new Vector2(rectTransform.anchoredPosition.x, -backgroundHeight);
            showedPosition = rectTransform.anchoredPosition;
            rectTransform.anchoredPosition = hidedPosition;
            gameObject.SetActive(false);
            
        }
        else
        {
            if (instance != this)
                Destroy(base.gameObject); 
        }
    }

    private bool IsVisible => !inCanonMode && menuType != CanvasManager.MenuType.Building;
    
    private void Start()
    {
        AllSquadsController.instance.OnInCanonModeActive.AddListener(InCanonModeActiceChanged);
        CanvasManager.instance.OnMenuChange.AddListener(MenuChanged);
    }
}
