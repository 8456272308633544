using UnityEngine;

/// <summary>
/// A pooled item: initialized once when created, then handed out and returned again.
/// </summary>
public interface IPoolable
{
    void Initialize(bool fromStart);
    void OnGetedFromPool(Vector3 position, bool byTeam1);
    void OnReturnedToPool();
}
