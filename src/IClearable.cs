/// <summary>
/// Contract for objects exposing one parameterless Clear method with no return value.
/// </summary>
public interface IClearable {
    void Clear();
}
