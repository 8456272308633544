/*
 * Leaves a persistent hit mark on an object each time a cannon shot lands on it. Hited places a
 * new child sprite at the hit point, using a random sprite from hitedSprites and a rising sorting
 * order. It applies the edge mask interaction when the point falls outside the configured
 * rectangle. Only the target chosen as top priority also asks ShootsManager for a visual
 * explosion.
 */
using UnityEngine;
using NaughtyAttributes;

public class CanonHitable : MonoBehaviour, ICanonHitable
{
	private enum HitVisual
	{
		None,
		Explosion,
		ExplosionPlusDirt,
	}
	
	[SerializeField] private int priority;
	
	[SerializeField] private Vector2 offset;
	[SerializeField] private Vector2 boundsSize;
	[Space]
	[SerializeField] private bool hasBounds = true;
	[Space]
	[SerializeField] private SpriteMaskInteraction maskInteractionOnEdge;
	[Space]
	[SerializeField] private HitVisual visualOnHit = HitVisual.Explosion;
	[SerializeField] private Sprite[] hitedSprites;
	[SerializeField] private Color spriteColor = Color.white;
	[SerializeField] private int hitSortingOrder;

	public int Priority => priority;
	
	private Transform thisTransform;
	private Vector2 currentPosition;
	private Vector2 boundsCenter;
	private BoxCollider2D boxCollider;

	
	private void Awake()
    {
        thisTransform = transform;
        currentPosition = thisTransform.position;
        boundsCenter = currentPosition + offset;
        boxCollider = GetComponent<BoxCollider2D>();
    }

    public void Hited(Vector2 worldPosition, bool firstPriority)
	{
		// The offset comes from the position cached in Awake and is used directly as the mark's
		// local position.
		Vector2 localPositionInObjects = worldPosition - currentPosition;
		// A hit outside the rectangle set by offset and boundsSize counts as an edge; with
		// hasBounds off, no hit is treated as an edge.
		bool onEdges = hasBounds && !CachedMath.PositionInsideRectangle(localPositionInObjects, offset, boundsSize);
		Transform inObjectSprite = (new GameObject("Hit", typeof(SpriteRenderer))).transform;
		inObjectSprite.SetParent(thisTransform);
		inObjectSprite.localPosition = localPositionInObjects;
		var spriteRenderer = inObjectSprite.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = hitedSprites.RandomItem();
		spriteRenderer.color = spriteColor;
		spriteRenderer.sortingOrder = hitSortingOrder;
		// Each mark gets the next sorting order, so a later hit draws above earlier ones.
		hitSortingOrder++;
		if (onEdges)
		{
			spriteRenderer.maskInteraction = maskInteractionOnEdge;
		}
		// Secondary targets of the same shot get a mark but no explosion, so one shot spawns a
		// single effect.
		if (firstPriority)
		{
			MakeVisualEffect(worldPosition, visualOnHit);
		}
	} 

	private void MakeVisualEffect(Vector2 worldPosition, HitVisual visualEffect)
	{
		switch (visualEffect)
		{
			case HitVisual.None: 
				break;
			case HitVisual.Explosion:
				ShootsManager.instance.CreateVisualExplosion(worldPosition, false);
				break;
			case HitVisual.ExplosionPlusDirt:
				ShootsManager.instance.CreateVisualExplosion(worldPosition, true);
				break;
		}
	}
}
