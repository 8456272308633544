/// <summary>
/// An item that takes over all values of another of its kind.
/// </summary>
public interface ICopyable<T>
{
    void SetByCopyFrom(T source);
}
