/*
 * Controls one field cannon in a squad: its movement, facing, draw order, three crew sprites,
 * damage, death and the bayonet melee its crew fight when enemies come close. InitializeSquadCanon
 * must run before use: it copies team, speed and explosion damage from the squad and links the
 * parent rigidbody, head transform and CanonBayonetFight. SetTargetToMove stores a destination and
 * FixedUpdate steps the rigidbody toward it. DoInFixedUpdate switches the walk animations and draw
 * order. Health falls through Hited or Exploded: at 3 or less the officer dies, and at 0 or less
 * the crew dies, a wreck appears and the squad is destroyed.
 */
using System.Collections;
using UnityEngine;

public class CanonInSquad : Canon, IClickable
{
    public static readonly Quaternion LookRight = Quaternion.identity;
    /// <summary>
    /// A 180 degree turn about Y mirrors the whole cannon, and Flip and Exploded compare transform
    /// rotations against these two values.
    /// </summary>
    public static readonly Quaternion LookLeft = Quaternion.Euler(0, 180, 0);

    /// <summary>
    /// Crew positions relative to the cannon's position, used when InstantiateSoldiers places the
    /// aimer, the reloader and the officer.
    /// </summary>
    public static readonly Vector2 AimSoldierOffset = new Vector2(0.13f, 0);
    public static readonly Vector2 ReloadSoldierOffset = new Vector2(2.2f, 0.13f);
    public static readonly Vector2 OfficerOffset = new Vector2(1.25f, -0.05f);

    public static Quaternion RotationFromLookRight(bool lookRight)
    {
        return (lookRight) ? LookRight : LookLeft;
    }

    [SerializeField] private int clickPriority = 500;
    public int ClickPriority
    {
        get
        {
            // CurrentTeamMultiplyer is 1 when the team in view owns this cannon and 0 otherwise.
            // With the default of 500 the priority is 499 for your own cannons and -1 for enemy
            // ones.
            return (clickPriority * CurrentTeamMultiplyer) - 1;
        }
    }

    /// <summary>
    /// InitializeSquadCanon overwrites this with canonInfo.MoveSpeed, so the range limits only the
    /// value set in the inspector.
    /// </summary>
    [SerializeField][Range(1, 5)] private float speed = 2f;

    [SerializeField] private BoxCollider2D hitZone;

    private SpriteRenderer activeSprite;

    [HideInInspector] public Transform headTransform;

    /// <summary>
    /// Thresholds: an officer is spawned only above 3, the officer dies once health reaches 3 or
    /// less, and the cannon dies at 0 or less.
    /// </summary>
    public int Health = 6;

    [HideInInspector] public Rigidbody2D thisRigidBody;
    [SerializeField] private Vector2 TargetToMove;

    private CanonSquad squadScript;
    public CanonSquad Squad { get { return squadScript; } }

    [HideInInspector] public GameObject Officer;
    private Animator OfficerAnimator;

    private SpriteRenderer AimerSpriteRenderer;
    private SpriteRenderer ReloaderSpriteRenderer;
    private SpriteRenderer OfficerSpriteRenderer;

    [HideInInspector] public bool BayonetFighting = false;

    [Header("Ближний бой")]
    public Killable TargetToKill;
    public float MinChanceBayonet;

    private CanonBayonetFight bayonetScript;

    [HideInInspector] public bool BayonetRoutineStarted = false;
    private Coroutine BayonetFightCoroutine;
    /// <summary>
    /// The roll is taken from 0 to 99, so the result of CaclulateChanceToKillBayonet works as a
    /// percentage.
    /// </summary>
    private int MaxRandomValueToKillBayonet = 100;
    private int RandomValueToKillBayonet;

    /// <summary>
    /// A multiplier on explosion damage, replaced with the team's value from ExplosiveManager in
    /// InitializeSquadCanon.
    /// </summary>
    private int damageFromExplode = 6;

    private int CurrentTeamMultiplyer
    {
        get
        {
            return System.Convert.ToInt32(AllSquadsController.instance.CurrentTeamIs1 == inTeam1);
        }
    }

    private AllSquadsController allSquadsScript;

    private bool killed = false;

