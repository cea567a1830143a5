/*
 * Shows only the icons whose position matches an active deity index, and rewires controller
 * navigation between the shrine and the visible icons. It refreshes on Awake and on enable, and
 * while enabled also on MythicData's selected and total deity events.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DeityIconController : MonoBehaviour
{
    [SerializeField]
    private List<Selectable> icons = new List<Selectable>();

    [SerializeField]
    private Selectable shrineSelectable;

    private void Awake() {
        UpdateIcons(MythicData.GetActiveDeities());
    }

    private void OnEnable() {
        MythicData.OnSelectedDeitiesChanged += UpdateIcons;
        MythicData.OnTotalDeitiesChanged += UpdateIcons;
        UpdateIcons(MythicData.GetActiveDeities());
    }

    private void OnDisable() {
        MythicData.OnSelectedDeitiesChanged -= UpdateIcons;
        MythicData.OnTotalDeitiesChanged -= UpdateIcons;
    }

    /// <summary>
    /// Matches the count-based event signature; the count is ignored and the active list is read
    /// again.
    /// </summary>
    private void UpdateIcons(int totalDeities) {
        UpdateIcons(MythicData.GetActiveDeities());
    }

    private void UpdateIcons(List<int> activeDeities) {
        List<Selectable> activeSelectables = new List<Selectable>();

        for (int i = 0; i < icons.Count; i++) {
            // Icon i stands for deity index i; active indices at or past icons.Count have no icon.
            bool state = activeDeities.Contains(i);
            icons[i].gameObject.SetActive(state);
            if (state) {
                activeSelectables.Add(icons[i]);
            }
        }

        if (!shrineSelectable) {
            return;
        }

        Navigation navigation = shrineSelectable.navigation;
        // Down from the shrine goes to the first visible icon, or to null when none are active.
        navigation.selectOnDown = activeSelectables.FirstOrDefault();
        shrineSelectable.navigation = navigation;

        for (int i = 0; i < activeSelectables.Count; i++) {
            Selectable selectable = activeSelectables[i];
            navigation = selectable.navigation;
            navigation.selectOnUp = shrineSelectable;


            // With three visible icons, the middle one links left to the first and right to the
            // third; the end icons keep whatever left or right link they already had.
            if (i - 1 >= 0) {
                navigation.selectOnLeft = activeSelectables[i - 1];
            }

            if (i + 1 < activeSelectables.Count) {
                navigation.selectOnRight = activeSelectables[i + 1];
            }

            selectable.navigation = navigation;
        }
    }
}
