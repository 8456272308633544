/*
 * Area damage shared by explosions, shots and shrapnel. Kill chooses normal or giant size and
 * damage, builds a layer mask from the team flags, and gathers overlapping colliders with a
 * horizontal capsule into a reused buffer. It hands them to KillSoldiersArray, which sends each
 * soldier hit zone to the virtual TargetHited and, when allowed, eliminates destroyables.
 * Subclasses override TargetHited to change the reaction and read lastHitPosition, which Kill sets
 * before any hit. Last, the camera is shaken, harder when the blast is visible.
 */
using UnityEngine;

[System.Serializable]
public class KillZone
{
    private enum KillZoneType
    {
        BigExplosion,
        GrenadeExplosion,
        Shrapnel,
        Other
    }

    public Vector2 NormalSize { get => normalSize; }
    public Vector2 GiantSize { get => giantSize; }
    public int NormalDamage { get => normalDamage; }
    public int GiantDamage { get => giantDamage; }
    public float ShakePower { get => shakePower; }
    public float SmallShakePower { get => smallShakePower; }
    public float ShakePowerMultiplyer { get => shakeMultiplyer; }
    public LayerMask Team1KillLayerMask { get => team1KillLayerMask; }
    public LayerMask Team2KillLayerMask { get => team2KillLayerMask; }
    public LayerMask DestroyableLayer { get => destroyableLayer; }

    [SerializeField]
    private bool canDestroyDestroyable;
    [SerializeField]
    private KillZoneType type;
    [SerializeField]
    private int maxKillPerHit = 999999;

    [Header("Normal Explosion"), SerializeField]
    private Vector2 normalSize = new Vector2(3.3f, 1.75f);
    [SerializeField]
    private int normalDamage = 1;
    [SerializeField]
    private float shakePower = 0.5f;
    [SerializeField]
    private float smallShakePower = 0.1f;

    [Header("Giant Explosion"), SerializeField]
    private Vector2 giantSize = new Vector2(5, 2.5f);
    [SerializeField]
    private int giantDamage = 2;
    [SerializeField]
    private float shakeMultiplyer = 1.3f;

    [Space, SerializeField]
    private float inCameraShakeDuration = .3f;
    [SerializeField]
    private float offCameraShakeDuration = .2f;

    [Space, SerializeField]
    private LayerMask team1KillLayerMask;
    [SerializeField]
    private LayerMask team2KillLayerMask;
    [SerializeField]
    private LayerMask destroyableLayer;

    protected Vector2 lastHitPosition;
    /// <summary>
    /// Reused across calls so Kill allocates nothing; the non-allocating overlap query fills at
    /// most these 128 slots.
    /// </summary>
    private Collider2D[] hitedCollidersArray = new Collider2D[128];

    public KillZone() { }
    /// <summary>
    /// Copies sizes, damages, shake strengths and layer masks from a configured instance;
    /// canDestroyDestroyable, type, maxKillPerHit and the shake durations keep their field
    /// defaults.
    /// </summary>
    public KillZone(KillZone prefab)
    {
        normalSize = prefab.NormalSize;
        giantSize = prefab.GiantSize;
        normalDamage = prefab.NormalDamage;
        giantDamage = prefab.GiantDamage;
        shakePower = prefab.ShakePower;
        smallShakePower = prefab.SmallShakePower;
        shakeMultiplyer = prefab.ShakePowerMultiplyer;
        team1KillLayerMask = prefab.Team1KillLayerMask;
        team2KillLayerMask = prefab.Team2KillLayerMask;
        destroyableLayer= prefab.DestroyableLayer;
    }

    public void Kill(Vector2 position, bool canDie, bool team1Explosion, bool dontKillTeammates, bool isGiant, bool isVisible)
    {
        // Stored before any target is handled because TargetHited overrides use it as the blast
        // origin.
        lastHitPosition = position;

        float shakeModifyer;
        Vector2 size;
        int damage;

        if (isGiant)
        {
            shakeModifyer = 1.3f;
            size = giantSize;
            damage = giantDamage;
        }
        else
        {
            shakeModifyer = 1f;
            size = normalSize;
            damage = normalDamage;
        }

        int layerMask;

        // Destroyables are always in the mask; dontKillTeammates drops the exploding team's own
        // layer, e.g. a team 1 blast with it set hits only team 2 soldiers and destroyables.
        if (team1Explosion)
        {
            if (dontKillTeammates)
                layerMask = destroyableLayer.value | team2KillLayerMask.value;
            else
                layerMask = destroyableLayer.value | team1KillLayerMask.value | team2KillLayerMask.value;
        }
        else
        {
            if (dontKillTeammates)
                layerMask = destroyableLayer.value | team1KillLayerMask.value;
            else
                layerMask = destroyableLayer.value | team1KillLayerMask.value | team2KillLayerMask.value;
        }

        int hitedCollidersCount = Physics2D.OverlapCapsuleNonAlloc(position, size, CapsuleDirection2D.Horizontal, 0, hitedCollidersArray, layerMask);

        // Extra colliders past the cap are simply not visited; the buffer order decides which ones
        // are handled.
        if(hitedCollidersCount > maxKillPerHit)
        {
            hitedCollidersCount = maxKillPerHit;
        }

        KillSoldiersArray(hitedCollidersArray, hitedCollidersCount, canDie, damage, position, team1Explosion);

        // Visible blasts use shakePower with the in-camera duration, others smallShakePower with
        // the off-camera duration; giant blasts scale either by 1.3.
        if (isVisible)
            MoveCamera.instance.AddToShakeCamera(shakePower * shakeModifyer, inCameraShakeDuration, 4f, .5f);
        else
            MoveCamera.instance.AddToShakeCamera(smallShakePower * shakeModifyer, offCameraShakeDuration, 4f, .5f);
    }

    private void KillSoldiersArray(Collider2D[] hitedTargets, int hitCount, bool canKill, int damage, Vector2 position, bool team1Explosion)
    {
        for (int i = 0; i < hitCount; i++)
        {
            var target = hitedTargets[i];

            // Soldier hit zones are tagged colliders whose parent holds the Killable; a tagged
            // collider is never treated as a destroyable, even if it carries one.
            if (target.CompareTag("ActiveZone"))
            {
                Killable targetKillable = target.transform.parent.GetComponent<Killable>();
                TargetHited(targetKillable, canKill, damage);
            }
            else if(canDestroyDestroyable && target.GetComponent<Destroyable>())
            {
                target.GetComponent<Destroyable>().Eliminate(position, team1Explosion);
            }
        }
    }

    protected virtual void TargetHited(Killable target, bool canKill, int damage)
    {
        // Damage 1 gives force 1; any other damage, such as the default giant damage 2, gives 1.5.
        float forceMultiplyer = (damage == 1) ? 1 : 1.5f;

        target.DiedByExplosion(lastHitPosition, forceMultiplyer, Killable.DiedBy.Explosion, true);
        target.Exploded(damage, canKill);
    }
}
