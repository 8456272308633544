using UnityEngine;

/// <summary>
/// Pooled thrown grenade or molotov. ShootsManager sets its flight and activates it; it arcs from
/// the thrower to the target over flyTime, bursts there for the throwing team and frees itself.
/// </summary>
public class GrenadeFly : MonoBehaviour
{
    [SerializeField] private float flyTime = 1f;
    [SerializeField] private float maxHeight = 3f;
    [SerializeField] private float rotationSpeed = 720f;

    /// <summary>
    /// True while the grenade waits in the pool; a busy one is skipped by ShootsManager.
    /// </summary>
    [System.NonSerialized] public bool free = true;

    private Transform thisTransform;
    private SpriteRenderer spriteRenderer;

    private Vector2 startPosition;
    private Vector2 targetPosition;
    private bool thrownByTeam1;
    private GrenadeType grenadeType;
    private float t;
    private float angle;

    public void Initialize()
    {
        thisTransform = transform;
        spriteRenderer = GetComponent<SpriteRenderer>();
        free = true;
    }

    public void SetTarget(Vector2 from, Vector2 to, bool team1Throw, GrenadeType type)
    {
        free = false;
        startPosition = from;
        targetPosition = to;
        thrownByTeam1 = team1Throw;
        grenadeType = type;
        t = 0f;
        angle = 0f;
        spriteRenderer.sprite = EnviormentManager.instance.GetGrenadeVisual(type);
        thisTransform.position = from;
        thisTransform.rotation = Quaternion.identity;
    }

    private void Update()
    {
        t += Time.deltaTime / flyTime;
        if (t >= 1f)
        {
            Land();
            return;
        }
        Vector2 groundPosition = Vector2.Lerp(startPosition, targetPosition, t);
        Vector2 position = groundPosition;
        // Parabola through both ends, maxHeight at the middle of the flight.
        position.y += 4f * maxHeight * t * (1f - t);
        thisTransform.position = position;
        float direction = targetPosition.x >= startPosition.x ? -1f : 1f;
        angle += rotationSpeed * direction * Time.deltaTime;
        thisTransform.rotation = Quaternion.Euler(0f, 0f, angle);
        // Sorted by the ground point under it, like the other thrown things.
        spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(groundPosition.y);
    }

    private void Land()
    {
        thisTransform.position = targetPosition;
        if (grenadeType == GrenadeType.Molotov)
        {
            ExplosiveManager.instance.StartMolotovFire(targetPosition, thrownByTeam1);
        }
        else
        {
            ExplosiveManager.instance.ExplogeGrenadeExplosion(targetPosition, thrownByTeam1);
        }
        free = true;
        gameObject.SetActive(false);
    }
}
