/*
 * Asset of sprites for scenery props such as shops, boxes, timber, haystacks, wells, a city lamp
 * and destroyed tents. It has no logic and is reached through the stuff field of the environment
 * asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StandartStuffManager", menuName = "Managers/StuffManager")]
public class StuffManagerSO : ScriptableObject
{
    public Sprite ShopFront;
    public Sprite ShopSide;

    public Sprite BoxOne;
    public Sprite BoxThree;

    public Sprite ColumnWooden;

    public Sprite TimberOneFront;
    public Sprite TimberThreeFront;
    public Sprite TimberOneSide;
    public Sprite TimberThreeSide;

    public Sprite HaystackSmall;
    public Sprite HaystackBig;
    public Sprite BenchFront;

    public Sprite WellWoodenCircle;
    public Sprite WellStoneCircle;
    public Sprite WellWoodenBox;
    public Sprite Shadoof;
    public Sprite CityLamp;
    public Sprite TentSideDestroyed;
    public Sprite TentFrontDestroyed;

}
