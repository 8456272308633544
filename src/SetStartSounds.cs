/*
 * Sets the scene's music and background ambient one frame after Start, each only when its flag is
 * on. Public one-line methods pass music, ambient and ambient-volume changes on to the
 * AudioManager singleton.
 */
using System.Collections;
using UnityEngine;

public class SetStartSounds : MonoBehaviour
{
    [SerializeField]
    private bool setStartMusic = true;

    [SerializeField]
    private AudioClip startMusic;

    [Space]
    [SerializeField]
    private bool setStartBackgroundSounds = true;

    [SerializeField]
    [Range(0f, 1f)]
    private float backgroundVolume = 1f;

    [SerializeField]
    private AudioClip startBackgroundSounds;

    private void Start()
    {
        StartCoroutine(ChangeMusic());
    }

    private IEnumerator ChangeMusic()
    {
        // Waits one frame, so AudioManager is called only after every Start of the first frame has
        // run.
        yield return null;

        if (setStartMusic)
            AudioManager.instance.ChangeMusicImidiatly(startMusic);
        if (setStartBackgroundSounds)
            AudioManager.instance.ChangeBackgroundAmbient(startBackgroundSounds, backgroundVolume);

    }

    public void ChangeMusicSmooth(AudioClip newMusic)
    {
        AudioManager.instance.ChangeMusicSmooth(newMusic);
    }

    public void ChangeMusicToNullSmooth()
    {
        // Passes a null clip to the smooth music change, the same call EngineerBuildLevel makes
        // when the second part starts.
        AudioManager.instance.ChangeMusicSmooth(null);
    }

    public void ChangeBackgroundAmbient(AudioClip newBackgroundAmbient)
    {
        AudioManager.instance.ChangeBackgroundAmbient(newBackgroundAmbient);
    }

    public void ChangeBackgroundAmbientVolume(float newVolume)
    {
        // Sets the volume directly on the background source, with no fade.
        AudioManager.instance.BackgroundSourceVolume = newVolume;
    }
}
