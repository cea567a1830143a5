/*
 * Builds explicit Unity UI navigation for the shop's hero cards. ConnectHeroSelectables wires a
 * reversed hero list as a wrapping grid whose bottom row leads to downSelectable.
 * SetupNavigationV2 builds either a one-column stack or a two-column split. It records which
 * heroes sit on the top, side and bottom edges, then registers tagged links from those heroes to
 * the tags in navigationTagsOut and back again. It stores the last hero in First and selects it
 * once the frame ends; SelectFirst repeats that selection later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopSellerHeroesOrderSellector : MonoBehaviour {
    /// <summary>
    /// Target below the bottom row in ConnectHeroSelectables; its own up link is pointed back at
    /// the last hero there.
    /// </summary>
    [SerializeField] private Selectable downSelectable;
    /// <summary>
    /// Right target for every hero that has no right-hand neighbour in SetupNavigationV2.
    /// </summary>
    [SerializeField] private Selectable rightEdgeSelectable;
    [SerializeField] private Selectable leftEdgeSelectable;
    /// <summary>
    /// Up target for the top hero of each column in SetupNavigationV2.
    /// </summary>
    [SerializeField] private Selectable topEdgeSelectable;
    [SerializeField] private Selectable bottomEdgeSelectable;
    [SerializeField] private Selectable enterOnList;
    /// <summary>
    /// Outside tag targets per direction; each list is copied into new entries, so registered
    /// connections hold their own lists.
    /// </summary>
    [SerializeField] private TagButtonEntry navigationTagsOut = new TagButtonEntry();

    /// <summary>
    /// Set by SetupNavigationV2 to the last hero in its list and reused by SelectFirst.
    /// </summary>
    public Selectable First;

    /// <summary>
    /// Index i's neighbours are i±1 sideways, with wrap-around, and i±columns vertically, counted
    /// on the reversed list. Does nothing for an empty list.
    /// </summary>
    public void ConnectHeroSelectables(List<ShopHero> heroes, float columns) {
        if (heroes.Count == 0) return;

        // After reversing, index 0 is the input's last hero and the final index is its first.
        var reversedShopHeroes = heroes.AsEnumerable().Reverse().ToList();

        int numberOfItems = reversedShopHeroes.Count;
        // Up and down move by the column count.
        // With 7 heroes and 3 columns it is 3, so index 1 goes down to 4.
        int verticalStep = Mathf.RoundToInt(columns);

        // Taken before the loop so both wrap-around ends are known while each item is linked.
        Selectable first = reversedShopHeroes[0].GetComponent<Selectable>();
        Selectable last = reversedShopHeroes.Last().GetComponent<Selectable>();

        for (int i = 0; i < numberOfItems; i++) {
            Selectable item = reversedShopHeroes[i].GetComponent<Selectable>();
            if (item == null) continue;

            // Navigation is a struct, so the copy is edited and then assigned back; edits to the
            // copy alone would not reach the Selectable.
            Navigation navigation = item.navigation;

            // Horizontal navigation
            navigation.selectOnLeft = i > 0 ? reversedShopHeroes[i - 1].GetComponent<Selectable>() : last;
            // Left from index 0 wraps to the last item, and right from the last item wraps to
            // index 0.
            navigation.selectOnRight = i < numberOfItems - 1 ? reversedShopHeroes[i + 1].GetComponent<Selectable>() : first;

            // Vertical navigation
            navigation.selectOnUp = i - verticalStep >= 0 ? reversedShopHeroes[i - verticalStep].GetComponent<Selectable>() : null;
            // Heroes without an item a full row below drop to downSelectable; heroes in the top
            // row get no up link here.
            navigation.selectOnDown = i + verticalStep < numberOfItems ? reversedShopHeroes[i + verticalStep].GetComponent<Selectable>() : downSelectable;

            item.navigation = navigation;
        }



        // Index 0 is the one top-row item given an up link, to downSelectable. Its left link and
        // the last item's right and down links repeat what the loop already set.
        Navigation firstPosNavi = first.navigation;
        firstPosNavi.selectOnLeft = last;
        firstPosNavi.selectOnUp = downSelectable;
        first.navigation = firstPosNavi;

        Navigation lastPosNavi = last.navigation;
        lastPosNavi.selectOnRight = first;
        lastPosNavi.selectOnDown = downSelectable;
        last.navigation = lastPosNavi;

        // Closes the loop so moving up from downSelectable returns to the last grid item.
        Navigation downSelectableNavi = downSelectable.navigation;
        downSelectableNavi.selectOnUp = last;
        downSelectable.navigation = downSelectableNavi;
    }


    /// <summary>
    /// Lower indices sit lower in each column: up is i+1 and down is i-1. Returns at once for an
    /// empty list or a non-positive column count.
    /// </summary>
    public void SetupNavigationV2(List<ShopHero> heroes, int columns) {
        if (heroes.Count == 0 || columns <= 0) return;

        int totalItems = heroes.Count;
        // Indices below itemsPerRow form the right-hand column and the rest the left-hand one.
        // With 5 heroes and 2 columns, itemsPerRow is 2 and parityCompensator is 1, so indices 0–1
        // and 2–4 form the two columns.
        int itemsPerRow = totalItems / columns;
        int parityCompensator = totalItems % 2;


        List<Selectable> upperRow = new List<Selectable>();
        List<Selectable> lowerRow = new List<Selectable>();
        List<Selectable> belowLowerRow = new List<Selectable>();

        // In a single stack every hero joins lowerRow, because each one exits right to
        // rightEdgeSelectable.
        if (columns == 1) {
            for (int i = 0; i < totalItems; i++) {
                if (heroes[i].TryGetComponent(out Selectable item)) {
                    Navigation navigation = item.navigation;
                    navigation.mode = Navigation.Mode.Explicit;

                    // The top hero (last index) leads up to topEdgeSelectable; index 0 has no down
                    // link and is the only entry in belowLowerRow.
                    navigation.selectOnUp = i < totalItems - 1 ? heroes[i + 1].GetComponent<Selectable>() : topEdgeSelectable;
                    navigation.selectOnDown = i > 0 ? heroes[i - 1].GetComponent<Selectable>() : null;

                    navigation.selectOnLeft = null;
                    navigation.selectOnRight = rightEdgeSelectable;

                    item.navigation = navigation;

                    if (i == totalItems - 1) upperRow.Add(item);
                    if (i == 0) belowLowerRow.Add(item);

                    lowerRow.Add(item);
                }
            }
        }
        else {
            for (int i = 0; i < totalItems; i++) {
                string tutSrt = heroes[i].HeroDataL.Name;

                if (heroes[i].TryGetComponent(out Selectable item)) {
                    Selectable selectOnUp;

                    // The top of each column, index itemsPerRow-1 or the last index, exits up to
                    // topEdgeSelectable and is recorded in upperRow.
                    if (!(i == totalItems - 1 || i == itemsPerRow - 1)) {
                        selectOnUp = heroes[i + 1].GetComponent<Selectable>();
                        tutSrt += $" UP ({heroes[i + 1].HeroDataL.Name})";
                    }
                    else {
                        selectOnUp = topEdgeSelectable;
                        upperRow.Add(item);
                    }

                    Selectable selectOnDown = null;
                    // Index 0 and index itemsPerRow start their columns, so they have no down link
                    // and go into belowLowerRow.
                    if (!(i == 0 || i == itemsPerRow)) {
                        selectOnDown = heroes[i - 1].GetComponent<Selectable>();
                        tutSrt += $" DOWN ({heroes[i - 1].HeroDataL.Name})";
                    }
                    else {
                        belowLowerRow.Add(item);
                    }

                    Selectable selectOnLeft = null;
                    Selectable selectOnRight = null;

                    // For right-column heroes, left goes to the item at the same height across,
                    // offset by itemsPerRow plus the parity term. With 5 heroes, 0 goes to 3 and 1
                    // goes to 4.
                    if (i < itemsPerRow) {
                        selectOnLeft = heroes[i + itemsPerRow + parityCompensator].GetComponent<Selectable>();

                        selectOnRight = rightEdgeSelectable;
                        tutSrt += $" LEFT ({heroes[i + itemsPerRow + parityCompensator].HeroDataL.Name})";
                        tutSrt += $" RIGHT (rightEdgeSelectable)";
                        lowerRow.Add(item);
                    }
                    else {
                        // Reverses that offset: with 5 heroes, 3 maps right to 0 and 4 to 1. Index
                        // 2 gives -1, so it has no partner and exits to rightEdgeSelectable
                        // instead.
                        int rightOffset = i - (itemsPerRow + parityCompensator);
                        if (rightOffset >= 0) {
                            selectOnRight = heroes[rightOffset].GetComponent<Selectable>();
                            tutSrt += $" RIGHT ({heroes[rightOffset].HeroDataL.Name})";
                        }
                        else {
                            selectOnRight = rightEdgeSelectable;
                            tutSrt += $" RIGHT (rightEdgeSelectable)";
                            lowerRow.Add(item);
                        }
                    }


                    // Explicit mode makes Unity use only these four links and not search for
                    // neighbours by position.
                    Navigation navigation = item.navigation;
                    navigation.mode = Navigation.Mode.Explicit;
                    navigation.selectOnUp = selectOnUp;
                    navigation.selectOnDown = selectOnDown;
                    navigation.selectOnLeft = selectOnLeft;
                    navigation.selectOnRight = selectOnRight;
                    item.navigation = navigation;
                }
            }
        }



        List<string> connectTagsUpwards = new List<string>();
        List<string> connectTagsSideways = new List<string>();
        List<string> connectTagsDownwards = new List<string>();

        int counter = 0;

        // The set holds each edge hero once, so a hero on several edges gets one tag. Its
        // membership in each row list is then checked separately.
        HashSet<Selectable> combinedRows = new HashSet<Selectable>(upperRow);
        combinedRows.AddRange(lowerRow);
        combinedRows.AddRange(belowLowerRow);

        foreach (Selectable selectable in combinedRows) {
            // counter counts distinct heroes, so tag numbers run without gaps across the combined
            // set.
            string tag = $"ShopHeroTagID{counter}";
            TagButtonDynamicNavigationManager.Instance.CreateNewTag(tag, selectable.gameObject);

            if (upperRow.Contains(selectable)) {
                // Each registration carries one direction, so a hero on several edges registers
                // several entries under the same tag.
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tag, null) { UpNavigation = new List<string>(navigationTagsOut.UpNavigation) });
                connectTagsUpwards.Add(tag);
            }

            if (lowerRow.Contains(selectable)) {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tag, null) { RightNavigation = new List<string>(navigationTagsOut.RightNavigation) });
                connectTagsSideways.Add(tag);
            }

            if (belowLowerRow.Contains(selectable)) {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tag, null) { DownNavigation = new List<string>(navigationTagsOut.DownNavigation) });
                connectTagsDownwards.Add(tag);
            }

            counter++;
        }

        // The outside targets get the reverse links so navigation can come back into the grid.
        // An up target leads into the top-edge heroes both down and left, a down target into the
        // bottom-edge heroes both up and left.
        foreach (var connect in navigationTagsOut.UpNavigation) {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(connect, null) { DownNavigation = new List<string>(connectTagsUpwards), LeftNavigation = new List<string>(connectTagsUpwards) });
        }

        foreach (var connect in navigationTagsOut.RightNavigation) {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(connect, null) { LeftNavigation = new List<string>(connectTagsSideways) });
        }

        foreach (var connect in navigationTagsOut.DownNavigation) {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(connect, null) { UpNavigation = new List<string>(connectTagsDownwards), LeftNavigation = new List<string>(connectTagsDownwards) });
        }

        // The last list entry is the top of the single stack, or the top of the left-hand column
        // in the split layout.
        var firstSel = heroes[heroes.Count - 1].GetComponent<Selectable>();
        First = firstSel;

        // The coroutine runs on InputManager and is only started while this object is active in
        // the hierarchy.
        if (gameObject.activeInHierarchy) {
            InputManager.Instance.StartCoroutine(SelectFirstRoutine(firstSel));
        }
    }

    private IEnumerator SelectFirstRoutine(Selectable select) {
        // Waiting until the frame ends lets the navigation and layout changes made this frame
        // settle before selection.
        yield return new WaitForEndOfFrame();

        // Skips selection when there is no current EventSystem or the target has been destroyed.
        if (EventSystem.current && select) {
            EventSystem.current.SetSelectedGameObject(select.gameObject);
        }
    }

    /// <summary>
    /// StartCoroutine here runs on this component, so this object must be active.
    /// </summary>
    public void SelectFirst() {
        StartCoroutine(SelectFirstRoutine(First));
    }
}
