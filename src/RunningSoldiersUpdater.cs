using UnityEngine;

/// <summary>
/// Moves a crowd of running figures. Only the first MaxAliveCount of them are shown.
/// </summary>
public class RunningSoldiersUpdater : MonoBehaviour
{
    [SerializeField] private RunningSoldier[] soldiers = new RunningSoldier[0];
    [SerializeField] private int maxAliveCount;

    public RunningSoldier[] Soldiers => soldiers;
    public int SoldiersCount => soldiers.Length;
    public int MaxAliveCount => maxAliveCount;

    private void Start()
    {
        SetMaxAliveCount(maxAliveCount);
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        for (int i = 0; i < soldiers.Length; i++)
        {
            if (soldiers[i].gameObject.activeSelf)
                soldiers[i].Move(deltaTime);
        }
    }

    public void SetMaxAliveCount(int count)
    {
        maxAliveCount = count;
        for (int i = 0; i < soldiers.Length; i++)
            soldiers[i].gameObject.SetActive(i < count);
    }

    /// <summary>
    /// Hides the shown figure nearest to position + direction within radius and returns where it
    /// stood; with none in reach, that point itself.
    /// </summary>
    public Vector3 GetNearestSoldierPositionAdnHideHim(Vector2 position, Vector2 direction, float radius)
    {
        Vector2 searchPoint = position + direction;
        RunningSoldier nearest = null;
        float nearestSqrDistance = radius * radius;
        for (int i = 0; i < soldiers.Length; i++)
        {
            RunningSoldier soldier = soldiers[i];
            if (!soldier.gameObject.activeSelf)
                continue;

            float sqrDistance = ((Vector2)soldier.transform.position - searchPoint).sqrMagnitude;
            if (sqrDistance <= nearestSqrDistance)
            {
                nearest = soldier;
                nearestSqrDistance = sqrDistance;
            }
        }

        if (nearest == null)
            return searchPoint;

        nearest.gameObject.SetActive(false);
        return nearest.transform.position;
    }
}
