/*
 * Keeps a pool of AudioSource components on one scene object, each wrapped in a DynamicSource, and
 * fades and pans them every frame by their horizontal distance from the camera. Awake makes the
 * first instance the singleton, and any later duplicate destroys its own GameObject. The first
 * instance then fills the pool with copies of the AudioSource required on this object. Callers
 * borrow a source with GetDynamicSource, which reuses a queued one or grows the pool, and hand it
 * back with ReturnDynamicSource, which resets it and queues it again.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class DynamicSoundUpdater : MonoBehaviour
{
    [Range(1, 30)]
    [SerializeField]
    private int startAudioSourcesCount = 30; 
    /// <summary>
    /// Holds every source the pool has created, whether borrowed or free. It only grows, because
    /// returning a source never removes it from here.
    /// </summary>
    private List<DynamicSource> activeDynamicSounds = new(64);
    /// <summary>
    /// Sources ready to be handed out. Each one is also in activeDynamicSounds.
    /// </summary>
    private Queue<DynamicSource> freeDynamicSounds = new(64);
    public const float DISTANCE_TO_FULL_ROLLOFF = 20;

    private GameObject thisGameObject;
    /// <summary>
    /// Template whose clip, mixer group and playback settings are copied into each new pooled
    /// source.
    /// </summary>
    private AudioSource exampleSource;

    public static DynamicSoundUpdater Instance { get; private set; }

    private void Awake()
    {
        if(Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        thisGameObject = gameObject;
        exampleSource = GetComponent<AudioSource>();

        CreateAudioSources();
    }

    private void Update()
    {
        UpdateDynamicSoundsCameraPosition();
    }

    public DynamicSource GetDynamicSource(float distanceToFullRolloff = DISTANCE_TO_FULL_ROLLOFF)
    {
        if(freeDynamicSounds.Count > 0)
        {
            var sound = freeDynamicSounds.Dequeue();
            // A reused source would otherwise keep the rolloff its previous borrower set, so the
            // caller's value is applied here.
            sound.DistanceToFullRolloff = distanceToFullRolloff;
            return sound;
        }
        else
        {
            // The pool is empty, so a new source is made and tracked for per-frame updates. It is
            // not queued, because it goes straight to the caller.
            var newSound = new DynamicSource(CreateCopyOfAudioSourceTo(exampleSource, thisGameObject), distanceToFullRolloff);
            activeDynamicSounds.Add(newSound);
            return newSound;
        }
    }    

    public void ReturnDynamicSource(DynamicSource sound)
    {
        if (sound == null)
            return;

        // Resets what a borrower may have changed, so the next borrower gets a stopped source at
        // full volume, detached from any Transform and fixed at the origin.
        sound.Volume = 1;
        sound.MaxVolume = 1;
        sound.Stop();
        sound.SetConstantPosition(Vector2.zero);
        freeDynamicSounds.Enqueue(sound);
    }

    private void UpdateDynamicSoundsCameraPosition()
    {
        var cameraPosition = CachedMath.CameraPositionX;
        var count = activeDynamicSounds.Count;
        // Every source the pool creates stays in this list whether it is free or handed out, so
        // all of them are updated each frame.
        for (int i = count - 1; i >= 0; i--)
        {
            activeDynamicSounds[i].UpdateVolumeByCameraPosition(cameraPosition);
        }
    }

    private void CreateAudioSources()
    {
        DynamicSource newSource;

        for (int i = 0; i < startAudioSourcesCount; i++)
        {
            newSource = new DynamicSource(CreateCopyOfAudioSourceTo(exampleSource, thisGameObject), DISTANCE_TO_FULL_ROLLOFF);
            activeDynamicSounds.Add(newSource);
            freeDynamicSounds.Enqueue(newSource);
        }
    }

    private AudioSource CreateCopyOfAudioSourceTo(AudioSource exampleSource, GameObject parent)
    {
        var result = parent.AddComponent<AudioSource>();

        result.clip = exampleSource.clip;
        result.outputAudioMixerGroup = exampleSource.outputAudioMixerGroup;
        result.mute = exampleSource.mute;
        result.bypassEffects = exampleSource.bypassEffects;
        result.bypassListenerEffects = exampleSource.bypassListenerEffects;
        result.playOnAwake = exampleSource.playOnAwake;
        result.loop = exampleSource.loop;
        result.priority = exampleSource.priority;
        result.volume = exampleSource.volume;
        result.pitch = exampleSource.pitch;
        result.panStereo = exampleSource.panStereo;
        result.spatialBlend = exampleSource.spatialBlend;
        result.reverbZoneMix = exampleSource.reverbZoneMix;

        return result;
    }
}
