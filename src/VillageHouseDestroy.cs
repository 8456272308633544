/*
 * House that degrades one step per elimination: each hit reveals the next hidden debris part and
 * shows the next house sprite. When the hit count reaches the last sprite index, it tints the
 * house with the dead-body color, raises HouseDestroyed, and removes its collider and itself, so
 * later hits have no effect.
 */
using UnityEngine;
using UnityEngine.Events;

public class VillageHouseDestroy : Destroyable
{
    [SerializeField] private Sprite[] houseStates;
    [SerializeField] private GameObject[] destroyedParts;

    private SpriteRenderer spriteRenderer;
    private static Color deadColor = CachedColors.deadBody;

    private int hitedCount = 0;
    private int destroyedPartsIndex = 0;
    private bool destroying = false;

    public UnityEvent HouseDestroyed = new UnityEvent();

    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = houseStates[0];

        for (int i = 0; i < destroyedParts.Length; i++)
        {
            destroyedParts[i].SetActive(false);
        }
    }

    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        hitedCount++;

        if (destroyedPartsIndex < destroyedParts.Length)
        {
            destroyedParts[destroyedPartsIndex].SetActive(true);
            destroyedPartsIndex++;
        }

        if (hitedCount < houseStates.Length)
        {
            spriteRenderer.sprite = houseStates[hitedCount];
        }
        
        // Example with four house states: the third hit shows sprite 3 and triggers destruction.
        if (hitedCount >= houseStates.Length - 1 && !destroying)
        {
            destroying = true;
            spriteRenderer.color = deadColor;
            
            HouseDestroyed?.Invoke();

            Destroy(GetComponent<CircleCollider2D>());
            Destroy(this);
        }
    }
}
