/*
 * Turns a lamp off the first time it is shot: it hides the glow, greys the lamp and draws it above
 * its column, then shows a bullet hit there.
 */
using UnityEngine;

public class CityLampShootabe : MonoBehaviour, IShootable
{
	private static readonly Color shootedColor = Color.grey;

	[SerializeField] private SpriteRenderer lamp;
	[SerializeField] private GameObject glow;
	private SpriteRenderer lampColumn;
	private bool shooted;

	private void Start()
	{
		lampColumn = GetComponent<SpriteRenderer>();
	}

	public void Shooted(Vector3 globalShootPosition)
	{
		// The flag and the disabled collider make every later hit a no-op.
		if (shooted)
		{
			return;
		}
		GetComponent<Collider2D>().enabled = false;
		shooted = true;
		glow.SetActive(false);
		lamp.sortingOrder = lampColumn.sortingOrder + 1;
		lamp.color = shootedColor;
		ShootsManager.instance.ShowBulletHit(lamp.transform.position, lampColumn.sortingOrder + 1, false);
	}
}
