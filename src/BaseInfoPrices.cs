/*
 * Stores the wood and money exchange amounts and the wood cost of a base repair as an editable
 * asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewBaseInfoPrices", menuName = "Managers/BaseInfoPriceList")]
public class BaseInfoPrices : ScriptableObject
{
    public int woodCountToMoney = 50;
    public int moneyCountFromWood = 10;

    [Space]
    public int moneyCountToWood = 10;
    public int woodCountFromMoney = 35;

    [Space]
    public int BaseRepairPriceWood = 500;
}
