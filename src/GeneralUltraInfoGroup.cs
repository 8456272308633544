/*
 * Groups ultra attack info assets for generic access through InfoGroupBase and typed access by
 * index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Ultra Info Group", menuName = "Managers/Squad/Ultra Info Group")]
public class GeneralUltraInfoGroup : InfoGroupBase
{
    [SerializeField] GeneralUltraInfo[] ultraAttacks;

    public override IDescriptable[] Descriptions => ultraAttacks;

    public GeneralUltraInfo GetInfoByIndex(int index)
    {
        return ultraAttacks[index];
    }
}
