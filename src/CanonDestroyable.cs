/*
 * Moves this object one step through its damage sprites each time a cannon shot lands on it,
 * switching its collider off once the last sprite is shown.
 */
using UnityEngine;

public class CanonDestroyable : MonoBehaviour, ICanonHitable
{
	[SerializeField] private Sprite[] hitedSprites;
	[SerializeField] private int priority;
	
	public int Priority => priority;
	private int currentHit = -1;
	private SpriteRenderer spriteRenderer;

	private void Awake()
    {
		spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Hited(Vector2 worldPosition, bool firstPriority)
	{
		// currentHit starts at -1, so the first hit shows hitedSprites[0], and a disabled collider
		// keeps later point hits from reaching this object.
		currentHit++;
		spriteRenderer.sprite = hitedSprites[currentHit];
		if (currentHit == hitedSprites.Length - 1)
		{
			GetComponent<Collider2D>().enabled = false;
		}
	}
}
