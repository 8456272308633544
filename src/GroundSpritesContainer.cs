/*
 * Editor-created asset holding ground-effect sprites and height limits for each pit kind. It hands
 * out random projectile, hit and shrapnel sprites, and picks pit sprites and limits by pit type
 * and by whether the pit is giant.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "new Ground Sprites Container", menuName = "Managers/GroundSpritesContainer")]
public class GroundSpritesContainer : ScriptableObject
{
    [SerializeField] private Sprite[] flyingProjectiles;
    [SerializeField] private SpriteAnimatorController[] projectileHits;
    [SerializeField] private Sprite shadow;

    [Space]
    [SerializeField] private Sprite[] canonShrapnelHits;

    [Space]
    [SerializeField] private Sprite[] normalPits; //0 - полная воронка, 1 - воронка со слоем грязи, 2 - только воронка без слоя грязи
    [SerializeField] private Sprite[] giantPits; //0 - обожженная земля(место для полной воронки), 1 - воронка со слоем грязи, 2 - только воронка без слоя грязи
    [Space]
    [SerializeField] private float normalPitFullDirtMaxHegiht;
    [SerializeField] private float normalPitHalfDirtMaxHegiht;
    [SerializeField] private float normalPitOnlyMaxHeight;
    [Space]
    [SerializeField] private float giantPitFullDirtMaxHegiht;
    [SerializeField] private float giantPitHalfDirtMaxHegiht;
    [SerializeField] private float giantPitOnlyMaxHeight;

    public Sprite RandomProjectile { get { return flyingProjectiles.RandomItem(); } }
    public SpriteAnimatorController RandomProjectileHitController { get { return projectileHits.RandomItem(); } }
    public Sprite Shadow { get { return shadow; } }

    public Sprite RandomCanonShrapnelHit { get { return canonShrapnelHits.RandomItem(); } }

    /// <summary>
    /// Each of these getters only chooses between the giant and normal value of one configured
    /// limit.
    /// </summary>
    public float MaxHeightForNormalPit(bool isGiant)
    {
        return isGiant ? giantPitFullDirtMaxHegiht : normalPitFullDirtMaxHegiht;
    }

    public float MaxHeightForHalfPit(bool isGiant)
    {
        return isGiant ? giantPitHalfDirtMaxHegiht : normalPitHalfDirtMaxHegiht;
    }

    public float MaxHeightForPitOnly(bool isGiant)
    {
        return isGiant ? giantPitOnlyMaxHeight : normalPitOnlyMaxHeight;
    }

    /// <summary>
    /// HalfDirt maps to index 1 and OnlyPit to index 2; any other PitType value falls back to index
    /// 0.
    /// </summary>
    public Sprite GetPit(PitType pitType, bool isGiant)
    {
        if (isGiant)
        {
            switch (pitType)
            {
                case PitType.HalfDirt:
                    return giantPits[1];
                case PitType.OnlyPit:
                    return giantPits[2];
                default:
                    return giantPits[0];
            }
        }

        switch (pitType)
        {
            case PitType.HalfDirt:
                return normalPits[1];
            case PitType.OnlyPit:
                return normalPits[2];
            default:
                return normalPits[0];
        }
    }
}
