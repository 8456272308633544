using System;

/// <summary>
/// What a field cannon's shot does where it lands. Tested with HasFlag, so each value is its own
/// bit.
/// </summary>
[Flags]
public enum FieldCanonWeapon
{
    Shrapnel = 1,
    Explosion = 2
}
