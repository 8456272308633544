using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the engineers' list of wood to cut: every resource on the level that is not being
/// destroyed, nearest to the squad's base first. Refreshed once a second. Sits on the engineer
/// squad or below it and registers itself as the squad's Finder on Awake.
/// </summary>
public class FindRecources : MonoBehaviour
{
    public List<Recource> recources = new List<Recource>();
    public int RecourcesCount => recources.Count;

    private SquadEngineer squad;
    private RepeatingAction refresh;

    private void Awake()
    {
        squad = GetComponentInParent<SquadEngineer>();
        squad.Finder = this;
        refresh = new RepeatingAction(1f, FindAll);
    }

    private void Start()
    {
        FindAll();
    }

    private void Update()
    {
        refresh.Update(Time.deltaTime);
    }

    private void FindAll()
    {
        recources.Clear();
        foreach (var recource in FindObjectsOfType<Recource>())
        {
            if (!recource.Destroying)
            {
                recources.Add(recource);
            }
        }

        float basePosition = squad.BasePos;
        recources.Sort((r1, r2) => Mathf.Abs(r1.PositionX - basePosition).CompareTo(Mathf.Abs(r2.PositionX - basePosition)));
    }
}
