/*
 * Builds a spike trap from one to five spike sprites laid out on a diagonal, and turns it into
 * destroyed sprites once it has killed enough units or is disabled. Initialize runs once and takes
 * the first three children as spikes, adding prefab spikes for counts four and five. It positions
 * them, then either flips them for the non-Team1 side or registers the trap with the team-two trap
 * finder. Finally it notifies the pool and registers with the multiplayer handler. Local
 * destruction reports state 1 to that handler, while a state received from it destroys the trap
 * without reporting back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Spikes : Destroyable, ITrapEliminateable, IHandableMultiplayerObject, IMultiplayerObject, IPosition
{
    [SerializeField] private GameObject[] spikes;
    private SpriteRenderer[] sprites;
    
    [SerializeField] private int healt = 20;

    [Space]
    [Range(1, 5)]
    public int spikesCount = 3;    
    /// <summary>
    /// Spread factor used by ReplaceSpikes, chosen from spikesCount in Initialize.
    /// </summary>
    private float coeff = 4;

    private bool byTeam1;
    private bool multiplayerIdSeted;
    private bool initialized;
    /// <summary>
    /// Shared by every Spikes instance. Each registration call assigns it again from the manager.
    /// </summary>
    private static MultiplayerObjectsHandler<Spikes> multiplayerObjectsHandler;

    public bool ByTeam1 => byTeam1;

    public UnityEvent OnDestroy;

    public ushort MultiplayerId { get; set; }

    public Vector2 Position => transform.position;

    public float PositionX => transform.position.x;

    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        if(initialized)
            return;

        initialized = true;
        spikes = new GameObject[spikesCount];
        sprites = new SpriteRenderer[spikesCount];
        const int MAX_SPIKES_COUNT = 3; 

        // Exactly three child spikes are expected under this object. Children beyond spikesCount
        // are hidden rather than destroyed.
        for (int i = 0; i < MAX_SPIKES_COUNT; i++)
        {
            GameObject spike = transform.GetChild(i).gameObject;
            if (i < spikesCount)
            {
                spikes[i] = spike;
                sprites[i] = spike.GetComponent<SpriteRenderer>();
            }
            else
            {
                spike.SetActive(false);
            }
        }

        switch (spikesCount)
        {
            case 1:
                //positioning
                coeff = 0;
                break;
            case 2:
                //positioning
                coeff = 3;
                break;
            case 3:
                coeff = 4;
                break;
            case 4:
                coeff = 4.5f;
                spikes[3] = Instantiate(EnviormentManager.instance.GetSpikePrefab(), transform);
                sprites[3] = spikes[3].GetComponent<SpriteRenderer>();
                break;
            case 5:
                coeff = 5;
                spikes[3] = Instantiate(EnviormentManager.instance.GetSpikePrefab(), transform);
                spikes[4] = Instantiate(EnviormentManager.instance.GetSpikePrefab(), transform);
                sprites[3] = spikes[3].GetComponent<SpriteRenderer>();
                sprites[4] = spikes[4].GetComponent<SpriteRenderer>();
                break;
            default:
                Debug.LogError("Количество шипов задано неверно! Число не входит в диапазон: [3-5]");
                coeff = 4;
                break;
        }

        ReplaceSpikes();
        byTeam1 = CompareTag("Team1");
        // Non-Team1 spikes are mirrored. Team1 spikes are registered as traps with the team-two
        // finder, and if that finder does not exist yet, registration waits two frames.
        if (!byTeam1)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].flipX = true;
            }
        }
        else if (AI.TrapsFinderTeam2.instance != null)
            AI.TrapsFinderTeam2.instance.AddTrap(transform);
        else
            StartCoroutine(WaitForAddTrap());

        Pool.instance.OnSpikesCreated(this);

        // This is skipped if InitializeMultiplayerId has already registered the object with a
        // team, since both methods share multiplayerIdSeted.
        InitializeMultiplayerIdOnStart();
    }

    public void UpdateStateFromMultiplayer(byte newState)
    {
        // The incoming state value is ignored, so any update from the network destroys the trap.
        // No notification is sent back for it.
        DestroyWithoutNotifyMultiplayer();
    }

    private static Vector2 minDist = new(0.1f, 0.17f);

    public void InitializeMultiplayerId(bool team1Spikes)      
    {
        if (multiplayerIdSeted)
            return;

        multiplayerIdSeted = true;

        multiplayerObjectsHandler = MultiplayerObjectManager.Instance.GetObjectsHandler<Spikes>();
        multiplayerObjectsHandler.RegisterNewObjectImmidiatly(this, team1Spikes);
    }

    private void InitializeMultiplayerIdOnStart()
    {
        if (multiplayerIdSeted)
            return;

        multiplayerIdSeted = true;

        multiplayerObjectsHandler = MultiplayerObjectManager.Instance.GetObjectsHandler<Spikes>();
        multiplayerObjectsHandler.RegisterNewObjectDelayed(this);
    }    

    private IEnumerator WaitForAddTrap()
    {
        yield return null;
        yield return null;
        AI.TrapsFinderTeam2.instance.AddTrap(transform);
    }

    public void DisableTrap()
    {
        Eliminate(Vector2.zero, false);
    }

    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        multiplayerObjectsHandler.ObjectStateChanged(MultiplayerId, 1);
        DestroyWithoutNotifyMultiplayer();
    }

    private void DestroyWithoutNotifyMultiplayer()
    {
        OnDestroy.Invoke();
        Destroy(transform.GetChild(3).gameObject);
        Sprite spike = EnviormentManager.instance.GetDestroyedSpikeSprite();
        int sortingOrder = CachedMath.GetSortingOrderForBackgroundOnGround(transform.position.y);
        // The GameObject stays in the scene. Its spikes switch to the destroyed sprite with
        // consecutive sorting orders starting from the ground order, and only the collider and
        // this component are removed.
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].sprite = spike;
            sprites[i].sortingOrder = sortingOrder + i;
        }

        Pool.instance.OnSpikesDestroyed(this);
        multiplayerObjectsHandler.RemoveObject(this);
        Destroy(GetComponent<PolygonCollider2D>());
        Destroy(this);
    }

    private void ReplaceSpikes()
    {
        // Example: coeff 4 with three spikes starts at x−0.4, y+0.68 and steps 0.4 right and 0.68
        // down each time, placing spikes at x−0.4, x and x+0.4. A single spike has coeff 0 and
        // sits on the object's own position.
        Vector3 newVector = new Vector3(transform.position.x - minDist.x * coeff, transform.position.y + minDist.y * coeff);

        float stepX = coeff * 2 * minDist.x;
        float stepY = coeff * 2 * minDist.y;

        // The span is split over the gaps between spikes. The check keeps a single spike from
        // dividing by zero.
        if (spikesCount > 1)
        {
            stepX /= spikesCount - 1;
            stepY /= spikesCount - 1;
        }

        for (int i = 0; i < spikes.Length; i++)
        {
            spikes[i].transform.position = new Vector3(newVector.x + stepX * i, newVector.y - stepY * i);
            spikes[i].GetComponent<SpriteRenderer>().sortingOrder = CachedMath.GetSortingOrderByPosition(spikes[i].transform.position.y);
        }
    }    

    public void Killed()
    {
        if (!(LevelSettings.instance.IsMainPlayer))
        {
            return;
        }

        // Only the main player counts kills. With the default of 20, the trap is eliminated on its
        // twentieth kill.
        healt--;
        if (healt <= 0)
        {
            Eliminate(Vector2.zero, false);
        }
    }
}
