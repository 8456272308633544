/*
 * Wraps one AudioSource and sets its volume and stereo pan from the horizontal gap between a
 * camera X and either a followed Transform or a fixed 2D position. Volume and MaxVolume are
 * clamped to 0–1, and both multiply into a linear falloff that reaches zero at
 * DistanceToFullRolloff.
 */
using System;
using UnityEngine;

[Serializable]
public class DynamicSource
{
    private AudioSource source;
    private Transform attachedParent;
    private bool isAttached;
    private Vector2 position;

    public float DistanceToFullRolloff { get; set; } = DynamicSoundUpdater.DISTANCE_TO_FULL_ROLLOFF;   

    public float MaxVolume
    {
        get => maxVolume;
        set => maxVolume = Mathf.Clamp01(value);
    }

    public bool Loop
    {
        get => source.loop;
        set => source.loop = value;
    }

    public int Priority
    {
        get => source.priority;
        set => source.priority = value;
    }

    public float Volume
    {
        get => volume;
        set => volume = Mathf.Clamp01(value);
    }

    private float maxVolume = 1;
    private float volume = 1;

    public DynamicSource(AudioSource source, float distanceToFullRolloff)
    {
        this.source = source;
        DistanceToFullRolloff = distanceToFullRolloff;
    }

    /// <summary>
    /// Follows the target from construction. A null target leaves the source unattached, using the
    /// default position.
    /// </summary>
    public DynamicSource(AudioSource source, Transform attachedTarget, float distanceToFullRolloff) : this(source, distanceToFullRolloff)
    {
        AttachTo(attachedTarget);
    }

    public DynamicSource(AudioSource source, Vector2 constantPosition, float distanceToFullRolloff) : this(source, distanceToFullRolloff)
    {
        SetConstantPosition(constantPosition);
    }

    public void PlayOneShot(AudioClip clip)
    {
        source.PlayOneShot(clip);
    }

    public void Play(AudioClip clip)
    {
        source.Stop();
        source.clip = clip;
        source.Play();
    }

    public void Stop()
    {
        source.Stop();
    }

    public void UpdateVolumeByCameraPosition(float cameraPosition)
    {
        // The signed gap is used for panning so the side of the camera is kept. Only the volume
        // uses its absolute value.
        float distance = isAttached ? attachedParent.position.x - cameraPosition : position.x - cameraPosition;
        float stereoPan = AudioManager.DistanceToStereoPan(distance);
        if (distance < 0)
            distance = -distance;

        source.volume = GetVolumeByDistanceToCamera(distance);
        source.panStereo = stereoPan;
    }    

    public void AttachTo(Transform target)
    {
        if (target != null)
        {
            isAttached = true;
            attachedParent = target;
        }
        else
        {
            attachedParent = null;
            isAttached = false;
        }
    }

    /// <summary>
    /// Setting a fixed position also detaches any followed Transform, so the source stops tracking
    /// it.
    /// </summary>
    public void SetConstantPosition(Vector2 position)
    {
        if (isAttached)
        {
            attachedParent = null;
            isAttached = false;
        }

        this.position = position;
    }

    /// <summary>
    /// Linear falloff scaled by both volume factors. For example, rolloff 20, distance 5, maxVolume
    /// 1 and volume 0.5 give 15/20 × 0.5 = 0.375. Any distance at or beyond 20 clamps to 0.
    /// </summary>
    private float GetVolumeByDistanceToCamera(float distance)
    {
        return Mathf.Clamp((-distance + DistanceToFullRolloff) / DistanceToFullRolloff * maxVolume * volume, 0, maxVolume * volume);
    }
}
