/*
 * Keeps the current selection of squads, each with an offset from the group's center, and moves
 * them together so a click sends the group's center there while the formation holds its shape.
 * Offsets are rebuilt from the squads' live positions by averaging, and the highest and lowest
 * offset Y values are cached so a group click can be clamped vertically to keep every squad
 * between -7 and 2.8. The selection methods switch each squad's IsActive and SetSelected state,
 * refresh the squad info panel and click zone, and raise the selection events.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

[Serializable]
public class SelectedSquads
{
	/// <summary>
	/// offsetFromCenter always = 0 if there is only one squad. Is some kind of offset from the drop point
	/// </summary>
	[Serializable]
	private struct SelectedSquad
	{
		/// <summary>
		/// Added to the clicked point in OnClick to get this squad's own target.
		/// </summary>
		public Vector2 offsetFromCenter;
		public ISquad squad;

		public SelectedSquad(Vector2 offsetFromCenter, ISquad squad)
		{
			this.offsetFromCenter = offsetFromCenter;
			this.squad = squad;
		}
	}

	/// <summary>
	/// SetActiveSquad raises this with true and UnSelectAllSquads with false; squadChanged gets the
	/// new squad or null the same way.
	/// </summary>
	public UnityBoolEvent OnActiveSquadChanged = new UnityBoolEvent();
	public event Action<ISquadShootInfo> squadChanged;
		
	/// <summary>
	/// Capacity of 64 is reserved up front; the list can still grow past it.
	/// </summary>
	private List<SelectedSquad> selectedSquads = new List<SelectedSquad>(64);

	/// <summary>
	/// Used as the radius in CanActivateSquadIfInRange; SetActiveSquad and UnSelectAllSquads reset
	/// it to 0, after which only a squad exactly at the group center passes.
	/// </summary>
	private float lastTimeSelectRadius; 

	#region StaticInfo for clamping
	/// <summary>
	/// maxTopOffset is the largest offset Y found (never below 0) and maxBottomOffset the smallest
	/// (never above 0), since every recalculation starts from 0.
	/// </summary>
	private float maxTopOffset, maxBottomOffset;
	private const float MAX_TOP_POSITION = 2.8f;
	private const float MIN_BOTTOM_POSITION = -7;
	#endregion

	#region properties
	public bool HasSquads
	{
		get { return selectedSquads.Count > 0;}
	}

	public int SquadsCount
	{
		get { return selectedSquads.Count; }
	}

	/// <summary>
	/// Throws ArgumentOutOfRangeException for an index outside the list, as FirstSquad does when
	/// nothing is selected.
	/// </summary>
	public ISquad this[int index]
	{
		get
		{
			return selectedSquads[index].squad;
		}
	}

	public ISquad FirstSquad
	{
		get
		{
			return selectedSquads[0].squad;
		}
	}

	public float LastTimeSelectRadius
	{
		get { return lastTimeSelectRadius;}
		set { lastTimeSelectRadius = value;}
	}

	public bool SelectedOnlyOneInfantrySquad
	{
		get
		{
			if (selectedSquads.Count != 1)
				return false;

			return FirstSquad is SquadScript;
		}
	}
	#endregion
	

	/// <summary>
	/// A single squad goes straight to the click with no clamping; several squads each go to the
	/// clamped point plus their own offset.
	/// </summary>
	public void OnClick(Vector2 position)
	{
		int count = selectedSquads.Count;
		if (count == 1)
		{
			FirstSquad.MoveTo(position);
			return;
		}

		position = GetPositionClamped(position);
		for (int i = 0; i < count; i++)
		{
			var selectedSquad = selectedSquads[i];
			Vector2 posToMove = position + selectedSquad.offsetFromCenter;

			selectedSquad.squad.MoveTo(posToMove);
		}
	}

	/// <summary>
	/// Only Y is changed. With maxTopOffset 1 and a click at y 2.5, 3.5 exceeds 2.8, so y becomes
	/// 1.8 and the top squad lands on 2.8; with maxBottomOffset -2 and a click at y -6, -8 is below
	/// -7, so y becomes -5.
	/// </summary>
	private Vector2 GetPositionClamped(Vector2 position)
	{
		if (position.y + maxTopOffset > MAX_TOP_POSITION)
			position.y = MAX_TOP_POSITION - maxTopOffset;
		else if (position.y + maxBottomOffset < MIN_BOTTOM_POSITION)
			position.y = MIN_BOTTOM_POSITION - maxBottomOffset;
		
		return position;
	}

	/// <summary>
	/// A squad already in the list only gets its offset replaced: it is not added twice, its
	/// IsActive is left alone and recalculateOffsets is ignored. The cached extents are widened
	/// before that check, so even a replaced offset can widen them.
	/// </summary>
	public void AddSquad(ISquad squad, Vector2 offsetFromClick, bool recalculateOffsets = false)
	{
		squad.SetSelected(true);

		TryUpdateMinMaxOffsetsY(offsetFromClick.y);

		int index;
		if (Contains(squad, out index))
		{
			var squadSelected = selectedSquads[index];
			squadSelected.offsetFromCenter = offsetFromClick;
			// SelectedSquad is a struct, so the changed copy has to be written back into the list.
			selectedSquads[index] = squadSelected;
			return;
		}

		squad.IsActive = SquadActiveState.Active;

		var selectedSquad = new SelectedSquad(offsetFromClick, squad);

		selectedSquads.Add(selectedSquad);
		
		// Recalculating replaces every offset, including the one just passed in, with position
		// minus group average.
		if(recalculateOffsets)
			UpdateOffsetsFromClick();
	}

	public void SetActiveSquad(ISquad squad)
	{
		// The radius is cleared even when the call returns early for a null squad or for the squad
		// that is already the only selection.
		lastTimeSelectRadius = 0f;
		if ((SquadsCount == 1 && FirstSquad == squad) || squad == null)
			return;
		
		ClearAllSquads();

		AddSquad(squad, Vector2.zero, true);
		
		// The squad must also implement ISquadShootInfo, or this cast throws.
		squadChanged?.Invoke((ISquadShootInfo)squad);
		this.OnActiveSquadChanged.Invoke(true);
		
		UpdateUI();
	}

	/// <summary>
	/// Only the first match is removed; a squad not in the list changes nothing and does not
	/// refresh the UI.
	/// </summary>
	public void RemoveSquad(ISquad squad)
	{
		int count = selectedSquads.Count;
		for (int i = 0; i < count; i++)
		{
			if(selectedSquads[i].squad != squad)
				continue;
			
			squad.IsActive = SquadActiveState.NotActive;
			squad.SetSelected(false);
			selectedSquads.RemoveAt(i);
			UpdateUI();
			UpdateOffsetsFromClick();
			break;
		}
	}

	public void UnSelectAllSquads()
	{
		lastTimeSelectRadius = 0;
		// Listeners run before the list is cleared, so at that point they still see the old
		// selection.
		squadChanged?.Invoke(null);
			
		OnActiveSquadChanged.Invoke(false);
		
		ClearAllSquads();
		UpdateUI();
	}

	/// <summary>
	/// Walks backwards so RemoveAt never shifts an entry that has not been checked yet. Squads that
	/// stay keep their stored offsets, and the extents are rebuilt from those offsets, not from
	/// live positions.
	/// </summary>
	public void UnSelectAllSquadsExcept(List<SquadsSelector.SelectingSquadInfo> newActiveSquads)
	{
		int newActiveSquadsLength = newActiveSquads.Count;
		for (int i = selectedSquads.Count - 1; i  >= 0; i--)
		{
			ISquad squad = selectedSquads[i].squad;

			bool hasInNewActiveSquads = false;
			for (int j = 0; j < newActiveSquadsLength; j++)
				if (newActiveSquads[j].squad == squad)
				{
					hasInNewActiveSquads = true;
					break;
				}

			if (!hasInNewActiveSquads)
			{
				squad.IsActive = SquadActiveState.NotActive;
				squad.SetSelected(false);
				selectedSquads.RemoveAt(i);
			}
		}
		
		CalculateMaxTopBottomOffsets();
	}

	/// <summary>
	/// Compares references in a linear scan and returns index -1 when the squad is absent.
	/// </summary>
	public bool Contains(ISquad squad, out int index)
	{
		int count = selectedSquads.Count;
		for (int i = 0; i < count; i++)
		{
			if (selectedSquads[i].squad == squad)
			{
				index = i;
				return true;
			}
		}

		index = -1;
		return false;
	}

	/// <summary>
	/// The out value is the squad's position minus the group average, which is the zero vector when
	/// nothing is selected. With center (1,1), squad (4,5) and radius 5, the squared distance 25 is
	/// not above 25, so it returns true.
	/// </summary>
	public bool CanActivateSquadIfInRange(Vector2 squadPosition, out Vector2 distanceToSquadsCenter)
	{
		Vector2 center = AvarageSquadsPosition();
		distanceToSquadsCenter.x = squadPosition.x - center.x;
		distanceToSquadsCenter.y = squadPosition.y - center.y;

		return VectorExtentions.SqrDistance2D(center, squadPosition) <= lastTimeSelectRadius * lastTimeSelectRadius;
	}

	/// <summary>
	/// Hides the click zone and clears the panel when the selection is empty, shows one squad's
	/// info for a single selection, and otherwise lists every squad's info in the multiple-squads
	/// view.
	/// </summary>
	public void UpdateUI()
	{
		int count = SquadsCount;
		
		SquadInformationUI squadsInfo = SquadInformationUI.Instance;
		if (count == 0)
		{
			CanvasManager.instance.HideClickZone();
			squadsInfo.ClearMultileSquadsInfo();
			squadsInfo.Set(null);
		}
		else
		{
			CanvasManager.instance.ShowClickZone();
			if (count == 1)
			{
				squadsInfo.ClearMultileSquadsInfo();
				squadsInfo.Set(FirstSquad.SquadInfo);
			}
			else
			{
				squadsInfo.ClearMultileSquadsInfo();
				for (int i = 0; i < count; i++)
					squadsInfo.AddSquadInfo(selectedSquads[i].squad.SquadInfo);

				squadsInfo.ShowMultipleSquadsInfo();
			}
		}
	}

	/// <summary>
	/// Drops only the squadChanged subscribers; OnActiveSquadChanged keeps its listeners.
	/// </summary>
	public void OnDestroy()
	{
		squadChanged = null;
	}
	
	/// <summary>
	/// Deactivates and deselects each squad before emptying the list; the cached extents are not
	/// reset here.
	/// </summary>
	private void ClearAllSquads()
	{
		int squadsCount = SquadsCount;
		for(int i = 0; i < squadsCount; i++)
		{
			var squad = selectedSquads[i].squad;
			squad.IsActive = SquadActiveState.NotActive;
			squad.SetSelected(false);
		}

		selectedSquads.Clear();
	}

	/// <summary>
	/// Returns zero for an empty list so there is no division by zero; squads at (0,0) and (2,4)
	/// average to (1,2).
	/// </summary>
	private Vector2 AvarageSquadsPosition()
	{
		int squadsCount = SquadsCount;
		Vector2 avarageSquadPosition = Vector2.zero;

		if (squadsCount == 0)
			return avarageSquadPosition;

		for(int i = 0; i < squadsCount; i++)
			avarageSquadPosition += selectedSquads[i].squad.Position;

		avarageSquadPosition.x /= squadsCount;
		avarageSquadPosition.y /= squadsCount;

		return avarageSquadPosition;
	}

	/// <summary>
	/// Because of the else, one value can move at most one of the two extents.
	/// </summary>
	private void TryUpdateMinMaxOffsetsY(float newOffsetY)
	{
		if (newOffsetY > maxTopOffset)
			maxTopOffset = newOffsetY;
		else if (newOffsetY < maxBottomOffset)
			maxBottomOffset = newOffsetY;
	}

	private void CalculateMaxTopBottomOffsets()
	{
		float minY = 0, maxY = 0;

		int squadsCount = SquadsCount;
		
		for (int i = 0; i < squadsCount; i++)
		{
			float offsetY = selectedSquads[i].offsetFromCenter.y;
			if (offsetY > maxY)
				maxY = offsetY;
			else if (offsetY < minY)
				minY = offsetY;
		}

		maxTopOffset = maxY;
		maxBottomOffset = minY;
	}

	/// <summary>
	/// Squads at (0,0) and (2,4) get center (1,2) and offsets (-1,-2) and (1,2), which gives
	/// maxTopOffset 2 and maxBottomOffset -2.
	/// </summary>
	private void UpdateOffsetsFromClick()
	{
		float maxY = 0, minY = 0;
			
		Vector2 center = AvarageSquadsPosition();

		int squadsCount = SquadsCount;
		for (int i = 0; i < squadsCount; i++)
		{
			SelectedSquad squad = selectedSquads[i];
			Vector2 posToMove = squad.squad.Position;
			
			Vector2 dPos = new Vector2(posToMove.x - center.x, posToMove.y - center.y);
			if (dPos.y > maxY)
				maxY = dPos.y;
			else if (dPos.y < minY)
				minY = dPos.y;
			
			squad.offsetFromCenter = dPos;
			selectedSquads[i] = squad;
		}

		maxTopOffset = maxY;
		maxBottomOffset = minY;
	}
}
