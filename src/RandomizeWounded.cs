/*
 * Randomizes every child wounded figure in Start. Each child, and its first child (the ground
 * patch), is nudged slightly, given a random sprite from its array, shaded a random grey and
 * possibly flipped horizontally.
 */
using UnityEngine;

public class RandomizeWounded : MonoBehaviour
{
    [SerializeField] Sprite[] WoundedSprites;
    [SerializeField] Sprite[] GroundSprite;
    private void Start()
    {
        Transform thisTransform = GetComponent<Transform>();
        int childs = thisTransform.childCount;
        for (int i = 0; i < childs; i++)
        {
            Transform child = thisTransform.GetChild(i);
            SpriteRenderer child_spr_rend = child.GetComponent<SpriteRenderer>();
            // Every child needs at least one child with a SpriteRenderer, and both sprite arrays
            // must be non-empty, or the loop throws.
            Transform ground = child.GetChild(0);
            SpriteRenderer ground_spr_rend = ground.GetComponent<SpriteRenderer>();

            Vector3 childPosition = child.position;
            // Set also zeroes z, so figures and ground patches end up at z = 0 whatever depth they
            // had before.
            childPosition.Set(childPosition.x + Random.Range(-0.017f, 0.017f), childPosition.y + Random.Range(-0.033f, 0.033f), 0);
            child.position = childPosition;
            Vector3 groundPosition = ground.position;
            groundPosition.Set(groundPosition.x + Random.Range(-0.033f, 0.033f), groundPosition.y + Random.Range(-0.02f, 0.02f), 0);
            ground.position = groundPosition;


            child_spr_rend.sprite = WoundedSprites[Random.Range(0, WoundedSprites.Length)];
            child_spr_rend.flipX = Random.Range(0, 2) == 1;
            float childShade = Random.Range(0.75f, 1f);
            child_spr_rend.color = new Color(childShade, childShade, childShade);

            int groundIndex = Random.Range(0, GroundSprite.Length);
            ground_spr_rend.sprite = GroundSprite[groundIndex];
            // Only ground sprites from index 2 onward may be flipped; entries 0 and 1 keep their
            // original orientation.
            if (groundIndex >= 2)
            {
                ground_spr_rend.flipX = Random.Range(0, 2) == 1;
            }
            // The ground shade of 0.5 to 0.9 keeps patches darker on average than the figures,
            // which use 0.75 to 1.
            float groundShade = Random.Range(.5f, 0.9f);
            ground_spr_rend.color = new Color(groundShade, groundShade, groundShade);
        }
    }
}
