/*
 * Holds all squad info assets, starting as an empty array, and exposes them generically and by
 * index.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "New Squad Soldiers Info Group", menuName = "Managers/Squad/Sprite Soldiers Info Group")]
public class GeneralSquadInfoGroup : InfoGroupBase
{
    [SerializeField] GeneralSquadInfo[] allSquadInfo = Array.Empty<GeneralSquadInfo>();

    public override IDescriptable[] Descriptions => allSquadInfo;

    /// <summary>
    /// Throws IndexOutOfRangeException for any index outside 0 to Length - 1.
    /// </summary>
    public GeneralSquadInfo GetByIndex(int index)
    {
        return allSquadInfo[index];
    }
}