    public void InitializeSquadCanon(CanonSquad canonSquad)
    {
        fieldCanonType = canonSquad.canonType;

        Initialize();

        allSquadsScript = AllSquadsController.instance;
        // The highlight sprite is found by child index 3, so the prefab's child order matters here
        // and in SetActiveSprite.
        activeSprite = transform.GetChild(3).GetComponent<SpriteRenderer>();
        squadScript = canonSquad;

        string parentTag;

        if (canonSquad.InTeam1 == true)
        {
            parentTag = "Team1";
            inTeam1 = true;
            // The hit zone goes on the team's own layer, and its tag and layer must match the team
            // chosen here.
            hitZone.gameObject.layer = LayerMask.NameToLayer("Team1AZ");
            damageFromExplode = ExplosiveManager.instance.DamageFromExplodeTeam1Canon;
        }
        else
        {
            parentTag = "Team2";
            inTeam1 = false;
            hitZone.gameObject.layer = LayerMask.NameToLayer("Team2AZ");
            damageFromExplode = ExplosiveManager.instance.DamageFromExplodeTeam2Canon;
        }

        gameObject.tag = parentTag;

        speed = canonSquad.canonInfo.MoveSpeed;

        // The rigidbody and head live on the parent, so movement and facing act on the whole
        // cannon, not on this child.
        thisRigidBody = GetComponentInParent<Rigidbody2D>();
        headTransform = transform.parent;

        bayonetScript = transform.parent.GetComponent<CanonBayonetFight>();

        bayonetScript.Initialize(this, parentTag);

        // LayerOrder uses the crew sprite renderers set in InstantiateSoldiers, so the crew must
        // already exist at this point.
        LayerOrder();
    }

    void IClickable.OnClick(ClickState clickState)
    {
        if (squadScript != null)
        {
            // Only the team in view can select this squad by clicking it.
            if (squadScript.InTeam1 == AllSquadsController.instance.CurrentTeamIs1)
            {
                allSquadsScript.SelectedSquads.SetActiveSquad(squadScript);
            }
        }
    }

    public void Shoot(float xTarget)
    {
        ThisAnimator.SetTrigger("Shoot");
        Vector2 currentPosition = headTransform.position;

        // Smoke is drawn 1500 orders above the barrel and mirrored when the target lies to the
        // left of the cannon.
        ShootsManager.instance.ShowCanonSmoke(currentPosition, squadScript.canonInfo.CanonSmokeOffset, xTarget < currentPosition.x, topSpriteRenderer.sortingOrder + 1500, transform.localScale.x);
        AimerAnimator.SetTrigger("Shoot");
        ReloaderAnimator.SetTrigger("Shoot");

        if (this.Officer != null)
        {
            OfficerAnimator.SetTrigger("Shoot");
        }

        // deltaX is the shot's horizontal offset from the camera and is passed to the sound calls.
        float deltaX = currentPosition.x - CachedMath.CameraPositionX;

        // Shots near the camera get the full sound and a strong shake. Distant ones get a quieter
        // sound and a small shake added to any shake already running.
        if (CachedMath.InCameraViewBig(currentPosition.x))
        {
            AudioManager.instance.PlayCanonShotSound(deltaX);
            MoveCamera.instance.ShakeCamera(0.1f, 0.2f);
        }
        else
        {
            AudioManager.instance.PlayFarCanonShotSound(deltaX);
            MoveCamera.instance.AddToShakeCamera(0.01f, 0.1f);
        }
    }

    private void FixedUpdate()
    {
        if (IsAlive)
        {
            // MoveTowards limits each step and never overshoots: at speed 2 and a 0.02 s physics
            // step the cannon moves at most 0.04 units.
            thisRigidBody.MovePosition(Vector2.MoveTowards(thisRigidBody.position, TargetToMove, speed * Time.fixedDeltaTime));
        }
    }

    public void SetTargetToMove(Vector2 targetToMove)
    {
        TargetToMove = targetToMove;
        // The new target is reported to AllSquadsController before the rigidbody check, so it is
        // sent even before the cannon is set up.
        allSquadsScript.SquadMoved(squadScript.MultplayerInfo, TargetToMove);

        if (thisRigidBody == null)
        {
            return;
        }

        // When the target's x equals the current x, the facing stays as it was.
        if (targetToMove.x > thisRigidBody.position.x)
        {
            headTransform.rotation = LookRight;
        }
        else if(TargetToMove.x < thisRigidBody.position.x)
        {
            headTransform.rotation = LookLeft;
        }
    }

    public Vector2 GetTargetToMove()
    {
        return TargetToMove;
    }

    private void LayerOrder()
    {
        // The base order comes from the y position. The offsets keep the wheel above the barrel
        // and the barrel above the base, with the aimer one order below, the reloader 130 below
        // and the officer 50 above.
        bottomSpriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);

