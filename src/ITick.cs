/// <summary>
/// A task AllSquadsController runs once per tick.
/// </summary>
public interface ITick
{
    void Tick();
}
