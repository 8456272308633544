/// <summary>
/// Kind of field cannon. The value indexes GeneralFieldCanonInfoGroup's canon list, so the order
/// must follow that array.
/// </summary>
public enum FieldCanonType
{
    StandartShrapnel,
    FarExplode
}
