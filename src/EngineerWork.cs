/*
 * Gives the Animator a random speed between 1 and 1.3 at Start. PlaySound plays the AudioSource
 * found on this object or its children.
 */
using UnityEngine;

internal class EngineerWork : MonoBehaviour
{
    private AudioSource source;

    private void Start()
    {
        GetComponent<Animator>().speed = Random.Range(1.0f, 1.3f);
        source = GetComponentInChildren<AudioSource>();
    }

    public void PlaySound()
    {
        source.Play();
    }
}
