/*
 * Places a unit preview at a bottom corner of the main camera's view and shows at most one of
 * several preview kinds at a time. Initialize runs once, lazily from Start or ActivatePreview. It
 * builds an array indexed by PreviewType and starts with the general preview. The Set methods
 * configure each kind, and the sprite-animator preview replays its stored animation whenever one
 * ends. Start positions the object twice, the second time one frame later using canvas
 * measurements.
 */
using System.Collections;
using UnityEngine;


public class SoldierPreview : MonoBehaviour
{
    public enum PreviewType
    {
        None,
        General,
        SpriteAnimator,
        Canon,
        UnityAnimator,
        JustSprite,
    }

    [SerializeField] Canvas visibleCanvas;
    [SerializeField] RectTransform visibleZone;

    [Space]
    [SerializeField] bool toLeftCorner;
    [SerializeField] Vector2 additionlOffset;

    [Space]
    [SerializeField] GeneralSkin generalPreview;

    [Space]
    [SerializeField] SpriteAnimator simpleSoldierPreview;

    [Space]
    [SerializeField] GameObject canonPreview;
    [SerializeField] SpriteRenderer canonTop;

    [Space]
    [SerializeField] Animator unityAnimatorPreview;

    [Space]
    [SerializeField] SpriteRenderer justSpritePreview;

    /// <summary>
    /// Slot 0 is null for PreviewType.None, so the enum order must match the array order.
    /// </summary>
    GameObject[] armyPreviews;
    string spriteAnimatorAnimationName;
    public GeneralSkin GeneralPreview { get { return generalPreview; } }

    bool initialized;
    void Initialize()
    {
        if (initialized)
            return;
        this.initialized = true;

        // Each preview's general animation runs at a random speed between 0.8 and 1.2.
        generalPreview.AnimatorSpeed = Random.Range(0.8f, 1.2f);

        //Create Direct Link to all Previews
        armyPreviews = new GameObject[]
        {
            null,
            generalPreview.gameObject,
            simpleSoldierPreview.gameObject,
            canonPreview,
            unityAnimatorPreview.gameObject,
            justSpritePreview.gameObject
        };

        simpleSoldierPreview.AnimationEnd += OnAnimationEnd;

        ActivatePreview(PreviewType.General);
    }

    IEnumerator Start()
    {
        Initialize();

        Vector2 offset = new Vector2(0.3f, 0.2f);
        if (toLeftCorner == false)
            offset.x = -offset.x;

        // The first placement uses a fixed 0.3 by 0.2 offset, with x mirrored for the right
        // corner. After one frame, the position is redone with canvas values and the serialized
        // offset.
        Reposition(false, offset);
        yield return null;
        Reposition(true, additionlOffset);
    }

    public void ActivatePreview(PreviewType previewType)
    {
        Initialize();

        // Starts at 1 to skip the null entry. Every other preview is turned off before the
        // requested one is turned on.
        for (int i = 1; i < armyPreviews.Length; i++)
        {
            armyPreviews[i].SetActive(false);
        }

        if (previewType != PreviewType.None)
            armyPreviews[(int)previewType].SetActive(true);
    }

    public void SetSpriteAnimatorController(SpriteAnimatorController animator, string animationName)
    {
        this.spriteAnimatorAnimationName = animationName;

        if (simpleSoldierPreview.CurrentAnimation.Name == animationName)
        {
            simpleSoldierPreview.SetControllerAndPlaySameAnimation(animator);
        }
        else
        {
            simpleSoldierPreview.Controller = animator;
            simpleSoldierPreview.PlayAnimation(animationName);
        }
    }

    public void SetCanonTop(Sprite sprite)
    {
        this.canonTop.sprite = sprite;
    }

    public void SetUnityAnimatorController(RuntimeAnimatorController animatorController)
    {
        unityAnimatorPreview.runtimeAnimatorController = animatorController;
    }

    public void SetJustSprite(Sprite sprite, Vector2 offset)
    {
        justSpritePreview.transform.localPosition = offset;
        justSpritePreview.sprite = sprite;
    }

    void Reposition(bool useCanvasValues, Vector2 offset)
    {
        Camera mainCamera = Camera.main;
        Vector2 newPosition = GetBottomCornerPosition(toLeftCorner);

        if (useCanvasValues)
        {
            Rect visibleZoneRect = visibleZone.GetWorldRect();

            Vector2 canvasResolution = visibleCanvas.GetComponent<RectTransform>().sizeDelta;
            // The ratio reduces to zone width over canvas width. For example, a 480-wide zone on a
            // 1920 canvas gives 0.25; times a camera width of 5*1.6*2=16 that is 4 units, so the
            // preview moves 2 units inward.
            float normalizedVisibleZoneWidth = visibleZoneRect.width * canvasResolution.x / visibleZone.sizeDelta.x;

            float percentOfCamera = visibleZoneRect.width / normalizedVisibleZoneWidth;

            percentOfCamera *= mainCamera.orthographicSize * mainCamera.aspect * 2;

            if (toLeftCorner)
                newPosition.x += percentOfCamera / 2;
            else
                newPosition.x -= percentOfCamera / 2;
        }

        newPosition += offset;

        transform.position = newPosition;
    }
    private void OnAnimationEnd()
    {
        simpleSoldierPreview.PlayAnimation(spriteAnimatorAnimationName);
    }
    /// <summary>
    /// Takes the camera centre, lowers y by orthoSize and shifts x by orthoSize*aspect. For
    /// example, a camera at (0,0) with size 5 and aspect 1.6 gives (-8,-5) for the left corner.
    /// </summary>
    Vector2 GetBottomCornerPosition(bool leftCorner)
    {
        Camera camera = Camera.main;
        Vector2 cameraPos = camera.transform.position;
        float aspect = camera.aspect;
        float orthoSize = camera.orthographicSize;

        float xOffset = orthoSize * aspect;

        Vector2 newPos = cameraPos;
        newPos.y -= orthoSize;

        if (leftCorner)
        {
            newPos.x -= xOffset;
        }
        else
        {
            newPos.x += xOffset;
        }

        return newPos;
    }
}
