/// <summary>
/// Ground surface of the battlefield. The value indexes the ground sprite containers of the
/// environment manager, so the order must follow that array.
/// </summary>
public enum GroundType
{
    Grass,
    PavingStoneSmallPits
}
