using UnityEngine;

/// <summary>
/// Общая информация по одному солдату, независимо каков он сейчас. 
/// В зависимости от линейного или не линейного отношения к отряду, будет браться контроллер Unity или спрайтовый
/// </summary>
[CreateAssetMenu(fileName = "New Soldier Info", menuName = "Managers/Soldier Info")]
public class SoldierSpritesInfo : ScriptableObject
{
    [SerializeField] private RuntimeAnimatorController unityAnimatorController;
    [SerializeField] private SpriteAnimatorController spriteAnimatorController;

    [Space]

    [SerializeField] private Sprite flyBody;
    [SerializeField] private Sprite flyBodyFront;
    
    [Space]

    [SerializeField] private Sprite[] deadBody;

    public RuntimeAnimatorController UnityAnimatorController => unityAnimatorController;
    public SpriteAnimatorController SpriteAnimatorController => spriteAnimatorController;
    public Sprite FlyBody => flyBody;
    /// <summary>
    /// Falls back to the side sprite when no front sprite is set. Unity's null check also catches a
    /// missing asset reference.
    /// </summary>
    public Sprite FlyBodyFront => flyBodyFront == null ? flyBody : flyBodyFront;
    /// <summary>
    /// Throws when no dead bodies are assigned.
    /// </summary>
    public Sprite FirstDeadBody => deadBody[0];

    public Sprite GetDeadBodyByIndex(int index)
    {
        return deadBody[index];
    }
}
