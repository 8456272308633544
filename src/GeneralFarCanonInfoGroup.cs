/*
 * Groups far cannon info assets for generic access through InfoGroupBase and typed access by
 * index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Far Canon Info Group", menuName = "Managers/Squad/Far Canon Info Group")]
public class GeneralFarCanonInfoGroup : InfoGroupBase
{
    [SerializeField] GeneralFarCanonInfo[] allFarCanons;

    /// <summary>
    /// The array is returned as is, not copied. Through array covariance, writing any other
    /// IDescriptable type into it throws ArrayTypeMismatchException.
    /// </summary>
    public override IDescriptable[] Descriptions => allFarCanons;

    public GeneralFarCanonInfo GetInfoByIndex(int index)
    {
        return allFarCanons[index];
    }
}
