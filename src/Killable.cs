using UnityEngine;

/// <summary>
/// Anything that can be hit and die: soldiers, civilians, canons, bases and their parts. Hits come
/// in through the virtual entry points; a kind that does not override one dies on it.
/// </summary>
public abstract class Killable : MonoBehaviour
{
    /// <summary>
    /// The first four causes throw the body away from explosionPosition. Other and SpikesOrTrap
    /// (above 3) leave the body where it falls.
    /// </summary>
    public enum DiedBy
    {
        Explosion,
        Grenade,
        Shrapnel,
        Cow,
        Other,
        SpikesOrTrap
    }

    [HideInInspector]
    public bool IsAlive = true;
    [HideInInspector]
    public bool IsMoving;
    [HideInInspector]
    public bool HasFullCover;

    public float BayonetSkill;
    public bool IgnoreBayonet;

    [Header("Шансы выжить")]
    public int AddChanceToSurviveByShoot;
    public int CoverChanceToSurvive;
    public int MovingChanceToSurvive;

    [SerializeField] protected DeathType ignoreDeath;
    [SerializeField] private bool canFlyByExplosion = true;

    protected DiedBy deathCause = DiedBy.Other;
    protected Vector2 explosionPosition;
    protected float explosionPower;
    protected bool addRandomToDirection;

    public DeathType IgnoreDeath => ignoreDeath;
    protected bool CanFlyByExplosion => canFlyByExplosion;

    public virtual Vector2 Position
    {
        get => transform.position;
        set => transform.position = value;
    }

    public virtual float PositionX => transform.position.x;

    public void SetDeathCause(DiedBy cause)
    {
        deathCause = cause;
    }

    /// <summary>
    /// Only records where the blast came from and how hard. The hit itself (Exploded, ShrapnelHit
    /// ...) follows and decides whether the target dies.
    /// </summary>
    public void DiedByExplosion(Vector2 position, float power, DiedBy cause, bool addRandomToDirection)
    {
        explosionPosition = position;
        explosionPower = power;
        deathCause = cause;
        this.addRandomToDirection = addRandomToDirection;
    }

    /// <summary>
    /// Only Other is sent over the network yet, so every explosion death is reported as Other.
    /// </summary>
    protected DeathCaseForNetwok GetExplosionDeathCase(float positionX, float explosionPositionX, float power)
    {
        return DeathCaseForNetwok.Other;
    }

    public virtual void Kill()
    {
        IsAlive = false;
    }

    public virtual void Shooted(bool canBeKilled)
    {
        if (canBeKilled && IsAlive)
            Kill();
    }

    public virtual void Exploded(int damage, bool canBeKilled)
    {
        Shooted(canBeKilled);
    }

    public virtual void ExplodedByGrenade(bool canBeKilled)
    {
        Shooted(canBeKilled);
    }

    public virtual void ShrapnelHit(bool byCanon, bool canBeKilled)
    {
        Shooted(canBeKilled);
    }

    public virtual void BayonetHited(bool canBeKilled)
    {
        Shooted(canBeKilled);
    }

    /// <summary>
    /// Taken off a shooter's chance to hit; a negative value makes the target easier to hit.
    /// </summary>
    public virtual int CalculateExtraChanceToLive()
    {
        return 0;
    }
}
