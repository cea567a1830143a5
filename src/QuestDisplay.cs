/*
 * Rebuilds a list of quest cells from QuestManager.ActiveQuests whenever the manager reports a
 * change, and keeps the list's reroll buttons reachable by controller or keyboard. UpdateQuests
 * clears the panel, sorts the quests and adds one cell for each, shows a no-quest panel when no
 * repeatable quest is still open, and then registers navigation tags. Navigation is wired twice.
 * AddCell links neighbouring reroll buttons through Unity's explicit navigation, and
 * SetupNavigationTags hands the same buttons to TagButtonDynamicNavigationManager, joined to the
 * outside tags held in navigationTagsOut.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestDisplay : MonoBehaviour
{
	[SerializeField] private QuestDisplayCell displayCellRef;
	[SerializeField] private QuestNoQuest noQuest;
	[SerializeField] private GameObject cellsPanel;
	[SerializeField] Button questTabButn;

	/// <summary>
	/// Tags outside this list that the quest buttons link to: left and right for every button, up
	/// for the first and down for the last; each of those tags is also linked back to the buttons.
	/// </summary>
	[SerializeField] private TagButtonEntry navigationTagsOut = new TagButtonEntry();

	private List<QuestDisplayCell> AllCells = new List<QuestDisplayCell>();

	private void OnEnable()
	{
		// Refreshes first so the panel is current when shown, then subscribes; OnDisable
		// unsubscribes so a hidden panel is not rebuilt.
		UpdateQuests();
		QuestManager.OnActiveQuestChanges += UpdateQuests;
	}

	private void OnDisable() => QuestManager.OnActiveQuestChanges -= UpdateQuests;

	private void UpdateQuests()
	{
		// Every child is removed, including a no-quest panel from the previous refresh, since that
		// panel is also parented to cellsPanel.
		foreach (Transform child in cellsPanel.transform)
			Destroy(child.gameObject);

		AllCells.Clear();

		bool hasRun = false;
		// The comparer puts higher EventType values first.
		QuestManager.ActiveQuests.Sort((a, b) => { return b.EventType >= a.EventType ? 1 : -1; });
		foreach (QuestData quest in QuestManager.ActiveQuests)
		{
			AddCell(quest);
			// hasRun ends up true only if at least one repeatable quest is still incomplete;
			// otherwise the no-quest panel, with its countdown, is added below the cells.
			if (quest.EventType == QuestEventType.Repeatable && !quest.CheckComplete())
				hasRun = true;
		}

		if (!hasRun)
			Instantiate(noQuest, cellsPanel.transform);

		SetupNavigationTags();
	}

	private void AddCell(QuestData questData)
	{
		if (questData == null)
			return;

		QuestDisplayCell newCell = Instantiate(displayCellRef, cellsPanel.transform);
		AllCells.Add(newCell);
		// Each new cell's reroll button is linked to the one above it: the previous button moves
		// down to this one, and this one moves up to the previous.
		if (AllCells.Count > 1)
		{
			Button thisButton = newCell.GetRerollBtn();
			Button targetButton = AllCells[AllCells.Count - 2].GetRerollBtn();
			SetButtonNavigation(targetButton, thisButton, "down");
			SetButtonNavigation(thisButton, targetButton, "up");
		}
		// Clicking a reroll button moves selection to the quest tab button.
		newCell.GetRerollBtn().onClick.AddListener(() =>
		{
			questTabButn.Select();
		});
		newCell.Setup(questData);
	}

	/// <summary>
	/// Static, so IDs keep rising across refreshes and instances. For example, a first refresh with
	/// three shown buttons makes TagID0 to TagID2, and the next refresh starts at TagID3; OnDestroy
	/// sets the counter back to zero.
	/// </summary>
	static int tagIDCounter = 0;


	private void OnDestroy()
	{
		tagIDCounter = 0;
	}

	private void SetupNavigationTags()
	{
		// Nothing is done without the navigation manager or when there are no cells.
		if (TagButtonDynamicNavigationManager.Instance == null || AllCells.Count == 0)
			return;

		List<string> firstQuestIds = new List<string>();
		List<string> lastQuestIds = new List<string>();
		List<string> leftQuestIds = new List<string>();
		List<string> rightQuestIds = new List<string>();


		bool firstQuest = true;
		string lastId = null;
		for (int i = 0; i < AllCells.Count; i++)
		{
			Button targetButton = AllCells[i].GetRerollBtn();

			// Cells for non-repeatable quests hide their reroll button in Setup, so those cells
			// get no tag.
			if (!targetButton.gameObject.activeSelf)
				continue;

			string id = $"QuestDisplay_{this.gameObject.name}_TagID{tagIDCounter++}";

			lastId = id;

			TagButtonDynamicNavigationManager.Instance.CreateNewTag(id, targetButton.gameObject);
			TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(id)
			{
				LeftNavigation = new List<string>(navigationTagsOut.LeftNavigation)
			});
			TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(id)
			{
				RightNavigation = new List<string>(navigationTagsOut.RightNavigation)
			});
			leftQuestIds.Add(id);
			rightQuestIds.Add(id);

			// Only the first active button gets the outside up links, and only the last one
			// (lastId after the loop) gets the down links, so a single active button receives
			// both.
			if (firstQuest)
			{
				firstQuest = false;
				TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(id)
				{
					UpNavigation = new List<string>(navigationTagsOut.UpNavigation)
				});
				firstQuestIds.Add(id);
			}
		}

		if (!string.IsNullOrEmpty(lastId))
		{
			TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(lastId)
			{
				DownNavigation = new List<string>(navigationTagsOut.DownNavigation)
			});
			lastQuestIds.Add(lastId);
		}

		// Reverse links: each outside up tag moves down to the first button, down tags move up to
		// the last, left tags move right into any button and right tags move left into any button.
		foreach (var upId in navigationTagsOut.UpNavigation)
			TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(upId) { DownNavigation = new List<string>(firstQuestIds) });

		foreach (var downId in navigationTagsOut.DownNavigation)
			TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(downId) { UpNavigation = new List<string>(lastQuestIds) });


		foreach (var leftId in navigationTagsOut.LeftNavigation)
			TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(leftId) { RightNavigation = new List<string>(leftQuestIds) });

		foreach (var rightId in navigationTagsOut.RightNavigation)
			TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(rightId) { LeftNavigation = new List<string>(rightQuestIds) });
	}

	/// <summary>
	/// Sets one direction of target's navigation to moveTo, first switching target to Explicit mode
	/// so the value is used. direction is matched without regard to case against up, down, left and
	/// right; any other word changes only the mode.
	/// </summary>
	public void SetButtonNavigation(Button target, Selectable moveTo, string direction)
	{
		var button = target;
		Navigation nav = button.navigation;

		if (nav.mode != Navigation.Mode.Explicit)
		{
			nav.mode = Navigation.Mode.Explicit;
		}

		switch (direction.ToLower())
		{
			case "up":
				nav.selectOnUp = moveTo;
				break;

			case "down":
				nav.selectOnDown = moveTo;
				break;

			case "left":
				nav.selectOnLeft = moveTo;
				break;

			case "right":
				nav.selectOnRight = moveTo;
				break;
		}

		// Navigation is a struct, so the edited copy must be assigned back to take effect.
		button.navigation = nav;
	}
}
