/*
 * Spawns a herd of Cows inside its BoxCollider2D, steps them every physics frame, and scares them
 * all when a cannon explosion lands near the yard. When the last cow of a wave dies, the yard
 * waits timeToRespawnCows and sends a new wave five cows smaller, walking up from below the
 * screen. When no positive count is left, it removes itself and its collider. The collider's first
 * size is the grazing area; it is then enlarged to the zone that catches explosions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent(typeof(BoxCollider2D))]
public class CowYard : MonoBehaviour
{
    [SerializeField]
    private GameObject cowPrefab;
    [SerializeField]
    private int cowCount;
    [Space]
    [SerializeField]
    private RuntimeAnimatorController[] cowAnimators;
    [SerializeField]
    private Vector2 additionalExplosionZone = new Vector2(20, 10);
    [SerializeField]
    private float timeToRespawnCows = 10;

    private List<Cow> cows = new List<Cow>();

    private bool cowScared;
    private int cowsToSpawnCount;

    //Caching
    private Transform transform;
    private BoxCollider2D yardBounds;

    private float deltaTime;

    private Vector3 cowYardCenter;
    private Vector2 halfYardSize;
    private Vector2 yardOffset;

    private Vector2 bigYardHalfSize;

    //Properties
    public Cow RandomCow
    {
        get
        {
            // Needs at least one cow in the list; the int Range excludes its upper bound, so the
            // index stays in range.
            return cows[Random.Range(0, cows.Count)];
        }
    }

    public void CowDied(Cow cow)
    {
        // Remove returns false for a cow that is already gone, so a repeat report does not lower
        // the count twice.
        if(cows.Remove(cow))
        {
            cowCount--;
            if(cowCount == 0)
            {
                // Example: with cowCount 12 the waves are 12, 7 and 2. After that,
                // cowsToSpawnCount is -3 and the yard destroys itself.
                if (cowsToSpawnCount > 0)
                {
                    StartCoroutine(RespawnCows());
                }
                else
                {
                    Destroy(this);
                    Destroy(yardBounds);
                }
            }
        }
    }

    public Vector2 GetRandomPositionInYard()
    {
        Vector2 point = cowYardCenter;
        point.x += Random.Range(-halfYardSize.x, halfYardSize.x);
        // The height is clamped to -7..2 whatever the yard's own bounds are.
        point.y = Mathf.Clamp(point.y + Random.Range(-halfYardSize.y, halfYardSize.y), -7f, 2f);
        return point;
    }

    public Vector2 GetRandomPostionInYardNearY(float yPosition)
    {
        Vector2 point = cowYardCenter;
        point.x += Random.Range(-halfYardSize.x, halfYardSize.x);
        point.y = Mathf.Clamp(yPosition + Random.Range(-2f, 2f), -7f, 2f);
        return point;
    }

    public Vector2 GetRandomPositionUnderScreen()
    {
        Vector2 point = cowYardCenter;
        point.x += Random.Range(-halfYardSize.x, halfYardSize.x);
        // This band lies below the grazing band, so respawned cows walk in from off-screen.
        point.y = Random.Range(-10f, -8f);
        return point;
    }

    //--Monobehaviour

    private void Awake()
    {
        transform = GetComponent<Transform>();
        yardBounds = GetComponent<BoxCollider2D>();

        yardOffset = yardBounds.offset;

        // Center and half size are taken before the collider grows. Example: size (30, 6) with
        // zone (20, 10) gives a grazing half size of (15, 3) and an explosion half size of (25,
        // 8).
        cowYardCenter = transform.position + (Vector3)yardOffset;
        cowYardCenter.z = 0;
        halfYardSize = yardBounds.size / 2;

        yardBounds.size = yardBounds.size + additionalExplosionZone;

        bigYardHalfSize = yardBounds.size / 2;

        cowsToSpawnCount = cowCount;

        CreateCows(cowCount, GetRandomPositionInYard, true);

        cowsToSpawnCount -= 5;
    }

    public void Start()
    {
        AddListenersToExplosions();
    }

    //---Logic

    private delegate Vector2 vector2Deleagete();

    private void CreateCows(int count, vector2Deleagete spawnPoint, bool canChill)
    {
        for (int i = 0; i < count; i++) 
        {
            var cow = Instantiate(cowPrefab, spawnPoint(), Quaternion.identity, transform).GetComponent<Cow>();
            cow.SetProperties(this, cowAnimators[Random.Range(0, cowAnimators.Length)], GetRandomPositionInYard(), canChill);
            cows.Add(cow);
        }
    }

    private void OnCanonExplosion(Vector2 shootPosition)
    {
        // Only the first blast inside the enlarged zone counts. The listeners stay removed until
        // RespawnCows adds them back for the next wave.
        if (!cowScared && InsideYard(shootPosition))
        {
            cowScared = true;
            RemoveListenersFromExplosions();
            for (int i = 0; i < cowCount; i++)
            {
                cows[i].Scare(shootPosition);
            }
        }
    }

    private IEnumerator RespawnCows()
    {
        yield return new WaitForSeconds(timeToRespawnCows);

        cowCount = cowsToSpawnCount;
        CreateCows(cowCount, GetRandomPositionUnderScreen, false);
        cowsToSpawnCount -= 5;
        cowScared = false;
        AddListenersToExplosions();
    }

    //--Callbacks

    private void FixedUpdate()
    {
        deltaTime = Time.fixedDeltaTime;
        // Loops up to cowCount, which CowDied lowers each time it removes a cow from the list.
        for (int i = 0; i < cowCount; i++)
        {
            cows[i].CustomFixedUpdate(deltaTime);
        }
    }

    // Helpers

    private bool InsideYard(Vector2 position)
    {
        // a is the top-left corner and c the bottom-right; the test includes the edges.
        Vector2 a = cowYardCenter + new Vector3(-bigYardHalfSize.x, bigYardHalfSize.y);
        Vector2 c = cowYardCenter + new Vector3(bigYardHalfSize.x, -bigYardHalfSize.y);
        return a.x <= position.x && position.x <= c.x && a.y >= position.y && position.y >= c.y;
    }

    private void AddListenersToExplosions()
    {
        ExplosiveManager.instance.OnCanonExplosionTeam1.AddListener(OnCanonExplosion);
        ExplosiveManager.instance.OnCanonExplosionTeam2.AddListener(OnCanonExplosion);
    }

    private void RemoveListenersFromExplosions()
    {
        ExplosiveManager.instance.OnCanonExplosionTeam1.RemoveListener(OnCanonExplosion);
        ExplosiveManager.instance.OnCanonExplosionTeam2.RemoveListener(OnCanonExplosion);
    }
}
