// Stand-in for Unity's AudioClip, AudioSource and AudioListener: no sound is made; a source counts as playing for its clip's length
// (in unscaled time, scaled by pitch), or until stopped when looping.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        private AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // A clip of zero samples passes this check, while Unity throws an ArgumentException
            // for lengthSamples of 0; the stream argument is ignored.
            if (lengthSamples < 0 || channels <= 0 || frequency <= 0)
                throw new ArgumentException("AudioClip.Create needs lengthSamples >= 0, channels > 0 and frequency > 0.");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => samples / (float)frequency;
    }

    public partial class AudioListener : Behaviour
    {
        // Pauses every AudioSource whose ignoreListenerPause is false.
        public static bool pause { get; set; }
    }

    public partial class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private AudioMixerGroup m_Output;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_BypassEffects;
        [SerializeField] private bool m_BypassListenerEffects;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_Loop;
        [SerializeField] private int m_Priority = 128;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private float m_PanStereo;
        [SerializeField] private float m_SpatialBlend;
        [SerializeField] private float m_ReverbZoneMix = 1f;

        private bool playing;
        private float timeValue;
        private readonly List<float> oneShotsLeft = new List<float>();

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public AudioMixerGroup outputAudioMixerGroup { get => m_Output; set => m_Output = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool bypassEffects { get => m_BypassEffects; set => m_BypassEffects = value; }
        public bool bypassListenerEffects { get => m_BypassListenerEffects; set => m_BypassListenerEffects = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool ignoreListenerPause { get; set; }

        public int priority { get => m_Priority; set => m_Priority = Mathf.Clamp(value, 0, 256); }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp(value, 0f, 1f); }
        public float pitch { get => m_Pitch; set => m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        public float panStereo { get => m_PanStereo; set => m_PanStereo = Mathf.Clamp(value, -1f, 1f); }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Mathf.Clamp(value, 0f, 1f); }
        public float reverbZoneMix { get => m_ReverbZoneMix; set => m_ReverbZoneMix = Mathf.Clamp(value, 0f, 1.1f); }

        // True while clip plays (from Play) or any PlayOneShot sound is still running.
        public bool isPlaying => playing || oneShotsLeft.Count > 0;

        public void Play()
        {
            if (!CanPlay())
                return;
            if (m_Clip == null)
                return;
            playing = true;
            timeValue = 0f;
        }

        public void Stop()
        {
            playing = false;
            timeValue = 0f;
            oneShotsLeft.Clear();
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!CanPlay())
                return;
            // volumeScale is ignored, whereas Unity scales the one-shot's volume by it; only the
            // clip's length in seconds is queued, counted down in Update.
            oneShotsLeft.Add(clip.length);
        }

        private bool CanPlay()
        {
            if (isActiveAndEnabled)
                return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null)
                Play();
        }

        private void OnDisable() => Stop();

        private void Update()
        {
            if (AudioListener.pause && !ignoreListenerPause)
                return;
            float step = Time.unscaledDeltaTime * Math.Abs(m_Pitch);
            for (int i = oneShotsLeft.Count - 1; i >= 0; i--)
            {
                oneShotsLeft[i] -= step;
                if (oneShotsLeft[i] <= 0f)
                    oneShotsLeft.RemoveAt(i);
            }
            if (!playing)
                return;
            float length = m_Clip == null ? 0f : m_Clip.length;
            timeValue += step;
            if (timeValue < length)
                return;
            if (m_Loop && length > 0f)
                timeValue %= length;
            else
            {
                playing = false;
                timeValue = 0f;
            }
        }
    }
}
