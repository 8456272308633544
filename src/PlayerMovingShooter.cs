/*
 * Plays a cannon crew's run animation while the player object moves. It subscribes to the player's
 * MovingStarted and MovingEnded events and toggles running on the cannon and on the second
 * soldier's animator. While moving, it recomputes sorting orders every frame so the crew layers by
 * height.
 */
using UnityEngine;

public class PlayerMovingShooter : MonoBehaviour
{
	[SerializeField] private Canon canon;
	[Space]
	[SerializeField] private SpriteRenderer secondCanonSoldier;
	private Animator secondSoldierAnimator;
	private MainMenu.General player;
	private bool isMoving;

	private void Start()
	{
		player = GetComponent<MainMenu.General>();
		player.MovingStarted += OnPlayerStartMoving;
		player.MovingEnded += OnPlayerEndMoving;
		// Initialize runs before the other canon calls made here.
		canon.Initialize();
		canon.HideSoldiers();
		secondSoldierAnimator = secondCanonSoldier.GetComponent<Animator>();
		secondSoldierAnimator.SetBool("Backward", true);
		secondSoldierAnimator.speed = 1.1f;
	}

	private void Update()
	{
		if (isMoving)
		{
			// Sorting only changes while moving, so idle frames skip the work.
			UpdateSortingOrder();
		}
	}

	private void UpdateSortingOrder()
	{
		canon.SetOrderInLayer(0);
		secondCanonSoldier.sortingOrder = CachedMath.GetSortingOrderByPosition(secondCanonSoldier.transform.position.y);
	}

	private void OnPlayerStartMoving()
	{
		canon.SetMovingAnimation(true);
		isMoving = true;
		secondSoldierAnimator.SetBool("Run", true);
	}
	
	private void OnPlayerEndMoving()
	{
		canon.SetMovingAnimation(false);
		isMoving = false;
		secondSoldierAnimator.SetBool("Run", false);
		// One last update after stopping makes the resting position's order stick.
		UpdateSortingOrder();
	}

	private void OnDestroy()
	{
		player.MovingStarted -= OnPlayerStartMoving;
		player.MovingEnded -= OnPlayerEndMoving;
	}
}
