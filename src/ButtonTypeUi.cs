/*
 * Exposes a serialized button type as an int so instances can be sorted by that enum's numeric
 * value.
 */
using UnityEngine;

public class ButtonTypeUi : MonoBehaviour, IEnumInt, System.IComparable<ButtonTypeUi>
{
    [SerializeField]
	private AviableSoldiers.ButtonType buttonType;

    public AviableSoldiers.ButtonType ButtonType => buttonType;
    public int EnumAsInt => (int)buttonType;

    public int CompareTo(ButtonTypeUi other)
    {
        return EnumAsInt.CompareTo(other.EnumAsInt);
    }
}
