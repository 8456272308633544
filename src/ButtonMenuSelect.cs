/*
 * Slides a row of four child buttons between a hidden y of 65 and a shown y of -195. It also swaps
 * the main toggle's sprite and the tint of four canvas icons. Awake takes the first four children
 * as the sliding buttons and the fifth as the main toggle. ShowButtons and HideButtons set a new
 * target y and enable the component. Update then moves each button toward its target and switches
 * the component off once the last button arrives. A y of 60 is the line between shown and hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonMenuSelect : MonoBehaviour
{
    public static ButtonMenuSelect instance;

    CanvasManager canvas;

    [SerializeField]
    private RectTransform[] rectTransforms = new RectTransform[4];
    [SerializeField]
    private float yTarget = 65;
    private Vector2[] targets = new Vector2[3];

    [SerializeField]
    private Sprite pressedButton;
    private Sprite unpressedButton;
    Image mainChangeButton;

    private void Awake()
    {
        instance = this;

        // The array is rebuilt from children 0 to 3, so the panel needs at least five children.
        // Child 4 has to be a Button whose target graphic is an Image.
        rectTransforms = new RectTransform[4];

        targets = new Vector2[rectTransforms.Length];
        for (int i = 0; i < rectTransforms.Length; i++)
        {
            rectTransforms[i] = transform.GetChild(i).GetComponent<RectTransform>();

            targets[i] = rectTransforms[i].anchoredPosition;
            // Each button's starting target keeps its current x and uses yTarget (65 unless the
            // inspector changes it).
            targets[i].y = yTarget;
        }

        mainChangeButton = transform.GetChild(rectTransforms.Length).GetComponent<Button>().targetGraphic as Image;
        unpressedButton = mainChangeButton.sprite;
    }

    // Start is called before the first frame update
    void Start()
    {
        canvas = CanvasManager.instance;
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < rectTransforms.Length; i++)
        {
            // Speed is 1500 units per second times 0.9^i, so button 0 moves at 1500 and button 3
            // at about 1093.5. Unscaled time keeps the buttons moving even when the time scale is
            // zero.
            rectTransforms[i].anchoredPosition = Vector2.MoveTowards(rectTransforms[i].anchoredPosition, targets[i], 1500 * Time.unscaledDeltaTime * Mathf.Pow(0.9f, i));
        }

        // MoveTowards stops exactly on the target, so an exact float comparison works here. The
        // test uses the last button because it is the slowest. The final sprite and tint then
        // follow the resting y.
        if (rectTransforms[rectTransforms.Length - 1].anchoredPosition.y == yTarget)
        {
            enabled = false;

            if(yTarget > 60)
            {
                mainChangeButton.sprite = unpressedButton;
                SetIconColor(white);
            }
            else
            {
                mainChangeButton.sprite = pressedButton;
                SetIconColor(grey);
            }
        }
    }


    static Color grey = new Color(0.5f, 0.5f, 0.5f, 1);
    static Color white = new Color(1, 1, 1, 1);

    /// <summary>
    /// Any y below 60 counts as shown.
    /// </summary>
    public bool Showed => rectTransforms[0].anchoredPosition.y < 60;

    public void ShowButtons()
    {
        // Acts only when the buttons are currently hidden. Each target keeps its button's current
        // x and takes the shown y.
        if(rectTransforms[0].anchoredPosition.y > 60)
        {
            yTarget = -195;

            for (int i = 0; i < targets.Length; i++)
            {
                targets[i].x = rectTransforms[i].anchoredPosition.x;
                targets[i].y = yTarget;
            }

            enabled = true;

            mainChangeButton.sprite = pressedButton;
            SetIconColor(grey);
        }
    }
    public void HideButtons()
    {
        // Returns early when HasElements is false or the first rect is null, before anything reads
        // a position.
        if(!rectTransforms.HasElements() || rectTransforms[0] == null)
        {
            return;
        }

        if (rectTransforms[0].anchoredPosition.y < 60)
        {
            yTarget = 65;

            for (int i = 0; i < targets.Length; i++)
            {
                targets[i].x = rectTransforms[i].anchoredPosition.x;
                targets[i].y = yTarget;
            }

            enabled = true;

            mainChangeButton.sprite = unpressedButton;
            SetIconColor(white);
        }
    }

    private void SetIconColor(Color color)
    {
        canvas.oneButtonBuildingIcon.color = color;
        canvas.oneButtonRifleIcon.color = color;
        canvas.oneButtonFlagIcon.color = color;
        canvas.oneButtonUltaIcon.color = color;
    }
}
