using UnityEngine;

/// <summary>
/// Each direct child needs a SpriteRenderer, and its first child (the ground patch) needs one too.
/// </summary>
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
            Transform ground = child.GetChild(0);
            SpriteRenderer ground_spr_rend = ground.GetComponent<SpriteRenderer>();

            Vector3 kuda = child.position;
            // Small random jitter is applied, ±0.017 in x and ±0.033 in y. Z is reset to 0.
            kuda.Set(kuda.x + Random.Range(-0.017f, 0.017f), kuda.y + Random.Range(-0.033f, 0.033f), 0);
            child.position = kuda;
            Vector3 kuda_gr = ground.position;
            kuda_gr.Set(kuda_gr.x + Random.Range(-0.033f, 0.033f), kuda_gr.y + Random.Range(-0.02f, 0.02f), 0);
            ground.position = kuda_gr;


            child_spr_rend.sprite = WoundedSprites[Random.Range(0, WoundedSprites.Length)];
            child_spr_rend.flipX = Random.Range(0, 2) == 1;
            // Wounded sprites are tinted between 0.75 and 1 grey. Ground below is darker, 0.5 to
            // 0.9.
            float modi = Random.Range(0.75f, 1f);
            child_spr_rend.color = new Color(modi, modi, modi);

            int grou = Random.Range(0, GroundSprite.Length);
            ground_spr_rend.sprite = GroundSprite[grou];
            // Only ground sprites from index 2 up may be flipped. The first two always keep their
            // orientation.
            if (grou >= 2)
            {
                ground_spr_rend.flipX = Random.Range(0, 2) == 1;
            }
            float modii = Random.Range(.5f, 0.9f);
            ground_spr_rend.color = new Color(modii, modii, modii);
        }
    }
}
