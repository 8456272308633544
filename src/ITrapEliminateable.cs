/// <summary>
/// A trap that de-mining can disarm.
/// </summary>
public interface ITrapEliminateable
{
    void DisableTrap();
}
