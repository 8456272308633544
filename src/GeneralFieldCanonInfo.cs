/*
 * Defines one field cannon type: its description, movement and reload values, targeting ranges,
 * sprites, smoke offset, and weapon with shrapnel settings. Each value is read through a getter.
 * UID is the only settable member, and it is not serialized.
 */
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(fileName = "New Field Canon Info", menuName = "Managers/Squad/Field Canon Info")]
public class GeneralFieldCanonInfo : ScriptableObject, IDescriptable
{
    [SerializeField] private DescriptionSO description;

    [Space]
    [SerializeField] private FieldCanonType canonType;
    [SerializeField] private int reloadTime = 20;

    [Space]
    [SerializeField] private float moveSpeed;

    [Space]
    [MinMaxSlider(0f, 80f)]
    [SerializeField] private Vector2 shootDistanceRange;

    [MinMaxSlider(-30f, 30f)]
    [SerializeField] private Vector2 addToTargetDistanceRange = new Vector2(5, 10);

    [MinMaxSlider(-10f, 10f)]
    [SerializeField] private Vector2 addToTargetY = new Vector2(-2, 2);

    [Space]
    [SerializeField] private Sprite topSprite;
    [SerializeField] private Sprite deadCanon;

    [Space]
    [SerializeField] private Vector2 canonSmokeOffset = new Vector2(2f, 0.81f);

    [Header("Weapon Type")]
    [SerializeField] private FieldCanonWeapon weapon = FieldCanonWeapon.Shrapnel;
    [Header("Shrapnel Info")]
    [SerializeField] private int minSrapnelCount;
    [SerializeField] private int maxShrapnelCount = 10;
    [SerializeField] private int samplesCount = 15;

    private Vector3Int uid;
    public Vector3Int UID { get => uid; set => uid = value; }
    public FieldCanonType CanonType => canonType;
    public float MoveSpeed => moveSpeed;
    public int ReloadTime => reloadTime;
    public Vector2 ShootDistanceRange => shootDistanceRange;
    public Vector2 AddToTargetDistanceRange => addToTargetDistanceRange;
    public Vector2 AddToTargetY => addToTargetY;
    public Sprite TopSprite => topSprite;
    public Sprite DeadCanon => deadCanon;
    public Vector2 CanonSmokeOffset => canonSmokeOffset;

    public FieldCanonWeapon Weapon => weapon;
    public int MinSrapnelCount => minSrapnelCount;
    public int MaxShrapnelCount => maxShrapnelCount;
    public int SamplesCount => samplesCount;

    public DescriptionSO AllInfo => description;
}
