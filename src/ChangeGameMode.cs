/*
 * Drives the game mode menu. It shows each mode's progress from saved JSON and sends a chosen mode
 * id to one of three start paths. SelectGameMode reads the entry selected in MagneticScroll and
 * checks that it is selectable and active. Duel and Tutorial then load their scenes directly, and
 * every other id runs the campaign coroutine. That coroutine either opens the difficulty panel,
 * whose confirmation calls GoToCampaingMode, or restores the saved run and loads the shop.
 * OnEnable refreshes the progress texts and the description each time the menu appears.
 */
using System.Collections;
using System.Collections.Generic;
using BRAVETOR.Levels;
using Lean.Localization;
using Newtonsoft.Json.Linq;
using Synergies;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChangeGameMode : MonoBehaviour
{
    [Header("UI")]
    public TextMeshProUGUI ZoneUI;
    public TextMeshProUGUI CrownsUI;
    public TextMeshProUGUI DuelProgressUI;
    public Image DuelBannerUI;
    public GameObject CampaingTop;
    public List<TextMeshProUGUI> DuelRankingUI;
    public List<TextMeshProUGUI> TrphyListUI;

    /// <summary>
    /// Set in Awake, so the last instance to wake is used. GameModeButton.Select calls through it.
    /// </summary>
    public static ChangeGameMode instance;
    public List<Sprite> DuelRankBanners;
    public TextMeshProUGUI ZoneUIJkjk;

    public TextMeshProUGUI GameModeInfoText;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        UpdateUI();
        UpdateGameModeInfo();
        // Clears LoadSceneOnTrigger's block flag whenever the menu becomes active.
        LoadSceneOnTrigger.BlockSceneChange = false;

    }

    private void PlayDuelMode()
    {
        WickedSaveManager.SwapGameMode("Duel");
        // A fresh duel run starts when the run was reset or the terms are not signed. Otherwise
        // the duel resumes at the shop scene.
        if (RunStateManager.RunReset || !DuelServerComs.TermSigned)
        {
            DuelProgressManager.ResetRun(true);
            DuelDatabase.ClearCurrentRun();
            LevelLoader.Instance.GoToScene("Duel First");
        }
        else
        {
            LevelLoader.Instance.GoToScene("Duel Shop");
        }
    }

    private void PlayTutorial()
    {
        WickedSaveManager.SwapGameMode("Tutorial");
        ContinueGame.NewGameStatic();
        ZonesManager.Instance.SetCurrentZone(ZoneId.Forest);
        LevelLoader.Instance.GoToScene("Shop Rework First");
    }

    private void PlayCampaingMode(string gameMode = "Campaign") => StartCoroutine(PlayCampainRoutine(gameMode));

    private IEnumerator PlayCampainRoutine(string gameMode = "Campaign")
    {
        yield return new WaitForEndOfFrame();
        WickedSaveManager.SwapGameMode(gameMode);
        // With a reset run, navigation is turned off and the difficulty panel takes over. Its
        // confirmation callback runs GoToCampaingMode, and this routine ends without loading a
        // scene.
        if (RunStateManager.RunReset)
        {
            GetComponent<NavigationManager>().DeactivateNaviagation();

            yield return new WaitForEndOfFrame();


            DifficultyPanel.instance.Open();
            DifficultyPanel.instance.OnConfirmSelection = GoToCampaingMode;
            yield break;
        }
        // Otherwise it restores zone, node picks, party items and the progress flag before
        // entering the shop. This is the same order as ContinueDisabler.LoadCorrectZone.
        ZonesManager.Instance.ResetLoadedZone();
        InteractionNodeData.Instance.LoadNodesToPick();
        ItemManager.Instance.LoadPartyItems();
        DreekProgressController.SetInitialized(true);
        LevelLoader.Instance.GoToScene("Shop Rework");
    }

    public void GoToCampaingMode()
    {
        // Ignores the call when the scroll has a selected entry that is inactive. Having no
        // selection at all does not block it.
        if (MagneticScroll.GetCurrentSelectedObject() && !MagneticScroll.GetCurrentSelectedObject().activeSelf)
        {
            return;
        }
        // Layer progress is reset before the zone map scene loads.
        MapGlobalInfo.ResetLayerProgress();
        LevelLoader.Instance.GoToScene("Zones Web");
    }

    public void UpdateGameModeInfo()
    {

        if (!GameModeInfoText)
        {
            return;
        }

        // Returns without changing the text when nothing is selected in the scroll.
        GameObject currentSelected = null;
        if (MagneticScroll.GetCurrentSelectedObject())
        {
            currentSelected = MagneticScroll.GetCurrentSelectedObject();
        }

        if (!currentSelected)
        {
            return;
        }
        GameModeButton button = currentSelected.GetComponent<GameModeButton>();

        // Maps each known mode id to its localized description key. Any unknown id blanks the
        // text.
        switch (button.gameModeID)
        {
            case "Tutorial":
                GameModeInfoText.text = LeanLocalization.GetTranslationText("GameModeDescTutorial", "", null, true);
                break;
            case "Campaign":
                GameModeInfoText.text = LeanLocalization.GetTranslationText("GameModeDescCampaign", "", null, true);
                break;
            case "Duel":
                GameModeInfoText.text = LeanLocalization.GetTranslationText("GameModeDescDuels", "", null, true);
                break;
            case "JKJK":
                GameModeInfoText.text = LeanLocalization.GetTranslationText("GameModeDescJustKing", "", null, true);
                break;
            case "Loop":
                GameModeInfoText.text = LeanLocalization.GetTranslationText("GameModeDescEndless", "", null, true);
                break;
            default:
                GameModeInfoText.text = "";
                break;
        }

    }

    public void SelectGameMode()
    {
        GameObject selected = MagneticScroll.GetCurrentSelectedObject();

        if (!selected)
        {
            return;
        }

        var button = selected.GetComponent<GameModeButton>();

        // The button's own flag and the object's active state must both allow selection.
        if (!button.selectable || !selected.activeSelf)
        {
            return;
        }

        // Removes the alert icon from the button once its mode is chosen.
        if (button.GetComponent<AlertIconEntity>())
        {
            button.GetComponent<AlertIconEntity>().AlertRemover();
        }

        SelectGameMode(button.gameModeID);
    }

    public void SelectGameMode(string gameModeKey)
    {
        // Repeats the inactive-selection guard because GameModeButton.Select calls this overload
        // directly.
        if (MagneticScroll.GetCurrentSelectedObject() && !MagneticScroll.GetCurrentSelectedObject().activeSelf)
        {
            return;
        }

        // Any id other than Duel or Tutorial, including JKJK and Loop, is passed as the mode name
        // to the campaign routine.
        switch (gameModeKey)
        {
            case "Duel":
                PlayDuelMode();
                break;
            case "Tutorial":
                PlayTutorial();
                break;
            default:
                PlayCampaingMode(gameModeKey);
                break;
        }
    }
    public void UpdateUI()
    {
        // The defaults of 1 are shown only when the Campaign entry exists but lacks a field.
        // Without the entry, these texts are left untouched.
        int zone = 1;
        int layer = 1;
        JToken tok;
        if (RunStateManager.GameModeData.TryGetValue("Campaign", out tok))
        {
            JObject campaingData = (JObject)tok;
            if (campaingData.TryGetValue("Zone", out tok))
                zone = (int)tok;
            if (campaingData.TryGetValue("Layer", out tok))
                layer = (int)tok;

            // Example: zone 3 at layer 5 renders as the zone label with a green 3, then the node
            // label with a green 5 over the fixed 12.
            ZoneUI.text = $"{LeanLocalization.GetTranslationText("ZoneX", "", null, true)} <color=green>{zone}</color> | {LeanLocalization.GetTranslationText("NodeX", "", null, true)} <color=green>{layer}</color>/{12}";
            CrownsUI.text = $"<color=yellow>{ZonesManager.GetTotalCrowns()}</color>/{ZonesManager.GetMaxTotalCrowns()}";
        }
        // Duel progress is shown against a fixed maximum of 10.
        int maxLayer = 10;
        int layerProgress = 1;
        if (RunStateManager.GameModeData.TryGetValue("Duel", out tok))
        {
            if (((JObject)tok).TryGetValue("Layer", out tok))
                layerProgress = (int)tok;
            int rankBracket = DuelRankManager.GetRankBracketNumber();
            DuelProgressUI.text = $"{LeanLocalization.GetTranslationText("NodeX", "", null, true)}: <color=green>{layerProgress}</color>/{maxLayer}";
            // The rank bracket number picks the banner sprite through SafeIndex.
            DuelBannerUI.sprite = DuelRankBanners.SafeIndex(rankBracket);
            // Holds trophy counts for Bronze, Silver and Gold in that order. The loop reads index
            // i from this list, so TrphyListUI must hold at most three texts.
            List<int> troportTrophies = new List<int> {
                DuelRankManager.Trophies[DuelRanks.Bronze],
                DuelRankManager.Trophies[DuelRanks.Silver],
                DuelRankManager.Trophies[DuelRanks.Gold]
            };

            for (int i = 0; i < TrphyListUI.Count; i++)
            {
                TrphyListUI[i].text = $"{troportTrophies[i]}";
            }
        }

        // This reads the saved Duel data rather than the static RunReset. When that run is flagged
        // as reset, the progress line becomes the rank name plus a numeral, e.g. bracket 2 shows
        // II.
        JObject duelData = WickedSaveManager.GetGameModeData("RunStateManager", "Duel");
        if (duelData is not null)
        {
            if (duelData.TryGetValue("RunReset", out tok) && (bool)tok)
            {
                DuelProgressUI.text = $"{LeanLocalization.GetTranslationText($"rankName_{DuelRankManager.CurrentRank}", "", null, true)} {ToRomanNumber(DuelRankManager.CurrentBracket)}";
            }
        }

        // Same scheme as the campaign line, applied to the JKJK entry and its own text field.
        int zoneJKJK = 1;
        int layerJKJK = 1;
        if (RunStateManager.GameModeData.TryGetValue("JKJK", out tok))
        {
            JObject jkjkData = (JObject)tok;
            if (jkjkData.TryGetValue("Zone", out tok))
                zoneJKJK = (int)tok;
            if (jkjkData.TryGetValue("Layer", out tok))
                layerJKJK = (int)tok;
            ZoneUIJkjk.text = $"{LeanLocalization.GetTranslationText("ZoneX", "", null, true)} <color=green>{zoneJKJK}</color> | {LeanLocalization.GetTranslationText("NodeX", "", null, true)} <color=green>{layerJKJK}</color>/{12}";
        }
    }

    /// <summary>
    /// Brackets 1 to 5 map to numerals. Any other value, including 0, falls back to I.
    /// </summary>
    private string ToRomanNumber(int rank) => rank switch
    {
        1 => "I",
        2 => "II",
        3 => "III",
        4 => "IV",
        5 => "V",
        _ => "I",
    };
}
