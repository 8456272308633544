/// <summary>
/// Extends IUpdate with a read-only Completed flag and a settable Executing flag.
/// </summary>
public interface IUpdateCompletable : IUpdate {
    bool Completed { get; }
    bool Executing { get; set; }
}
