/*
 * Forces the Animator to animate even off screen and sets IsPlaying. It then loops music: each
 * pass asks AudioManager for a clip chosen by isLineInf, plays it, waits the clip length plus
 * three seconds, stops, and starts the next pass.
 */
using System.Collections;
using UnityEngine;

internal class FleitPlay : MonoBehaviour
{
    [SerializeField] private bool isLineInf = true;

    private AudioSource source;

    private void Start()
    {
        source = GetComponentInChildren<AudioSource>();

        var animator = GetComponent<Animator>();
        animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        animator.SetBool("IsPlaying", true);

        StartCoroutine(PlayMusic());
    }

    IEnumerator PlayMusic()
    {
        // The first clip is requested one frame after Start rather than during it.
        yield return null;

        source.clip = AudioManager.instance.GetMusicantMusic(isLineInf);
        source.Play();

        yield return new WaitForSeconds(source.clip.length + 3);

        source.Stop();

        // Each pass starts a fresh coroutine instead of looping inside this one.
        StartCoroutine(PlayMusic());
    }
}
