/// <summary>
/// A pooled prefab instance that is initialized once right after it is created.
/// </summary>
public interface IInitializeable
{
    void Initialize();
}
