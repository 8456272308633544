/*
 * Randomizes the look of a ground decoration and shows its two child ground pieces according to
 * the level. City levels show only the small piece, levels with background holes show both, and
 * other levels hide the pieces by height. SetNewPosition moves the object and reapplies the height
 * rule for that last case. It relies on Start having cached the children and level flags.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SetLayerAndFlip : MonoBehaviour
{
    bool inCity;
    bool inForest;
	GameObject smallGroud;
	GameObject bigGround;

    void Start()
    {
        inCity = LevelSettings.instance.levelType == LevelSettings.LevelType.City;
		inForest = LevelSettings.instance.explosionHolesType == LevelSettings.ExplosionHolesType.WithBackground;

		// Assumes child 0 is the small piece and child 1 the big one, each with a SpriteRenderer.
		smallGroud = transform.GetChild(0).gameObject;
		bigGround = transform.GetChild(1).gameObject;


		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		// The int range gives -15000 to -14001, keeping these sprites far behind normally ordered
		// ones.
		spriteRenderer.sortingOrder = Random.Range(-15000, -14000);
		spriteRenderer.flipX = Random.Range(0, 2) == 0 ? true : false;

		SetRandomFlips(transform.GetChild(0));
		SetRandomFlips(transform.GetChild(1));

		if (inCity)
		{
			smallGroud.SetActive(true);
			bigGround.SetActive(false);
		}
		else if (inForest)
		{
			smallGroud.SetActive(true);
			bigGround.SetActive(true);
		}
		else
		{
			// Start only hides pieces, leaving their prefab state below the cutoffs.
			// SetNewPosition also reactivates them and uses the slightly higher cutoffs 0.6 and
			// 1.6.
			if (transform.position.y > 0.5f)
				bigGround.SetActive(false);
			if (transform.position.y > 1.5f)
				smallGroud.SetActive(false);
		}
	}

	void SetRandomFlips(Transform trans)
	{
		trans.GetComponent<SpriteRenderer>().flipX = Random.Range(0, 2) == 0 ? true : false;
		trans.GetComponent<SpriteRenderer>().flipY = Random.Range(0, 2) == 0 ? true : false;
	}

	public void SetNewPosition(Vector3 pos)
	{
		transform.position = pos;
		if (!inCity && !inForest)
		{
			if (transform.position.y > 0.6f) 
				bigGround.SetActive(false);
			else
				bigGround.SetActive(true);

			if (transform.position.y > 1.6f)
				smallGroud.SetActive(false);
			else
				smallGroud.SetActive(true);
		}
	}
}
