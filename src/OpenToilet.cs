/*
 * Clickable prop whose Animator starts disabled. A click enables the Animator and then blocks
 * further clicks for 60 seconds. OnAnimationEnd disables the Animator again. PlayStartSound and
 * PlayEndSound stop the child AudioSource, swap in their clip and play it, doing nothing if the
 * source or clip is missing.
 */
using System.Collections;
using UnityEngine;

public class OpenToilet : MonoBehaviour, IClickable
{
    [SerializeField] private AudioClip startSound = null;
    [SerializeField] private AudioClip endSound = null;

    private bool canOpen = true;

    private Animator anim;
    private AudioSource source;

    public int ClickPriority { get; } = 0;
    public Vector2 Position => transform.position;

    private void Start()
    {
        anim = GetComponent<Animator>();
        anim.enabled = false;

        source = GetComponentInChildren<AudioSource>();
    }

    public void OnAnimationEnd()
    {
        anim.enabled = false;
    }

    public void PlayStartSound()
    {
        if (source && startSound)
        {
            source.Stop();
            source.clip = startSound;
            source.Play();
        }
    }
    public void PlayEndSound()
    {
        if (source && endSound)
        {
            source.Stop();
            source.clip = endSound;
            source.Play();
        }
    }

    void IClickable.OnClick(ClickState clickState)
    {
        if (canOpen)
        {
            anim.enabled = true;
            StartCoroutine(WaitForOpen());
        }
    }

    IEnumerator WaitForOpen()
    {
        // Runs synchronously inside StartCoroutine, so a second click in the same frame is already
        // refused.
        canOpen = false;
        yield return new WaitForSeconds(60);
        canOpen = true;
    }

}
