using UnityEngine;

/// <summary>
/// Used to fade objects in SpriteRenderers like BarnCover, etc.
/// </summary>

public class FadeCover : MonoBehaviour
{
    /// <summary>
    /// Alpha 0.6 keeps a faded cover partly visible; RGB stays white, so the sprite's tint is set
    /// through FullCover only.
    /// </summary>
    private static readonly Color FadedCover = new Color(1, 1, 1, 0.6f);
    private SpriteRenderer CoverSprite;
    private Color FullCover;
    [HideInInspector]
    public bool Fade; //Hide in Inspector because ISA don't like "public bool" in Header in UnityInspectorIncluder
    //The fade might freeze for one frame somewhere in Update. Probably Lerp().
    //It happens when we have to fade in the cover, dependant only on speed and how low value is being added.
    private float speed = 1;

    private void Start()
    {
        CoverSprite = GetComponentInParent<SpriteRenderer>();
        FullCover = CoverSprite.color;
        // Starts disabled. Whoever sets Fade must also enable the component, and Update switches
        // it off again once the target colour is reached.
        enabled = false;
    }

    private void Update()
    {
        if (Fade)
        {
            CoverSprite.color = Color.Lerp(CoverSprite.color, FadedCover, Time.deltaTime / speed);
            if (CoverSprite.color == FadedCover)
            {
                speed = 1;
                enabled = false;
            }
        }
        else
        {
            CoverSprite.color = Color.Lerp(CoverSprite.color, FullCover, Time.deltaTime / speed);
            if (CoverSprite.color == FullCover)
            {
                speed = 1;
                enabled = false;
            }
        }

        // Shrinking speed raises the lerp factor every frame. Color.Lerp clamps it at 1, so the
        // colour lands exactly on the target and the equality check can end the fade.
        speed -= Time.deltaTime;
    }

    private void OnEnable()
    {
        // Each enable restarts the factor at Time.deltaTime.
        speed = 1;
    }
}
