/*
 * On start, picks a random sprite from Sprites, flips it horizontally half the time, and
 * optionally tints it with a random entry from Colors.
 */
using UnityEngine;
using Color32 = UnityEngine.Color32;

public class SetRandomSpriteAndColor : MonoBehaviour
{
	private SpriteRenderer ThisSpriteRenderer;
	public Sprite[] Sprites;
	int i;
	public bool SetRandomColor;
	public Color32[] Colors;
	
    // Start is called before the first frame update
    void Start()
    {
		ThisSpriteRenderer = GetComponent<SpriteRenderer>();
		// Sprites must hold at least one entry; unlike Colors, its length is not checked.
		ThisSpriteRenderer.sprite = Sprites[Random.Range(0, Sprites.Length)];
		RandomFlip();
		if (SetRandomColor && Colors.Length > 0)
		{
			ThisSpriteRenderer.color = Colors[Random.Range(0, Colors.Length)];
		}
	}

	private void RandomFlip() 
	{
		i = Random.Range(0, 2);
		// Only ever sets flipX to true, so a flip already set on the prefab stays on.
		if (i == 1) 
		{
			ThisSpriteRenderer.flipX = true;
		}

	}


}
