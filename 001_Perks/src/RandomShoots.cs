using System.Collections;
using UnityEngine;

/// <summary>
/// Rifle fire around the camera in cutscene levels: after a random wait between MinDelay and
/// MaxDelay a rifle flash shows at a random point within spreadX of the camera, with its sound.
/// </summary>
public class RandomShoots : MonoBehaviour
{
    [SerializeField] private float minDelay = 0.3f;
    [SerializeField] private float maxDelay = 1.5f;
    [Space]
    [SerializeField] private float spreadX = 10f;
    [SerializeField] private Vector2 yRange = new Vector2(-6f, 2f);
    [SerializeField] private bool flipX;

    public float MinDelay => minDelay;
    public float MaxDelay => maxDelay;

    private void OnEnable()
    {
        StartCoroutine(Shoot());
    }

    private IEnumerator Shoot()
    {
        // Runs until the object is switched off or destroyed.
        while (true)
        {
            yield return CachedWaitTime.GetRandomWaitTimeInRange(minDelay, maxDelay);

            Vector2 position = new Vector2(CachedMath.CameraPositionX + Random.Range(-spreadX, spreadX), Random.Range(yRange.x, yRange.y));
            ShootsManager.instance.ShowRifleShoot(position, flipX, CachedMath.GetSortingOrderByPosition(position.y));
            AudioManager.instance.PlayLineInfRifleShotSound(CachedMath.GetSignedDistanceToCamera(position.x));
        }
    }
}
