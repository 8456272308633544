/*
 * Runs a fire strike. After a start delay it drops a series of shells whose positions and gaps
 * come from a seed. It then starts a looping fire sound and a damage zone at the target, spreads
 * giant smoke clouds across the depth range, holds for the show time, fades the sound out and ends
 * the fire. Each shell impact, reported through OnArtilleryHitedGround, adds a cosmetic explosion
 * and a burning animation, and on some hits a glow, a pit or a burned-ground decal. isExecuting is
 * cleared only when the coroutine reaches its very end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using System;
using Random = UnityEngine.Random;

public class CreateFireUltra : UltraBase
{
    public override UltraType Type => UltraType.Fire;
    public override float DangerousRadius => 4f + artillerySpreadRadius;
    /// <summary>
    /// Estimated duration: each shell and each smoke cloud waits on average the midpoint of
    /// timeBetweenShots. For example, 0.5 to 1.5 s with 10 shells and 4 clouds adds 14 × 1.0 = 14 s
    /// on top of the start delay, the show time and two fades.
    /// </summary>
    public override float WorkingTime => delayBeforeStart + showTime + fadeInOutTime + fadeInOutTime + (artilleryCount + giantSmokeCount) * (timeBetweenShots.x + timeBetweenShots.y) / 2f;

    [SerializeField] private float killZoneSizeMultiplyer = 0.4f;
    [SerializeField] private float slowZoneSizeMultiplyer = 1.3f;


    [Space, SerializeField] private float fadeInOutTime = 1;
    [SerializeField] private float showTime = 25;

    [MinMaxSlider(0f, 3f), SerializeField] private Vector2 startFireDelay = new Vector2(0f, 1f);
    [MinMaxSlider(0.1f, 3f), SerializeField] private Vector2 fireAnimationSpeed = new Vector2(0.9f, 2f);

    [Space, SerializeField] private FireDamage fire;
    [Space, SerializeField] private int spawnGlowEveryNHit = 3;
    
    
    [Space, SerializeField] private float timeToShowBurnedGround = 20f;
    [SerializeField] private int spawnBurnedSpriteEveryNHit = 5;
    [SerializeField] private int chanceToSpawnPit = 15;


    [SerializeField] private int giantSmokeCount = 4;
    [SerializeField] private float maxSmokeRandomOffset = 5f;
    [Space, SerializeField] private SpriteAnimatorController giantSmokeController;

    [MinMaxSlider(0.1f, 3f), SerializeField] private Vector2 smokeAnimationSpeed = new Vector2(1f, 2f);
    [MinMaxSlider(0.1f, 3f), SerializeField] private Vector2 smokeScaleRange = new Vector2(1f, 1.7f);
    [MinMaxSlider(0, 7), SerializeField] private Vector2 smokeStartDelay = new Vector2(0, 3);
    [SerializeField] private float smokeShowTime = 20f;
    [SerializeField] private float additionalSmokeCullingSize = 6f;
    [SerializeField] private Color smokeColor = Color.grey;
    
    [SerializeField] private AudioClip fireSoundClip;
    [Space]
    [Header("Звуки огня")]
    [SerializeField] private float fireVolume = 1f;
    [SerializeField] private float distanceToFullRolloff = 25f;
    [SerializeField] private float timeToFade = 1f;
    
    private DynamicSource dynamicFireSource;
    
    /// <summary>
    /// Counts impacts over the whole lifetime of this component and is not reset here, so the
    /// every-Nth decal and glow pattern carries over from one strike to the next.
    /// </summary>
    private int currentHit;
    
    private static readonly Color fadedColor = new Color(1f, 1f, 1f, 0f);
    private static readonly Color showedColor = Color.white;
    
    protected override IEnumerator LaunchAllArtillery(Vector2 position, bool startByTeam1, int seed)
    {
        yield return CachedWaitTime.GetWaitTime(delayBeforeStart);

        // Shell placement, launch gaps and smoke offsets use this seeded generator, so the same
        // seed reproduces the same pattern. Per-impact cosmetic variation uses UnityEngine.Random
        // instead.
        var randomSeed = new System.Random(seed);
        
        for (int i = 0; i < artilleryCount; i++)
        {
            var positionY =  SystemRandomExtentions.NextFloat(randomSeed, minY, maxY);
            var positionOfHit = CachedMath.PositionInNonStraightLoineToOrigin(position, positionY);
            
            // Horizontal scatter is uniform within plus or minus artillerySpreadRadius around the
            // point on the line for the chosen depth.
            positionOfHit.x += SystemRandomExtentions.NextFloat(randomSeed, -artillerySpreadRadius, artillerySpreadRadius);

            var playFallSound = ShouldPlayFallSound(positionOfHit.x);
            ShootsManager.instance.LaunchFallingArtillery(positionOfHit, startByTeam1, playFallSound, artilleryHitedGround, RandomLaunchSprite);
            
            var timeToNextLaunch = SystemRandomExtentions.NextFloat(randomSeed, timeBetweenShots.x, timeBetweenShots.y);
            yield return CachedWaitTime.GetWaitTime(timeToNextLaunch);
        }
        
        AudioManager.instance.PlayRandomFallUltraSound(0f);

        // The fire loop is requested only after the last shell has been launched, and it is pinned
        // to the target position.
        dynamicFireSource = DynamicSoundUpdater.Instance.GetDynamicSource(distanceToFullRolloff);
        dynamicFireSource.Loop = true;
        dynamicFireSource.Volume = fireVolume;
        dynamicFireSource.Priority = AudioManager.HIGH_PRIORITY;
        dynamicFireSource.SetConstantPosition(position);
        dynamicFireSource.Play(fireSoundClip);


        ActivateFireZone(position, startByTeam1);

        // Smoke rows split the depth range into giantSmokeCount + 1 equal gaps and use the inner
        // points, starting from the top. For example, minY 0, maxY 10 and 4 clouds give a spacing
        // of 2 and rows at 8, 6, 4 and 2 before the random offset.
        var distanceBetweenSmokeY = Mathf.Abs(maxY - minY) / (giantSmokeCount + 1);

        var startPositionY = maxY - distanceBetweenSmokeY;
        
        for (int i = 0; i < giantSmokeCount; i++)
        {
            var positionOfSmoke = CachedMath.PositionInNonStraightLoineToOrigin(position, startPositionY - distanceBetweenSmokeY * i);
            positionOfSmoke += SystemRandomExtentions.RandomInsideCircle(randomSeed, maxSmokeRandomOffset);
            // The random circular offset can push a cloud outside the depth range, so y is clamped
            // back into it; x keeps its offset.
            positionOfSmoke.y = Mathf.Clamp(positionOfSmoke.y, minY, maxY);

            // The smoke is mirrored when the strike was not started by team 1.
            CreateSmoke(positionOfSmoke, !startByTeam1);

            var timeToNextLaunch = SystemRandomExtentions.NextFloat(randomSeed, timeBetweenShots.x, timeBetweenShots.y);
            yield return CachedWaitTime.GetWaitTime(timeToNextLaunch);
        }

        yield return CachedWaitTime.GetWaitTime(showTime);
        
        var volume = 1f;
        // Lowers the volume linearly by 1 per timeToFade seconds, one step per frame, until it
        // drops below zero. Only then is the source handed back, and the field is nulled so the
        // returned source is not touched again.
        while (volume >= 0)
        {
            volume -= Time.deltaTime / timeToFade;
            dynamicFireSource.Volume = volume;
            yield return null;
        }

        DynamicSoundUpdater.Instance.ReturnDynamicSource(dynamicFireSource);
        dynamicFireSource = null;
        
        DeactivateFire();

        isExecuting = false;
    }

    protected override void OnArtilleryHitedGround(Vector2 position, bool byTeam1)
    {
        currentHit++;
        
        TryPlayHitSound(position.x, AudioManager.STANDART_PRIORITY);
        
        var speed = Random.Range(fireAnimationSpeed.x, fireAnimationSpeed.y);
        var delay = Random.Range(startFireDelay.x, startFireDelay.y);

        // With the default of 5, every fifth impact leaves a burned-ground decal. The decal fades
        // in over timeToShowBurnedGround and is then baked.
        var spawnBurnedTexture = currentHit % spawnBurnedSpriteEveryNHit == 0;
        // Random.Range with int arguments excludes the upper bound and returns 0 to 99, so
        // chanceToSpawnPit acts as a percentage: 15 means roughly 15 impacts in 100 make a pit.
        var randomPit          = Random.Range(0, 100) < chanceToSpawnPit;
        
        // This explosion is visual only and deals no damage; the strike's damage comes from the
        // fire zone that starts after the last launch.
        ExplosiveManager.instance.ExplodeCanonHitExplosion(position, byTeam1, visual: true, damage: false, showDirt: true, makePit: randomPit);

        if (spawnBurnedTexture)
        {
            // The decal's y is capped at 1.815, so impacts higher than that still place the burned
            // sprite at that height.
            var positionToBrun = new Vector2
            {
                x = position.x,
                y = Mathf.Clamp(position.y, -100f, 1.815f)
            };

            var burnedTexture = EnviormentManager.instance.GetBurnedGroundSprite();
            
            Pool.instance.CreateColorChangingDecal(burnedTexture, positionToBrun, CachedMath.RandomBool, CachedColors.invisible, CachedColors.white, timeToShowBurnedGround, ColorChangingDecal.ToDoOnEnd.Bake, false, 0f);
        }

        var createGlowOnHit = currentHit % spawnGlowEveryNHit == 0;
        
        // Each impact starts a big fire after a random delay, with random flips. The fire fades
        // in, stays for showTime and fades out, and it glows on every spawnGlowEveryNHit-th
        // impact.
        ShootsManager.instance.ShowFire(position, Fire.Type.Big, CachedMath.RandomBool, delay, fadeInOutTime, showTime, speed, createGlowOnHit, CachedMath.RandomBool);
    }

    /// <summary>
    /// Builds three zones from one width: the spread diameter times cos 30°. The kill zone is then
    /// made narrower and the slow zone wider, all 50 units tall. For example, a spread radius of 5
    /// gives 10 × 0.866 = 8.66, a kill zone of 3.46 with 0.4 and a slow zone of 11.26 with 1.3.
    /// Initialize runs before the sizes are assigned, and StartFireAt runs last.
    /// </summary>
    private void ActivateFireZone(Vector2 position, bool startByTeam1)
    {
        fire.Initialize();
        var sizeOfFireDamageZone = new Vector2(artillerySpreadRadius * 2f, 50f);
        sizeOfFireDamageZone.x = (artillerySpreadRadius * 2f) * Mathfs.Cos(30 * Mathf.Deg2Rad);
        var sizeOfFireKillZone = sizeOfFireDamageZone;
        sizeOfFireKillZone.x *= killZoneSizeMultiplyer;
        var sizeOfFireSlowZone = sizeOfFireDamageZone;
        sizeOfFireSlowZone.x *= slowZoneSizeMultiplyer;
        
        fire.FastDamageZone = sizeOfFireDamageZone;
        fire.SlowDamageZone = sizeOfFireSlowZone;
        fire.KillZoneSize = sizeOfFireKillZone;
        
        fire.StartFireAt(position, startByTeam1);
    }

    private void DeactivateFire()
    {
        fire.EndFire();
    }

    private void CreateSmoke(Vector2 position, bool flipX)
    {
        var speed = Random.Range(this.smokeAnimationSpeed.x, this.smokeAnimationSpeed.y);
        var delay = Random.Range(smokeStartDelay.x, smokeStartDelay.y);

        // Clouds near maxY get the low end of smokeScaleRange and clouds near minY get the high
        // end. With the range 1 to 1.7, a cloud at minY is drawn at 1.7 times its size.
        var scale = Mathfs.Remap(maxY, minY, smokeScaleRange.x, smokeScaleRange.y, position.y);
        
        ShootsManager.instance.ShowFadeInOutAnimation(position, giantSmokeController, speed, flipX, additionalSmokeCullingSize, delay, fadeInOutTime, smokeShowTime, smokeColor, scale);
    }
}
