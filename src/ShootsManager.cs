/*
 * Central pool and dispatcher for short-lived combat visuals: muzzle flashes, hit smoke,
 * explosions, glows, fires, trails, grenades, falling artillery and shrapnel sweeps. Start fills
 * fixed-size arrays and queues with objects built from EnviormentManager prefabs, and the public
 * Show/Create methods hand out slots round-robin or dequeue free ones. Objects that need per-frame
 * timing implement IUpdateCompletable and are put in one of two update lists, which Update ticks
 * and prunes once they report Completed. Finished glows and fade-in/out animations go back into
 * their queues through OnUpdateCompleted, and falling artillery comes back through
 * ReturnFallingArtillery.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
public class ShootsManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so it is null until this component's Awake has run; other code reaches the
    /// pools through it.
    /// </summary>
    public static ShootsManager instance;
    private static readonly Vector2 canonSmokeOffset = new Vector2(2.18f,0.81f);
    private static Vector3 rifleShootOffset = new Vector3(0.8f,0.6f,0);

    /// <summary>
    /// A 180° turn around Y mirrors the canon smoke horizontally; ShowCanonSmoke passes it when
    /// flipX is set.
    /// </summary>
    public static readonly Quaternion Flipped = Quaternion.Euler(0, 180, 0);
    public static readonly Quaternion NonFlipped = Quaternion.Euler(0, 0, 0);
    
    /// <summary>
    /// Next canon smoke slot, wrapped to 0 by ShowCanonSmoke; with 25 slots the 26th shot reuses
    /// slot 0 even if that smoke is still playing.
    /// </summary>
    private int currentCanonSmoke;
    private CanonSmoke[] canonSmokes;
    private SimpleSpriteAnimation[] rifleShoots;
    /// <summary>
    /// Each index getter is built in its Create method with the same count as its array and
    /// supplies the slot for each request.
    /// </summary>
    private CollectionNextIndexGetter rifleShootsIndex;
    private BulletTrail[] bulletTrails;
    private CollectionNextIndexGetter bulletTrailIndex;
    private CanonShootTrail[] canonShootTrails;
    private CollectionNextIndexGetter canonShootTrailsIndex;
    private ShootHit[] bulletHits;
    private CollectionNextIndexGetter bulletHitIndex;
    private GrenadeFly[] grenades;
    private FlyingProjectile[] flyingProjectiles;
    private CollectionNextIndexGetter projectilesIndex;

    private GameObject fallingArtilleryPrefab;
    private Sprite fallingArtilleryDefaultSprite;
    /// <summary>
    /// Idle artillery shells: dequeued on launch, refilled through ReturnFallingArtillery, and a
    /// new one is instantiated when the queue is empty.
    /// </summary>
    private Queue<FallingArtillery> fallingArtilleries = new Queue<FallingArtillery>(64);
    
    /// <summary>
    /// Ticked every frame; finished entries are removed, and glows and fade-in/out animations among
    /// them are put back into their queues.
    /// </summary>
    private List<IUpdateCompletable> objectsToUpdate = new List<IUpdateCompletable>(256);
    /// <summary>
    /// Ticked only every third frame; finished entries are removed but never put back into any
    /// queue.
    /// </summary>
    private List<IUpdateCompletable> threeFrameObjectsToUpdate = new List<IUpdateCompletable>(256);
    private SimpleSpriteAnimation[] explosionsAnimation;
    private int currentExplosion;
    private SimpleSpriteAnimation[] dirtExplosionAnimation;
    private int currentDirtExplosion;
    private SimpleSpriteAnimation[] simpleAnimations;
    private int currentSimpleAnimation;
    private SimpleSpriteAnimation[] molotovExplosions;
    private CollectionNextIndexGetter molotovExplosionsIndex;
    private SpriteAnimatorController[] molotovControllers;
    private Queue<FadeInOutAnimation> fadeInOutAnimations;
    private Queue<Glow> glows;
    /// <summary>
    /// Cycles 0, 1, 2 and gates the three-frame list in Update.
    /// </summary>
    private int currentFrame;
    
    Vector2 grenadeSmokeOffset = new Vector2(0,0.7f);
    
    private SimpleSpriteAnimation[] grenadeExplosions;
    private CollectionNextIndexGetter grenadeExplosionIndex;
    private SpriteAnimatorController grenadeSmokeController;
    private float grenadeSmokeSpeed = 1.3f;
    private Color grenadeSmokeColor = Color.grey;

    private Transform thisTransform;
    private int currentGrenade;

    /// <summary>
    /// FireInfo arguments in order: glow offset, glow alpha, additional culling size, glow scale,
    /// maximum pit y and canSkipLerp; the animator controller is filled in Start.
    /// </summary>
    private readonly FireInfo smallFireInfo = new FireInfo(
        new Vector2(0f, 0.5f),
        0.2f, 0f, 0.75f, 2.66f, true);

    private readonly FireInfo mediumFireInfo = new FireInfo(
        new Vector2(0f, 1.2f),
        0.3f, 2f, 1.5f, 2.5f, true);

    private readonly FireInfo bigFireInfo = new FireInfo(
        new Vector2(0f, 2.4f),
        0.4f, 4f, 5f, 2.1f ,false);

    /// <summary>
    /// GlowInfo arguments: scale, showTime, alpha, offset, fadeInOutTime, startDelay. Only
    /// molotovGlow has an offset longer than 0.1, so it is the only one that shifts the glow
    /// position.
    /// </summary>
    private ShootsManager.GlowInfo eplosionGlow 
        = new ShootsManager.GlowInfo(3f, 0.1f, 0.5f, default, 0f, 0f);
    private ShootsManager.GlowInfo shootGlow 
        = new ShootsManager.GlowInfo(1f, 0.1f, 0.7f, default, 0f, 0f);
    private ShootsManager.GlowInfo grenadeGlow 
        = new ShootsManager.GlowInfo(2f, 0.1f, 0.5f, default, 0f, 0f);
    private ShootsManager.GlowInfo canonShootGlow 
        = new ShootsManager.GlowInfo(3f, 0.1f, 0.5f, default, 0f, 0f);
    private ShootsManager.GlowInfo molotovGlow =
        new ShootsManager.GlowInfo(1.75f, 0.3f, 0.5f, 
            new Vector2(0f, 0.5f), 0.1f, 0f);
    
    /// <summary>
    /// Detaching to the scene root at the origin means this object's own placement adds no offset
    /// to the pooled children parented under it.
    /// </summary>
    private void Awake() {
        instance = this;
        thisTransform = gameObject.GetComponent<Transform>();
        thisTransform.SetParent(null);
        thisTransform.position = Vector3.zero;
    }

    /// <summary>
    /// All pool sizes are fixed here, and every Create call reads prefabs from
    /// EnviormentManager.instance, which must already exist. The fire controllers are assigned
    /// last, so ShowFire called before Start would pass a null controller.
    /// </summary>
    private void Start() {
        CreateRifleShoots(130);
        CreateHitSmokePrefabs(100);
        CreateBulletTrails(16);
        CreateCanonShootTrails(16);
        CreateGrenades(50);
        CreateGrenadeExplosionPrefabs(20);
        CreateMolotovEplosions(30);
        CreateCanonSmokePrefabs(25);
        CreateExplosionPrefabs(30);
        CreateDirtExplosionPrefabs(40);
        CreateGlowPrefabs(100);
        CreateSimpleAnimations(50);
        CreateFadeInOutAnimations(60);
        CreateFallingArtilleryPrefabs(64);
        CreateFlyingProjectiles(128);

        // controller is FireInfo's only non-readonly field, which is why it can be filled in after
        // the readonly instances are built.
        smallFireInfo.controller 
            = EnviormentManager.instance.GetFireControllerBySize(Fire.Type.Small);
        mediumFireInfo.controller =
            EnviormentManager.instance.GetFireControllerBySize(Fire.Type.Medium);
        bigFireInfo.controller =
            EnviormentManager.instance.GetFireControllerBySize(Fire.Type.Big);
    }

    private void Update() {
        var deltaTime = Time.deltaTime;
        // Walking backwards means RemoveAt(i) only shifts entries that were already visited this
        // frame.
        for (int i = objectsToUpdate.Count - 1; i >= 0 ; i--) {      
            var updatableObject = objectsToUpdate[i];   
            updatableObject.Update(deltaTime);
            if (updatableObject.Completed) {
                objectsToUpdate.RemoveAt(i);   
                // Clearing Executing lets the next Show call add the object to the list again
                // instead of skipping it.
                updatableObject.Executing = false;
                OnUpdateCompleted(updatableObject);
            }
        }
        
        currentFrame++;
        // On frames 3, 6, 9 and so on the counter resets and the slower list runs.
        if (currentFrame == 3) {
            currentFrame = 0;
            for (int i = threeFrameObjectsToUpdate.Count - 1; i >= 0 ; i--) {
                var updatableObject = threeFrameObjectsToUpdate[i];   
                // The object receives only this frame's deltaTime, not the time of all three
                // frames.
                updatableObject.Update(deltaTime);
                if (updatableObject.Completed) {
                    // No OnUpdateCompleted here: canon smokes stay in their array and are reused
                    // by slot index.
                    threeFrameObjectsToUpdate.RemoveAt(i);   
                    updatableObject.Executing = false;
                }
            }
        }
    }
    
    /// <summary>
    /// Applies the preset's offset only when hasOffset is set, then forwards every timing value to
    /// the full overload.
    /// </summary>
    public void ShowGlow(Vector2 position, GlowInfo glowInfo) {
        // The glow queue never grows, so once every glow is in use further requests are silently
        // dropped.
        if (glows.Count == 0) {
            return;
        }
        if (glowInfo.hasOffset) {
            position.x += glowInfo.offset.x;
            position.y += glowInfo.offset.y;
        }
        ShowGlow(position, glowInfo.scale, glowInfo.startDelay, glowInfo.fadeInOutTime,
            glowInfo.showTime, glowInfo.colorAlpha); 
    }
    
    /// <summary>
    /// No delay and no fade: a positive deltaTime divided by a zero fadeInOutTime gives infinity,
    /// so each fade finishes in the step it starts and the glow stays visible for about showTime.
    /// </summary>
    public void ShowGlow(
        Vector2 position, Vector3 glowScale, float showTime, float alpha) {
        if (glows.Count == 0) {
            return;
        }
        ShowGlow(position, glowScale, 0f, 0f, showTime, alpha);
    }
    
    public void ShowGlow(
        Vector2 position, Vector3 glowScale, 
        float startDelay, float fadeInOutTime, float showTime, float alpha) {
        if (glows.Count == 0) {
            return;
        }
        // The glow is out of the queue until Update sees it complete and OnUpdateCompleted
        // enqueues it again.
        var glow = glows.Dequeue();
        // A dequeued glow normally has Executing false, but the check keeps it from being added to
        // the list twice.
        if (!glow.Executing) {
            objectsToUpdate.Add(glow);   
        }
        glow.StartGlowing(position, glowScale, startDelay, fadeInOutTime, showTime, alpha);
    }

    /// <summary>
    /// Hands out the next projectile slot, which may still be flying; it is registered for updates
    /// only when it is not already executing, and the caller configures it.
    /// </summary>
    public FlyingProjectile GetFlyingProjectile() {
        var projectile = flyingProjectiles[projectilesIndex.Next];
        if (!projectile.Executing) {
            objectsToUpdate.Add(projectile);   
        }
        return projectile;   
    }

    public void ShowCanonSmoke(
        Vector2 position, Vector2 offset, bool flipX, int sortingOrder, 
        float scale, Transform shootParent = null) {

        // The offset is scaled before mirroring; offset (2, 1) with scale 0.5 and flipX becomes
        // (-1, 0.5).
        offset *= scale;
        if (flipX) {
            offset.x = -offset.x;
        } 
        // Without a given parent the smoke is put under this manager.
        if (shootParent == null) {
            shootParent = thisTransform;
        } 
      
        position += offset;
        
        // The glow is shown only near the camera, but the smoke itself is always played.
        if (CachedMath.InCameraViewBig(position.x)) {    
            ShowGlow(position, canonShootGlow.scale * scale, 
                canonShootGlow.showTime, canonShootGlow.colorAlpha);
        }
        
        var smoke = canonSmokes[currentCanonSmoke];
        if (!smoke.Executing) {
            // Canon smoke is polled on the three-frame cadence instead of every frame.
            threeFrameObjectsToUpdate.Add(smoke);   
        }
        smoke.Shoot(position, flipX ? Flipped : NonFlipped, sortingOrder, scale, shootParent);
        
        currentCanonSmoke++;
        if (currentCanonSmoke >= canonSmokes.Length) {
            currentCanonSmoke = 0;
        }
    }

    public Vector2 ShowRifleShoot(
        Vector2 position, bool flipX, int sortingOrder, bool addRifleOffset = true) {
        // The muzzle offset is mirrored with the shooter: position (5, 0) with flipX becomes (4.2,
        // 0.6), without flipX (5.8, 0.6).
        if (addRifleOffset) {
            position.y += rifleShootOffset.y;
            if (flipX) {
                position.x -= rifleShootOffset.x;
            }
            else {
                position.x += rifleShootOffset.x;
            }
        }
        if (CachedMath.InCameraViewBig(position.x)) {
            ShowGlow(position, shootGlow); 
        }
        
        // Sorting 10 above the given order draws the flash over the shooter.
        rifleShoots[rifleShootsIndex.Next]
            .StartAnimation(position, sortingOrder + 10, flipX);
        // Returns the muzzle point after the offset, so the caller can reuse where the flash was
        // actually drawn.
        return position;
    }

    public void CreateVisualExplosion(Vector2 position, bool showDirt = true) {
        // Sorting order is -y * 1000, so y = -2.5 gives 2500 and y = 1 gives -1000; explosions
        // lower on screen draw over higher ones. The flip is random.
        explosionsAnimation[currentExplosion]
            .StartAnimation(position, (int)(position.y * -1000) ,
                CachedMath.RandomBool, 0, 1f);
        if (showDirt) {
            CreateVisualDirtExplosion(position);
        }

        // The explosion always plays; only the glow is skipped away from the camera.
        if (CachedMath.InCameraViewBig(position.x)) {
            ShowGlow(position, eplosionGlow); 
        }
        
        currentExplosion++;
        if (currentExplosion >= explosionsAnimation.Length) {
            currentExplosion = 0;
        }
    }

    public void CreateVisualDirtExplosion(Vector2 position) {
        dirtExplosionAnimation[currentDirtExplosion]
            .StartAnimation(position, CachedMath.GetSortingOrderByPosition(position.y),
                CachedMath.RandomBool, 0, 1f);
        
        currentDirtExplosion++;
        if (currentDirtExplosion >= dirtExplosionAnimation.Length) {
            currentDirtExplosion = 0;
        }
    }

    /// <summary>
    /// The colour is set on every call because the pooled renderer keeps whatever colour it was
    /// last given.
    /// </summary>
    public void PlaySimpleAnimation(Vector2 position, SpriteAnimatorController animatorController, 
        float speed, bool flipX, Color animationColor, int sortingOrder) {
        var animation = simpleAnimations[currentSimpleAnimation];
        animation.SetColor(animationColor);
        animation.StartAnimation(position, 
            sortingOrder, flipX, 0, speed, animatorController);
        
        currentSimpleAnimation++;
        if (currentSimpleAnimation >= simpleAnimations.Length) {
            currentSimpleAnimation = 0;
        }
    }
    
    public void PlaySimpleAnimation(Vector2 position, SpriteAnimatorController animatorController, 
        float speed, bool flipX) {
        
        // Derives the sorting order from y and plays the animation in white.
        var sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
        PlaySimpleAnimation(position, animatorController, speed, 
            flipX, CachedColors.white, sortingOrder);
    }

    /// <summary>
    /// Takes a fade-in/out animation from the queue, places it with a y-based sorting order and
    /// starts it; the queued object comes back through OnUpdateCompleted.
    /// </summary>
    public FadeInOutAnimation ShowFadeInOutAnimation(Vector2 position, SpriteAnimatorController animatorController,
        float speed, bool flipX, float additionalCullingSize, float startDelay, 
        float fadeInOutTime, float showTime, Color color, float scale = 1f) {

        FadeInOutAnimation animation;
        // Unlike the glow pool, this pool grows: an empty queue makes a new object.
        if (fadeInOutAnimations.Count > 0) {
            animation = fadeInOutAnimations.Dequeue();      
        }
        else {
           animation = GetNewFadeInOutAnimation();
        }
        var sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
        if (!animation.Executing) {
            objectsToUpdate.Add(animation); 
        }
        animation.ShowAnimation(position, sortingOrder, flipX, animatorController, speed, 
            additionalCullingSize, startDelay, fadeInOutTime, showTime, color, scale);
        
        // Once the returned object reports Completed it goes back into the queue, so a reference
        // kept after that may be handed out again by a later call.
        return animation;
    }

    /// <summary>
    /// Shorthand for the full ShowFire with a random animation speed between 0.8 and 1.2 and the
    /// glow switched on.
    /// </summary>
    public void ShowFire(Vector2 position, Fire.Type fireType, bool flipX,
        float startDelay, float fadeInOutTime, float showTime, bool showFirePit = true) {
        
        ShowFire(position, fireType, flipX, startDelay, 
            fadeInOutTime, showTime, Random.Range(0.8f, 1.2f), true, showFirePit);
    }
    
    public void ShowBulletTrail(Vector2 start, Vector2 end) {
        // Round-robin slot; a trail still being shown is restarted at the new points.
        var trail = bulletTrails[bulletTrailIndex.Next];
        if (!trail.Executing) {
            objectsToUpdate.Add(trail);   
        }
        trail.Show(start, end);
    }
    
    public void ShowCanonTrail(Vector2 from, Vector2 to, Color midColor, float inTime, float outTime) {
        // Same round-robin reuse as the bullet trails, with its own colour and in/out times.
        var trail = canonShootTrails[canonShootTrailsIndex.Next];   
        if (!trail.Executing) {
            objectsToUpdate.Add(trail);
        }
        trail.Show(from, to, midColor, inTime, outTime);
    }

    /// <summary>
    /// Plays the fire animation, can leave a scorched pit decal and can add a glow, all taken from
    /// the FireInfo preset for the given size.
    /// </summary>
    public void ShowFire(
        Vector2 position, Fire.Type fireType, bool flipX, 
        float startDelay, float fadeInOutTime, 
        float showTime, float animationSpeed, 
        bool showGlow = true, bool showFirePit = true) {

        FireInfo info = null;
        // Only Small, Medium and Big are mapped; any other value leaves info null, and reading
        // info.controller below then throws.
        switch (fireType) {
            
            case Fire.Type.Small:
                info = smallFireInfo;
                break;
            
            case Fire.Type.Medium:
                info = mediumFireInfo;
                break;
            
            case Fire.Type.Big:
                info = bigFireInfo;
                break;
        }

        ShowFadeInOutAnimation(position, info.controller, animationSpeed,
            flipX, info.additionalCullingSize,
            startDelay, fadeInOutTime, showTime, info.fireColor);

        if (showFirePit) {
            //show pit
            var firePitSprite 
                = EnviormentManager.instance
                    .GetFirePitSprite(fireType);

            // With n the enum's integer value, durability is 0.6 - 0.2n and repeat is 0.4 + 0.2n;
            // n = 1 gives 0.4 and 0.6, and n = 2 gives about 0.2 and 0.8.
            var pitDurability = 0.6f - ((int)fireType) * 0.2f;     
            var repeat = 0.4f + ((int)fireType) * 0.2f;      
         
            var color = CachedColors.RepeatedColor(pitDurability, repeat); 
         
            var pitPos = position;
            // Pits are held below a per-size height: 2.66 for small, 2.5 for medium and 2.1 for
            // big fires.
            if (pitPos.y > info.pitMaxPosition) {
                pitPos.y = info.pitMaxPosition;
            }   
                
            // The decal's time is startDelay + showTime, so the pit stays up as long as the fire
            // is delayed plus shown.
            Pool.instance.CreateColorChangingDecal(
                firePitSprite, pitPos, CachedMath.RandomBool, CachedColors.invisible,
                color, startDelay + showTime, ColorChangingDecal.ToDoOnEnd.Bake, false, info.additionalCullingSize);
        }
        
        
        if (!showGlow) {
            return;
        }
        
        // Raises the glow by the preset offset: 0.5 for small, 1.2 for medium and 2.4 for big
        // fires.
        position += info.glowOffset;
        ShowGlow(position, info.glowScale, startDelay, fadeInOutTime, showTime
            , info.glowAlpha);
    }

    /// <summary>
    /// Scatters a missed shot and returns the point actually used, so the caller can act on the
    /// drawn impact.
    /// </summary>
    public Vector2 ShowBulletHit(Vector2 pos, bool missed, bool showBulletPit) {
        
        if (missed) {
            // A miss lands up to 3 units off horizontally and 1.5 units off vertically.
            pos.x += Random.Range(-3f, 3f);
            pos.y += Random.Range(-1.5f, 1.5f);
            // A scattered y above 3 is pulled back to 2.9.
            if (pos.y > 3f) {
                pos.y = 2.9f;
            }
        }
       
        ShowBulletHit(pos, showBulletPit);
        return pos;
    }

    public void ShowBulletHit(Vector2 pos, bool showBulletPit = false) {
        // The smoke puff is shown only in camera view and drawn 100 above its y-based order; the
        // pit decal is added even off-screen.
        if (CachedMath.InCameraView(pos.x)) { 
            bulletHits[bulletHitIndex.Next]
                .ShowHit(pos, CachedMath.GetSortingOrderByPosition(pos.y) + 100);
        }
        if (showBulletPit) {
            ShowBulletPit(pos);
        }
    }

    public void ShowBulletHit(Vector2 pos, int sortingOrder, bool showBulletPit) {
        if (CachedMath.InCameraView(pos.x)) { 
            bulletHits[bulletHitIndex.Next]
                .ShowHit(pos, sortingOrder);
        }
        if (showBulletPit) {
            ShowBulletPit(pos);
        }
    }
    
    /// <summary>
    /// No camera check here; ShootHit records the scale change so its next plain ShowHit puts the
    /// scale back to one.
    /// </summary>
    public void ShowBulletHit(Vector2 pos, int sortingOrder, Vector3 scale) {
        bulletHits[bulletHitIndex.Next]
            .ShowHitAndChangeScale(pos, sortingOrder, scale);
    }

    public void ShowBulletPit(Vector2 position) {
        var bulletPitSprite = EnviormentManager.instance.GetBulletHitedGroundPitSprite();
        // The pit's y is capped at 2.75 before the decal is placed.
        if (position.y > 2.75f) {
            position.y = 2.75f;
        }   
        // A random grey between 0.6 and 1 makes pits differ in darkness.
        float durability = Random.Range(0.6f, 1f);
        var color = new Color(durability, durability, durability, 1);   
        
        Pool.instance.AddDecal(bulletPitSprite, position, 
            CachedMath.RandomBool, color);
    }

    public void ShowShrapnelPit(Vector2 position, GroundType groundType) {
        var sprite = EnviormentManager.instance
            .GetGroundSpritesContainer(groundType).RandomCanonShrapnelHit;
        // Same placement as bullet pits, with a 2.706 height cap and a lighter grey range of 0.7
        // to 1.
        if (position.y > 2.706f) {
            position.y = 2.706f;
        }
        
        float durability = Random.Range(0.7f, 1f);
        var color = new Color(durability, durability, durability, 1);
        Pool.instance.AddDecal(sprite, position,
            CachedMath.RandomBool, color);
    }

    public void CanonShrapnelShoot(Vector2 startPos, Vector2 endPos, bool team1Shoot, int seed,
        int minShrapnelCount, int maxShrapnelCount, int samplesCount) {
        // Runs as a coroutine on this MonoBehaviour, so it stops if this object is deactivated or
        // destroyed.
        StartCoroutine(ShrapnelRoutine(startPos, endPos, team1Shoot, seed,
            minShrapnelCount, maxShrapnelCount, samplesCount));
    } 

    /// <summary>
    /// Walks along the shot in samplesCount steps, killing with shrapnel around each point and
    /// spreading the steps over short random waits.
    /// </summary>
    private IEnumerator ShrapnelRoutine(Vector2 startPos, Vector2 endPos, bool team1Shoot, int seed,
        int minShrapnelCount, int maxShrapnelCount, int samplesCount) {

        var newPos = new Vector2();
        
        var shrapnelSamples = samplesCount;
        // With samplesCount 0 this is infinity and the loop below does not run at all.
        var inverseSamples = 1f / shrapnelSamples;

        var pos = startPos;
        var direction = (endPos - startPos).normalized;
        // The sweep starts 2 units along the shot direction, so nothing is hit right at the
        // muzzle.
        startPos += direction * 2f;    
        
        // Seeding, then saving and restoring the state around each yield, keeps the shrapnel
        // pattern the same for the same seed even if other code draws random numbers while this
        // routine waits.
        Random.InitState(seed);
        var lastState = Random.state;
        for (var i = 1; i <= shrapnelSamples; i++) {
            // t runs from 1/n up to exactly 1, so the last sample lands on endPos and t = 0 is
            // never used.
            var t = i * inverseSamples;
            pos = Vector2.Lerp(startPos, endPos, t);
            
            Random.state = lastState;
            // About half of the samples near the camera play a hit sound, panned by the distance
            // from the camera's x.
            if (Random.Range(0, 2) == 1 && CachedMath.InCameraViewBig(pos.x)) {
                var dis = pos.x - CachedMath.CameraPositionX;
                AudioManager.instance.PlayBulletHitGroundSound(dis);       
            }
            // Shrapnel count grows along the sweep: min 2, max 10 and 4 samples give 4, 6, 8 and
            // 10.
            int shrapnelCount = Mathf.RoundToInt(Mathf.Lerp(minShrapnelCount, maxShrapnelCount, t));
            for (var j = 0; j < shrapnelCount; j++) {     
                // Horizontal spread stays at ±1, while vertical spread widens with each step (±0.6
                // at i = 1, ±2.4 at i = 4).
                newPos.Set(pos.x + Random.Range(-1f, 1f), pos.y + Random.Range(-i * 0.6f, i * 0.6f));
                // Points above 3 are re-rolled within -3..3, and points below -7 within -7..-1.
                if (newPos.y > 3f) {
                    newPos.y = Random.Range(-3f, 3f);
                }
                else if (newPos.y < -7f) {
                    newPos.y = Random.Range(-7f, -1f);
                }
                ExplosiveManager.instance.ShrapnelKill(newPos, team1Shoot, true);
            }
            // The state is saved before the wait is drawn, so the wait's draw does not shift the
            // next sample's numbers.
            lastState = Random.state;
            // Each wait lasts up to 0.5 / samplesCount seconds, so the waits add up to at most
            // about half a second.
            yield return new WaitForSeconds(Random.Range(0, 0.5f * inverseSamples));
        }
    }

    public void LaunchFallingArtillery(Vector2 targetPosition, bool fromTeam1, bool playSound, Action<Vector2, bool> doOnHit) {
        // Uses the sprite read from the artillery prefab in CreateFallingArtilleryPrefabs.
        LaunchFallingArtillery(targetPosition, fromTeam1, playSound, doOnHit, fallingArtilleryDefaultSprite);
    }
    public void LaunchFallingArtillery(Vector2 targetPosition, bool fromTeam1, bool playSound, Action<Vector2, bool> doOnHit, Sprite projectileSprite) {
        // An empty queue makes a new shell, so launches are never refused.
        var artillery = fallingArtilleries.Count > 0 
            ? fallingArtilleries.Dequeue() 
            : CreateSingleFallingArtillery();
        artillery.FallTo(targetPosition, fromTeam1, doOnHit, projectileSprite, playSound);
    }
    
    public void ReturnFallingArtillery(FallingArtillery fallingArtillery) {
        fallingArtilleries.Enqueue(fallingArtillery);
    }

    /// <summary>
    /// Throws only when the grenade at the current slot is free; otherwise it returns false without
    /// checking other slots, and the slot index does not advance.
    /// </summary>
    public bool ThrowGrenade(
        Vector2 startPos, Vector2 endPos, 
        bool team1Throw, GrenadeType grenadeType) {
        var grenade = grenades[currentGrenade];
        if (grenade.free) {
            // The throw starts one unit above the given start position.
            startPos.y++;
            grenade.SetTarget(startPos, endPos, team1Throw, grenadeType);
            grenade.gameObject.SetActive(true);
            
            currentGrenade++;
            if (currentGrenade >= grenades.Length) {
                currentGrenade = 0;
            }
            return true;
        }
        return false;
    }

    public void CreateVisualGrenadeExplosion(Vector2 position) {
        
        // Off-camera grenade explosions are skipped entirely, smoke included.
        if (!CachedMath.InCameraViewBig(position.x)) {
            return;
        }    
        var sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
        
        grenadeExplosions[grenadeExplosionIndex.Next]
            .StartAnimation(position, sortingOrder,false);
        ShowGlow(position, grenadeGlow); 

        // The smoke starts 0.7 above the blast and is sorted by its own raised y, in grey with a
        // random flip.
        position.x += grenadeSmokeOffset.x;
        position.y += grenadeSmokeOffset.y;
        sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
        PlaySimpleAnimation(position, grenadeSmokeController, grenadeSmokeSpeed,
            CachedMath.RandomBool, grenadeSmokeColor, sortingOrder);
    }

    public void ShowVisualMolotovExplosion(Vector2 position, bool showGlow, MolotovVisualType visualType) {
        ShowVisualMolotovExplosion(position, showGlow, CachedMath.GetSortingOrderByPosition(position.y), visualType);
    }

    /// <summary>
    /// The enum's integer value indexes molotovControllers, so the two must stay in the same order;
    /// the glow is optional and only shown near the camera.
    /// </summary>
    public void ShowVisualMolotovExplosion(Vector2 position, bool showGlow, int sortingOrder, MolotovVisualType visualType) {
        var explosion = molotovExplosions[molotovExplosionsIndex.Next];
        explosion.SetAnimatorController(molotovControllers[(int)visualType]);
        explosion.StartAnimation(position, sortingOrder, false);
        
        if (showGlow && CachedMath.InCameraViewBig(position.x)) {
            ShowGlow(position, molotovGlow); 
        }
    }
    
    /// <summary>
    /// Only fade-in/out animations and glows go back into queues; other finished objects stay in
    /// their arrays and are reused by index.
    /// </summary>
    private void OnUpdateCompleted(IUpdateCompletable sender) {
        if (sender is FadeInOutAnimation animation) {
            fadeInOutAnimations.Enqueue(animation);
            return;
        }
        if (sender is Glow glow) {
            glows.Enqueue(glow);
        }
    }

    private void CreateGlowPrefabs(int count) {
        // The glow count fixed here is the most glows that can show at once.
        glows = new Queue<Glow>(count);
        var glowPrefab = EnviormentManager.instance.GetGlowPrefab();
        
        for (int i = 0; i < count; i++) {
            var glow = new Glow(Instantiate(glowPrefab, thisTransform));
            glows.Enqueue(glow);
        }   
    }

    private void CreateFlyingProjectiles(int count) {
        projectilesIndex = new CollectionNextIndexGetter(count);
        flyingProjectiles = new FlyingProjectile[count];
        var groundSpritesContainer = EnviormentManager.instance
            .GetGroundSpritesContainer(GroundType.Grass);
        
        // One random projectile sprite and the curve are read once and shared by every projectile.
        var dirtProjectile = groundSpritesContainer.RandomProjectile;
        var projectileShadow = groundSpritesContainer.Shadow;           
        
        GameObject CreateProjectile() {
            var projectileGameObject = new GameObject("Projectile", typeof(SpriteRenderer));
            var projectileRenderer = projectileGameObject.GetComponent<SpriteRenderer>();
            projectileRenderer.sprite = dirtProjectile;
            projectileGameObject.transform.SetParent(thisTransform);
            // The renderer stays off until the projectile is used.
            projectileRenderer.enabled = false;

            return projectileGameObject;
        }
        
        var curve = EnviormentManager.instance.GetProjectileCurve();
        for (var i = 0; i < count; i++) {
            var projectile = new FlyingProjectile(curve, CreateProjectile());   
            flyingProjectiles[i] = projectile; 
        }
    }
    
    private void CreateExplosionPrefabs(int count) {
        explosionsAnimation = new SimpleSpriteAnimation[count];
        var explosionPrefab = EnviormentManager.instance.GetExplosionBigPrefab();
        for (var i = 0; i < explosionsAnimation.Length; i++) {
            explosionsAnimation[i] = new SimpleSpriteAnimation(Instantiate(explosionPrefab, thisTransform));
        }
    }

    private void CreateDirtExplosionPrefabs(int count) {
        dirtExplosionAnimation = new SimpleSpriteAnimation[count];
        var dirtExplosionPrefab = EnviormentManager.instance.GetDirtExplosionBigPrefab();
        for (var i = 0; i < dirtExplosionAnimation.Length; i++) {
            dirtExplosionAnimation[i] = new SimpleSpriteAnimation(Instantiate(dirtExplosionPrefab, thisTransform));
        }
    }
    
    private void CreateCanonSmokePrefabs(int count) {
        canonSmokes = new CanonSmoke[count];
        var canonSmokePrefab = EnviormentManager.instance.GetCanonSmokePrefab();
        for (var i = 0; i < canonSmokes.Length; i++) {
            canonSmokes[i] = new CanonSmoke(Instantiate(canonSmokePrefab, thisTransform));
        }   
    }

    private void CreateGrenadeExplosionPrefabs(int count) {
        var grenadeExplosionPrefab = EnviormentManager.instance.GetGrenadeExplosionPrefab();
        grenadeExplosionIndex = new CollectionNextIndexGetter(count);
        grenadeExplosions = new SimpleSpriteAnimation[count];
        for (int i = 0; i < grenadeExplosions.Length; i++) {
            grenadeExplosions[i] = new SimpleSpriteAnimation(Instantiate(grenadeExplosionPrefab, thisTransform));
        }

        grenadeSmokeController = EnviormentManager.instance.GetGrenadeSmokeController();
    }

    private void CreateMolotovEplosions(int count) {
        // Molotov explosions reuse the grenade explosion prefab, renamed so they can be told
        // apart; their controller is swapped per call.
        var molotovExplosionPrefab = EnviormentManager.instance.GetGrenadeExplosionPrefab();
        molotovControllers = EnviormentManager.instance.GetMolotovControllers();
        
        molotovExplosions = new SimpleSpriteAnimation[count];
        molotovExplosionsIndex = new CollectionNextIndexGetter(count);
        for (int i = 0; i < count; i++) {
            var molotovGameObject = Instantiate(molotovExplosionPrefab, thisTransform);
            molotovGameObject.name = "Molotov Explosion (Clone)";
            molotovExplosions[i] = new SimpleSpriteAnimation(molotovGameObject);
        }
    }
    
    private void CreateGrenades(int count) {
        grenades = new GrenadeFly[count];
        var grenadePrefab = EnviormentManager.instance.GetGrenadePrefab();
        for (var i = 0; i < grenades.Length; i++) {
            var grenadeHolder = Instantiate(grenadePrefab, thisTransform);
            var grenade = grenadeHolder.GetComponent<GrenadeFly>();
            // Initialize runs before the grenade is deactivated, and the inactive state is what
            // free slots look like until ThrowGrenade activates them.
            grenade.Initialize();
            grenade.gameObject.SetActive(false);
            grenades[i] = grenade;
        }
    }
    
    private void CreateHitSmokePrefabs(int count) {
        bulletHits = new ShootHit[count];
        bulletHitIndex = new CollectionNextIndexGetter(count);
        var hitPrefab = EnviormentManager.instance.GetSmokeHitPrefab();
        for (int i = 0; i < bulletHits.Length; i++) {
            // Each hit puff gets a fixed random speed between 0.7 and 1.3, so repeated hits don't
            // look identical.
            bulletHits[i] = new ShootHit(Instantiate(hitPrefab,
                thisTransform), Random.Range(0.7f, 1.3f));
        }
    }

    private void CreateBulletTrails(int count) {
        bulletTrails = new BulletTrail[count];
        bulletTrailIndex = new CollectionNextIndexGetter(count);
        var trailSprite = EnviormentManager.instance.GetBulletTrail();
        // Trails are built from a bare SpriteRenderer object with the trail sprite, inactive until
        // shown.
        GameObject CreateNewTrail() {
            var gameObj = new GameObject("Trail", typeof(SpriteRenderer));
            gameObj.GetComponent<SpriteRenderer>().sprite = trailSprite;
            gameObj.transform.SetParent(thisTransform);
            gameObj.SetActive(false);
            return gameObj;
        }

        for (int i = 0; i < count; i++) {
            bulletTrails[i] = new BulletTrail(CreateNewTrail()); 
        }
    }

    private void CreateCanonShootTrails(int count) {
        canonShootTrails = new CanonShootTrail[count];
        canonShootTrailsIndex = new CollectionNextIndexGetter(count);
        
        var trailSprite = EnviormentManager.instance.GetCanonShootTrail();
        GameObject CreateNewCanonTrail() {
            var gameObj = new GameObject("Canon Trail", typeof(SpriteRenderer));
            gameObj.GetComponent<SpriteRenderer>().sprite = trailSprite;
            gameObj.transform.SetParent(thisTransform);
            gameObj.SetActive(false);
            return gameObj;
        }
        
        for (int i = 0; i < count; i++) {
            canonShootTrails[i] = new CanonShootTrail(CreateNewCanonTrail());
        }
    }
    
    private void CreateRifleShoots(int count) {
        var rifleShootPrefab = EnviormentManager.instance.GetRifleSmokePrefab();
        rifleShootsIndex = new CollectionNextIndexGetter(count);
        rifleShoots = new SimpleSpriteAnimation[count];
        for (var i = 0; i < rifleShoots.Length; i++) {
            rifleShoots[i] = new SimpleSpriteAnimation(Instantiate(rifleShootPrefab, thisTransform));
        }
    }
    
    private void CreateSimpleAnimations(int count) {
        simpleAnimations = new SimpleSpriteAnimation[count];
        // The first object is built from scratch and becomes slot 0, and the others are clones of
        // it, so count must be at least 1.
        var simpleAnimation 
            = new GameObject("Simple Animation", typeof(SpriteRenderer), typeof(SpriteAnimator));
        simpleAnimation.transform.SetParent(thisTransform);

        simpleAnimations[0] = new SimpleSpriteAnimation(simpleAnimation);
        for (int i = 1; i < count; i++) {
            simpleAnimations[i] = new SimpleSpriteAnimation(Instantiate(simpleAnimation, thisTransform));
        }
    }
    
    private void CreateFadeInOutAnimations(int count) {
        fadeInOutAnimations = new Queue<FadeInOutAnimation>(count);
        
        // Same template-as-first-slot layout as CreateSimpleAnimations, but the objects go into a
        // queue.
        var fadeInOutObj
            = new GameObject("FadeInOut Animation", typeof(SpriteRenderer), typeof(SpriteAnimator));
        fadeInOutObj.transform.SetParent(thisTransform);
        
        fadeInOutAnimations.Enqueue(new FadeInOutAnimation(fadeInOutObj));
        for (int i = 1; i < count; i++) {
            fadeInOutAnimations.Enqueue(new FadeInOutAnimation(Instantiate(fadeInOutObj, thisTransform)));
        }
    }

    /// <summary>
    /// Builds one extra fade-in/out animation when the queue runs dry; it joins the queue on
    /// completion, so the pool keeps the new size.
    /// </summary>
    private FadeInOutAnimation GetNewFadeInOutAnimation() {
        var fadeInOutObj
            = new GameObject("FadeInOut Animation", typeof(SpriteRenderer), typeof(SpriteAnimator));
        fadeInOutObj.transform.SetParent(thisTransform);
        
        return new FadeInOutAnimation(fadeInOutObj);
    }

    private void CreateFallingArtilleryPrefabs(int count) {
        fallingArtilleryPrefab = EnviormentManager.instance.GetFallingArtilleryPrefab();
        // The default sprite comes from the prefab's own FallingArtillery component, before any
        // copies are made.
        fallingArtilleryDefaultSprite = fallingArtilleryPrefab.GetComponent<FallingArtillery>().ProjectileSprite;
        for (int i = 0; i < count; i++) {
            var newFallingArtillery = CreateSingleFallingArtillery();                      
            fallingArtilleries.Enqueue(newFallingArtillery);
        }
    }

    private FallingArtillery CreateSingleFallingArtillery() {
        // Every shell is parented under this manager and initialized before use.
        var newFallingArtillery = Instantiate(fallingArtilleryPrefab, thisTransform).GetComponent<FallingArtillery>();
        newFallingArtillery.Initialize();
        return newFallingArtillery;
    }

    private void OnDestroy() {
        // Drops the update lists when the manager is destroyed.
        objectsToUpdate = null;
        threeFrameObjectsToUpdate = null;
    }

    /// <summary>
    /// Wraps one hit-smoke object; it plays the "Hit" animation on request and hides itself when
    /// the animation ends.
    /// </summary>
    private class ShootHit {
        private GameObject gameObject;
        private Transform transform;
        private SpriteAnimator animator;
        private SpriteRenderer spriteRenderer;
        private bool scaleChanged;

        public ShootHit(GameObject gameObject, float animatorSpeed) {
            this.gameObject = gameObject;
            transform = gameObject.transform;
            animator = gameObject.GetComponent<SpriteAnimator>();
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
           
            animator.CullMode = SpriteAnimator.CullingMode.CullAutomatic;
            animator.TypeOfPosition = SpriteAnimator.PositionType.LocalPosition;
            animator.AnimationEnd += OnAnimationEnd;
            animator.Speed = animatorSpeed;
            
            gameObject.SetActive(false);
        }

        public void ShowHit(Vector3 position, int sortingOrder) {
            // A scale set by ShowHitAndChangeScale is cleared here, so a plain hit never keeps an
            // earlier scale.
            if (scaleChanged) {
                transform.localScale = Vector3.one;
                scaleChanged = false;
            }
            transform.position = position;
            spriteRenderer.sortingOrder =  sortingOrder;
            gameObject.SetActive(true);
            animator.PlayAnimation("Hit");
        }

        public void ShowHitAndChangeScale(Vector2 position, int sortingOrder, Vector3 scale) {
            transform.localScale = scale;
            scaleChanged = true;
            transform.position = position;
            spriteRenderer.sortingOrder =  sortingOrder;
            gameObject.SetActive(true);
            animator.PlayAnimation("Hit");
        }
        
        private void OnAnimationEnd() {
            gameObject.SetActive(false);
        }       
    }
    
    /// <summary>
    /// Wraps a canon-smoke object with an Animator and child sprites; it is fired by trigger and
    /// reports Completed once the animator is back in its "Empty" state.
    /// </summary>
    [Serializable]
    private class CanonSmoke : IUpdateCompletable{
        public bool Completed { get; private set; }
        public bool Executing { get; set; }
        
        private Animator animator;
        private SpriteRenderer[] sprites;
        private Transform transform;
        private GameObject gameObject;

        public CanonSmoke(GameObject gameObject) {
            this.gameObject = gameObject;
            transform = gameObject.transform;
            animator = transform.GetComponent<Animator>();
            // Every child is expected to have a SpriteRenderer; their sorting orders are set
            // together on each shot.
            int childCount = transform.childCount;
            sprites = new SpriteRenderer[childCount];
            for (var i = 0; i < childCount; i++) {
                sprites[i] = transform.GetChild(i).GetComponent<SpriteRenderer>();
            }
            gameObject.SetActive(false);
        }

        public void Shoot(
            Vector3 position, Quaternion rotation, int sortingOrder, float scale,
            Transform newParent) {
            
            // The smoke is reparented on each shot, so it can follow the given parent.
            transform.SetParent(newParent);
            transform.position = position;
            transform.rotation = rotation;
            transform.localScale = new Vector3(scale, scale, scale);
            
            for (int i = 0; i < sprites.Length; i++) {
                // Each child draws one order above the previous one, keeping their layering above
                // the base order.
                sprites[i].sortingOrder = sortingOrder + i;
            }
            Executing = true;
            Completed = false;
            gameObject.SetActive(true);
            animator.SetTrigger("Shoot");
        }

        public void Update(float deltaTime) {
            // Completion is read from the base layer's state name, so the animator must return to
            // a state called "Empty".
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Empty")) {
                Completed = true;
                gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Wraps a pooled SpriteAnimator object that shows itself when started and hides itself when
    /// the animation ends.
    /// </summary>
    private class SimpleSpriteAnimation {
        private GameObject gameObject;
        private Transform transform;
        private SpriteAnimator spriteAnimator;
        private SpriteRenderer spriteRenderer;
        
        public void StartAnimation(Vector2 position, int sortingOrder,
            bool flipX, int animationIndex, float speed, SpriteAnimatorController controller) {
            // The controller stays set on the pooled object and is used again by later calls to
            // the other overloads.
            spriteAnimator.Controller = controller;
            StartAnimation(position, sortingOrder, flipX, animationIndex, speed);         
        }
        
        public void StartAnimation(Vector2 position, int sortingOrder,
            bool flipX, int animationIndex, float speed) {
            transform.position = position;
            spriteRenderer.flipX = flipX;
            spriteRenderer.sortingOrder = sortingOrder;
            gameObject.SetActive(true);
            spriteAnimator.Speed = speed;
            spriteAnimator.PlayAnimationByIndex(animationIndex);
        }

        /// <summary>
        /// Plays animation 0 with the speed and controller left from the last use.
        /// </summary>
        public void StartAnimation(Vector2 position, int sortingOrder,
            bool flipX) {
            transform.position = position;
            spriteRenderer.flipX = flipX;
            spriteRenderer.sortingOrder = sortingOrder;
            gameObject.SetActive(true);
            spriteAnimator.PlayAnimationByIndex(0);
        }
        
        public void SetColor(Color color) {
          spriteRenderer.color = color;
        }

        public void SetAnimatorController(SpriteAnimatorController animatorController) {
            spriteAnimator.Controller = animatorController;
        }
        
        public SimpleSpriteAnimation(GameObject gameObject) {
            this.gameObject = gameObject;
            transform = gameObject.GetComponent<Transform>();
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            spriteAnimator = gameObject.GetComponent<SpriteAnimator>();
            spriteAnimator.AnimationEnd += OnAnimationEnd;
            this.gameObject.SetActive(false);
        }
     
        private void OnAnimationEnd() {
            gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// A pooled light sprite driven through delay, fade up, hold and fade away by Update.
    /// </summary>
    private class Glow : IUpdateCompletable {
        private Transform transform;
        private GameObject gameObject;
        private SpriteRenderer spriteRenderer;
        /// <summary>
        /// Transparent black, used as the invisible end of every fade.
        /// </summary>
        private static readonly Color fadedColor = Color.clear;
        
        private FadeInOutAnimation.State state;
        private float t;
        private float timePassed;
        private float startDelay;
        private float fadeInOutTime;
        private float showTime;
        private Color visibleColor;
        
        public bool Completed { get; private set; }
        public bool Executing { get; set; }

        public Glow(GameObject glowGameObject) {
            gameObject = glowGameObject;
            transform = glowGameObject.transform;
            spriteRenderer = glowGameObject.GetComponent<SpriteRenderer>();
            // The prefab's renderer colour is the visible colour; only its alpha is replaced on
            // each start.
            visibleColor = spriteRenderer.color;
            gameObject.SetActive(false);
        }

        public void StartGlowing(Vector2 position, Vector3 scale, 
            float startDelay, float fadeInOutTime, float showTime, float alpha) {
            transform.position = position;
            transform.localScale = scale;
            spriteRenderer.color = fadedColor;
            
            this.startDelay = startDelay;
            this.fadeInOutTime = fadeInOutTime;
            this.showTime = showTime;

            visibleColor.a = alpha;
            state = FadeInOutAnimation.State.StartDelay;
            t = 0.0f;
            timePassed = 0f;
            
            Executing = true;
            Completed = false;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// The checks are separate ifs, so several steps can run in one call. With no delay and no
        /// fade, one Update runs Delay, makes the glow fully visible and starts counting showTime
        /// in the same frame.
        /// </summary>
        public void Update(float deltaTime) {      
            if (state == FadeInOutAnimation.State.StartDelay) {
                Delay(deltaTime);
            }
            if (state == FadeInOutAnimation.State.FadeOut) {
                FadeOut(deltaTime);
            }
            if (state == FadeInOutAnimation.State.Show) {
                WaitBeforeFade(deltaTime);
            }
            if (state == FadeInOutAnimation.State.FadeIn) {
                FadeIn(deltaTime);
            }
        }

        private void Delay(float deltaTime) {
            timePassed += deltaTime;
            if (timePassed >= startDelay) {
                // Resetting here lets the hold step count showTime from zero.
                timePassed = 0f;
                state = FadeInOutAnimation.State.FadeOut;
            }
        }

        /// <summary>
        /// Despite its name, this step fades the glow away, lerping from visible to faded, and
        /// completes the glow at t &gt;= 1.
        /// </summary>
        private void FadeIn(float deltaTime) {
            t += deltaTime / fadeInOutTime;
            spriteRenderer.color =  Color.Lerp(visibleColor, fadedColor, t);
            if (t >= 1.0f) {
                Completed = true;
                gameObject.SetActive(false);
            } 
        }

        private void WaitBeforeFade(float deltaTime) {
            timePassed += deltaTime;
            if (timePassed >= showTime) {
                // Reset so the final fade starts from fully visible.
                t = 0f;
                state = FadeInOutAnimation.State.FadeIn;
            }
        }

        /// <summary>
        /// This step brings the glow up from faded to visible and then moves to the hold state.
        /// </summary>
        private void FadeOut(float deltaTime) {
            t += deltaTime / fadeInOutTime;
            spriteRenderer.color =  Color.Lerp(fadedColor, visibleColor, t);
            if (t >= 1.0f) {
                state = FadeInOutAnimation.State.Show;       
            } 
        }
    } 

    /// <summary>
    /// Per-size fire settings; the glow and culling values are fixed by the constructor, and the
    /// controller is assigned in Start.
    /// </summary>
    private class FireInfo {
        public SpriteAnimatorController controller;
        public readonly Color fireColor = Color.white;
        public readonly Vector2 glowOffset = new Vector2(0f, 0.5f);
        public readonly Vector3 glowScale = new Vector3(0.75f, 0.75f, 0.75f);
        public readonly float glowAlpha = 0.2f;
        public readonly float additionalCullingSize;
        public readonly float pitMaxPosition;
        public readonly bool canSkipLerp;
        public readonly float additionalSize;

        public FireInfo(Vector2 glowOffset, float glowAlpha, float additionalCullingSize,
            float glowScale, float pitMaxPosition, bool canSkipLerp) {
            this.glowOffset = glowOffset;
            this.glowAlpha = glowAlpha;
            this.additionalCullingSize = additionalCullingSize;
            // A single number is turned into a uniform scale on all three axes.
            this.glowScale = new Vector3(glowScale, glowScale, glowScale);
            this.pitMaxPosition = pitMaxPosition;
            this.canSkipLerp = canSkipLerp;
        }
    }
    
    /// <summary>
    /// Reusable glow preset that can be handed to ShowGlow.
    /// </summary>
    public class GlowInfo {
        public readonly Vector3 scale;
        public readonly float showTime; 
        public readonly float colorAlpha;
        public readonly float fadeInOutTime;
        public readonly float startDelay;
        public readonly bool hasOffset;
        public readonly Vector2 offset;


        public GlowInfo(float scale, float showTime, float colorAlpha, 
            Vector2 offset = default, float fadeInOutTime = 0f, float startDelay = 0f) {
            this.scale = new Vector3(scale, scale, scale);
            this.showTime = showTime;
            this.colorAlpha = colorAlpha;
            this.offset = offset;
            // Offsets of 0.1 or less, default included, count as none, so ShowGlow skips adding
            // them.
            this.hasOffset = offset.magnitude > 0.1f;
            this.fadeInOutTime = fadeInOutTime;
            this.startDelay = startDelay;
        }
    }
}
