using System;
using UnityEngine;

/// <summary>
/// Burning flame effect; ShootsManager.ShowFire plays the pooled flames by size. Scenery keeps the
/// sizes it may burn with as TypeFlagged and draws one of them per flame.
/// </summary>
public class Fire : MonoBehaviour
{
    /// <summary>
    /// Flame size. The value indexes the environment's fire pits, so the order must follow that
    /// array.
    /// </summary>
    public enum Type
    {
        Small,
        Medium,
        Big
    }

    /// <summary>
    /// A set of sizes, one bit per Type value (bit = 1 << (int)Type).
    /// </summary>
    [Flags]
    public enum TypeFlagged
    {
        Small = 1 << (int)Type.Small,
        Medium = 1 << (int)Type.Medium,
        Big = 1 << (int)Type.Big
    }

    public static bool TypeFlaggedIsEmpty(TypeFlagged types)
    {
        return types == 0;
    }

    /// <summary>
    /// One of the sizes in the set, each equally likely. An empty set gives Small.
    /// </summary>
    public static Type TypeFlaggedToRandomType(TypeFlagged types)
    {
        int count = 0;
        for (int i = 0; i <= (int)Type.Big; i++)
        {
            if (((int)types & (1 << i)) != 0)
            {
                count++;
            }
        }
        int chosen = UnityEngine.Random.Range(0, count);
        for (int i = 0; i <= (int)Type.Big; i++)
        {
            if (((int)types & (1 << i)) != 0)
            {
                if (chosen == 0)
                {
                    return (Type)i;
                }
                chosen--;
            }
        }
        return Type.Small;
    }
}
