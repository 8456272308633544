/*
 * Describes one ultra attack: its description, its UltraType, which defaults to None, and a prefab
 * reference.
 */
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(fileName = "New Ultra Info", menuName = "Managers/Squad/Ultra Info")]
public class GeneralUltraInfo : ScriptableObject, IDescriptable
{
    [SerializeField] private DescriptionSO description;

    [Space]
    [SerializeField] private UltraType ultraType = UltraType.None;

    [SerializeField] private UltraBase ultraPrefab;

    /// <summary>
    /// UID is runtime-only. It is not serialized, so it is zero after each load.
    /// </summary>
    private Vector3Int uid;
    public Vector3Int UID { get => uid; set => uid = value; }
    public DescriptionSO AllInfo => description;
    public UltraType UltraType => ultraType;
}
