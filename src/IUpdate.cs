/// <summary>
/// Contract for objects advanced by calling Update with an elapsed-time float.
/// </summary>
public interface IUpdate {
    void Update(float deltaTime);
}
