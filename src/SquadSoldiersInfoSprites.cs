/*
 * Holds the animator controllers and body sprites needed to draw a squad's privates, officer, flag
 * bearer and musician. Most members just return a field. PvtFlyBodyFront falls back to PvtFlyBody
 * when no front sprite is set. GetSoldierAnimatorByHp picks a controller for each hit-point count
 * and falls back to the default controller.
 */
using UnityEngine;

/// <summary>
/// Информация нужная для отрисовки отряда, офицера, музыканта и другого
/// </summary>
[CreateAssetMenu(fileName = "New Squad Soldiers Info", menuName = "Managers/Squad/Sprite Soldiers Info")]
public class SquadSoldiersInfoSprites : ScriptableObject
{
    [Header("Soldier Controllers")]
    [SerializeField] private SpriteAnimatorController soldierController;
    /// <summary>
    /// Element i is used for a soldier with i + 1 hit points.
    /// </summary>
    [SerializeField] private SpriteAnimatorController[] soldierControllersHp;
    [SerializeField] private RuntimeAnimatorController officerController;
    [SerializeField] RuntimeAnimatorController flagManController;
    [SerializeField] RuntimeAnimatorController fleitManController;

    [Space]
    [Header("Pvt Dead Bodies")]
    [SerializeField] private Sprite[] pvtDeadSprites;

    [Header("Pvt Fly Body")]
    [SerializeField] private Sprite pvtFlyBody;
    [SerializeField] private Sprite pvtFlyBodyFront;

    [Header("Officer Dead Bodies")]
    [SerializeField] private Sprite[] officerDeadBodies;

    [Header("FlagMan Dead Body")]
    [SerializeField] private Sprite flagManDeadBody;

    [Header("FleitMan Dead Body")]
    [SerializeField] private Sprite fleitManDeadBody;


    [Header("Old Unity Soldier Animator")]
    [SerializeField]
    private RuntimeAnimatorController oldUnityAnimatorSoldierController;
    /// <summary>
    /// Контроллер пехоты
    /// </summary>
    public SpriteAnimatorController SoldierPvtController => soldierController;

    /// <summary>
    /// Контроллер офицера
    /// </summary>
    public RuntimeAnimatorController OfficerController => officerController;
    /// <summary>
    /// Контроллер знаменосца
    /// </summary>
    public RuntimeAnimatorController FlagManController => flagManController;
    /// <summary>
    /// Контроллер горниста
    /// </summary>
    public RuntimeAnimatorController FleitManController => fleitManController;
    /// <summary>
    /// Спрайт пехоты летящего тела
    /// </summary>
    public Sprite PvtFlyBody => pvtFlyBody;
    /// <summary>
    /// Спрайт пехоты в летящем состоянии с другой стороны
    /// </summary>
    public Sprite PvtFlyBodyFront => pvtFlyBodyFront == null ? pvtFlyBody : pvtFlyBodyFront;
    /// <summary>
    /// Спрайт убитого знаменосца
    /// </summary>
    public Sprite FlagManDeadBody => flagManDeadBody;
    /// <summary>
    /// Спрайт убитого горниста
    /// </summary>
    public Sprite FleitManDeadBody => fleitManDeadBody;

    public RuntimeAnimatorController OldUnityAnimatorSoldierController => oldUnityAnimatorSoldierController;
    /// <summary>
    /// Maps hp to index hp - 1. With two entries, hp 1 gives element 0, while hp 3 gives index 2,
    /// which is past the end, so soldierController is returned. A null array also falls back to
    /// soldierController. hp must be at least 1: a negative index passes the check, and the array
    /// access throws IndexOutOfRangeException.
    /// </summary>
    public SpriteAnimatorController GetSoldierAnimatorByHp(int hp)
    {
        int hpIndex = hp - 1;

        if (soldierControllersHp == null || hpIndex >= soldierControllersHp.Length)
            return soldierController;

        return soldierControllersHp[hpIndex];
    }

    /// <summary>
    /// There is no bounds check here, and the same holds for GetOfficerDeadBody, so an index
    /// outside the array throws.
    /// </summary>
    public Sprite GetPvtSoldierDeadBody(int index)
    {
        return pvtDeadSprites[index];
    }

    public Sprite GetOfficerDeadBody(int index)
    {
        return officerDeadBodies[index];
    }
}
