using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hold-to-select: a press held still grows a circle around the press point, and the release
/// selects the current team's squads inside it. A short tap never becomes a selection.
/// </summary>
public class SquadsSelector
{
    public struct SelectingSquadInfo
    {
        public ISquad squad;
        public Vector2 offsetFromCenter;

        public SelectingSquadInfo(ISquad squad, Vector2 offsetFromCenter)
        {
            this.squad = squad;
            this.offsetFromCenter = offsetFromCenter;
        }
    }

    /// <summary>
    /// The circle starts growing after this hold time and grows by GrowSpeed units of radius a
    /// second up to MaxRadius. Smaller than MinRadius at release, it selects nothing.
    /// </summary>
    private const float DelayBeforeSelect = 0.3f;
    private const float GrowSpeed = 6f;
    private const float MaxRadius = 8f;
    private const float MinRadius = 1f;

    private readonly SelectorVisualizer visualizer;
    private readonly List<SelectingSquadInfo> selectingSquads = new List<SelectingSquadInfo>(32);

    private Vector2 center;
    private float holdTime;
    private float radius;

    public bool SelectionStarted { get; private set; }

    public SquadsSelector(SelectorVisualizer visualizer)
    {
        this.visualizer = visualizer;
    }

    public void Start(Vector2 position)
    {
        center = position;
        holdTime = 0;
        radius = 0;
        SelectionStarted = true;
        visualizer.StartAt(position);
    }

    public void Update(float deltaTime)
    {
        holdTime += deltaTime;
        if (holdTime < DelayBeforeSelect)
            return;

        radius = Mathf.Min((holdTime - DelayBeforeSelect) * GrowSpeed, MaxRadius);
        visualizer.SetSize(radius * 2);
    }

    /// <summary>
    /// True when the release finished a selection (even one that found no squad).
    /// </summary>
    public bool End()
    {
        if (!SelectionStarted)
            return false;

        SelectionStarted = false;
        if (radius < MinRadius)
        {
            visualizer.Fade();
            return false;
        }

        FillSquadsInRadius();

        SelectedSquads selectedSquads = AllSquadsController.instance.SelectedSquads;
        if (selectingSquads.Count == 0)
        {
            selectedSquads.UnSelectAllSquads();
        }
        else if (selectingSquads.Count == 1)
        {
            selectedSquads.SetActiveSquad(selectingSquads[0].squad);
        }
        else
        {
            selectedSquads.UnSelectAllSquadsExcept(selectingSquads);
            for (int i = 0; i < selectingSquads.Count; i++)
                selectedSquads.AddSquad(selectingSquads[i].squad, selectingSquads[i].offsetFromCenter, false);
            selectedSquads.UpdateUI();
        }

        // Squads spawned later near this centre may join the selection.
        selectedSquads.LastTimeSelectRadius = radius;
        visualizer.Select();
        return true;
    }

    public void Reset()
    {
        SelectionStarted = false;
        radius = 0;
        visualizer.Fade();
    }

    private void FillSquadsInRadius()
    {
        selectingSquads.Clear();
        AllSquadsController allSquads = AllSquadsController.instance;
        bool team1 = allSquads.CurrentTeamIs1;

        SoldiersSquadInfo[] infantry = allSquads.GetTeamInfantrySquads(team1);
        for (int i = 0; i < infantry.Length; i++)
        {
            for (int j = 0; j < infantry[i].Count; j++)
                TryAdd(infantry[i][j]);
        }

        CanonSquadsInfo canons = allSquads.GetTeamCanonSquads(team1);
        for (int i = 0; i < canons.Count; i++)
            TryAdd(canons[i]);

        SquadCivils civils = allSquads.GetCivilSquadByTeam1(team1);
        if (civils != null && civils.civilians.Count != 0)
            TryAdd(civils);
    }

    private void TryAdd(ISquad squad)
    {
        Vector2 offset = squad.Position - center;
        if (offset.sqrMagnitude <= radius * radius)
            selectingSquads.Add(new SelectingSquadInfo(squad, offset));
    }
}
