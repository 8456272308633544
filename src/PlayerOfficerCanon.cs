/*
 * Fires a timed volley of pooled cannonballs at a point near a target and blocks a new volley
 * until the reload time has passed. ShootToTarget raises ShootStarted and runs a coroutine that
 * walks every shoot position in random order with random gaps. Every showEveryNSmoke-th shot also
 * gets smoke, a camera shake and a sound. Each ball is launched after a fixed delay from its own
 * coroutine and lands within missRadius of the target. Balls and smoke are created once in Start
 * and reused across volleys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using UnityEngine.Events;

public class PlayerOfficerCanon : MonoBehaviour
{
	[SerializeField] private List<Transform> canonShootPositions = new List<Transform>(16);
	[SerializeField] private float missRadius = 7;
	[Space, MinMaxSlider(0.1f, 10f)]
	[SerializeField] private Vector2 randomDelayBetweenShoots = new Vector2(0.5f, 2);
	[SerializeField] private float waitBeforeShowBullet = 2f;
	[SerializeField] private float allCanonsReloadTime;
	[Space]
	[SerializeField] private float shootShakePower = 1;
	[SerializeField] private float shootShakeDuration = 0.1f;
	[Space]
	[SerializeField] private float explodeShakePower = 1;
	[SerializeField] private float explodeShakeDuration = 0.1f;
	[SerializeField] private float offCameraExplodeShakePower = 0.7f;
	[Space]
	[SerializeField] private SniperCamera sniperCamera;
	[Space]
	[SerializeField] private CanonExplode canonBulletScenePrefab;
	private List<CanonExplode> canonBullets = new List<CanonExplode>(16);
	[SerializeField] private ShootGiant canonShootSmokeScenePrefab;
	[SerializeField] private float smokeAnimatorSpeed = 0.5f;
	[SerializeField] private int showEveryNSmoke = 3;
	private ShootGiant[] canonSmoke;
	[Space]
	[SerializeField] private UnityEvent ShootStarted = new UnityEvent();
	[SerializeField] private UnityEvent ShootEnded = new UnityEvent();

	private bool isShooting;
	
	private int currentSmoke;
	
	
	private void Start()
	{
		CreateAllBullets();
		CreateAllSmoke();
	}

	[Button]
	public void ShootAtCenterOfCamera()
	{
		Vector2 centerOfCamera = sniperCamera.Position;
		ShootToTarget(centerOfCamera);
	}

	public void ShootToTarget(Vector2 target)
	{
		if (isShooting)
		{
			return;
		}
		isShooting = true;
		ShootStarted.Invoke();
		StartCoroutine(ShootAllCanons(target));
	}

	private IEnumerator ShootAllCanons(Vector2 targetCenter)
	{
		// Shuffling per volley pairs each ball index with a different launch point each time.
		canonShootPositions.Shuffle();
		// The reload time counts down by each gap: a reload of 30 with gaps summing to 20 leaves
		// 10 more seconds to wait.
		float waitForReloadEnd = allCanonsReloadTime;
		for (int i = canonBullets.Count - 1; i >= 0; i--)
		{
			float waitTime = randomDelayBetweenShoots.AsRangeRandomValue();
			waitForReloadEnd -= waitTime;
			yield return CachedWaitTime.GetWaitTime(waitTime);
			Transform shootTransform = canonShootPositions[i];
			Vector2 globalShootPosition = canonShootPositions[i].position;
			Vector2 globalTargetPosition = targetCenter + Random.insideUnitCircle * missRadius;
			// Counting down from 15 with N = 3, indices 15, 12, 9, 6, 3 and 0 get smoke, six of
			// sixteen shots.
			if (i % showEveryNSmoke == 0)
			{
				GetNextSmoke().Shoot(globalShootPosition);
				sniperCamera.ShakeCamera(shootShakePower, shootShakeDuration);
				AudioManager.instance.PlayCanonShotSound();
			}
			StartCoroutine(ShootCanonBullet(canonBullets[i], shootTransform, globalTargetPosition, waitBeforeShowBullet));
		}
		// Leftovers of 0.1 s or less are skipped; ShootEnded can fire while balls are still in
		// flight.
		if (waitForReloadEnd > 0.1f)
		{
			yield return CachedWaitTime.GetWaitTime(waitForReloadEnd);
		}
		ShootEnded.Invoke();
		isShooting = false;
	}

	private IEnumerator ShootCanonBullet(CanonExplode bullet, Transform from, Vector2 to, float delayBeforeBulletStartMove)
	{
		// The delay lets the smoke show before the ball appears at the launch point.
		yield return CachedWaitTime.GetWaitTime(delayBeforeBulletStartMove);
		bullet.Shoot(from.position, to);
	}

	private ShootGiant GetNextSmoke()
	{
		// Incrementing before reading makes the first smoke used index 1, wrapping to 0 after the
		// last.
		currentSmoke++;
		if (currentSmoke >= canonSmoke.Length)
		{
			currentSmoke = 0;
		}
		return canonSmoke[currentSmoke];
	}

	private void CreateAllBullets()
	{
		// The scene ball is slot 0 and the loop adds one copy per remaining position, so there is
		// one ball per shoot position.
		canonBullets.Add(canonBulletScenePrefab);
		GameObject scenePrefab = canonBulletScenePrefab.gameObject;
		Vector3 position = scenePrefab.transform.position;
		for (int i = 1; i < canonShootPositions.Count; i++)
		{
			GameObject newBulletObject = GameObject.Instantiate(scenePrefab, position, Quaternion.identity);
			CanonExplode newBullet = newBulletObject.GetComponent<CanonExplode>();
			// Only the copies are subscribed here, so explosions of the scene ball do not shake
			// the camera.
			newBullet.Exploded += OnCanonBulletExploded;
			canonBullets.Add(newBullet);
		}
	}

	private void CreateAllSmoke()
	{
		// Integer division sizes the smoke pool: 16 positions with N = 3 give 5 smokes, reused in
		// rotation for the 6 smoke shots.
		canonSmoke = new ShootGiant[canonShootPositions.Count / showEveryNSmoke];
		canonSmoke[0] = canonShootSmokeScenePrefab;
		GameObject scenePrefab = canonShootSmokeScenePrefab.gameObject;
		Vector3 position = scenePrefab.transform.position;
		for (int i = 1; i < canonSmoke.Length; i++)
		{
			GameObject smokeInstance = GameObject.Instantiate(scenePrefab, position, Quaternion.identity);
			ShootGiant shootGiant = smokeInstance.GetComponent<ShootGiant>();
			shootGiant.Initialize();
			shootGiant.SetAnimatorSpeed(smokeAnimatorSpeed);
			canonSmoke[i] = shootGiant;
		}
	}

	private void OnCanonBulletExploded(Vector2 worldPosition)
	{
		// Explosions inside the view shake with explodeShakePower; the rest use the weaker
		// off-camera power.
		if (CachedMath.InCameraView(worldPosition))
		{
			sniperCamera.ShakeCamera(explodeShakePower, explodeShakeDuration);
		}
		else
		{
			sniperCamera.ShakeCamera(offCameraExplodeShakePower, explodeShakeDuration);
		}
	}

	private void OnDestroy()
	{
		for (int i = canonBullets.Count - 1; i >= 0; i--)
		{
			canonBullets[i].Exploded -= OnCanonBulletExploded;
		}
	}
}
