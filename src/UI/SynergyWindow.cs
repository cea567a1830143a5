/*
 * Fills a container with one display per synergy from the synergy manager, rebuilding it from
 * scratch each time, and chains the displays for up/down navigation. RefreshAll runs on enable
 * unless wtfDisable is set. It also registers each display under a numbered tag, links the close
 * button to the first display, and joins the last display to the configured outward tags. Refresh
 * redraws the list with a different sort and only the up/down chain. ConnectSelectables is the
 * shared step that links each display to the one before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI
{
	public class SynergyWindow : MonoBehaviour
	{
		[SerializeField] private Transform container;

		[SerializeField] private SynergyDisplay synergyDisplayPrefab;


		[SerializeField] private Selectable closeButton;

		[SerializeField] private List<string> navigationTagsOut = new();

		[SerializeField] private List<string> navigationTagsOutDown = new ();

		[SerializeField] private bool wtfDisable;

		private void OnEnable()
		{
			if (wtfDisable)
			{
				return;
			}

			RefreshAll();
		}

		public void RefreshAll()
		{
			var synergyButtons = new List<Selectable>();
			foreach (Transform child in container)
			{
				Destroy(child.gameObject);
			}

			Synergies.SynergyManager.Instance.UpdateSynergies();
			var synergyDisplays = Synergies.SynergyManager.Instance.SynergiesToAmount
				.OrderByDescending(x => ((x.Value * 10).ToString() + x.Key.Name));

			Selectable last = null;
			int i = 0;
			string tag = "";
			foreach (var synergyDisplay in synergyDisplays)
			{
				var instance = Instantiate(synergyDisplayPrefab, container);
				instance.Initialize(synergyDisplay.Key, synergyDisplay.Value, this);

				var current = instance.GetComponent<Selectable>();
				synergyButtons.Add(current);
				ConnectSelectables(last, current);
				last = current;
				// After the loop, tag holds the last display's tag, which the later registrations
				// use.
				tag = $"SynergyWindowTag{i}";
				i++;
				TagButtonDynamicNavigationManager.Instance.CreateNewTag(tag, instance.gameObject);
				TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tag)
				{
					RightNavigation = new List<string>(navigationTagsOut)
				});
			}


			if(SideToolTipManager.Instance)
				SideToolTipManager.Instance.CloseSideTooltip();

			// With no displays there is nothing to link to, and tag is still empty.
			if (synergyButtons.IsEmpty())
				return;

			if (!closeButton)
				return;
			// Navigation is a struct, so each change is made on a copy and assigned back.
			var navigation = closeButton.navigation;

			navigation.selectOnDown = synergyButtons.First();
			navigation.selectOnLeft = synergyButtons.First();
			closeButton.navigation = navigation;

			navigation = synergyButtons.First().navigation;

			navigation.selectOnUp = closeButton;
			synergyButtons.First().navigation = navigation;

			TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tag)
			{
				DownNavigation = new List<string>(navigationTagsOutDown)
			});
			
			// Each outward tag gets a left link back to the last display's tag.
			foreach (var tagDown in navigationTagsOutDown)
			{
				TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tagDown)
				{
					LeftNavigation = new List<string>(){tag}
				});
			}
		}

		public void Refresh(SynergyData synergy = null, int amount = 0)
		{
			foreach (Transform child in container)
			{
				Destroy(child.gameObject);
			}
			Synergies.SynergyManager.Instance.UpdateSynergies();
			var synergies = Synergies.SynergyManager.Instance.SynergiesToAmount.ToList();
			// Higher amounts come first, and equal amounts fall back to name order.
			synergies.Sort((a, b) =>
			{
				if (a.Value != b.Value)
					return a.Value < b.Value ? 1 : -1;
				return string.Compare(a.Key.Name, b.Key.Name);
			});
			
			Selectable last = null;
			foreach (var synergyDisplay in synergies)
			{
				var instance = Instantiate(synergyDisplayPrefab, container);
				instance.Initialize(synergyDisplay.Key, synergyDisplay.Value, this);

				var current = instance.GetComponent<Selectable>();

				ConnectSelectables(last, current);
				last = current;
			}
		}

		private void ConnectSelectables(Selectable last, Selectable current)
		{
			if (!last || !current)
				return;

			var lastNav = last.navigation;
			var currentNav = current.navigation;

			lastNav.selectOnDown = current;
			currentNav.selectOnUp = last;

			// Only the later item of each pair is set to explicit, so the first display keeps its
			// prefab's mode.
			currentNav.mode = Navigation.Mode.Explicit;

			last.navigation = lastNav;
			current.navigation = currentNav;
		}
	}
}
