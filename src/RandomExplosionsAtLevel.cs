/*
 * Drops artillery salvos at random points across the level until the game ends. Each salvo picks a
 * team and a centre, and for each shell it plays a distant cannon sound and then the explosion.
 * With the defaults, a salvo of 3 takes 3 × (0.2 + 0.5) = 2.1 seconds and is followed by a 5
 * second pause.
 */
using System.Collections;
using UnityEngine;

public class RandomExplosionsAtLevel : MonoBehaviour
{
    [Range(0.1f, 30)]
    [SerializeField] private float delayBeforeStart = 5;
    [Space]
    [SerializeField] private int explosionsPerSalvo = 3;
    [SerializeField] private float delayBetweenSalvo = 5;
    [SerializeField] private float delayBetweenSoundAndExplosion = 0.2f;
    [SerializeField] private float delayBetweenExplosions = 0.5f;
    [SerializeField] private float spreadRadius = 5;

    private AudioManager audio;
    private ExplosiveManager explosions;

    private void Start()
    {
        StartCoroutine(RandomExplosions());
    }

    private IEnumerator RandomExplosions()
    {
        // The manager singletons are read only after one frame has passed.
        yield return null;

        audio = AudioManager.instance;
        explosions = ExplosiveManager.instance;

        yield return new WaitForSeconds(delayBeforeStart);

        while (LevelSettings.instance.GameEnded == false)
        {
            // The int overload of Random.Range excludes 2, so this is a 50/50 choice between 0 and
            // 1.
            bool team1Explosion = Random.Range(0, 2) == 1;
            float randomXPosition = Random.Range(0f, LevelSettings.instance.CameraEndPose);
            float randomYPosition = Random.Range(-6f, 2f);
            Vector2 centerOfSalvo = new Vector2(randomXPosition, randomYPosition);

            for (int i = 0; i < explosionsPerSalvo; i++)
            {
                Vector2 explosionPosition = centerOfSalvo + Random.insideUnitCircle * spreadRadius;
                // The height is re-rolled for each shell, so the spread radius only scatters
                // shells along x.
                explosionPosition.y = Random.Range(-6f, 2f);

                audio.PlayFarCanonShotSound(0);
                yield return new WaitForSeconds(delayBetweenSoundAndExplosion);

                explosions.ExplodeCanonHitExplosionWithFire(explosionPosition, team1Explosion, true, true, true, true);

                yield return new WaitForSeconds(delayBetweenExplosions);
            }

            yield return new WaitForSeconds(delayBetweenSalvo);
        }
    }
}
