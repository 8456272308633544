using System;

public static class EnumHelper
{
    /// <summary>
    /// How many values the enum declares.
    /// </summary>
    public static int GetItemsCount<TEnum>() where TEnum : Enum
    {
        return Enum.GetValues(typeof(TEnum)).Length;
    }
}
