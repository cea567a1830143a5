/*
 * Builds the achievement screen. It creates one AchievementCell per achievement from
 * AchievementManager under this object, then reorders them and wires explicit controller
 * navigation between the cells and a continue button. Start builds the cells once. OnEnable
 * refreshes only the title and camera; the cells refresh their own content in their own OnEnable.
 * The cells are ordered by moving each one to the first sibling position in sorted order, so the
 * hierarchy ends up reversed: the last sorted cell sits on top.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;

public class AchievementList : MonoBehaviour
{
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] Button continueButton;
    [SerializeField] GameObject achievementCell;
    [SerializeField] Canvas canvas;
    [SerializeField] private TMP_Text title;
    List<AchievementCell> achievements = new List<AchievementCell>();

    public void Start()
    {
        // Set here and again in OnEnable so the canvas uses whichever camera is main at that
        // moment.
        canvas.worldCamera = Camera.main;
        UpdateList();
    }
    public void OnEnable()
    {
        UpdateTitle();
        canvas.worldCamera = Camera.main;
    }

    public void UpdateList()
    {
        UpdateTitle();
        foreach (var item in achievements) {   Destroy(item); }
        achievements.Clear();

        List<AchievementData> allAchievements = AchievementManager.GetAllAchievements();
        foreach (var achievement in allAchievements)
        {
            AchievementCell cell = Instantiate(achievementCell, transform.position, Quaternion.identity, transform).GetComponent<AchievementCell>();
            cell.SetUp(achievement);
            achievements.Add(cell);
        }

        SetupOrder();
    }

    public void SetupOrder()
    {
        // OrderBy on a bool puts false before true, so completed cells come first. Each ThenBy
        // then puts cells without the tag before those with it, and ties keep their original order
        // because the sort is stable. For example, among completed cells a "boss1" cell sorts
        // ahead of a "lore" cell, because the "lore" key is compared first.
        List<AchievementCell> ordered = achievements.OrderBy(_achiev => !_achiev.data.Completed).ThenBy(_achiev => _achiev.data.Tags.Contains("start")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("upgrade")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("elite")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("combat")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("tutorial")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("challenge")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("level")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("lore")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("equip")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("captainlore1")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("captainlore2")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("shop")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("boss1")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("boss2")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("boss3")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("boss4")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("boss5")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("synergy")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("hero")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("thebard")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("pickpocket")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("ipdrasil")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("wagon")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("parade")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("robbery")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("sculpturefestival")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("fishingepisode")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("ropebridge")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("riskescort")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("cursedportal")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("academy")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("pet")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("king")).
                                                    ThenBy(_achiev => _achiev.data.Tags.Contains("maw")).
                                                    ToList();
        // With no achievements there is nothing to wire, and the continue button's navigation is
        // left unchanged.
        if (ordered.IsEmpty()) { return; }

        // ordered[0] ends up lowest in the hierarchy after the sibling loop, so Down and Right
        // from it go to the continue button.
        Selectable first = ordered[0].GetComponent<Selectable>();

        first.navigation = new Navigation()
        {
            selectOnDown = continueButton,
            selectOnRight = continueButton,
            mode = Navigation.Mode.Explicit
        };
        Selectable last = ordered[ordered.Count - 1].GetComponent<Selectable>();

        // With a single cell, first and last are the same Selectable and this assignment replaces
        // the previous one, leaving no selectOnDown.
        last.navigation = new Navigation()
        {
            selectOnUp = continueButton,
            selectOnRight = continueButton,
            mode = Navigation.Mode.Explicit
        };

        Selectable prior = null;
        foreach (AchievementCell item in ordered)
        {
            item.gameObject.transform.SetAsFirstSibling();
            // Every cell prefab must carry ScrollButtonSelector and Selectable components; a
            // missing one makes these GetComponent calls return null and throw.
            item.GetComponent<ScrollButtonSelector>().ScrollRect = scrollRect;

            Selectable sel = item.GetComponent<Selectable>();

            if (prior != null)
            {
                // Navigation is a struct, so it is copied, edited and assigned back. Editing
                // sel.navigation in place would lose the change.
                Navigation nav = sel.navigation;
                nav.selectOnDown = prior;
                nav.selectOnRight = continueButton;
                // Left jumps to the last sorted cell, which sits at the top of the hierarchy.
                nav.selectOnLeft = last;
                sel.navigation = nav;

                nav = prior.navigation;
                nav.selectOnUp = sel;
                prior.navigation = nav;
            }

            prior = sel;
        }

        // Up from the continue button goes to the top cell and Down goes to the bottom cell,
        // closing the navigation loop at both ends.
        continueButton.navigation = new Navigation()
        {
            selectOnUp = last,
            selectOnDown = first,
            mode = Navigation.Mode.Explicit
        };
    }

    public void UpdateTitle()
    {
        // Produces text such as "Challenges [12/40]", using the translated title.
        title.text = string.Format("{0} [{1}/{2}]", LeanLocalization.GetTranslationText("Challenges"), AchievementManager.GetCompleteCount(), AchievementManager.GetAchievementCount());
    }
}
