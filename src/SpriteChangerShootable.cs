/*
 * Each hit swaps the renderer to the next sprite in hitedSprites, optionally showing a bullet hit
 * drawn one sorting order above. After the last sprite the collider is disabled so the object
 * stops receiving shots.
 */
using UnityEngine;

public class SpriteChangerShootable : MonoBehaviour, IShootable
{
    [SerializeField] private bool showHit;
    [SerializeField] private Sprite[] hitedSprites = default;

    int targetSpriteOnHit;

    SpriteRenderer sprite;

    private void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
    }

    public void Shooted(Vector3 globalShootPosition)
    {
        // Hits after the last sprite are ignored, and an empty array means hits change nothing.
        if (targetSpriteOnHit >= hitedSprites.Length)
            return;

        sprite.sprite = hitedSprites[targetSpriteOnHit];
        targetSpriteOnHit++;

        if (showHit)
            ShootsManager.instance.ShowBulletHit(globalShootPosition, sprite.sortingOrder+1, false);

        if (targetSpriteOnHit >= hitedSprites.Length)
            GetComponent<Collider2D>().enabled = false;
    }
}
