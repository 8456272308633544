using UnityEngine;

/// <summary>
/// Kind of explosion pit: with a full layer of thrown-out dirt, with half of it, or the bare pit.
/// </summary>
public enum PitType
{
    FullDirt,
    HalfDirt,
    OnlyPit
}

/// <summary>
/// Picks the pit sprite for a height on the field: pits near the bottom of the field show all
/// their dirt, higher (farther) ones less of it, by the height limits of the ground's sprite
/// container.
/// </summary>
public static class Pit
{
    public static Sprite GetSpriteByPosition(float positionY, bool isGiant, GroundType groundType)
    {
        GroundSpritesContainer container = EnviormentManager.instance.GetGroundSpritesContainer(groundType);

        if (positionY <= container.MaxHeightForNormalPit(isGiant))
        {
            return container.GetPit(PitType.FullDirt, isGiant);
        }
        if (positionY <= container.MaxHeightForHalfPit(isGiant))
        {
            return container.GetPit(PitType.HalfDirt, isGiant);
        }
        return container.GetPit(PitType.OnlyPit, isGiant);
    }
}
