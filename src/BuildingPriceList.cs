/*
 * Lists two integer prices for each buildable item, an M field and a W field, editable as an
 * asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewBuildingPriceList", menuName = "Managers/BuildingPriceList")]
public class BuildingPriceList : ScriptableObject
{
    /// <summary>
    /// All prices default to zero until they are set in the inspector.
    /// </summary>
    public int gabionM;
    public int gabionW;
    [Space]
    public int spikeM;
    public int spikeW;
    [Space]
    public int trapM;
    public int trapW;
    [Space]
    public int sandbagM;
    public int sandbagW;
    [Space]
    public int garbageM;
    public int garbageW;
    [Space]
    public int unmineFieldM;
    public int unmineFieldW;
}
