/*
 * Fills the save-slot cards from SaveSnippetManager and lets the player pick one of them as the
 * active save. Start waits for WickedSaveManager to finish loading, then refreshes every card and
 * selects the current slot, and it refreshes again on each scene change. Slot buttons carry
 * 1-based slot numbers while the saveSlots list is 0-based. A toggle button hides or shows each
 * card's text fields.
 */
using DG.Tweening;
using System.Collections;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Lean.Localization;

public class SaveScreen : MonoBehaviour
{
    [Serializable]
    public class SaveSlot
    {
        public TextMeshProUGUI playTimeTxt;
        public TextMeshProUGUI dateTxt;
        public TextMeshProUGUI challengesTxt;
        public TextMeshProUGUI maxLoopsTxt;
        public TextMeshProUGUI runsTxt;
        public TextMeshProUGUI progressTxt;
        public Button deleteButton;
        public Button selectSaveButton;
        public int index;
        public Image BGSlot;
        public Image crownArt;
    }

    /// <summary>
    /// 1-based slot number, matching the indexBuffer passed to WickedSaveManager.SwapSaveSlot.
    /// </summary>
    public static int currentSave = 1;

    [SerializeField] private List<Sprite> bgSprites;
    [SerializeField] private Sprite DeletedSprite;
    public static SaveScreen instance;
    public Button hideTextButton;
    [SerializeField] private Image icon;
    [SerializeField] private Sprite iconActive;
    [SerializeField] private Sprite iconInactive;
    [SerializeField] private List<SaveSlot> saveSlots = new List<SaveSlot>();
    /// <summary>
    /// True means the card texts are visible, because it is passed straight to SetActive.
    /// </summary>
    private bool HideState = true;
    public List<SaveSlot> SaveSlots => saveSlots;
    private void Awake()
    {
        if (instance != null)
        {
            // Destroys only this component, not its GameObject.
            Destroy(this); return;
        }

        instance = this;
    }

    private IEnumerator Start()
    {
        ProfileScreen.OnOpenProfileScreen += OnOpenProfileScreen;
        hideTextButton.onClick.AddListener(HideTextAction);
        yield return new WaitForEndOfFrame();
        while (!WickedSaveManager.Instance.DoneLoading) yield return null;
        UpdateUI(currentSave);

        SceneManager.activeSceneChanged += OnSceneChanged;
    }

    private void OnDestroy()
    {
        SceneManager.activeSceneChanged -= OnSceneChanged;
        ProfileScreen.OnOpenProfileScreen -= OnOpenProfileScreen;
    }

    private void OnOpenProfileScreen()
    {
        // Opening the profile screen always forces the texts visible.
        HideTextAction(true);
    }

    private void OnSceneChanged(Scene arg0, Scene arg1)
    {
        UpdateUI(currentSave);
    }

    public void UpdateUI(int forceSlot = 0)
    {
        StartCoroutine(UpdateRoutine(forceSlot));
    }

    public void DeleteSaveUpdateUI(int saveSlotIndex, bool bypassTime = false)
    {
        SaveSlot saveSlot = saveSlots[saveSlotIndex];
        saveSlot.playTimeTxt.text = "-";
        saveSlot.dateTxt.text = LeanLocalization.GetTranslationText("svs_Empty");
        saveSlot.challengesTxt.text = "-";
        saveSlot.progressTxt.text = "-";

        // The bypassTime flag comes from SelectSavedSlot, so the selected empty slot shows the
        // first background while other empty slots get no sprite.
        saveSlot.BGSlot.sprite = bypassTime ? bgSprites[0] : null;
        saveSlot.crownArt.gameObject.SetActive(false);
    }

    IEnumerator UpdateRoutine(int forceSlot)
    {
        yield return new WaitForEndOfFrame(); //Espero a que carguen
        if (SaveSnippetManager.Instance == null || saveSlots == null) yield break;
        for (int i = 0; i < saveSlots.Count; i += 1)
        {
            UpdateSaveCard(i);
        }

        // forceSlot only decides whether a selection happens; the slot selected is always
        // currentSave.
        if (forceSlot != 0) SelectSavedSlot(currentSave);
    }


    private void UpdateSaveCard(int saveSlotIndex, bool bypassTime = false)
    {
        SaveSnippetData snippet = SaveSnippetManager.Instance.GetSaveSnippet(saveSlotIndex);

        SaveSlot saveSlot = saveSlots[saveSlotIndex];
        saveSlot.index = saveSlotIndex;

        // A zero playtime is treated the same as a missing snippet and shown as empty.
        if (snippet == null || snippet.Playtime == 0)
        {
            DeleteSaveUpdateUI(saveSlotIndex, bypassTime);
        }
        else
        {
            // Playtime is divided by TicksPerSecond before being read as seconds; e.g.
            // 36,000,000,000 gives 3600 seconds, shown as 01:00:00.
            TimeSpan t = TimeSpan.FromSeconds(snippet.Playtime / System.TimeSpan.TicksPerSecond);
            string niceTime = t.ToString(@"hh\:mm\:ss");

            saveSlot.playTimeTxt.text = niceTime;
            saveSlot.dateTxt.text = snippet.SaveDate.ToString();
            saveSlot.challengesTxt.text = snippet.CompletedAchievements.ToString();
            saveSlot.progressTxt.text = snippet.Progress.ToString();

            saveSlot.BGSlot.sprite = bgSprites.SafeIndex(snippet.CurrentZone);

            saveSlot.crownArt.gameObject.SetActive(snippet.Is100Complete());
        }

        // Converts to the 1-based slot number; the old listener is removed first so repeated
        // refreshes do not stack swap-and-save handlers.
        int indexBuffer = saveSlotIndex + 1;
        saveSlot.selectSaveButton.onClick.RemoveAllListeners();
        saveSlot.selectSaveButton.onClick.AddListener(() =>
        {
            WickedSaveManager.SwapSaveSlot(indexBuffer);
            WickedSaveManager.Instance.SaveAll();
        });
    }

    /// <summary>
    /// Takes a 1-based slot, so slot 1 maps to saveSlots[0]. Invoking the button performs the swap
    /// and saves everything, then that card is highlighted white and redrawn.
    /// </summary>
    public void SelectSavedSlot(int slot)
    {
        foreach (SaveSlot slotCopy in saveSlots)
        {
            slotCopy.BGSlot.color = Color.gray;
        }

        saveSlots[slot - 1].selectSaveButton.onClick.Invoke();
        saveSlots[slot - 1].selectSaveButton.gameObject.GetComponent<Navigate_Button>().OnSelected?.Invoke();
        saveSlots[slot - 1].BGSlot.color = Color.white;
        UpdateSaveCard(slot - 1, true);
    }

    private void HideTextAction()
    {
        HideTextAction(!HideState);
    }

    private void HideTextAction(bool value)
    {
        HideState = value;

        // Loops over the snippet count while indexing saveSlots, so saveSlots needs at least that
        // many entries.
        for (int i = 0; i < SaveSnippetManager.Instance.GetSaveSnippets().Count; i += 1)
        {
            saveSlots[i].playTimeTxt.transform.parent.gameObject.SetActive(HideState);
            saveSlots[i].dateTxt.gameObject.SetActive(HideState);
            saveSlots[i].challengesTxt.transform.parent.gameObject.SetActive(HideState);
            saveSlots[i].progressTxt.transform.parent.gameObject.SetActive(HideState);

            icon.sprite = HideState ? iconActive : iconInactive;
        }
    }

}
