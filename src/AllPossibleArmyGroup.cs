/*
 * Holds the serialized list of selectable army groups and one artillery squad entry. Each group
 * has rows of info groups. The first read of either array property stamps every item in every row
 * with a UID of (group index, row index, item index), and then sets a flag so this happens once
 * per instance. GetDescriptionByUID reads that triple back as array indices. The type lookups scan
 * groups, then rows, in array order.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New All Army Info Group", menuName = "Managers/Squad/All Possible Army")]
public class AllPossibleArmyGroup : ScriptableObject
{
    /// <summary>
    /// Returns the serialized array itself, so any change a caller makes alters this asset's data.
    /// </summary>
    public ArmySelector.SelectableGroup[] AllArmy_NOT_COPY
    {
        get
        {
            if (!uidSeted)
                SetUID();

            return allArmy;
        }
    }
    public ArmySelector.SelectableGroup[] AllArmyCopy
    {
        get
        {
            if (!uidSeted)
                SetUID();

            // Each slot holds the result of Copy() for that group, so replacing slots in the
            // returned array leaves allArmy untouched.
            var copy = new ArmySelector.SelectableGroup[allArmy.Length];
            for (int i = 0; i < copy.Length; i++)
                copy[i] = allArmy[i].Copy();

            return copy;
        }
    }

    public GeneralSquadInfo ArtillerySquad => artillerySquad;

    [SerializeField] private ArmySelector.SelectableGroup[] allArmy = null;

    [Space]
    [SerializeField] private GeneralSquadInfo artillerySquad = null;
    
    private bool uidSeted = false;

    public IDescriptable GetDescriptionByUID(Vector3Int uid)
    {
        // x picks the group, y the row and z the item. For example, (1,0,2) is item 2 of row 0 in
        // group 1. This lookup does not trigger SetUID itself.
        return allArmy[uid.x].rows[uid.y].Descriptions[uid.z];
    }

    public T GetGroupOfType<T>() where T : InfoGroupBase
    {
        foreach (ArmySelector.SelectableGroup selectableGroup in allArmy)
        {
            foreach (InfoGroupBase group in selectableGroup.rows)
            {
                if (group is T target)
                    return target;
            }
        }

        // Gives null when no row in any group is of type T.
        return default;
    }
    
    public List<T> GetGroupsListOfTypeAlloc<T>() where T : InfoGroupBase
    {
        // A new list is allocated on every call, with an initial capacity of 16.
        var groupsList = new List<T>(16);
        
        foreach (ArmySelector.SelectableGroup selectableGroup in allArmy)
        {
            foreach (InfoGroupBase group in selectableGroup.rows)
            {
                if (group is T target)
                    groupsList.Add(target);
            }
        }

        return groupsList;
    }

    private void SetUID()
    {
        for (int i = 0; i < allArmy.Length; i++)
        {
            ArmySelector.SelectableGroup selectableGroup = allArmy[i];
            for (int j = 0; j < selectableGroup.rows.Length; j++)
            {
                InfoGroupBase group = selectableGroup.rows[j];
                for (int k = 0; k < group.ItemsCount; k++)
                    group[k].UID = new Vector3Int(i, j, k);
            }
        }

        uidSeted = true;
    }
}
