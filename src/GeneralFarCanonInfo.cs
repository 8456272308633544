/*
 * Describes one far cannon entry: its description asset and how many cannons it has.
 */
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(fileName = "New Far Canon Info", menuName = "Managers/Squad/Far Canon Info")]
public class GeneralFarCanonInfo : ScriptableObject, IDescriptable
{
    [SerializeField] private DescriptionSO description;

    [Space]
    [SerializeField] private int canonsCount;

    /// <summary>
    /// This field is not serialized, so UID is zero after each load and holds only what runtime
    /// code sets through the property.
    /// </summary>
    private Vector3Int uid;
    public Vector3Int UID { get => uid; set => uid = value; }
    public DescriptionSO AllInfo => description;

    public int CanonsCount => canonsCount;
}
