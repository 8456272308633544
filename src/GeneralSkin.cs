using UnityEngine;

/// <summary>
/// The general drawn in layers: one SpriteAnimator per skin slot, in the slot order of the skin
/// data. All layers play the same animation, face the same way and sort one above the other.
/// </summary>
public class GeneralSkin : MonoBehaviour
{
    [SerializeField] private SpriteAnimator[] parts = new SpriteAnimator[0];

    private SpriteRenderer[] renderers;
    private GeneralAnimation currentAnimation = GeneralAnimation.Idle;
    private bool initialized;

    public float AnimatorSpeed
    {
        set
        {
            Initialize();
            for (int i = 0; i < parts.Length; i++)
                parts[i].Speed = value;
        }
    }

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Runs once; callers may reach the skin before its own Awake.
    /// </summary>
    public void Initialize()
    {
        if (initialized)
            return;
        initialized = true;

        renderers = new SpriteRenderer[parts.Length];
        for (int i = 0; i < parts.Length; i++)
            renderers[i] = parts[i].GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Restarts every worn part, so the layers stay in step.
    /// </summary>
    public void PlayAnimation(GeneralAnimation animation)
    {
        Initialize();
        currentAnimation = animation;

        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i].gameObject.activeSelf && parts[i].Controller != null)
                parts[i].PlayAnimation(animation.ToString());
        }
    }

    public void SetFlipX(bool flipX)
    {
        Initialize();
        for (int i = 0; i < renderers.Length; i++)
            renderers[i].flipX = flipX;
    }

    /// <summary>
    /// Slot i is drawn at sortingOrder + i, so later slots cover earlier ones.
    /// </summary>
    public void SetSortingOrder(int sortingOrder)
    {
        Initialize();
        for (int i = 0; i < renderers.Length; i++)
            renderers[i].sortingOrder = sortingOrder + i;
    }

    /// <summary>
    /// A null controller is an empty slot: its layer is hidden.
    /// </summary>
    public void SetSkin(int index, SpriteAnimatorController controller, Color color)
    {
        Initialize();
        SpriteAnimator part = parts[index];
        part.gameObject.SetActive(controller != null);
        renderers[index].color = color;

        if (controller != null)
        {
            part.Controller = controller;
            PlayAnimation(currentAnimation);
        }
    }

    public void SetSkinColor(int index, Color color)
    {
        Initialize();
        renderers[index].color = color;
    }
}