        topSpriteRenderer.sortingOrder = bottomSpriteRenderer.sortingOrder + 1;

        wheelSpriteRenderer.sortingOrder = bottomSpriteRenderer.sortingOrder + 2;

        AimerSpriteRenderer.sortingOrder = bottomSpriteRenderer.sortingOrder - 1;
        ReloaderSpriteRenderer.sortingOrder = bottomSpriteRenderer.sortingOrder - 130;

        if (this.Officer != null)
        {
            OfficerSpriteRenderer.sortingOrder = bottomSpriteRenderer.sortingOrder + 50;
        }
    }

    public void DoInFixedUpdate()
    {
        SetVariables();
    }

    private void SetVariables()
    {
        // Exact equality works because MoveTowards lands exactly on the target once it is within
        // one step.
        if (thisRigidBody.position != TargetToMove)
        {
            MoveCanon();
            IsMoving = true;
            LayerOrder();
        }
        else
        {
            StopCanon();
            IsMoving = false;
            // On arrival the squad's destination marker is hidden.
            squadScript.DisableDestinationPoint();
        }
    }

    public void SetActiveSprite(bool value)
    {
        // Unity's object-to-bool conversion is false when the renderer is unassigned or destroyed,
        // so it is fetched again from child 3.
        if (activeSprite == false)
        {
            activeSprite = transform.GetChild(3).GetComponent<SpriteRenderer>();
        }

        activeSprite.enabled = value;
    }

    private void MoveCanon()
    {
        // Animations start only when the cannon goes from standing to moving; SetVariables sets
        // IsMoving after this call.
        if (IsMoving == false)
        {
            ThisAnimator.SetBool("Move", true);
            AimerAnimator.SetBool("IsMoving", true);
            ReloaderAnimator.SetBool("IsMoving", true);

            AimerAnimator.SetTrigger("Move");
            ReloaderAnimator.SetTrigger("Move");

            AimerSpriteRenderer.flipX = false;
            ReloaderSpriteRenderer.flipX = true;

            if (this.Officer != null)
            {
                OfficerAnimator.SetBool("IsMoving", true);
                OfficerAnimator.SetTrigger("Move");
            }
        }
    }

    /// <summary>
    /// Starts the same walk animations as MoveCanon, but does not check IsMoving.
    /// </summary>
    public void StartMoving()
    {
        ThisAnimator.SetBool("Move", true);
        AimerAnimator.SetBool("IsMoving", true);
        ReloaderAnimator.SetBool("IsMoving", true);

        AimerAnimator.SetTrigger("Move");
        ReloaderAnimator.SetTrigger("Move");

        AimerSpriteRenderer.flipX = false;
        ReloaderSpriteRenderer.flipX = true;

        if (this.Officer != null)
        {
            OfficerAnimator.SetBool("IsMoving", true);
            OfficerAnimator.SetTrigger("Move");
        }
    }

    private void StopCanon()
    {
        // Walking stops only when the cannon goes from moving to standing.
        if (IsMoving == true)
        {
            ThisAnimator.SetBool("Move", false);
            AimerAnimator.SetBool("IsMoving", false);
            ReloaderAnimator.SetBool("IsMoving", false);

            if (this.Officer != null)
            {
                OfficerAnimator.SetBool("IsMoving", false);
            }
        }
    }

    public void SetStartHealth(int startHealth)
    {
        Health = startHealth;
    }

    public override void ExplodedByGrenade(bool canBeKilled)
    {
        if (!canBeKilled)
            return;

        // A grenade removes 3 health and a bullet removes 1; either is ignored when canBeKilled is
        // false.
        Hited(canBeKilled, 3);
    }

    public override void Shooted(bool canBeKilled)
    {
        if (!canBeKilled)
        {
            return;
        }

        Hited(canBeKilled, 1);
    }

    public void Hited(bool canBeKilled, int amount)
    {
        if (!canBeKilled)
            return;

        // The hit is reported only while health is still positive, so hits after death are not
        // sent; the amount is sent as a ushort.
        if (Health > 0)
        {
            allSquadsScript.SoldierDied(squadScript.MultplayerInfo, 
                (ushort)amount, DeathCaseForNetwok.Other);
        }

        Health -= amount;

        float canonX = transform.position.x;

        if (CachedMath.InCameraViewBig(canonX))
        {
            float deltaX = canonX - CachedMath.CameraPositionX;
            AudioManager.instance.PlayBulletMetalHitSound(deltaX);
        }

        // Example from 6 health: a grenade leaves 3 and kills the officer, two shots leave 1, and
        // one more shot leaves 0 and kills the cannon.
        if (Health <= 0)
        {
            Kill();
        }
        else if (Health <= 3)
        {
            KillOfficer();
        }
    }

    public override void Kill()
    {
        KillAt(thisRigidBody.position);
    }
    
    public void KillAt(Vector2 position)
    {
        // killed makes this run once, even if Kill and Exploded both reach it.
        if (!killed)
        {
            allSquadsScript.CanonSquadKilled(inTeam1, squadScript.MultiplayerSquadId, position);

            hitZone.enabled = false;

            killed = true;

            KillSoldiers();

            Quaternion rotation = headTransform.rotation;

            // The wreck left behind keeps the cannon's facing, colours and ammo state through the
            // pool.
            Pool.instance.CreateEmptyCanon(fieldCanonType, position,
                rotation, topColorIndex, bottomTypeIndex, wheelTypeIndex, squadScript.HasAmmo);

            MoneyManager.instance.OnCanonKilled(squadScript.InTeam1);
            AllSquadsController.instance.CheckCanonsCount();
            squadScript.DestroySquad();
        }
    }

    public override void Exploded(int damage, bool canBeKilled)
    {
        if (!canBeKilled)
            return;

        // Example: damage 2 times the default multiplier 6 removes 12, so a cannon at 6 health
        // drops to -6 and is destroyed.
        Health -= damage * damageFromExplode;

        // Any explosion the cannon survives still kills the officer.
        if (Health > 0)
        {
            KillOfficer();
        }
        else if (!killed)
        {
            hitZone.enabled = false;

            killed = true;

            KillSoldiers();

            var currentPosition = headTransform.position;
            // Unlike KillAt, this path creates the destroyed-cannon prefab instead of a pooled
            // empty cannon, reports SquadDied and passes true to OnCanonKilled.
            var destroyedCanon = Instantiate(EnviormentManager.instance.GetDestroyedCanonPrefab(),
                currentPosition, new Quaternion(), AllSquadsController.instance.DeadBodiesTransform);

            // This child's world rotation follows the head's facing, so a cannon facing left gets
            // a mirrored wreck.
            if (transform.rotation == LookLeft)
                destroyedCanon.GetComponent<SpriteRenderer>().flipX = true;

            allSquadsScript.AddDestroyedCanon(destroyedCanon);

            allSquadsScript.SquadDied(squadScript.MultplayerInfo);

            if (CachedMath.InCameraViewBig(currentPosition.x))
            {
                float deltaX = currentPosition.x - CachedMath.CameraPositionX;
                AudioManager.instance.PlayBulletMetalHitSound(deltaX);
            }

            MoneyManager.instance.OnCanonKilled(squadScript.InTeam1, true);

            allSquadsScript.CheckCanonsCount();

            squadScript.DestroySquad();
        }
    }

    private void KillSoldiers()
    {
        KillOfficer();

        // Counts the aimer and the reloader; KillOfficer counts the officer on its own.
        allSquadsScript.DeadPeople += 2;

        AimerSpriteRenderer.flipX = UnityEngine.Random.Range(0, 2) == 1;
        ReloaderSpriteRenderer.flipX = UnityEngine.Random.Range(0, 2) == 1;

        AimerAnimator.SetTrigger("Dead");
        ReloaderAnimator.SetTrigger("Dead");

        // Flip turns the sprite's flip into a world-facing flip, because a cannon facing left
        // mirrors its children.
        Pool.instance.KillArtillerySoldier(AimSoldier, Flip(AimerSpriteRenderer.flipX));
        Pool.instance.KillArtillerySoldier(ReloadSoldier, Flip(ReloaderSpriteRenderer.flipX));

        float canonX = transform.position.x;

        if (CachedMath.InCameraViewBig(canonX))
        {
            float deltaX = canonX - CachedMath.CameraPositionX;
            AudioManager.instance.PlayBulletHumanHit(deltaX);
        }
    }

    private void KillOfficer()
    {
        if (this.Officer != null)
        {
            allSquadsScript.DeadPeople += 1;

            OfficerSpriteRenderer.flipX = CachedMath.RandomBool;

            // The officer's body is moved under DeadBodiesTransform, which detaches it from the
            // cannon.
            this.Officer.transform.SetParent(allSquadsScript.DeadBodiesTransform);

            OfficerAnimator.SetTrigger("Dead");

            Pool.instance.KillArtillerySoldier(this.Officer, Flip(OfficerSpriteRenderer.flipX));

            // Clearing these makes later calls to KillOfficer do nothing and keeps other methods
            // from using the dead officer.
            this.Officer = null;
            OfficerAnimator = null;
            OfficerSpriteRenderer = null;

            float canonX = transform.position.x;

            if (CachedMath.InCameraViewBig(canonX))
            {
                float deltaX = canonX - CachedMath.CameraPositionX;
                AudioManager.instance.PlayBulletHumanHit(deltaX);
            }
        }
    }

    protected override void InstantiateSoldiers()
    {
        // The team is read from the tag here, because this can run apart from
        // InitializeSquadCanon.
        if (CompareTag("Team1"))
        {
            inTeam1 = true;
        }
        else
        {
            inTeam1 = false;
        }

        Vector2 position = transform.position;
        Vector3 currentPosition = position;
        currentPosition.x += AimSoldierOffset.x;
        currentPosition.y += AimSoldierOffset.y;

        AimSoldier = Pool.instance.GetSimpleSoldier(currentPosition, transform);
        AimSoldier.SetActive(true);

        AimerAnimator = AimSoldier.GetComponent<Animator>();
        AimerAnimator.runtimeAnimatorController = GameManager.instance.GetArtilleryController(inTeam1, false);
        AimerAnimator.SetBool("AIM", true);
        // A random animator speed from 0.8 to 1.2 keeps the crew from moving in step.
        AimerAnimator.speed = Random.Range(0.8f, 1.2f);
        AimerSpriteRenderer = AimSoldier.GetComponent<SpriteRenderer>();

        // AlwaysAnimate keeps the crew animating while off screen, so death and fight triggers
        // still play out there.
        AimerAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

        currentPosition.x = position.x + ReloadSoldierOffset.x;
        currentPosition.y = position.y + ReloadSoldierOffset.y;

        ReloadSoldier = Pool.instance.GetSimpleSoldier(currentPosition, transform);
        ReloadSoldier.SetActive(true);

        ReloaderAnimator = ReloadSoldier.GetComponent<Animator>();
        ReloaderAnimator.runtimeAnimatorController = GameManager.instance.GetArtilleryController(inTeam1, false);
        ReloaderAnimator.speed = Random.Range(0.8f, 1.2f);
        ReloaderSpriteRenderer = ReloadSoldier.GetComponent<SpriteRenderer>();
        ReloaderSpriteRenderer.flipX = true;

        ReloaderAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

        // An officer is spawned only above 3 health, the same level at which Hited kills the
        // officer, so the health set before this decides whether there is one.
        if (Health > 3)
        {
            currentPosition.x = position.x + OfficerOffset.x;
            currentPosition.y = position.y + OfficerOffset.y;

            this.Officer = Pool.instance.GetSimpleSoldier(currentPosition, transform);
            this.Officer.SetActive(true);

            OfficerAnimator = this.Officer.GetComponent<Animator>();
            OfficerAnimator.runtimeAnimatorController = GameManager.instance.GetArtilleryController(inTeam1, true);
            OfficerSpriteRenderer = this.Officer.GetComponent<SpriteRenderer>();

            OfficerAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }
    }

    public void SetReload(bool value)
    {
        ReloaderAnimator.SetBool("Reload", value);
    }

    public void SetDirectionToShoot(float posX)
    {
        // An equal x leaves the facing unchanged.
        if (posX > thisRigidBody.position.x)
        {
            headTransform.rotation = LookRight;
        }
        else if(posX < thisRigidBody.position.x)
        {
            headTransform.rotation = LookLeft;
        }
    }

    public void SetRotation(bool faceRight)
    {
        headTransform.rotation = (faceRight) ? LookRight : LookLeft;
    }

    public void GoToTargetToKill()
    {
        squadScript.StopCanon();
    }

    public void ChooseTargetToKillBayonet()
    {
        // A new random target is picked only while a fight is on and an enemy is still close.
        if (bayonetScript.EnemysVeryNear.Count != 0 && BayonetFighting == true)
        {
            TargetToKill = bayonetScript.EnemysVeryNear.RandomItem();
        }
    }

    public void SetBayonetFight(bool newValueBayonetFighting)
    {
        // Only a change of state has an effect, so CanonBayonetFight can call this on every enter
        // and exit.
        if (BayonetFighting == false && newValueBayonetFighting == true)
        {
            BayonetFighting = newValueBayonetFighting;

            AimerAnimator.SetBool("Fight", true);
            ReloaderAnimator.SetBool("Fight", true);

            AimerAnimator.SetTrigger("Attack");
            ReloaderAnimator.SetTrigger("Attack");

            // The crew's usual flips are swapped while fighting; the branch below puts them back.
            ReloaderSpriteRenderer.flipX = false;
            AimerSpriteRenderer.flipX = true;

            if (this.Officer != null)
            {
                OfficerAnimator.SetBool("Fight", true);
                OfficerAnimator.SetTrigger("Attack");
            }
        }
        else if (newValueBayonetFighting == false && BayonetFighting == true)
        {
            BayonetFighting = newValueBayonetFighting;

            AimerAnimator.SetBool("Fight", false);
            ReloaderAnimator.SetBool("Fight", false);

            ReloaderSpriteRenderer.flipX = true;
            AimerSpriteRenderer.flipX = false;

            if (this.Officer != null)
            {
                OfficerAnimator.SetBool("Fight", false);
            }
        }
    }

    public void StartBayonetFight()
    {
        BayonetFightCoroutine = StartCoroutine(BayonetFightRoutine());
    }

    public void StopBayonetFight()
    {
        // This stops the coroutine saved by StartBayonetFight and clears the flag that the routine
        // sets when it starts.
        StopCoroutine(BayonetFightCoroutine);
        BayonetRoutineStarted = false;
    }

    protected IEnumerator BayonetFightRoutine()
    {
        BayonetRoutineStarted = true;

        // The position is taken once before the wait, and the reach check after the wait uses it.
        Vector2 currentPosition = transform.position;

        // Range(0, 3) == 1 plays the fight sound on about one start in three, and only near the
        // camera.
        if(UnityEngine.Random.Range(0, 3) == 1 && CachedMath.InCameraViewBig(currentPosition.x))
        {
            float deltaX = currentPosition.x - CachedMath.CameraPositionX;
            AudioManager.instance.PlayBayonetFightingSound(deltaX);
        }

        yield return CachedWaitTime.OneAndHalfSeconds;
        
        // After 1.5 s the target must still exist, be active in the scene and be within reach of
        // the position taken at the start.
        if (IsAlive == true && TargetToKill != null
            && TargetToKill.gameObject.activeInHierarchy == true
            && BayonetFight.CanHitReachTarget(currentPosition, TargetToKill) == true)
        {
            RandomValueToKillBayonet = UnityEngine.Random.Range(0, MaxRandomValueToKillBayonet);

            if (RandomValueToKillBayonet < CaclulateChanceToKillBayonet())
            {
                // A hit clears the target, so ChooseTargetToKillBayonet picks a new one if the
                // fight goes on.
                TargetToKill.BayonetHited(
                    LevelSettings.instance.IsMainPlayer);
                TargetToKill = null;
            }
        }

        BayonetRoutineStarted = false;

        ChooseTargetToKillBayonet();
    }

    protected float CaclulateChanceToKillBayonet()
    {
        // Example with every random factor at 1: a base of 50, own skill 10 and target skill 10,
        // minus 5 for a moving target and 3 for full cover, gives 42. That is a 42 percent chance
        // against the roll of 0 to 99.
        return (MinChanceBayonet * UnityEngine.Random.Range(0.8f, 1.2f))                + (BayonetSkill * UnityEngine.Random.Range(0.7f, 1.3f))
                - (TargetToKill.BayonetSkill * UnityEngine.Random.Range(0.7f, 1.3f))    - (System.Convert.ToInt32(TargetToKill.IsMoving) * 5)
                - (System.Convert.ToInt32(TargetToKill.HasFullCover) * 3);
    }

    private bool Flip(bool flipX)
    {
        // When the cannon faces right the flip is kept, and when it faces left it is reversed.
        if (transform.rotation == LookRight) return flipX;

        return !flipX;
    }

    public void UpdateSprites()
    {
        // Copies the squad's cannon type and colour indices, then applies the sprites and the
        // squad's facing again.
        fieldCanonType = squadScript.canonType;
        topColorIndex = squadScript.topColorStartIndex;
        bottomTypeIndex = squadScript.bottomColorStartIndex;
        wheelTypeIndex = squadScript.wheelColorStartIndex;

        SetCanonSprites(fieldCanonType);
        SetRotation(squadScript.faceRight);
    }
}
