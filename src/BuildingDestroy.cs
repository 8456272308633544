using UnityEngine;

/// <summary>
/// A town building: each hit shows its next damaged sprite from the environment manager; at the
/// last one the building stops taking hits. The number in a type's name is its count of sprites.
/// </summary>
public class BuildingDestroy : Destroyable
{
    public enum BuildingType
    {
        Yellow3,
        Red3,
        RedLong4,
        Grey3,
        Grey4,
        GreyFlat4
    }

    [SerializeField] private BuildingType buildingType;

    private SpriteRenderer spriteRenderer;
    private int damage;

    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = EnviormentManager.instance.GetDestroyedBuildingSprite(damage, buildingType);
    }

    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        damage++;
        spriteRenderer.sprite = EnviormentManager.instance.GetDestroyedBuildingSprite(damage, buildingType);

        if (damage >= StatesCount(buildingType) - 1)
        {
            Destroy(GetComponent<Collider2D>());
            Destroy(this);
        }
    }

    private static int StatesCount(BuildingType type)
    {
        switch (type)
        {
            case BuildingType.RedLong4:
            case BuildingType.Grey4:
            case BuildingType.GreyFlat4:
                return 4;
            default:
                return 3;
        }
    }
}
