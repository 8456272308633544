/// <summary>
/// Something identified by an enum value, given as its int.
/// </summary>
public interface IEnumInt
{
    int EnumAsInt { get; }
}
