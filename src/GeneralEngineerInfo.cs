/*
 * Engineer asset holding a move speed range, set with a min-max slider between 1 and 8, an
 * additional survival chance, a description asset and an animator controller.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Engineer Info", menuName = "Managers/Squad/Engineer Info")]
public class GeneralEngineerInfo : ScriptableObject, IDescriptable
{
    public Vector3Int UID
    {
        get => uid;
        set => uid = value;
    }
    
    public DescriptionSO AllInfo => description;
    public RuntimeAnimatorController AnimatorController => animatorController;
    public float AdditionalChanceToSurvive => additionalChanceToSurvive;

    public Vector2 MoveSeedRange => moveSeedRange;
    
    [Space]
    [SerializeField, NaughtyAttributes.MinMaxSlider(1f, 8f)] 
    private Vector2 moveSeedRange = new Vector2(3.9f, 4.1f);

    [SerializeField] private float additionalChanceToSurvive = 10;
    
    [SerializeField] private DescriptionSO description = null;

    [Space]
    [SerializeField] private RuntimeAnimatorController animatorController = null;

    /// <summary>
    /// Not serialized, so it keeps only what was assigned during the current run.
    /// </summary>
    private Vector3Int uid;
}
