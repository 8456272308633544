/*
 * Asset pairing one hill prefab with the sprites available for hills.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "HillsManager", menuName = "Managers/HillsManager")]
public class HillsSO : ScriptableObject
{
    public GameObject HillPrefab;

    public Sprite[] HillSprites;

}
