/*
 * Plays random clips from sounds through AudioManager with random pauses between them. StartSounds
 * keeps a single loop in playSoundsRoutine and does nothing if one is already running. StopSounds
 * stops the loop and clears the field so it can be started again. Start begins the loop with
 * startDelaySeconds.
 */
using System.Collections;
using NaughtyAttributes;
using UnityEngine;

public class RandomSounds : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] sounds;

    [MinMaxSlider(0.05f, 100f)]
    [SerializeField]
    private Vector2 randomDelayBetweenSounds = new Vector2(0.5f, 1f);

    [Range(0f, 1f)]
    [SerializeField]
    private float volume = 1f;

    [Space]
    [SerializeField]
    private float startDelaySeconds = 1f;

    /// <summary>
    /// Holds the running loop. It is non-null only between StartSounds and StopSounds.
    /// </summary>
    private Coroutine playSoundsRoutine;

    private void Start()
    {
        StartSounds(startDelaySeconds);
    }

    public void StartSounds(float startDelay)
    {
        if (playSoundsRoutine == null)
        {
            playSoundsRoutine = StartCoroutine(PlayRandomSoundsRoutine(startDelay));
        }
    }

    public void StopSounds()
    {
        if (playSoundsRoutine != null)
        {
            StopCoroutine(playSoundsRoutine);
            playSoundsRoutine = null;
        }
    }

    private IEnumerator PlayRandomSoundsRoutine(float startDelay)
    {
        // A negative startDelay skips the first wait entirely.
        if (startDelay >= 0)
            yield return CachedWaitTime.GetWaitTime(startDelay);

        while (true)
        {
            // Each clip waits for its own random delay, so the first clip comes after the start
            // delay plus one random pause. The loop runs until StopSounds stops it.
            yield return CachedWaitTime.GetRandomWaitTimeInRange(randomDelayBetweenSounds);

            // sounds must hold at least one clip. Each clip plays at the fixed volume set in the
            // inspector.
            AudioManager.instance.PlayCustomSound(sounds[Random.Range(0, sounds.Length)], volume);
        }
    }


}
