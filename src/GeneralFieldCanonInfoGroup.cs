/*
 * Holds every field cannon info asset plus shared bottom sprites, wheels and allowed top colors.
 * Entries can be looked up by position or by FieldCanonType.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "New Field Canon Info Group", menuName = "Managers/Squad/Field Canon Info Group")]
public class GeneralFieldCanonInfoGroup : InfoGroupBase
{
    [SerializeField] GeneralFieldCanonInfo[] allFieldCanonInfo = Array.Empty<GeneralFieldCanonInfo>();

    [Space]
    [SerializeField] Sprite[] bottomSprites;
    [SerializeField] Sprite[] wheels;
    [SerializeField] Color[] aviableTopColors;

    public Sprite[] BottomSprites => bottomSprites;
    public Sprite[] Wheels => wheels;
    public Color[] AviableTopColors => aviableTopColors;

    public override IDescriptable[] Descriptions => allFieldCanonInfo;

    public GeneralFieldCanonInfo GetInfoByIndex(int index)
    {
        return allFieldCanonInfo[index];
    }

    /// <summary>
    /// Searches linearly and returns the first entry whose CanonType matches, or null when none
    /// does.
    /// </summary>
    public GeneralFieldCanonInfo GetInfoByEnum(FieldCanonType fieldCanonType)
    {
        foreach (GeneralFieldCanonInfo fieldCanon in allFieldCanonInfo)
        {
            if (fieldCanon.CanonType == fieldCanonType)
                return fieldCanon;
        }

        return null;
    }

    public Sprite GetCanonTopByEnum(FieldCanonType fieldCanonType)
    {
        // Uses the enum's integer value as an array index, so the array must be ordered by
        // FieldCanonType. For example, a type with value 2 reads element 2's TopSprite, whatever
        // that element's own CanonType is.
        return allFieldCanonInfo[(int)fieldCanonType].TopSprite;
    }
}
