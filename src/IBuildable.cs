using UnityEngine;

/// <summary>
/// An object the player places on the field and engineers build, piece by piece.
/// </summary>
public interface IBuildable
{
    int CurrentMoneyPrice { get; }
    int CurrentWoodPrice { get; }
    bool InTheSky { get; }
    Vector3 Position { get; }

    void Replace(Vector3 pos);
    void Place(Vector3 pos);
    void FinishBuild(GameObject target, string engineerTag);
    GameObject GetTargetGameObject();
    void SetNewIndex(int index);
    bool Building();
    bool Unfinished();
    void SetBuilding(bool value);
    float GetBuildingTime();
    bool CanMove();
}
