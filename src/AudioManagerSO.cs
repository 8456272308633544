/*
 * Gathers the game's audio clips into one asset, made from the Managers/AudioManager menu and
 * grouped by inspector headers: level ambience, music, interface, weapons, explosions, hits,
 * footsteps, animals and ultra attacks. It has no logic, and other code reads the public fields
 * directly. Renaming a field breaks those readers and drops the clip already assigned to it in
 * existing assets.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AudioContainer", menuName = "Managers/AudioManager")]
public class AudioManagerSO : ScriptableObject
{
    [Header("Фотовые звуки уровня")]
    public AudioClip backgroundCityBattle;
    public AudioClip backgroundVillage;
    public AudioClip backgroundField;
    public AudioClip backgroundForest;
    public AudioClip backgroundSwamp;

    [Header("Игровая музыка")]
    public AudioClip[] MusicBackground;
    public AudioClip FlagFrenchCapture;
    public AudioClip FlagRussiaCapture;
    public AudioClip FlagNeutral;
    public AudioClip WinSongFrench;
    public AudioClip WinSongRussia;

    [Header("Звуки интерфейса")]
    public AudioClip uiMenuClick;
    public AudioClip uiGameClick;
    public AudioClip uiEmptyClick;
    public AudioClip uiWoodLogs;
    public AudioClip[] uiCoins;
    public AudioClip[] uiPrint;

    [Header("Звуки винтовки")]
    public AudioClip[] rifleShots;
    /// <summary>
    /// Each weapon has a near array and a distant array, kept separate so the two can differ in
    /// size.
    /// </summary>
    public AudioClip[] distantRifleShots;
    public AudioClip reloadRifle;
    [Space]
    public AudioClip[] sniperShots;
    public AudioClip[] distantSniperShots;
    [Space]
    public AudioClip[] shotgunShots;
    public AudioClip[] distantShotgunShots;

    [Header("Звуки пушки")]
    public AudioClip[] canonShots;
    /// <summary>
    /// The distant cannon and explosion sounds are single clips, unlike their near arrays.
    /// </summary>
    public AudioClip distantCanonShot;

    [Header("Звуки взрывов")]
    public AudioClip[] bigExplosions;
    public AudioClip distantExplosion;
    public AudioClip[] grenadeExplosions;
    public AudioClip distantGrenadeExplosion;

    [Header("Звуки попадания пуль")]
    public AudioClip[] bulletMetalHit;
    public AudioClip[] bulletBodyHit;
    public AudioClip[] bulletGroundHit;

    [Header("Разные звуки")]
    public AudioClip[] bayonetFight;
    public AudioClip buildObject;
    public AudioClip[] woodCut;
    public AudioClip civilsNoise;
    public AudioClip trapKill;

    [Header("Музыка музыкантов")]
    public AudioClip[] LineInf_Music;
    public AudioClip[] Snipers_Music;

    [Header("Звуки шагов")]
    public AudioClip[] solidGroundFootsteps;
    public AudioClip[] mudFootsteps;
    public AudioClip[] brickFootsteps;
    public AudioClip[] woodFootsteps;
    public AudioClip[] gravelFootsteps;
    public AudioClip[] glassFootsteps;
    public AudioClip[] glassNGravelFootsteps;

    [Header("Звуки коров")]
    public AudioClip[] cowMoo;
    public AudioClip[] cowDead;

    [Header("Ультра атаки")]
    public AudioClip ultraStart;
    public AudioClip[] fallingUltra;
}
