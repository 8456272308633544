/*
 * Holds the set of cloud sprites as one editable asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CloudsManager", menuName = "Managers/CloudsManager")]
public class CloudsSO : ScriptableObject
{
    public Sprite[] Clouds;
}
