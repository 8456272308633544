/*
 * Central sound hub: one instance owns a background music source, a UI source, a level-music
 * source, a looping ambient source created on demand and a pool of 200 effect sources, and the
 * public Play methods pick a clip and route it to one of them. Most effect and voice methods store
 * the chosen clip in the shared newClip field and then call PlayWarSound, which hands it to an
 * idle pooled source found round-robin. Four PriorityUpdater objects, ticked in Update, supply
 * Unity priorities that grow more important with each request and drift back over time.
 * LevelLoaded creates the ambient source, places the two team voice sources and starts the music
 * loop, which PlaySong keeps alive by restarting itself after every clip.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System;

/// <summary>
/// Expects an AudioSource on its own GameObject, which becomes the music source; every other source
/// is added at runtime to objectForAudioSources.
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later instance destroys its own GameObject, so
    /// callers reach the one set of sources through this field.
    /// </summary>
    public static AudioManager instance;

    /// <summary>
    /// Both mixers must expose a parameter named "volume", which SetMusicVolume and SetSoundVolume
    /// write raw values into.
    /// </summary>
    [SerializeField] AudioMixer soundsMixer = null;
    [SerializeField] AudioMixer musicsMixer = null;
    /// <summary>
    /// Clip sets read by the Play methods; arrays indexed with Random.Range must not be empty,
    /// since index 0 of an empty array throws.
    /// </summary>
    [Space] [SerializeField] AudioManagerSO manager = null;
    /// <summary>
    /// Voice clips for the three languages; some entries are single clips, others arrays picked at
    /// random.
    /// </summary>
    [SerializeField] VoiceManagerSO voice = null;
    /// <summary>
    /// Pooled effects and the ambient source go to soundsGroup, UI sounds to uiGroup, and capture
    /// and win stingers to louderMainMusicGroup.
    /// </summary>
    [Space] public AudioMixerGroup soundsGroup;
    public AudioMixerGroup uiGroup;
    [Space] public AudioMixerGroup mainMusicGroup;
    public AudioMixerGroup louderMainMusicGroup;

    /// <summary>
    /// Must be assigned in the inspector: Initialize adds the UI, level-music and all pooled
    /// sources to this object.
    /// </summary>
    [SerializeField] GameObject objectForAudioSources = null;

    /// <summary>
    /// Plays the flag-capture and win stingers, separately from musicSource, so they can sound
    /// while the background music loop continues.
    /// </summary>
    AudioSource musicInLevel;
    AudioSource musicSource;
    /// <summary>
    /// Clicks set its clip and call Play, so a new click cuts off the previous one, while the
    /// PlayOneShot sounds overlap.
    /// </summary>
    AudioSource uiSource;

    /// <summary>
    /// Pool shared by PlayWarSound; currentSoundSource is the round-robin cursor into it and always
    /// stays within 0 to 199.
    /// </summary>
    AudioSource[] soundsSource;

    /// <summary>
    /// Created on the first LevelLoaded call and null before it, so BackgroundSourceVolume and both
    /// ChangeBackgroundAmbient overloads need LevelLoaded to have run.
    /// </summary>
    AudioSource background;

    /// <summary>
    /// Per-team sources for start-of-battle cries, fetched in Start and placed at the two ends of
    /// the level by SetSoundsPositions.
    /// </summary>
    DynamicSource team1Start;
    DynamicSource team2Start;
    /// <summary>
    /// True once Initialize has built all sources; a duplicate instance never sets it.
    /// </summary>
    public bool Initialized
    {
        get
        {
            return initialized;
        }
    }

    public float BackgroundSourceVolume
    {
        get
        {
            return background.volume;
        }

        set
        {
            background.volume = value;
        }
    }

    /// <summary>
    /// When true, PlaySong replays the same clip after it ends instead of drawing a new one;
    /// LevelLoaded resets it to false.
    /// </summary>
    public bool LoopMusic
    {
        get
        {
            return loopMusic;
        }

        set
        {
            loopMusic = value;
        }
    }

    /// <summary>
    /// Draws from the background music set on each read, so two reads can return different clips.
    /// </summary>
    public AudioClip RandomMusicClip
    {
        get
        {
            return manager.MusicBackground.RandomItem();
        }
    }

    /// <summary>
    /// When true, effect methods switch to distant clips at standard priority or drop to LowVolume;
    /// LevelLoaded clears it.
    /// </summary>
    public bool IsOnBackground { get; set; }

    /// <summary>
    /// Each read of these priority properties also moves its updater one step, as
    /// PriorityUpdater.Current shows, so one read should match one sound.
    /// </summary>
    public int RifleShootPriority
    {
        get
        {
            return rifleShootPriority.Current;
        }
    }

    public int FarRifleShootPriority
    {
        get
        {
            return farRifleShootPriority.Current;
        }
    }

    public int VoicePriority
    {
        get
        {
            return voicePriority.Current;
        }
    }

    public int CanonExplodePriority
    {
        get
        {
            return canonExplodePriority.Current;
        }
    }

    bool loopMusic;

    /// <summary>
    /// Handle to the PlaySong pass now waiting; null means no music loop runs, which LevelLoaded
    /// and StartPLayingMusic check before starting one.
    /// </summary>
    Coroutine playMusic;

    bool initialized;

    /// <summary>
    /// Unity AudioSource priorities run from 0, most important, to 256; 128 is Unity's default and
    /// is used here for ordinary effects.
    /// </summary>
    public const int HIGH_PRIORITY = 64;
    public const int STANDART_PRIORITY = 128;

    /// <summary>
    /// Signed distance at which the pan computed by DistanceToStereoPan would reach full stereo,
    /// before its clamp.
    /// </summary>
    public const float DISTANCE_TO_MAX_STEREO = 40f;

    /// <summary>
    /// Volume for most effects and voices while IsOnBackground is set.
    /// </summary>
    const float LowVolume = 0.3f;
    /// <summary>
    /// How many pool slots PlayWarSound inspects for an idle source before it stops a busy one.
    /// </summary>
    int searchForFreeSources = 20;
    /// <summary>
    /// Target volume for fades: FadeInSound rises to it and FadeOutSound restores musicInLevel to
    /// it.
    /// </summary>
    float musicVolume;
    int currentSoundSource;
    /// <summary>
    /// Handoff slot: each Play method writes the chosen clip here, then PlayWarSound reads it, so
    /// the write must come directly before that call.
    /// </summary>
    AudioClip newClip;
    /// <summary>
    /// True while SmoothChangeSong fades, so StartPLayingMusic does not start a second loop
    /// mid-fade.
    /// </summary>
    bool smoothChangingMusic;

    /// <summary>
    /// Arguments are most important value, least important value and seconds per recovery step.
    /// Rifle example: the value starts at 120, three shots in one frame read 120, 119 and 118, and
    /// each 0.1 s of frames moves it back up by one until it is 120 again.
    /// </summary>
    readonly PriorityUpdater rifleShootPriority = new PriorityUpdater(70, 120, 0.1f);
    readonly PriorityUpdater farRifleShootPriority = new PriorityUpdater(110, 127, 0.1f);
    /// <summary>
    /// Voices stay between 50 and 60, recovering one step every 0.5 s.
    /// </summary>
    readonly PriorityUpdater voicePriority = new PriorityUpdater(50, 60, 0.5f);
    /// <summary>
    /// Cannon shots, explosions, grenades and the ultra sounds share this range of 30 to 70, the
    /// most important of the four, recovering every 0.2 s.
    /// </summary>
    readonly PriorityUpdater canonExplodePriority = new PriorityUpdater(30, 70, 0.2f);

    /// <summary>
    /// The first manager claims instance and builds its sources; any later one deletes itself
    /// before reaching Initialize.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            Initialize();
        }
        else
        {
            Destroy(gameObject);
            return;
        }
    }

    void Initialize()
    {
        // Keeps a non-singleton copy from adding sources to objectForAudioSources.
        if (instance != this)
        {
            return;
        }

        // Priority 0 makes music the last source Unity drops when voices run short, and
        // ignoreListenerPause keeps it audible while AudioListener.pause is set.
        musicSource = GetComponent<AudioSource>();

        musicSource.ignoreListenerPause = true;
        musicSource.priority = 0;

        // UI sounds also ignore listener pause, so menus stay audible while game audio is paused.
        uiSource = objectForAudioSources.AddComponent<AudioSource>();
        uiSource.outputAudioMixerGroup = uiGroup;
        uiSource.playOnAwake = false;
        uiSource.ignoreListenerPause = true;

        // Not looping, so each capture or win stinger plays once.
        musicInLevel = objectForAudioSources.AddComponent<AudioSource>();
        musicInLevel.outputAudioMixerGroup = louderMainMusicGroup;
        musicInLevel.playOnAwake = false;
        musicInLevel.loop = false;
        musicInLevel.priority = 0;
 
        // Each pooled source is routed to soundsGroup and left idle until PlayWarSound sets
        // volume, priority, pan and clip for a sound.
        soundsSource = new AudioSource[200];

        for (int i = 0; i < soundsSource.Length; i++)
        {
            soundsSource[i] = objectForAudioSources.AddComponent<AudioSource>();
            soundsSource[i].outputAudioMixerGroup = soundsGroup;
            soundsSource[i].playOnAwake = false;
            soundsSource[i].loop = false;
        }

        // Stored preferences go unchanged to the mixers, with defaults of -18 for music and 0 for
        // sounds; musicVolume is the separate per-source target used by the fades.
        SetMusicVolume(PlayerPrefs.GetFloat("music", -18f));
        SetSoundVolume(PlayerPrefs.GetFloat("sound", 0f));
        musicVolume = 1f;
        initialized = true;
    }

    void Start()
    {
        if (instance != this)
        {
            return;
        }

        // Start runs after every Awake in the scene, so DynamicSoundUpdater.Instance can be set by
        // then; priority 60 ranks both team sources above ordinary effects.
        team1Start = DynamicSoundUpdater.Instance.GetDynamicSource(20f);
        team2Start = DynamicSoundUpdater.Instance.GetDynamicSource(20f);
        team1Start.Priority = 60;
        team2Start.Priority = 60;
    }

    void Update()
    {
        // Scaled time is used, so priorities stop recovering while Time.timeScale is 0.
        float time = Time.deltaTime;

        rifleShootPriority.UpdatePriority(time);
        farRifleShootPriority.UpdatePriority(time);
        voicePriority.UpdatePriority(time);
        canonExplodePriority.UpdatePriority(time);
    }

    /// <summary>
    /// One pass of the music loop: volume back to 1, play, then wait clip length plus 3 real
    /// seconds, not slowed by timeScale; a 120 s clip waits 123 s. A new clip is then drawn unless
    /// loopMusic is set, and the method starts a fresh copy of itself stored in playMusic, so
    /// stopping playMusic stops the loop.
    /// </summary>
    IEnumerator PlaySong()
    {
        musicSource.volume = 1f;
        musicSource.Play();
        yield return new WaitForSecondsRealtime(musicSource.clip.length + 3f);
        musicSource.Stop();

        if (!loopMusic)
        {
            ChangeSong();
        }
        playMusic = StartCoroutine(PlaySong());
    }

    /// <summary>
    /// If the random draw matches the current clip, one second draw by index is made, which can
    /// still return the same clip when the set is small.
    /// </summary>
    void ChangeSong()
    {
        AudioClip newClip = RandomMusicClip;

        if (newClip == musicSource.clip)
        {
            newClip = manager.MusicBackground[UnityEngine.Random.Range(0, manager.MusicBackground.Length)];
        }

        musicSource.clip = newClip;
    }

    /// <summary>
    /// Writes the raw value to the music mixer; nothing here saves it to PlayerPrefs.
    /// </summary>
    public void SetMusicVolume(float value)
    {
        musicsMixer.SetFloat("volume", value);
    }

    public void SetSoundVolume(float value)
    {
        soundsMixer.SetFloat("volume", value);
    }

    public void LevelLoaded()
    {
        // Each level starts with shuffling music and near-field effects.
        loopMusic = false;
        IsOnBackground = false;
        // Created once on this GameObject; later loads reuse it, stopping it and restoring the
        // full volume that BackgroundSourceVolume or ChangeBackgroundAmbient may have changed.
        if (background == null)
        {
            background = gameObject.AddComponent<AudioSource>();
            background.outputAudioMixerGroup = soundsGroup;
        }
        else
        {
            background.Stop();
            background.volume = 1f;
        }

        background.playOnAwake = false;
        background.loop = true;

        // A LevelSettings instance marks a battle level with ambient by level type, any unlisted
        // type getting the field loop; without one only the scene named "MainMenu" gets the field
        // ambient.
        if (LevelSettings.instance != null)
        {
            switch (LevelSettings.instance.levelType)
            {
                case LevelSettings.LevelType.Village:
                    background.clip = manager.backgroundVillage;
                    break;
                case LevelSettings.LevelType.City:
                    background.clip = manager.backgroundCityBattle;
                    break;
                case LevelSettings.LevelType.Forest:
                    background.clip = manager.backgroundForest;
                    break;
                case LevelSettings.LevelType.Swamp:
                    background.clip = manager.backgroundSwamp;
                    break;
                default:
                    background.clip = manager.backgroundField;
                    break;
            }

            if (background != null)
            {
                background.Play();
            }
           
            StartCoroutine(SetSoundsPositions());
        }
        else if (ChangeLevel.instance.GetLevelName() == "MainMenu")
        {
            background.clip = manager.backgroundField;
            background.Play();
        }

        if (DialogSystem.instance)
        {
            DialogSystem.instance.OnLevelLoaded();
        }

        if (QuestionSystem.instance)
        {
            QuestionSystem.instance.OnLevelLoaded();
        }

        // Music starts on any scene but "StartLogo" and only when no loop runs, so loading another
        // level keeps the current song going.
        if (ChangeLevel.instance.GetLevelName() != "StartLogo" && playMusic == null)
        {
            StartCoroutine(StartPLayingMusic());
        }
    }

    /// <summary>
    /// Waits two frames, then re-checks, since a music change in those frames may already have
    /// started a loop or be fading. On the first run recorded in PlayerPrefs "starts" the clip
    /// already on musicSource plays and the flag becomes 1; on later runs a random clip is drawn
    /// first.
    /// </summary>
    IEnumerator StartPLayingMusic()
    {
        yield return null;
        yield return null;

        if (playMusic == null && !smoothChangingMusic)
        {
            if (PlayerPrefs.GetInt("starts", 0) == 0)
            {
                PlayerPrefs.SetInt("starts", 1);
            }
            else
            {
                ChangeSong();
            }

            playMusic = StartCoroutine(PlaySong());
        }
    }

    /// <summary>
    /// After the cached wait, team 1's cry source goes to x 0 and team 2's to LevelSettings'
    /// CameraEndPose, so the teams' cries come from opposite ends of the level.
    /// </summary>
    IEnumerator SetSoundsPositions()
    {
        yield return CachedWaitTime.HalfSecond;

        team1Start.SetConstantPosition(new Vector2(0, 0));
        team2Start.SetConstantPosition(new Vector2(LevelSettings.instance.CameraEndPose, 0));
    }

    public void PlayMenuClick()
    {
        uiSource.clip = manager.uiMenuClick;
        uiSource.Play();
    }

    public void PlayGameClick()
    {
        uiSource.clip = manager.uiGameClick;
        uiSource.Play();
    }

    public void PlayNoneClick()
    {
        uiSource.clip = manager.uiEmptyClick;
        uiSource.Play();
    }

    public void PlayWoodLogsSound()
    {
        // Wood and coin sounds are skipped without a LevelSettings or after the game ends;
        // PlayOneShot lets them overlap clicks and each other.
        if (LevelSettings.instance && !LevelSettings.instance.GameEnded)
        {
            uiSource.PlayOneShot(manager.uiWoodLogs);
        }
    }

    public void PlayCoinsSound()
    {
        if (LevelSettings.instance && !LevelSettings.instance.GameEnded)
        {
            uiSource.PlayOneShot(manager.uiCoins[UnityEngine.Random.Range(0, manager.uiCoins.Length)]);
        }
    }

    /// <summary>
    /// Unlike wood and coins, print plays outside a level and after the game ends.
    /// </summary>
    public void PlayPrintSound()
    {
        uiSource.PlayOneShot(manager.uiPrint[UnityEngine.Random.Range(0, manager.uiPrint.Length)]);
    }

    /// <summary>
    /// Needs LevelSettings.instance to exist. A stinger already playing is stopped first; an owner
    /// outside the three cases keeps the previous clip, which then replays.
    /// </summary>
    public void PlayFlagCaptureSound(CaptureFlag.VillageOwner newOwner)
    {
        if (!LevelSettings.instance.GameEnded)
        {
            if (musicInLevel.isPlaying)
            {
                musicInLevel.Stop();
            }

            switch (newOwner)
            {
                case CaptureFlag.VillageOwner.France:
                    musicInLevel.clip = manager.FlagFrenchCapture;
                    break;
                case CaptureFlag.VillageOwner.Russia:
                    musicInLevel.clip = manager.FlagRussiaCapture;
                    break;
                case CaptureFlag.VillageOwner.None:
                    musicInLevel.clip = manager.FlagNeutral;
                    break;
                default:
                    break;
            }

            musicInLevel.Play();
        }
    }

    /// <summary>
    /// Plays on musicInLevel directly, so unlike pooled effects it still sounds after GameEnded;
    /// true picks the French song, false the Russian one.
    /// </summary>
    public void PlayWinnerSong(bool team1WinnerSong)
    {
        if (musicInLevel.isPlaying)
        {
            musicInLevel.Stop();
        }

        if (team1WinnerSong)
        {
            musicInLevel.clip = manager.WinSongFrench;
        }
        else
        {
            musicInLevel.clip = manager.WinSongRussia;
        }

        musicInLevel.Play();
    }

    /// <summary>
    /// Near shots take the rifle updater's priority, so a burst of shots gets more important
    /// priorities; with IsOnBackground set the call goes to the distant version at 128. Sniper and
    /// shotgun clips play at 0.6 and 0.5 volume.
    /// </summary>
    public void PlayRifleShotSound(InfantrySquadType squadType, float signedDistance)
    {
        float volume = 1f;
        if (!IsOnBackground)
        {
            switch (squadType)
            {
                case InfantrySquadType.LineInfantry:
                    newClip = manager.rifleShots.RandomItem();
                    break;
                case InfantrySquadType.Snipers:
                    newClip = manager.sniperShots.RandomItem();
                    volume = 0.6f;
                    break;
                case InfantrySquadType.Grenadiers:
                    newClip = manager.rifleShots.RandomItem();
                    break;
                case InfantrySquadType.Shotgun:
                    newClip = manager.shotgunShots.RandomItem();
                    volume = 0.5f;
                    break;
                default:
                    newClip = manager.rifleShots.RandomItem();
                    break;
            }

            PlayWarSound(volume, rifleShootPriority.Current, DistanceToStereoPan(signedDistance));
        }
        else
        {
            PlayFarRifleShotSound(squadType, signedDistance);
        }
    }

    /// <summary>
    /// Distant shots play at full volume and priority 128 without touching any updater.
    /// </summary>
    public void PlayFarRifleShotSound(InfantrySquadType squadType, float signedDistance)
    {
        switch (squadType)
        {
            case InfantrySquadType.LineInfantry:
                newClip = manager.distantRifleShots.RandomItem();
                break;
            case InfantrySquadType.Snipers:
                newClip = manager.distantSniperShots.RandomItem();
                break;
            case InfantrySquadType.Grenadiers:
                newClip = manager.distantRifleShots.RandomItem();
                break;
            case InfantrySquadType.Shotgun:
                newClip = manager.distantShotgunShots.RandomItem();
                break;
            default:
                newClip = manager.distantRifleShots.RandomItem();
                break;
        }

        PlayWarSound(1f, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    /// <summary>
    /// Same as the line-infantry branch of PlayRifleShotSound, with a distance that defaults to a
    /// centred pan.
    /// </summary>
    public void PlayLineInfRifleShotSound(float signedDistance = 0f)
    {
        if (!IsOnBackground)
        {
            newClip = manager.rifleShots.RandomItem();
            PlayWarSound(1f, rifleShootPriority.Current, DistanceToStereoPan(signedDistance));
        }
        else
        {
            PlayFarLineInfRifleShotSound(signedDistance);
        }
    }

    /// <summary>
    /// Unlike PlayFarLineInfRifleShotSound, takes its priority from the far-rifle updater, between
    /// 110 and 127, instead of the fixed 128.
    /// </summary>
    public void PlayFarLineInfRifleShotSoundHighPriority(float signedDistance)
    {
        newClip = manager.distantRifleShots.RandomItem();
        PlayWarSound(1f, farRifleShootPriority.Current, DistanceToStereoPan(signedDistance));
    }

    public void PlayFarLineInfRifleShotSound(float signedDistance)
    {
        newClip = manager.distantRifleShots[UnityEngine.Random.Range(0, manager.distantRifleShots.Length)];
        PlayWarSound(1f, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    /// <summary>
    /// Near explosions share the cannon updater with cannon shots, grenades and ultra sounds, so
    /// each of them advances the others' priority.
    /// </summary>
    public void PlayBigExplosionSound(float signedDistance)
    {
        if (!IsOnBackground)
        {
            newClip = manager.bigExplosions[UnityEngine.Random.Range(0, manager.bigExplosions.Length)];
            PlayWarSound(1f, canonExplodePriority.Current, DistanceToStereoPan(signedDistance));
        }
        else
        {
            PlayFarExplosionSound(signedDistance);
        }
    }

    /// <summary>
    /// Near grenades play at half volume; the distant clip plays at full volume.
    /// </summary>
    public void PlayGrenadeExplosion(float signedDistance)
    {
        if (!IsOnBackground)
        {
            newClip = manager.grenadeExplosions.RandomItem();
            PlayWarSound(0.5f, canonExplodePriority.Current, DistanceToStereoPan(signedDistance));
        }
        else
        {
            PlayFarGrenadeExplosion(signedDistance);
        }
    }

    public void PlayFarExplosionSound(float signedDistance)
    {
        newClip = manager.distantExplosion;
        PlayWarSound(1f, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    /// <summary>
    /// Impact, work, animal and reload sounds keep their clip in background mode and only drop to
    /// LowVolume, at standard priority.
    /// </summary>
    public void PlayBulletHitGroundSound(float signedDistance = 0f)
    {
        float volume = IsOnBackground ? LowVolume : 1f;
        newClip = manager.bulletGroundHit[UnityEngine.Random.Range(0, manager.bulletGroundHit.Length)];
        PlayWarSound(volume, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    public void PlayBulletMetalHitSound(float signedDistance)
    {
        float volume = IsOnBackground ? LowVolume : 1f;
        newClip = manager.bulletMetalHit[UnityEngine.Random.Range(0, manager.bulletMetalHit.Length)];
        PlayWarSound(volume, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    public void PlayBulletHumanHit(in float signedDistance = 0f)
    {
        float volume = IsOnBackground ? LowVolume : 1f;
        newClip = manager.bulletBodyHit[UnityEngine.Random.Range(0, manager.bulletBodyHit.Length)];
        PlayWarSound(volume, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }    

    public void PlayCanonShotSound(float signedDistance = 0f)
    {
        if (!IsOnBackground)
        {
            newClip = manager.canonShots[UnityEngine.Random.Range(0, manager.canonShots.Length)];
            PlayWarSound(1f, canonExplodePriority.Current, DistanceToStereoPan(signedDistance));
        }
        else
        {
            PlayFarCanonShotSound(signedDistance);
        }
    }

    public void PlayFarCanonShotSound(float signedDistance)
    {
        newClip = manager.distantCanonShot;
        PlayWarSound(1f, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    public void PlayFarGrenadeExplosion(float signedDistance)
    {
        newClip = manager.distantGrenadeExplosion;
        PlayWarSound(1f, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    public void PlayBuildObjectSound(float signedDistance = 0f)
    {
        float volume = IsOnBackground ? LowVolume : 1f;
        newClip = manager.buildObject;
        PlayWarSound(volume, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    public void PlayBayonetFightingSound(in float signedDistance)
    {
        float volume = IsOnBackground ? LowVolume : 1f;
        newClip = manager.bayonetFight[UnityEngine.Random.Range(0, manager.bayonetFight.Length)];
        PlayWarSound(volume, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    public void PlayWoodCutSound(float signedDistance = 0f)
    {
        float volume = IsOnBackground ? LowVolume : 1f;
        newClip = manager.woodCut[UnityEngine.Random.Range(0, manager.woodCut.Length)];
        PlayWarSound(volume, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    public void PlayReloadRifleSound(float signedDistance)
    {
        float volume = IsOnBackground ? LowVolume : 1f;
        newClip = manager.reloadRifle;
        PlayWarSound(volume, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    public void PlayWoodPickUpSound(float signedDistance = 0f)
    {
        float volume = IsOnBackground ? LowVolume : 1f;
        newClip = manager.uiWoodLogs;
        PlayWarSound(volume, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    /// <summary>
    /// Footsteps are centred, at 0.7 volume and standard priority, whatever IsOnBackground says; an
    /// unlisted ground type uses the solid ground set.
    /// </summary>
    public void PlayFootstep(MainMenu.GroundGeneralType groundType)
    {
        switch (groundType)
        {
            case MainMenu.GroundGeneralType.Mud:
                newClip = manager.mudFootsteps[UnityEngine.Random.Range(0, manager.mudFootsteps.Length)];
                break;
            case MainMenu.GroundGeneralType.Bricks:
                newClip = manager.brickFootsteps[UnityEngine.Random.Range(0, manager.brickFootsteps.Length)];
                break;
            case MainMenu.GroundGeneralType.Wood:
                newClip = manager.woodFootsteps[UnityEngine.Random.Range(0, manager.woodFootsteps.Length)];
                break;
            case MainMenu.GroundGeneralType.Glass:
                newClip = manager.glassFootsteps[UnityEngine.Random.Range(0, manager.glassFootsteps.Length)];
                break;
            case MainMenu.GroundGeneralType.Gravel:
                newClip = manager.gravelFootsteps[UnityEngine.Random.Range(0, manager.gravelFootsteps.Length)];
                break;
            case MainMenu.GroundGeneralType.GlassAndGravel:
                newClip = manager.glassNGravelFootsteps[UnityEngine.Random.Range(0, manager.glassNGravelFootsteps.Length)];
                break;
            default:
                newClip = manager.solidGroundFootsteps[UnityEngine.Random.Range(0, manager.solidGroundFootsteps.Length)];
                break;
        }

        PlayWarSound(0.7f, STANDART_PRIORITY, 0f);
    }

    public void PlayTrapKillSound(float signedDistance)
    {
        float volume = IsOnBackground ? LowVolume : 1f;
        newClip = manager.trapKill;
        PlayWarSound(volume, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    public void PlayCowMooSound(float signedDistance)
    {
        float volume = IsOnBackground ? LowVolume : 1f;
        newClip = manager.cowMoo[UnityEngine.Random.Range(0, manager.cowMoo.Length)];
        PlayWarSound(volume, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    public void PlayCowDeadSound(float signedDistance)
    {
        float volume = IsOnBackground ? LowVolume : 1f;
        newClip = manager.cowDead.RandomItem();
        PlayWarSound(volume, STANDART_PRIORITY, DistanceToStereoPan(signedDistance));
    }

    /// <summary>
    /// Both ultra sounds use the cannon updater whatever IsOnBackground says.
    /// </summary>
    public void PlayUltraStart(float signedDistance)
    {
        newClip = manager.ultraStart;
        PlayWarSound(1f, canonExplodePriority.Current, DistanceToStereoPan(signedDistance));
    }

    public void PlayRandomFallUltraSound(float signedDistance)
    {
        newClip = manager.fallingUltra.RandomItem();
        PlayWarSound(1f, canonExplodePriority.Current, DistanceToStereoPan(signedDistance));
    }

    /// <summary>
    /// Returns the pooled source playing the clip, or null after the game ends; the source stays in
    /// the pool, so a held reference may later be playing another sound.
    /// </summary>
    public AudioSource PlaySound2D(AudioClip soundClip, float volume, float signedDistance, int priority = STANDART_PRIORITY)
    {
        newClip = soundClip;
        return PlayWarSound(volume, priority, DistanceToStereoPan(signedDistance));
    }

    /// <summary>
    /// Voice lines go through PlayVoiceSound: centred, voice-updater priority, LowVolume in
    /// background mode.
    /// </summary>
    public void PlayVoiceRuCharge()
    {
        newClip = voice.r_Charge;
        PlayVoiceSound();
    }

    public void PlayVoiceRuDeadOfficer()
    {
        newClip = voice.r_DeadOfficer;
        PlayVoiceSound();
    }

    public void PlayVoiceRuFire()
    {
        newClip = voice.r_Fire;
        PlayVoiceSound();
    }

    public void PlayVoiceRuGoBackOfficer()
    {
        newClip = voice.r_GoBackOfficer;
        PlayVoiceSound();
    }

    public void PlayVoiceRuGoBack()
    {
        newClip = voice.r_GoBack[UnityEngine.Random.Range(0, voice.r_GoBack.Length)];
        PlayVoiceSound();
    }

    public void PlayVoiceRuReady()
    {
        newClip = voice.r_Ready;
        PlayVoiceSound();
    }

    /// <summary>
    /// Start cries skip the pool and play as one-shots on the team's own source, so their placement
    /// comes from SetSoundsPositions rather than a pan.
    /// </summary>
    public void PlayVoiceRuStartOfficer(bool team1)
    {
        if (!team1)
        {
            team2Start.PlayOneShot(voice.r_StartOfficer[UnityEngine.Random.Range(0, voice.r_StartOfficer.Length)]);
        }
        else
        {
            team1Start.PlayOneShot(voice.r_StartOfficer[UnityEngine.Random.Range(0, voice.r_StartOfficer.Length)]);
        }
    }

    public void PlayVoiceRuStart(bool team1)
    {
        if (!team1)
        {
            team2Start.PlayOneShot(voice.r_Start[UnityEngine.Random.Range(0, voice.r_Start.Length)]);
        }
        else
        {
            team1Start.PlayOneShot(voice.r_Start[UnityEngine.Random.Range(0, voice.r_Start.Length)]);
        }
    }

    public void PlayVoiceRuSurrender()
    {
        newClip = voice.r_Surrender[UnityEngine.Random.Range(0, voice.r_Surrender.Length)];
        PlayVoiceSound();
    }

    public void PlayVoiceRuBattleCry()
    {
        newClip = voice.r_Battle[UnityEngine.Random.Range(0, voice.r_Battle.Length)];
        PlayVoiceSound();
    }

     public void PlayVoiceRuHoldPosition()
    {
        newClip = voice.r_HoldPos;
        PlayVoiceSound();
    }

    public void PlayVoiceUaCharge()
    {
        newClip = voice.u_Charge;
        PlayVoiceSound();
    }

    public void PlayVoiceUaDeadOfficer()
    {
        newClip = voice.u_DeadOfficer;
        PlayVoiceSound();
    }

    public void PlayVoiceUaFire()
    {
        newClip = voice.u_Fire;
        PlayVoiceSound();
    }

    public void PlayVoiceUaGoBackOfficer()
    {
        newClip = voice.u_GoBackOfficer;
        PlayVoiceSound();
    }

    public void PlayVoiceUaGoBack()
    {
        newClip = voice.u_GoBack;
        PlayVoiceSound();
    }

    public void PlayVoiceUaReady()
    {
        newClip = voice.u_Ready;
        PlayVoiceSound();
    }

    public void PlayVoiceUaStartOfficer(bool team1)
    {
        if (!team1)
        {
            team2Start.PlayOneShot(voice.u_StartOfficer[UnityEngine.Random.Range(0, voice.u_StartOfficer.Length)]);
        }
        else
        {
            team1Start.PlayOneShot(voice.u_StartOfficer[UnityEngine.Random.Range(0, voice.u_StartOfficer.Length)]);
        }
    }

    public void PlayVoiceUaStart(bool team1)
    {
        if (!team1)
        {
            team2Start.PlayOneShot(voice.u_Start[UnityEngine.Random.Range(0, voice.u_Start.Length)]);
        }
        else
        {
            team1Start.PlayOneShot(voice.u_Start[UnityEngine.Random.Range(0, voice.u_Start.Length)]);
        }
    }

    public void PlayVoiceUaSurrender()
    {
        newClip = voice.u_Surrender[UnityEngine.Random.Range(0, voice.u_Surrender.Length)];
        PlayVoiceSound();
    }

    public void PlayVoiceFrCharge()
    {
        newClip = voice.f_Charge[UnityEngine.Random.Range(0, voice.f_Charge.Length)];
        PlayVoiceSound();
    }

    public void PlayVoiceFrDeadOfficer()
    {
        newClip = voice.f_DeadOfficer[UnityEngine.Random.Range(0, voice.f_DeadOfficer.Length)];
        PlayVoiceSound();
    }

    public void PlayVoiceFrFire()
    {
        newClip = voice.f_Fire[UnityEngine.Random.Range(0, voice.f_Fire.Length)];
        PlayVoiceSound();
    }

    public void PlayVoiceFrGoBackOfficer()
    {
        newClip = voice.f_GoBackOfficer;
        PlayVoiceSound();
    }

    public void PlayVoiceFrGoBack()
    {
        newClip = voice.f_GoBack[UnityEngine.Random.Range(0, voice.f_GoBack.Length)];
        PlayVoiceSound();
    }

    public void PlayVoiceFrReady()
    {
        newClip = voice.f_Ready[UnityEngine.Random.Range(0, voice.f_Ready.Length)];
        PlayVoiceSound();
    }

    public void PlayVoiceFrStartOfficer(bool team1)
    {
        if (team1)
        {
            team1Start.PlayOneShot(voice.f_StartOfficer[UnityEngine.Random.Range(0, voice.f_StartOfficer.Length)]);
        }
        else
        {
            team2Start.PlayOneShot(voice.f_StartOfficer[UnityEngine.Random.Range(0, voice.f_StartOfficer.Length)]);
        }
    }

    public void PlayVoiceFrStart(bool team1)
    {
        if (team1)
        {
            team1Start.PlayOneShot(voice.f_Start[UnityEngine.Random.Range(0, voice.f_Start.Length)]);
        }
        else
        {
            team2Start.PlayOneShot(voice.f_Start[UnityEngine.Random.Range(0, voice.f_Start.Length)]);
        }
    }

    public void PlayVoiceFrSurrender()
    {
        newClip = voice.f_Surrender[UnityEngine.Random.Range(0, voice.f_Surrender.Length)];
        PlayVoiceSound();
    }


    public void PlayVoiceFrBattleCry()
    {
        newClip = voice.f_Battle[UnityEngine.Random.Range(0, voice.f_Battle.Length)];
        PlayVoiceSound();
    }

     public void PlayVoiceFrHoldPosition()
    {
        newClip = voice.f_HoldPos;
        PlayVoiceSound();
    }



    /// <summary>
    /// VoiceLanguage values other than Fr, Ru and Ua throw NotImplementedException here and in the
    /// dispatchers below.
    /// </summary>
    public void PlayVoiceBattleCry(VoiceLanguage language)
    {
        switch (language)
        {
            case VoiceLanguage.Fr:
                PlayVoiceFrBattleCry();
                break;
            case VoiceLanguage.Ru:
                PlayVoiceRuBattleCry();
                break;
            case VoiceLanguage.Ua:
                PlayVoiceRuBattleCry();
                break;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// hasOfficer selects the officer variant of the start cry; inTeam1 selects which team's placed
    /// source plays it.
    /// </summary>
    public void PlayVoiceStartBattleCry(VoiceLanguage language, bool hasOfficer, bool inTeam1)
    {
        switch (language)
        {
            case VoiceLanguage.Fr:
                if(hasOfficer) PlayVoiceFrStartOfficer(inTeam1);
                    else PlayVoiceFrStart(inTeam1);
                break;
            case VoiceLanguage.Ru:
                if(hasOfficer) PlayVoiceRuStartOfficer(inTeam1);
                    else PlayVoiceRuStart(inTeam1);
                break;
            case VoiceLanguage.Ua:
                if(hasOfficer) PlayVoiceUaStartOfficer(inTeam1);
                    else PlayVoiceUaStart(inTeam1);
                break;
            default:
                throw new NotImplementedException();
        }
    }


public void PlayVoiceCharge(VoiceLanguage language)
    {
        switch (language)
        {
            case VoiceLanguage.Fr:
                PlayVoiceFrCharge();
                break;
            case VoiceLanguage.Ru:
                PlayVoiceRuCharge();
                break;
            case VoiceLanguage.Ua:
                PlayVoiceUaCharge();
                break;
            default:
                throw new NotImplementedException();
        }
    }

    public void PlayVoiceGoBack(VoiceLanguage language)
    {
        switch (language)
        {
            case VoiceLanguage.Fr:
                PlayVoiceFrGoBack();
                break;
            case VoiceLanguage.Ru:
                PlayVoiceRuGoBack();
                break;
            case VoiceLanguage.Ua:
                PlayVoiceUaGoBack();
                break;
            default:
                throw new NotImplementedException();
        }
    }

    public void PlayVoiceGoBackOfficer(VoiceLanguage language)
    {
        switch (language)
        {
            case VoiceLanguage.Fr:
                PlayVoiceFrGoBackOfficer();
                break;
            case VoiceLanguage.Ru:
                PlayVoiceRuGoBackOfficer();
                break;
            case VoiceLanguage.Ua:
                PlayVoiceUaGoBackOfficer();
                break;
            default:
                throw new NotImplementedException();
        }
    }

    public void PlayVoiceSurrender(VoiceLanguage language)
    {
        switch (language)
        {
            case VoiceLanguage.Fr:
                PlayVoiceFrSurrender();
                break;
            case VoiceLanguage.Ru:
                PlayVoiceRuSurrender();
                break;
            case VoiceLanguage.Ua:
                PlayVoiceUaSurrender();
                break;
            default:
                throw new NotImplementedException();
        }
    }



    public void PlayVoiceDeadOfficer(VoiceLanguage language)
    {
        switch (language)
        {
            case VoiceLanguage.Fr:
                PlayVoiceFrDeadOfficer();
                break;
            case VoiceLanguage.Ru:
                PlayVoiceRuDeadOfficer();
                break;
            case VoiceLanguage.Ua:
                PlayVoiceUaDeadOfficer();
                break;
            default:
                throw new NotImplementedException();
        }
    }

    public void PlayVoiceReady(VoiceLanguage language)
    {
        switch (language)
        {
            case VoiceLanguage.Fr:
                PlayVoiceFrReady();
                break;
            case VoiceLanguage.Ru:
                PlayVoiceRuReady();
                break;
            case VoiceLanguage.Ua:
                PlayVoiceUaReady();
                break;
            default:
                throw new NotImplementedException();
        }
    }

    public void PlayVoiceFire(VoiceLanguage language)
    {
        switch (language)
        {
            case VoiceLanguage.Fr:
                PlayVoiceFrFire();
                break;
            case VoiceLanguage.Ru:
                PlayVoiceRuFire();
                break;
            case VoiceLanguage.Ua:
                PlayVoiceUaFire();
                break;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Centred, standard-priority play of any clip; like other pooled sounds it is dropped after
    /// the game ends.
    /// </summary>
    public void PlayCustomSound(AudioClip sound, float volume)
    {
        newClip = sound;
        PlayWarSound(volume, STANDART_PRIORITY, 0f);
    }

    void PlayVoiceSound()
    {
        float volume = IsOnBackground ? LowVolume : 1f;
        PlayWarSound(volume, voicePriority.Current, 0f);
    }

    /// <summary>
    /// Plays newClip on a pooled source. From the cursor it checks up to 20 slots, wrapping at 200,
    /// and takes the first idle one; if all are busy the slot under the cursor is stopped and
    /// reused. Example: cursor 195 with every slot busy checks 195 to 199 and 0 to 14, then reuses
    /// slot 15 and leaves the cursor at 16.
    /// </summary>
    AudioSource PlayWarSound(float volume = 1f, int priority = STANDART_PRIORITY, float stereoPan = 0f)
    {
        // Only checked when a LevelSettings exists, so scenes without one always play.
        if (LevelSettings.instance != null && LevelSettings.instance.GameEnded)
        {
            return null;
        }

        AudioSource result;

        for (int i = 0; i < searchForFreeSources; i++)
        {
            result = soundsSource[currentSoundSource];
            if (!result.isPlaying)
            {
                result.volume = volume;
                result.priority = priority;
                result.panStereo = stereoPan;
                result.clip = newClip;
                result.Play();

                // The cursor moves past the used slot, so the next call starts at the following
                // one.
                currentSoundSource++;
                if (currentSoundSource >= soundsSource.Length)
                {
                    currentSoundSource = 0;
                }

                return result;
            }

            currentSoundSource++;
            if (currentSoundSource >= soundsSource.Length)
            {
                currentSoundSource = 0;
            }
        }

        // All inspected slots were busy: this one is taken, cutting off its sound.
        result = soundsSource[currentSoundSource];
        if (result.isPlaying)
        {
            result.Stop();
        }

        result.volume = volume;
        result.priority = priority;
        result.panStereo = stereoPan;
        result.clip = newClip;
        result.Play();

        currentSoundSource++;
        if (currentSoundSource >= soundsSource.Length)
        {
            currentSoundSource = 0;
        }

        return result;
    }

    /// <summary>
    /// Fades over 2 s but leaves musicSource playing silently, so FadeInBackgroundMusic can bring
    /// it back without restarting the song.
    /// </summary>
    public void FadeOutBackgroundMusic()
    {
        StartCoroutine(FadeOutSound(musicSource, 2f));
    }

    /// <summary>
    /// Nothing to do when the volume already equals musicVolume.
    /// </summary>
    public void FadeInBackgroundMusic()
    {
        if (musicSource.volume != musicVolume)
        {
            StartCoroutine(FadeInSound(musicSource, 1f));
        }
    }

    public void FadeOutWinMusic()
    {
        if (musicInLevel.isPlaying)
        {
            StartCoroutine(FadeOutSound(musicInLevel, 2f));
        }
    }

    /// <summary>
    /// Linear fade: each frame removes startVolume times deltaTime over time, reaching 0 after
    /// about time seconds of scaled time and stalling while timeScale is 0. Example: start 1, time
    /// 2, 60 frames per second removes about 0.0083 a frame. Only musicInLevel is then stopped and
    /// reset to musicVolume for its next stinger; a source already at 0 skips the loop.
    /// </summary>
    IEnumerator FadeOutSound(AudioSource source, float time)
    {
        float startVolume = source.volume;

        while (source.volume > 0)
        {
            source.volume -= startVolume * Time.deltaTime / time;

            yield return null;
        }

        if (source == musicInLevel)
        {
            source.Stop();
            source.volume = musicVolume;
        }
    }

    /// <summary>
    /// Adds 0.2 times deltaTime over time each frame, so from 0 with time 1 it takes about 5 s to
    /// reach 1, then snaps exactly to musicVolume.
    /// </summary>
    IEnumerator FadeInSound(AudioSource source, float time)
    {
        float fadeInStep = 0.2f;

        while (source.volume < musicVolume)
        {
            source.volume += fadeInStep * Time.deltaTime / time;

            yield return null;
        }

        source.volume = musicVolume;
    }

    /// <summary>
    /// Clip getters for callers that play on their own sources; each call draws a new random clip.
    /// </summary>
    public AudioClip GetRandomShootSound()
    {
        return manager.rifleShots.RandomItem();
    }

    public AudioClip GetRandomFallingUltraSound()
    {
        return manager.fallingUltra.RandomItem();
    }

    public AudioClip GetRandomCanonShootSound()
    {
        return manager.canonShots[UnityEngine.Random.Range(0, manager.canonShots.Length)];
    }

    /// <summary>
    /// true draws from the line-infantry musician set, false from the sniper set.
    /// </summary>
    public AudioClip GetMusicantMusic(bool lineInf)
    {
        if (lineInf)
        {
            return manager.LineInf_Music[UnityEngine.Random.Range(0, manager.LineInf_Music.Length)];
        }
        else
        {
            return manager.Snipers_Music[UnityEngine.Random.Range(0, manager.Snipers_Music.Length)];
        }
    }

    /// <summary>
    /// Stops the loop and the music at once, then starts a new loop on newMusic at full volume;
    /// with null the music stays stopped and playMusic stays null. After newMusic ends the loop
    /// draws a new clip unless loopMusic is set.
    /// </summary>
    public void ChangeMusicImidiatly(AudioClip newMusic)
    {
        if (playMusic != null)
        {
            StopCoroutine(PlaySong());
            StopCoroutine(playMusic);
            playMusic = null;
        }

        musicSource.Stop();
        musicSource.volume = 1f;
        if (newMusic != null)
        {
            musicSource.clip = newMusic;

            playMusic = StartCoroutine(PlaySong());
        }       
    }

    /// <summary>
    /// Returns early before Initialize has run. The old loop is stopped at once, but the song keeps
    /// sounding while SmoothChangeSong fades it.
    /// </summary>
    public void ChangeMusicSmooth(AudioClip newMusic = null, float changeTime = 1f)
    {
        if (musicSource == null) return;

        if (playMusic != null)
        {
            StopCoroutine(PlaySong());
            StopCoroutine(playMusic);
            playMusic = null;
        }
        StartCoroutine(SmoothChangeSong(newMusic, changeTime));
    }

    /// <summary>
    /// Fades musicSource from 1 to 0 with unscaled time, so it also runs while the game is paused,
    /// always starting from 1 whatever the volume was. Example: time 1 at 50 frames per second adds
    /// 0.02 a frame and ends after 50 frames. Then the source stops, volume returns to 1, and a new
    /// loop starts only if a clip was given.
    /// </summary>
    IEnumerator SmoothChangeSong(AudioClip newClip, float time)
    {
        float t = 0;
        smoothChangingMusic = true;

        while (t <= 0.99f)
        {
            t += Time.unscaledDeltaTime / time;
            musicSource.volume = Mathf.Lerp(1, 0, t);

            yield return null;
        }

        musicSource.volume = 0f;
        musicSource.Stop();
        musicSource.volume = 1f;

        if (newClip != null)
        {
            // Another call may have started a loop during the fade; it is stopped so only one loop
            // runs.
            if (playMusic != null)
            {
                StopCoroutine(PlaySong());
                StopCoroutine(playMusic);
                playMusic = null;
            }

            musicSource.clip = newClip;
            playMusic = StartCoroutine(PlaySong());
        }

        smoothChangingMusic = false;
    }

    /// <summary>
    /// Both overloads stop the current ambient first, and a null clip leaves it silent; this one
    /// also sets the volume, which the next LevelLoaded resets to 1.
    /// </summary>
    public void ChangeBackgroundAmbient(AudioClip newClip, float volume)
    {
        background.Stop();

        if (newClip != null)
        {
            background.volume = volume;
            background.clip = newClip;
            background.Play();
        }
    }

    public void ChangeBackgroundAmbient(AudioClip newClip)
    {
        background.Stop();

        if (newClip != null)
        {
            background.clip = newClip;
            background.Play();
        }
    }

    /// <summary>
    /// Divides by 40 and clamps to plus or minus 0.9, so a sound never plays fully in one ear.
    /// Example: -20 gives -0.5, 60 gives 1.5 clamped to 0.9.
    /// </summary>
    public static float DistanceToStereoPan(float signedDistance)
    {
        return Mathf.Clamp(signedDistance / DISTANCE_TO_MAX_STEREO, -0.9f, 0.9f);
    }

    /// <summary>
    /// Random float between -40 and 40, in the range DistanceToStereoPan maps across the stereo
    /// field.
    /// </summary>
    public static float RandomStereoDistance()
    {
        return UnityEngine.Random.Range(-DISTANCE_TO_MAX_STEREO, DISTANCE_TO_MAX_STEREO);
    }

    /// <summary>
    /// Hands out Unity priorities that get more important with each request and recover over time.
    /// MaxPriority is the smaller, more important number and MinPriority the larger; the current
    /// value stays between them.
    /// </summary>
    class PriorityUpdater
    {
        readonly int MaxPriority;
        readonly int MinPriority;
        readonly float ReduceEveryNSecond;

        int currentPriority;
        float timePassed;

        /// <summary>
        /// Returns the current value, then lowers it by one, not below MaxPriority, so each read
        /// counts as one sound request.
        /// </summary>
        public int Current
        {
            get
            {
                int result = currentPriority;
                currentPriority--;
                if(currentPriority < MaxPriority)
                {
                    currentPriority = MaxPriority;
                }
                return result;
            }
        }

        public PriorityUpdater(int maxPriority, int minPriority, float reduceEveryNSecond)
        {
            MaxPriority = maxPriority;
            MinPriority = minPriority;
            currentPriority = minPriority;
            // A negative interval is raised to 0, which makes every UpdatePriority call take a
            // step.
            ReduceEveryNSecond = Mathf.Clamp(reduceEveryNSecond, 0f, Single.MaxValue);
        }

        /// <summary>
        /// Once the interval has passed, the value moves one step back toward MinPriority and the
        /// interval is subtracted; only one step is taken per call, so a long frame recovers by one
        /// and the leftover time carries over.
        /// </summary>
        public void UpdatePriority(float deltaTime)
        {
            timePassed += deltaTime;

            if(timePassed >= ReduceEveryNSecond)
            {
                currentPriority = Mathf.Clamp(currentPriority + 1, MaxPriority, MinPriority);
                timePassed -= ReduceEveryNSecond;
            }
        }
    }
}
