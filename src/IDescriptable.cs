using UnityEngine;

/// <summary>
/// A unit description asset: its description and its place (group, row, item) in the army lists.
/// </summary>
public interface IDescriptable
{
    DescriptionSO AllInfo { get; }
    Vector3Int UID { get; set; }
}
