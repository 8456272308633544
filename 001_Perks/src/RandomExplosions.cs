using System.Collections;
using UnityEngine;

/// <summary>
/// Shell hits around the camera in cutscene levels: after a random wait between MinDelay and
/// MaxDelay an explosion shows at a random point within spreadX of the camera, with its sound and
/// a small camera shake. Nothing is damaged.
/// </summary>
public class RandomExplosions : MonoBehaviour
{
    [SerializeField] private float minDelay = 1f;
    [SerializeField] private float maxDelay = 4f;
    [Space]
    [SerializeField] private float spreadX = 12f;
    [SerializeField] private Vector2 yRange = new Vector2(-6f, 2f);

    public float MinDelay => minDelay;
    public float MaxDelay => maxDelay;

    private void OnEnable()
    {
        StartCoroutine(Explode());
    }

    private IEnumerator Explode()
    {
        // Runs until the object is switched off or destroyed.
        while (true)
        {
            yield return CachedWaitTime.GetRandomWaitTimeInRange(minDelay, maxDelay);

            Vector2 position = new Vector2(CachedMath.CameraPositionX + Random.Range(-spreadX, spreadX), Random.Range(yRange.x, yRange.y));
            ShootsManager.instance.CreateVisualExplosion(position);
            AudioManager.instance.PlayBigExplosionSound(CachedMath.GetSignedDistanceToCamera(position.x));
            MoveCamera.instance.AddToShakeCamera(0.1f, 0.1f);
        }
    }
}
