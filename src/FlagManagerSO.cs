/*
 * Asset holding, for each side, a flag animator controller and an empty-flag sprite.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StandartFlagManager", menuName = "Managers/FlagsManager")]
public class FlagManagerSO : ScriptableObject
{
    public RuntimeAnimatorController French;
    public RuntimeAnimatorController Russian;
    public Sprite FrenchEmpty;
    public Sprite RussianEmpty;
}
