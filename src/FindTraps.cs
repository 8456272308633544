using UnityEngine;

/// <summary>
/// On a de-mining field: when it starts, every enemy trap under its box collider is reported to
/// its team's engineers, with this field as the sender. A field whose finder is enabled is removed
/// once those traps are gone; a disabled finder reports nothing and stays.
/// </summary>
public class FindTraps : MonoBehaviour
{
    private static readonly Collider2D[] results = new Collider2D[64];

    private void Start()
    {
        var manager = GetComponentInParent<BuildingManager>();
        bool inTeam1 = manager == null || manager.CompareTag("Team1");
        string ownTag = inTeam1 ? "Team1" : "Team2";
        SquadEngineer engineers = SquadEngineer.GetSquadByTeam(inTeam1);

        var zone = GetComponent<BoxCollider2D>();
        Bounds bounds = zone.bounds;
        int count = Physics2D.OverlapBoxNonAlloc(bounds.center, bounds.size, 0f, results);

        for (int i = 0; i < count; i++)
        {
            var trap = results[i].GetComponentInParent<ITrapEliminateable>() as Component;
            if (trap != null && !trap.CompareTag(ownTag))
            {
                engineers.AddTrapToDisable(trap.transform, gameObject);
            }
        }
    }
}
