/*
 * Wires UI navigation for a list of selectables laid out row by row in a grid, where count is the
 * number of columns. Grid edges link to optional outside selectables, and the first and last
 * entries are returned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConnectSelectables : MonoBehaviour
{

    [SerializeField] Selectable LastColumRightNavigate;
    [SerializeField] Selectable leftEntryButton;
    [SerializeField] bool connectUp = true;
    [SerializeField] bool connectDown = true;
    [SerializeField] Selectable upSelectable;
    [SerializeField] Selectable downSelectable;

    /// <summary>
    /// count must be positive; zero makes the modulo operations throw DivideByZeroException.
    /// </summary>
    public (Selectable first, Selectable last) Connect(List<Selectable> toConnectList, int count) {
        if(toConnectList == null || toConnectList.Count == 0) {
            return (null, null);
        }

        Selectable first = toConnectList[0];
        Selectable last = first;
        for(int i = 0; i < toConnectList.Count; i++) {
            Selectable selectable = toConnectList[i];
            Navigation nav = selectable.navigation;
            int nextIndex = i + 1;
            // checks to avoid index out of range
            if((i + 1) % count == 0 || nextIndex >= toConnectList.Count) {
                if(LastColumRightNavigate) {
                    nav.selectOnRight = LastColumRightNavigate;
                }
            }
            else {
                nav.selectOnRight = toConnectList[nextIndex];
            }

            if(i % count == 0) {
                if(leftEntryButton) {
                    nav.selectOnLeft = leftEntryButton;
                }
            }
            else {
                nav.selectOnLeft = toConnectList[i - 1];
            }

            // This is the entry one row below. Index 4 of 7 with count 3 would need index 7, so it
            // uses downSelectable when connectDown allows.
            int indexUp = i + count;
            if(indexUp < toConnectList.Count) {
                nav.selectOnDown = toConnectList[indexUp];
            }
            else if(connectDown && downSelectable) {
                nav.selectOnDown = downSelectable;
            }

            if(i - count > -1) {
                nav.selectOnUp = toConnectList[i - count];
            }
            else if(connectUp && upSelectable) {
                nav.selectOnUp = upSelectable;
            }

            // Navigation is a struct, so the edited copy must be assigned back to take effect.
            selectable.navigation = nav;
            last = selectable;
        }
        if(leftEntryButton) {
            var firstNav = first.navigation;
            firstNav.selectOnLeft = leftEntryButton;
            first.navigation = firstNav;
            var leftNav = leftEntryButton.navigation;
            leftNav.selectOnRight = first;
            leftEntryButton.navigation = leftNav;
        }
        return (first, last);
    }

}
