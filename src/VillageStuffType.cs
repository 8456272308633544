/// <summary>
/// Village props that have a destroyed sprite.
/// </summary>
public enum VillageStuffType
{
    ShopFront,
    ShopSide,
    BoxOne,
    BoxThree,
    ColumnWooden,
    TimberOneFront,
    TimberThreeFront,
    TimberOneSide,
    TimberThreeSide,
    HaystackSmall,
    HaystackBig,
    BenchFront,
    WellWoodenCircle,
    WellStoneCircle,
    WellWoodenBox,
    Shadoof,
    CityLamp,
    TentSide,
    TentFront
}
