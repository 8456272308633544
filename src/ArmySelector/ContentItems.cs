/*
 * Builds and drives an army-selection grid in which every row of every SelectableGroup becomes one
 * grid row. Buttons sit in one flat array indexed as column + row * columnsCount, with null
 * entries where a row is shorter than the widest one. Initialize must run before the other public
 * methods, because it fills the row, group and button arrays they read. A click makes a button the
 * current one and refreshes the Description panel and SoldierPreview. A second click on the same
 * button within timeToDoubleClick, or a press of the panel's button, toggles its selection. Each
 * group counts its used slots and numbers its selected buttons 0, 1, 2 in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ArmySelector
{
	public class ContentItems : MonoBehaviour
	{
		/// <summary>
		/// When true, Start builds the grid from the inspector array and preselects the first item
		/// of each row; otherwise another script must call Initialize.
		/// </summary>
		[SerializeField] private bool initializeOnStart = true;
		[SerializeField] private SelectableGroup[] allItems;
		[SerializeField] private LayoutElementMatcher[] toInitialize;
		[Space]
		[SerializeField] private Transform previewZone;
		[SerializeField] private Transform descriptionZone;
		[Header("Scene Stuff")]
		[SerializeField] private ContentButton buttonPrefab;
		[SerializeField] private Transform contentParent;
		[SerializeField] private GridLayoutGroup gridLayout;
		[Space]
		[SerializeField] private Description description;
		[SerializeField] private SoldierPreview preview;
		[SerializeField, Space] private float timeToDoubleClick = 0.3f;

		/// <summary>
		/// Flat grid of rows * columnsCount cells; cells past a row's item count stay null, and
		/// cell 0 is buttonPrefab itself.
		/// </summary>
		private ContentButton[] allButtons;
		/// <summary>
		/// allRows[r] is grid row r and allGroups[r] is the group that owns it, so one group
		/// appears once for each row it has.
		/// </summary>
		private InfoGroupBase[] allRows;
		private SelectableGroup[] allGroups;
		private int columnsCount;
		private int rowsCount;
		private ContentButton currentPressedButton;
		private SelectableGroup currentSelectedGroup;
		/// <summary>
		/// Grid index of currentPressedButton, or -1 while nothing is pressed.
		/// </summary>
		private int currentSelectedButtonIndex = -1;
		/// <summary>
		/// Starts high so the first click can never count as a double click.
		/// </summary>
		private float passedTimeSinceLastClick = 1000;
		private int lastClickedButtonIndex = -1;
		private Vector2 itemButtonSize;
		private bool initialized;

		/// <summary>
		/// Reused by GetAllSelectedItems, which clears it on each call, so callers get the same
		/// list object back every time.
		/// </summary>
		private List<Vector3Int> selectedResult = new List<Vector3Int>(16);
		private List<ContentButton> tempSelectedButtons = new List<ContentButton>(8);

		public event Action OnMenuClosed;

		public SoldierPreview Preview { get => preview; set => preview = value; }

		private void Start()
		{
			if (initializeOnStart)
			{
				Initialize(true, allItems);
				SelectFirstItems();
			}
		}

		private void OnDestroy()
		{
			OnMenuClosed = null;
		}

		private void Update()
		{
			passedTimeSinceLastClick += Time.deltaTime;
		}

		private void OnEnable()
		{
			// Puts the timer past the double-click window, so the first click after the menu is
			// enabled is a single click.
			passedTimeSinceLastClick = timeToDoubleClick * 2;
		}


		/// <summary>
		/// Runs once; a later call returns at once and ignores its items argument. Row 0 must hold
		/// at least one item, because button 0 and its icon come from allRows[0].
		/// </summary>
		public void Initialize(bool team1Layout, SelectableGroup[] items)
		{
			if (initialized)
				return;

			initialized = true;
			this.allItems = items;
			UpdateLayout(team1Layout);
			
			InitializeRowsAndGroups();
			itemButtonSize = gridLayout.cellSize;
			// Example: rows holding 3, 5 and 2 items give 5 columns and a 3 x 5 grid of 15 cells,
			// and the last row gets 3 empty cells.
			columnsCount = GetMaxColumnsCount();
			rowsCount = allRows.Length;
			gridLayout.constraintCount = columnsCount;

			InstantiateButtons(rowsCount, columnsCount);
			// The panel's button acts on the pressed button the same way a double click does.
			description.AddButtonClickEvent(SelectCurrentButton);
			UpdateDescription();
			UpdatePreview();
		}

		public void UpdateLayoutSizes()
		{
			for(int i = 0; i < toInitialize.Length; i++)
			{
				toInitialize[i].MatchProperties();
			}
		}

		public void SelectCurrentButton()
		{
			SelectDeselectButton(currentPressedButton, currentSelectedGroup);
		}

		public void DeselectAll()
		{
			for (int i = 0; i < allButtons.Length; i++)
			{
				var button = allButtons[i];

				if (button == null)
					continue;

				if (button.Selected)
				{
					button.Deselect();
				}
			}

			UpdateDescription();
			UpdatePreview();
		}

		public void ResetAndSelectFirstItems()
		{
			DeselectAll();

			SelectFirstItems();
		}

		public void SelectFirstItems()
		{
			int length = allGroups.Length;

			for (int row = 0; row < length; row++)
			{
				// Column 0 of the row is selected if its group still reports free slots, and it
				// takes slot number UsedSlotsCount, the next free one.
				int index = row * columnsCount;

				ContentButton button = allButtons[index];
				SelectableGroup group = allGroups[row];

				if(group.SlotsLeft > 0)
				{
					button.Select(group.UsedSlotsCount, group.MaxSelectCount > 1);
				}
			}

			UpdateDescription();
			UpdatePreview();
		}

		public void FireOnCloseEvent()
        {
			OnMenuClosed?.Invoke();
        }

		/// <summary>
		/// Appends the DescriptionSO of every selected button without clearing the list, rows top
		/// to bottom and columns left to right; only the first ItemsCount cells of a row are read,
		/// so null cells are never touched.
		/// </summary>
		public void FillListWithSelectedDescriptions(ref List<DescriptionSO> listToFill)
        {
			for(int r = 0; r < rowsCount; r++) // for rows
            {
				var row = allRows[r];
				int count = row.ItemsCount;

				for(int i = 0; i < count; i++) // each item in row
                {
					int index = i + r * columnsCount;

					if(allButtons[index].Selected)
                    {
						listToFill.Add(row[i].AllInfo);
                    }
				}
            }
        }

		/// <summary>
		/// When the group is full, the button holding the last slot number (MaxSelectCount - 1) is
		/// dropped first and the new button takes that number. Example: MaxSelectCount 3 with slots
		/// 0, 1 and 2 taken; clicking a fourth button drops the holder of slot 2, UsedSlotsCount
		/// falls to 2, and the new button becomes slot 2.
		/// </summary>
		private void SelectDeselectButton(ContentButton button, SelectableGroup selectableGroup)
		{
			if (button.Selected)
			{
				button.Deselect();
			}
			else
			{
				if (selectableGroup.SlotsLeft == 0)
				{
					var selectedButton = GetSelectedButtonOfIndex(selectableGroup, selectableGroup.MaxSelectCount - 1);
					selectedButton.Deselect();
				}

				button.Select(selectableGroup.UsedSlotsCount, selectableGroup.MaxSelectCount > 1);
			}

			UpdateDescription();
			UpdatePreview();
		}

		/// <summary>
		/// Cell 0 reuses the scene button buttonPrefab. Cells inside a row's item count get a clone
		/// with the group's outline colour, an icon scaled by SizeNormalized and the item's UID.
		/// The remaining cells get an empty RectTransform so GridLayoutGroup keeps the columns
		/// aligned while the array entry stays null.
		/// </summary>
		private void InstantiateButtons(int rowsCount, int columnsCount)
		{
			int length = rowsCount * columnsCount;
			allButtons = new ContentButton[length];
			allButtons[0] = buttonPrefab;

			for (int i = 1; i < length; i++)
			{
				int index = i % columnsCount;
				int row = i / columnsCount;

				var div = allRows[row];
				int divItemsCount = div.ItemsCount;
				var group = allGroups[row];

				if (index < divItemsCount)
				{
					var button = Instantiate(buttonPrefab, contentParent);
					allButtons[i] = button;
					button.SetOutlineColor(group.outlineColor);

					DescriptionSO information;
					var item = div.Descriptions[index];
					information = item.AllInfo;
					var buttonSize = itemButtonSize * information.SizeNormalized;

					button.SetIcon(information.Icon, buttonSize);
					button.SetUID(item.UID);

					AddEventToButton(button, i);
				}
				else
				{
					CreateEmptyButton(contentParent);
				}
			}

			// buttonPrefab gets its colour, icon and events only after the loop, from group 0 and
			// the first item of row 0.
			buttonPrefab.SetOutlineColor(allGroups[0].outlineColor);

			DescriptionSO inf = allRows[0].Descriptions[0].AllInfo;
			buttonPrefab.SetIcon(inf.Icon, itemButtonSize * inf.SizeNormalized);
			AddEventToButton(buttonPrefab, 0);
		}

		/// <summary>
		/// value is the toggle's new on/off state; turning a button on makes it current. The
		/// previous index and timer are saved first because both are overwritten before the
		/// double-click test.
		/// </summary>
		private void OnContentButtonClicked(bool value, int index)
		{
			var button = allButtons[index];
			int previousClickedButtonIndex = lastClickedButtonIndex;
			float previousTimeSinceLastClick = passedTimeSinceLastClick;

			TurnOffCurrentSelectedButton();

			if(value)
			{
				currentPressedButton = button;
				currentSelectedGroup = GetSelectableGroupByIndex(index);
				currentSelectedButtonIndex = index;
			}

			AudioManager.instance.PlayMenuClick();

			passedTimeSinceLastClick = 0;
			lastClickedButtonIndex = index;

			if(previousClickedButtonIndex  == index && previousTimeSinceLastClick <= timeToDoubleClick)
			{
				var group = GetSelectableGroupByIndex(index);
				SelectDeselectButton(button, group);
				// Setting the timer to exactly the window lets the next Update push it past the
				// window, so a third quick click starts a new pair instead of toggling again.
				passedTimeSinceLastClick = timeToDoubleClick;
			}

			UpdateDescription();
			UpdatePreview();
		}

		/// <summary>
		/// Turns the current button off without firing its toggle event, so OnContentButtonClicked
		/// is not re-entered, then repaints it.
		/// </summary>
		private void TurnOffCurrentSelectedButton()
		{
			if (currentPressedButton != null)
			{
				if(currentSelectedButtonIndex == lastClickedButtonIndex)
				{
					lastClickedButtonIndex = -1;
				}

				currentPressedButton.SetIsOnWithoutNotify(false);
				currentPressedButton.UpdateColors();
				currentPressedButton = null;
				currentSelectedGroup = null;
				currentSelectedButtonIndex = -1;
			}
		}

		private void CreateEmptyButton(Transform parent)
		{
			GameObject empty = new GameObject("Empty Item", typeof(RectTransform));
			empty.transform.SetParent(parent);
			empty.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// The local functions capture index, which ties each button's toggle and selection events
		/// to its own grid cell.
		/// </summary>
		private void AddEventToButton(ContentButton button, int index)
		{
			void Action(bool v)
            {
				OnContentButtonClicked(v, index);
			}

			void SelectedAction()
			{
				OnButtonSelected(index);
			}

			void DeselectedAction()
			{
				OnButtonDeselected(index);
			}

			button.onValueChanged.AddListener(Action);
			button.AddSelectedDeselectedEvents(SelectedAction, DeselectedAction);
		}

		/// <summary>
		/// With a pressed button, shows its text and its group's free slots in the group's colour.
		/// With none, shows the empty text, hides the slot counter and disables the action button.
		/// </summary>
		private void UpdateDescription()
		{
			bool selected = currentPressedButton != null;
			description.SetButtonInteractable(selected);

			if (selected)
			{
				var information = GetDescriptionByGlobalIndex(currentSelectedButtonIndex);

				description.SetDescription(information.Description);
				description.SetSlotsLeftActive(true);
				description.SetSlotLeftCount(currentSelectedGroup.SlotsLeft);
				description.SetSlotColor(currentSelectedGroup.outlineColor);
			}
			else
			{
				description.SetNoneDescription();
				description.SetSlotsLeftActive(false);
			}

			UpdateDescriptionButtonText();
		}

		/// <summary>
		/// Chooses the preview mode from the pressed item's PreviewType and feeds it the matching
		/// asset; PreviewType.None is used when nothing is pressed.
		/// </summary>
		public void UpdatePreview()
		{
			if (currentPressedButton == null)
			{
				preview.ActivatePreview(SoldierPreview.PreviewType.None);
				return;
			}

			DescriptionSO information = GetDescriptionByGlobalIndex(currentSelectedButtonIndex);
			var previewType = information.PreviewType;

			preview.ActivatePreview(previewType);

			if (previewType == SoldierPreview.PreviewType.SpriteAnimator)
			{
				preview.SetSpriteAnimatorController(information.SpriteAnimator, information.AnimationName);
			}
			else if(previewType == SoldierPreview.PreviewType.Canon)
            {
                preview.SetCanonTop(information.SpritePreview);
            }
			else if(previewType == SoldierPreview.PreviewType.UnityAnimator)
			{
				preview.SetUnityAnimatorController(information.UnityAnimatorController);
			}
			else if(previewType == SoldierPreview.PreviewType.JustSprite)
			{
				preview.SetJustSprite(information.SpritePreview, information.Offset);
			}
		}

		/// <summary>
		/// The label matches what SelectDeselectButton will do: REMOVE for a selected button,
		/// REPLACE when the group is full so a slot would be taken over, and CHOOSE otherwise or
		/// when nothing is pressed.
		/// </summary>
		private void UpdateDescriptionButtonText()
		{
			var localization = Localization.Instance;
			string key;

			if (currentPressedButton == null)
			{
				key = "CHOOSE";
			}
			else if (currentPressedButton.Selected)
            {
				key = "REMOVE";
			}
			else if (currentSelectedGroup.SlotsLeft == 0)
            {
				key = "REPLACE";
			}
			else
            {
				key = "CHOOSE";
			}

			description.SetButtonText(localization.GetPhrase(key));
		}

		/// <summary>
		/// Frees a slot and closes the gap in the numbering; freeing the last number needs no
		/// shift. Example: with slots 0, 1 and 2 taken, freeing slot 0 leaves the other two as 0
		/// and 1.
		/// </summary>
		private void OnButtonDeselected(int index)
		{
			var group = GetSelectableGroupByIndex(index);
			group.UsedSlotsCount -= 1;
			int selectedIndex = allButtons[index].SelectedIndex;

			if (selectedIndex == group.MaxSelectCount - 1)
				return;

			UpdateSelectedButtonsIndexes(group, selectedIndex);
		}

		public void OnButtonSelected(int index)
		{
			var group = GetSelectableGroupByIndex(index);
			group.UsedSlotsCount += 1;
		}

		/// <summary>
		/// Integer division gives the row; for example, with 5 columns, index 12 is row 2.
		/// </summary>
		private SelectableGroup GetSelectableGroupByIndex(int index)
		{
			int row = index / columnsCount;
			return allGroups[row];
		}

		/// <summary>
		/// Flattens allItems into one row list in group order, so row r here is grid row r.
		/// </summary>
		private void InitializeRowsAndGroups()
		{
			var count = 0;
			for (int i = 0; i < allItems.Length; i++)
			{
				count += allItems[i].rows.Length;
			}

			allRows = new InfoGroupBase[count];
			allGroups = new SelectableGroup[count];

			int index = 0;
			foreach (var group in allItems)
			{
				var divisions = group.rows;
				for (int d = 0; d < divisions.Length; d++)
				{
					allRows[index] = divisions[d];
					allGroups[index] = group;
					index++;
				}
			}
		}

		private int GetMaxColumnsCount()
		{
            int count = 0;

            foreach (var group in allItems)
            {
                var divisions = group.rows;

                for (int d = 0; d < divisions.Length; d++)
                {
                    count = Mathf.Max(count, divisions[d].ItemsCount);
                }
            }

            return count;
		}

		/// <summary>
		/// Searches only the rows owned by group. The break on a null cell ends the row early,
		/// since filled cells always come first in a row.
		/// </summary>
		private ContentButton GetSelectedButtonOfIndex(SelectableGroup group, int selectedIndex)
		{
			for (int d = 0; d < allGroups.Length; d++)
			{
				var group2 = allGroups[d];

				if (group == group2)
				{
					for (int i = 0; i < columnsCount; i++)
					{
						int index = i + d * columnsCount;
						var button = allButtons[index];

						if (button == null)
							break;

						if (button.Selected && button.SelectedIndex == selectedIndex)
						{
							return button;
						}
					}
				}
			}

			return null;
		}

		private void UpdateSelectedButtonsIndexes(SelectableGroup group, int removedIndex)
		{
			for (int d = 0; d < allGroups.Length; d++)
			{
				var group2 = allGroups[d];

				if (group == group2)
				{
					for (int i = 0; i < columnsCount; i++)
					{
						int index = i + d * columnsCount;
						var button = allButtons[index];

						if (button == null)
							break;

						if (button.Selected && button.SelectedIndex > removedIndex)
						{
							button.DecreaseSelectedIndexByOne();
						}
					}
				}
			}
		}

		/// <summary>
		/// team1 puts the preview zone first among its siblings and the description last; the other
		/// team gets the reverse.
		/// </summary>
		private void UpdateLayout(bool team1)
		{
			if(team1)
			{
				previewZone.SetAsFirstSibling();
				descriptionZone.SetAsLastSibling();
			}
			else
			{
				previewZone.SetAsLastSibling();
				descriptionZone.SetAsFirstSibling();
			}
		}

		/// <summary>
		/// Example: with 5 columns, index 12 is row 2, column 2, the third item of the third row.
		/// </summary>
		private DescriptionSO GetDescriptionByGlobalIndex(int index)
		{
			int buttonIndexInRow = index % columnsCount;
			int row = index / columnsCount;

			return allRows[row].Descriptions[buttonIndexInRow].AllInfo;
		}

		/// <summary>
		/// Returns the UIDs of all selected buttons, grouped by SelectableGroup in allItems order;
		/// within a group, buttons are gathered with AddSorted before their UIDs are appended.
		/// </summary>
		public List<Vector3Int> GetAllSelectedItems(SelectableGroup[] allPossibleArmy)
		{
			selectedResult.Clear();
			tempSelectedButtons.Clear();

			int rowIndex = 0;

			for (int d = 0; d < allItems.Length; d++)
			{
				var group = allItems[d];

				for(int s = 0; s < group.rows.Length; s++)
				{
					var row = group.rows[s];

					for (int i = 0; i < row.ItemsCount; i++)
					{
						// rowIndex counts rows across all groups, so it matches the row numbering used
						// when the buttons were built.
						int index = i + rowIndex * columnsCount;
						var button = allButtons[index];

						if (button.Selected)
						{
							tempSelectedButtons.AddSorted(button);
						}
					}

					rowIndex++;
				}

				AddTempToSelectedResult();
			}

			return selectedResult;

			void AddTempToSelectedResult()
			{
				for (int i = 0; i < tempSelectedButtons.Count; i++)
				{
					selectedResult.Add(tempSelectedButtons[i].UID);
				}

				tempSelectedButtons.Clear();
			}
		}
	}
}
