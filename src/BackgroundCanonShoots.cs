/*
 * Fires this object's child Canon components at random intervals until the level ends. Start
 * collects the canons, including inactive ones, and reorders them; BeginProcess waits one second,
 * sets their sorting order relative to this sprite, then starts ShootCanons, which repeats volleys
 * with a random pause before each volley and between canons.
 */
using System.Collections;
using UnityEngine;

public class BackgroundCanonShoots : MonoBehaviour
{
    /// <summary>
    /// Pause in seconds before each volley, drawn by CachedMath.RandomValueFromVector2 from this
    /// x..y range.
    /// </summary>
    [SerializeField] [NaughtyAttributes.MinMaxSlider(1, 10)] private Vector2 delayBeforeShoot = new Vector2(2, 5);
    [SerializeField] [NaughtyAttributes.MinMaxSlider(0.05f, 4)] private Vector2 delayBetweenCanonsShoot = new Vector2(0.1f, 1);

    [SerializeField] private int sortingOrderOffset = 100;

    private Canon[] canons;

    private SpriteRenderer _spriteRenderer;


    private void Start()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();

        canons = transform.GetComponentsInChildren<Canon>(true);

        // Shuffle runs before any shooting starts, so the order it leaves is the firing order used
        // by ShootCanons.
        canons.Shuffle();

        StartCoroutine(BeginProcess());
    }

    private void SetCanonsSortingOrder(int value)
    {
        for (int i = 0; i < canons.Length; i++)
        {
            canons[i].SetOrderInLayerByNumber(value, _spriteRenderer.sortingOrder + 1);
        }
    }

    private IEnumerator BeginProcess()
    {
        yield return CachedWaitTime.OneSecond;

        SetCanonsSortingOrder(_spriteRenderer.sortingOrder + sortingOrderOffset);

        StartCoroutine(ShootCanons());
    }

    private IEnumerator ShootCanons()
    {
        // The end-of-game check runs once per volley, so a volley already in progress still steps
        // through every canon.
        while (!LevelSettings.instance.GameEnded)
        {
            float delay = CachedMath.RandomValueFromVector2(delayBeforeShoot);

            yield return new WaitForSeconds(delay);

            for (int i = 0; i < canons.Length; i++)
            {
                // Only canons inside the wide camera check get a visual shot, but the far shot
                // sound below plays for every canon.
                if (CachedMath.InCameraViewBig(canons[i].transform.position.x))
                {
                    canons[i].ShootWithoutSound(transform);
                }

                AudioManager.instance.PlayFarCanonShotSound(0);

                float delayBetweenShoots = CachedMath.RandomValueFromVector2(delayBetweenCanonsShoot);

                yield return new WaitForSeconds(delayBetweenShoots);
            }
        }
    }
}
