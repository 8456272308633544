/// <summary>
/// An item that returns to its empty state when its slot is freed.
/// </summary>
public interface IResetable
{
    void Reset();
}
