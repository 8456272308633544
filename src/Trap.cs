/*
 * A trap kills units that enter its child kill zone, plays a kill animation and loses one hp per
 * activation. When hp runs out it is swapped for a destroyed-trap object, and its state changes
 * are mirrored over multiplayer. OnActivate, from Start or from a later call with false, sets the
 * team from the tag and sets up the sprite, kill-zone layer and hp. It registers once with the
 * shared static handler. Activate and Eliminate notify the handler before running the shared code,
 * while UpdateStateFromMultiplayer runs the same code without notifying.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Trap : Destroyable, ITrapEliminateable, IHandableMultiplayerObject, IMultiplayerObject, IPosition
{
    [SerializeField] int startHp = 1;
    int hp = 2;
    Animator anim;
    SpriteRenderer sprite;

    Sprite defaultState;
    GameObject killZone;

    /// <summary>
    /// registredInMultiplayer stops OnActivate from registering twice and is cleared on removal.
    /// </summary>
    bool team1Trap, activating, registredInMultiplayer;

    public ushort MultiplayerId { get; set; }

    enum StatesFromMultiplayer : byte
    {
        Activated,
        Destroyed
    }

    public bool Team1Trap { get { return team1Trap; } }

    public Vector2 Position { get { return transform.position; } }
    public float PositionX { get { return transform.position.x; } }

    [SerializeField] bool setRandomColorOnActivate = true;

    public UnityEvent OnTrapActivated = new UnityEvent();
    public static UnityBoolVector2Event OnTrapActivatedBool = new UnityBoolVector2Event();

    static MultiplayerObjectsHandler<Trap> multiplayerObjectsHandler;

    private void Awake()
    {
        SetVariables();
    }

    private void Start()
    {
        OnActivate(true);
    }

    public void DisableTrap()
    {
        Eliminate(default, true);
    }

    bool waitingBeforeUsed;

    /// <summary>
    /// While hp remains and explosions activate traps, an explosion only schedules a delayed
    /// activation. A second explosion during that delay, or any explosion otherwise, destroys the
    /// trap and notifies peers.
    /// </summary>
    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        if (hp > 0 && Pool.instance.ExplosionActivatesTrap && !waitingBeforeUsed)
        {
            StartCoroutine(WaitBeforeActivate());
            OnTrapActivated.Invoke();
            return;
        }

        multiplayerObjectsHandler.ObjectStateChanged(MultiplayerId, (byte)StatesFromMultiplayer.Destroyed);
        SpawnDestroyedTrapWithoutNotify();
    }

    private void SpawnDestroyedTrapWithoutNotify()
    {
        Instantiate(EnviormentManager.instance.GetDestroyedTrap(),
            this.transform.position,
            Quaternion.identity,
            BuildingManager.team1.transform);

        Pool.instance.ReturnTrap(gameObject);

        if (team1Trap)
            Pool.instance.aliveTeam1Traps.Remove(this);
        else
            Pool.instance.aliveTeam2Traps.Remove(this);

        multiplayerObjectsHandler.RemoveObject(this);
        registredInMultiplayer = false;
    }

    private IEnumerator WaitBeforeActivate()
    {
        waitingBeforeUsed = true;
        // hp is checked again after the delay because it may have run out meanwhile.
        yield return CachedWaitTime.GetRandomWaitTimeInRange(0.1f, 1f);

        if (hp > 0)
        {
            Activate();
        }

        waitingBeforeUsed = false;
    }

    public void SetNewStartHp(int newStartHp)
    {
        // Only an unused trap takes the new hp. For example, start 2, hp 1 and new value 3 leave
        // hp at 1 and set start to 3.
        if (this.hp == this.startHp)
        {
            this.hp = newStartHp;
        }
        this.startHp = newStartHp;
    }

    public void UpdateStateFromMultiplayer(byte newState)
    {
        switch ((StatesFromMultiplayer)newState)
        {
            case StatesFromMultiplayer.Activated:
                ActivateWithoutMultiplayerNotify();
                break;

            case StatesFromMultiplayer.Destroyed:
                SpawnDestroyedTrapWithoutNotify();
                break;
        }
    }

    public void Activate()
    {
        multiplayerObjectsHandler.ObjectStateChanged(MultiplayerId, (byte)StatesFromMultiplayer.Activated);
        ActivateWithoutMultiplayerNotify();
    }

    private void ActivateWithoutMultiplayerNotify()
    {
        // Skipped while the kill animation runs, until OnAnimationEnd clears the flag.
        if (activating)
            return;

        OnTrapActivated.Invoke();

        Vector2 pos = transform.position;
        OnTrapActivatedBool.Invoke(team1Trap, pos);

        hp -= 1;
        activating = true;
        anim.enabled = true;
        anim.SetTrigger("Kill");

        sprite.sortingOrder = CachedMath.GetSortingOrderByPosition(pos.y);

        // The kill zone stays off until the animation ends, so each activation hits once.
        killZone.SetActive(false);

        if (CachedMath.InCameraViewBig(pos.x))
        {
            // The sound receives the horizontal offset from the camera.
            float offset = pos.x - CachedMath.CameraPositionX;
            AudioManager.instance.PlayTrapKillSound(offset);
        }
    }

    public void OnAnimationEnd()
    {
        activating = false;
        anim.enabled = false;
        // Uses the same formula as OnActivate: y 2 gives -3000, so lower traps draw in front.
        sprite.sortingOrder = (int)(this.transform.position.y * -1000f - 1000f);
        sprite.sprite = defaultState;
        killZone.SetActive(true);

        // Destruction waits until the last kill animation has played.
        if (hp <= 0)
        {
            SpawnDestroyedTrapWithoutNotify();
        }
    }

    public void OnActivate(bool calledFromStart)
    {
        // From Start, Awake has already run SetVariables. Other calls fetch the variables only
        // when they are missing.
        if (!calledFromStart && sprite == null)
        {
            SetVariables();
        }

        team1Trap = CompareTag("Team1");

        if (team1Trap)
        {
            defaultState = EnviormentManager.instance.GetFriendTrapSprite(LevelSettings.instance.levelType);
            killZone.layer = LayerMask.NameToLayer("FindTeam2AndSoldier");
            sprite.color = Color.white;

            if (AI.TrapsFinderTeam2.instance != null)
            {
                AI.TrapsFinderTeam2.instance.AddTrap(transform);
            }
            else
            {
                // The AI finder may not exist yet, so WaitForAddTrap retries once two frames
                // later.
                StartCoroutine(WaitForAddTrap());
            }

            // startHp comes from the pool, replacing any value set by SetNewStartHp.
            startHp = Pool.instance.TrapsStartHpTeam1;
            Pool.instance.aliveTeam1Traps.Add(this);
        }
        else
        {
            defaultState = EnviormentManager.instance.GetEnemyTrapSprite(LevelSettings.instance.levelType);
            killZone.layer = LayerMask.NameToLayer("FindTeam1AndSoldier");

            // When the flag was turned off, the random grey is skipped once and then re-enabled.
            // The integer range gives values from 195 to 224.
            if (setRandomColorOnActivate)
            {
                byte colorValue = (byte)Random.Range(195, 225);
                sprite.color = new Color32(colorValue, colorValue, colorValue, 255);
            }
            setRandomColorOnActivate = true;

            startHp = Pool.instance.TrapsStartHpTeam2;
            Pool.instance.aliveTeam2Traps.Add(this);
        }

        activating = false;
        waitingBeforeUsed = false;
        hp = startHp;
        sprite.sprite = defaultState;
        sprite.sortingOrder = (int)(this.transform.position.y * -1000f - 1000f);
        anim.enabled = false;
        killZone.SetActive(true);

        multiplayerObjectsHandler = MultiplayerObjectManager.Instance.GetObjectsHandler<Trap>();
        if (!registredInMultiplayer)
        {
            registredInMultiplayer = true;

            // Start registers through the delayed path, and other calls register immediately with
            // the team.
            if (calledFromStart)
                multiplayerObjectsHandler.RegisterNewObjectDelayed(this);
            else
                multiplayerObjectsHandler.RegisterNewObjectImmidiatly(this, team1Trap);
        }
    }

    private void SetVariables()
    {
        anim = GetComponent<Animator>();
        sprite = GetComponent<SpriteRenderer>();
        killZone = transform.GetChild(0).gameObject;
    }

    IEnumerator WaitForAddTrap()
    {
        yield return null;
        yield return null;

        if (AI.TrapsFinderTeam2.instance != null)
        {
            AI.TrapsFinderTeam2.instance.AddTrap(this.transform);
        }
    }
}

public class TrapKillZone : MonoBehaviour
{
    Trap trap;
    private void Awake()
    {
        trap = transform.parent.GetComponent<Trap>();
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (gameObject.activeInHierarchy)
        {
            // The collider must sit on a child of the Killable. Units that ignore spike deaths are
            // left untouched.
            Killable killable = col.transform.parent.GetComponent<Killable>();
            if (killable.IgnoreDeath.HasFlag(DeathType.Spikes))
                return;

            killable.SetDeathCause(Killable.DiedBy.SpikesOrTrap);
            killable.ExplodedByGrenade(LevelSettings.instance.IsMainPlayer);
            trap.Activate();
        }
    }
}
