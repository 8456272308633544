using System.Collections.Generic;

/// <summary>
/// The Sort of SquadEngineer's traps, kept apart so the other sorts build without it.
/// </summary>
public static partial class Sort
{
    public static void TrapsToDisable(List<TrapToDisable> list, int lo, int hi)
    {
        QuickSort(list, lo, hi, trap => trap.xPos);
    }
}
