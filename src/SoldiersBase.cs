/*
 * Holds a team base's hit points and drives the effects tied to them. Awake resets hp and
 * registers the base in the static team1 or team2 slot according to its tag. Start sets the flag
 * animator, the layer and mirroring, then instantiates the team's background prefab to obtain the
 * BaseDestroying. Hited lowers hp, moves the flag, raises events and selects a damage stage; at
 * zero hp it ends the game for both bases. FixBase restores a percentage of startHp. Stage changes
 * rely on Start having run, because baseDestroying is set there.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class SoldiersBase : Killable {
    [Space] private float startHp = 100;
    private float hp = 100;

    /// <summary>
    /// Flag height at full hp. SetFlagPosition scales it linearly, so hp 50 of 100 puts the flag at
    /// y 1.7.
    /// </summary>
    private static float flagMaxPos = 3.4f;

    /// <summary>
    /// One slot per team. Hited sets gameEnded on both bases, so both slots must be filled before a
    /// base can be destroyed.
    /// </summary>
    public static SoldiersBase team1;
    public static SoldiersBase team2;

    private bool inTeam1;
    public bool InTeam1 => inTeam1;

    public bool gameEnded;

    BaseDestroying baseDestroying;
    public BaseDestroying BaseDestoy => baseDestroying;

    /// <summary>
    /// Money and BaseHited fire only once per threshold, even though the matching BaseDestroying
    /// stage method is called on every hit within that band.
    /// </summary>
    bool hp75, hp50, hp25;

    [SerializeField] private Transform FlagTransform;
    [SerializeField] private FlagManagerSO manager;

    private Vector2 position;

    public UnityEvent OnBaseDestroyed = new UnityEvent();
    public UnityEvent BaseFixed = new UnityEvent();
    public UnityEvent BaseHited = new UnityEvent();

    public Action<float> BaseHpChanged;
    
    public float HP => hp;
    public float StartHP => startHp;

    /// <summary>
    /// startHp must exceed 1. currentHp is clamped to 1..startHp, so a restored base never starts
    /// destroyed.
    /// </summary>
    public void SetStartAndCurrentHp(float startHp, float currentHp) {
        // A rejected call only logs an error and leaves both hp values unchanged.
        if (startHp <= 1) {
            Debug.LogError("Попытка поставить стартовое здоровье меньше 1");
            return;
        }

        this.startHp = startHp;
        currentHp = Mathf.Clamp(currentHp, 1, startHp);
        hp = currentHp;
        
        SetFlagPosition();
    }

    void Awake() {
        // Unity runs every Awake before any Start, so the static team slots are filled before
        // other objects' Start methods can read them.
        hp = startHp;
        SetFlagPosition();
        if (CompareTag("Team1")) {
            inTeam1 = true;
            team1 = this; // reference to the soldiers base
        }
        else {
            inTeam1 = false;
            team2 = this; // reference to the soldiers base
        }
    }

    void Start() {
        int teamLayer;
        GameObject baseBack;
        if (CompareTag("Team1")) {
            inTeam1 = true;

            teamLayer = LayerMask.NameToLayer("Team1AZ");

            FlagTransform.GetComponent<Animator>().runtimeAnimatorController = manager.French;
            team1 = this; // reference to the soldiers base

            baseBack = EnviormentManager.instance.GetFrenchBaseBackground();
        }
        else {
            inTeam1 = false;
            teamLayer = LayerMask.NameToLayer("Team2AZ");

            FlagTransform.GetComponent<Animator>().runtimeAnimatorController = manager.Russian;

            var parentPos = FlagTransform.parent.localPosition;
            // Team 2's flag holder is mirrored horizontally by negating its local x.
            FlagTransform.parent.localPosition = new Vector3(-parentPos.x, parentPos.y);

            team2 = this; // reference to the soldiers base

            baseBack = EnviormentManager.instance.GetRussianBaseBackground();
        }

        // The background prefab must carry a BaseDestroying. It is created as a child at the
        // base's position.
        baseDestroying = Instantiate(baseBack, transform.position, Quaternion.identity, transform)
            .GetComponent<BaseDestroying>();

        var spriteRenderer = FlagTransform.parent.GetComponent<SpriteRenderer>();
        spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(spriteRenderer.transform.position.y);
        FlagTransform.GetComponent<SpriteRenderer>().sortingOrder = spriteRenderer.sortingOrder + 1;

        // The first ten children get the team layer, so the base needs at least ten children at
        // this point.
        for (int i = 0; i < 10; i++)
            transform.GetChild(i).gameObject.layer = teamLayer;

        position = transform.position;
    }

    private void OnDestroy() {
        // Drops all subscribers when the base is destroyed.
        BaseHpChanged = null;
    }

    void Update() {
        // In development builds, outside multiplayer, Space deals 1000 to team 2's base, enough to
        // destroy it at default hp.
        if (Debug.isDebugBuild && !inTeam1 && Input.GetKeyDown(KeyCode.Space) && !gameEnded && !LevelSettings.instance.IsMultiplayerLevel)
            Hited(1000, false);
    }

    /// <summary>
    /// Does nothing once gameEnded is set. Otherwise it lowers hp, clamps it at 0, moves the flag
    /// and notifies listeners, then handles either destruction or the damage stage.
    /// </summary>
    public void Hited(float value, bool playSound = true) {
        if (!gameEnded) {
            AllSquadsController.instance.SoldiersBaseHpChanged(inTeam1, -value);

            hp -= value;
            if (hp < 0)
                hp = 0;

            SetFlagPosition();

            BaseHpChanged?.Invoke(hp);
            
            if (hp <= 0) {
                AllSquadsController.instance.SoldiersBaseDestroyed(inTeam1);

                // The winner is the other team.
                LevelSettings.instance.Team1Win = !inTeam1;
                LevelSettings.instance.GameEnded = true;
                
                baseDestroying.Base0HP();

                FlagTransform.gameObject.SetActive(false);

                // Both bases stop accepting damage from this point on.
                team1.gameEnded = true;
                team2.gameEnded = true;
                MoveCamera.instance.CameraToBase(!inTeam1);

                AllSquadsController.instance.SoldiersGoToDefeatedBase(!inTeam1);
                AllSquadsController.instance.MoveSoldiersAwayFromCenterOfLevel();

                OnBaseDestroyed.Invoke();

                // Destroys children 10 down to 1 and keeps child 0, so the base needs at least
                // eleven children by now.
                for (int i = 10; i >= 1; i--)
                    Destroy(transform.GetChild(i).gameObject);
            }
            else if (hp <= 0.25f * startHp) {
                baseDestroying.Base25HP();
                if (!hp25) {
                    hp25 = true;
                    MoneyManager.instance.BaseHited(inTeam1);
                    BaseHited.Invoke();
                }
            }
            else if (hp <= 0.5f * startHp) {
                baseDestroying.Base50HP();
                if (!hp50) {
                    hp50 = true;
                    MoneyManager.instance.BaseHited(inTeam1);
                    BaseHited.Invoke();
                }
            }
            else if (hp <= 0.75f * startHp) {
                baseDestroying.Base75HP();
                if (!hp75) {
                    hp75 = true;
                    MoneyManager.instance.BaseHited(inTeam1);
                    BaseHited.Invoke();
                }
            }

            var posX = transform.position.x;
            // Random.Range(0, 5) returns 0 to 4, so the sound plays on about one hit in five, and
            // only when the base is near the camera. The sound is positioned relative to the
            // camera's x.
            if (playSound && Random.Range(0, 5) == 4 && CachedMath.InCameraViewBig(posX)) {
                var relPos = posX - CachedMath.CameraPositionX;
                AudioManager.instance.PlayBulletMetalHitSound(relPos);
            }
        }
    }

    public void FixBase(float addPercents, bool playSound) {
        AllSquadsController.instance.SoldiersBaseHpChanged(inTeam1, addPercents);
        // addPercents is a percentage of startHp: 10 with startHp 200 adds 20 hp, capped at
        // startHp. Unlike Hited, this method does not check gameEnded.
        hp += addPercents / 100 * startHp;

        if (hp > startHp)
            hp = startHp;

        BaseHpChanged?.Invoke(hp);
        BaseFixed.Invoke();

        if (playSound)
            AudioManager.instance.PlayBuildObjectSound(0);
        
        SetFlagPosition();
    }

    private void SetFlagPosition() {
        // Keeps the flag's x and sets its y in proportion to hp.
        FlagTransform.localPosition =
            new Vector3(FlagTransform.localPosition.x, hp * flagMaxPos / startHp);
    }

    public override void Shooted(bool canBeKilled) {
        if (!canBeKilled)
            return;

        // Each shot costs 1 hp. The hit effect is placed at a random height and up to 3 units
        // either side of the position cached in Start.
        Hited(1);

        var pos = position;
        pos.y = ExplosiveManager.RandomYPosition();
        pos.x += Random.Range(-3f, 3f);

        ShootsManager.instance.ShowBulletHit(pos, true);
    }

    public override void Exploded(int damage, bool canBeKilled) {
        if (!canBeKilled)
            return;
        // 100 / 5 = 20
        Hited(0.2f * damage);
    }

    public override void ExplodedByGrenade(bool canBeKilled) {
        if (!canBeKilled)
            return;
        Shooted(canBeKilled);
    }

    public override void ShrapnelHit(bool byCanon, bool canBeKilled) {
        if (!canBeKilled)
            return;

        if (byCanon) {
            Shooted(canBeKilled);
        }
    }

    public override void BayonetHited(bool canBeKilled) {
        
    }

    public override int CalculateExtraChanceToLive() {
        return -100;
    }

    /// <summary>
    /// True at or below 90% of startHp; 90 of 100 already counts.
    /// </summary>
    public bool NeedFix => startHp * .9f >= hp;
}
