/*
 * Shows a difficulty picker and keeps its title in sync with the chosen level. Choosing the level
 * already in force moves on to campaign mode; choosing another applies it through
 * DifficultyManager. Open waits until the frame ends before turning on the panel's navigation, and
 * Close hands navigation back to ChangeGameMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DifficultyPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private TMP_Text title;

    [SerializeField]
    public List<DifficultyToggler> togglers;

    [SerializeField]
    public ShopPlayButtonEnabler shopPlayButton;

    public List<DifficultyBtnFX> Btns = new List<DifficultyBtnFX>();
    private bool toggleSet;

    public static DifficultyPanel instance;

    public Action OnConfirmSelection;

    public Button ConfirmButton;

    public bool IsScreenOpened() {
        return panel.activeInHierarchy;
    }

    private void Awake() {
        // The latest instance to wake replaces any earlier one, with no duplicate check.
        instance = this;
        if (ConfirmButton != null) {
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(() => OnConfirmSelection?.Invoke());
        }
    }

    public void SetDifficulty(int _difficulty) {
        // Clicking the level already in force acts as a confirm; without a ChangeGameMode instance
        // it falls through and re-applies, which also saves once the manager is initialized.
        if (DifficultyManager.Instance.GetDifficulty() == _difficulty && ChangeGameMode.instance) {
            ChangeGameMode.instance.GoToCampaingMode();
        }
        else {
            DifficultyManager.SetDifficultyEnum((DifficultyOptions) _difficulty);
            UpdateText();
        }
    }


    public void Open() {
        StartCoroutine(OpenDelay());
    }


    private IEnumerator OpenDelay() {
        panel.SetActive(true);

        UpdateText();

        int difficulty = DifficultyManager.Instance.GetDifficulty();
        // Btns is indexed by difficulty value; a value outside the list highlights nothing.
        if (difficulty < Btns.Count) {
            Btns[difficulty].SetAnimation();
        }

        // Navigation is turned on only after the current frame ends, once the newly activated
        // panel has been drawn.
        yield return new WaitForEndOfFrame();

        if (panel.TryGetComponent(out NavigationManager _navigation)) {
            _navigation.ActivateNavigation();
        }


        // As the last sibling, the panel draws over its sibling UI elements.
        gameObject.transform.SetAsLastSibling();
    }


    public void Close() {
        panel.SetActive(false);
        if (ChangeGameMode.instance) {
            ChangeGameMode.instance.GetComponent<NavigationManager>().ActivateNavigation();
        }
    }


    private void UpdateText() {
        // The color key is the lowercase difficulty string, such as "hard" for Hard, so each level
        // needs a matching key.
        string translation = ColorManager.Instance.ReplaceColorTags(
            $"{LeanLocalization.GetTranslationText(DifficultyManager.GetCurrentDifficultString())}");
        title.text =
            $"{LeanLocalization.GetTranslationText("Difficulty")}: <color={ColorManager.Instance.GetKeyHex(DifficultyManager.GetCurrentDifficultString().ToLower())}>{translation}</color>";
    }
}
