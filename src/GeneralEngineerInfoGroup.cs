/*
 * Exposes engineer info assets through the shared InfoGroupBase count and indexer, plus a typed
 * lookup by index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Engineer Info Group", menuName = "Managers/Squad/Engineer Info Group")]
public class GeneralEngineerInfoGroup : InfoGroupBase
{
    [SerializeField] GeneralEngineerInfo[] engineers;

    public override IDescriptable[] Descriptions => engineers;

    public GeneralEngineerInfo GetInfoByIndex(int index)
    {
        return engineers[index];
    }
}
