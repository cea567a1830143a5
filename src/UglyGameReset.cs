/*
 * Fills an end-of-run result screen. Start picks duel or normal handling; either way the screen
 * shows a localized victory title with a sound, or the loss text, and copies the last party's
 * sprites into the hero image slots. Normal runs also reset map nodes and map progress and show
 * the boss fight duration. Duel runs end with DuelProgressManager.ResetRun(false).
 */
using System.Collections.Generic;
using DG.Tweening;
using BRAVETOR.Levels;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Audio;

public class UglyGameReset : MonoBehaviour
{
    [SerializeField]
    AudioClip winSFX;
    [SerializeField]
    TMP_Text title;
    [SerializeField]
    GameObject loseText;
    [SerializeField]
    GameObject winText;
    [SerializeField]
    List<Image> heroes;
    [SerializeField]
    TMP_Text bossFightTimer;
    [SerializeField]
    private Button continueButton;

    void Start()
    {
        if (DuelProgressManager.IsGameModeDuel)
            BehaviourDuel();
        else
            BehaviourNormal();
    }

    private void BehaviourNormal()
    {
        // These resets run before the CombatManager check, so they happen even when no combat
        // manager exists.
        InteractionNodeData.Instance.PopulatePossibleNodesList();
        MapProgress.Instance.Clear();

        // The unlock animation stays on only if it was already requested and the zone is not
        // Dreek; otherwise it is forced off.
        if (!ProgressManager.Instance.playUnlockAnimation || MapGlobalInfo.zone == ZoneId.Dreek)
        {
            ProgressManager.Instance.playUnlockAnimation = false;
        }

        CombatManager cm = CombatManager.GetInstance();

        // Without a CombatManager the texts and hero slots keep their authored state.
        if (!cm)
            return;

        if (cm.CombatVictory)
        {
            SoundManager.Play(winSFX, AudioVolumes.EffectVolume, false);
            title.text = ColorManager.Instance.ReplaceColorTags(LeanLocalization.GetTranslationText("BossVictory"));
        }
        else
        {
            loseText.SetActive(true);
            winText.SetActive(false);
            title.gameObject.SetActive(false);
            loseText.GetComponentInChildren<TMP_Text>().text = ColorManager.Instance.ReplaceColorTags(LeanLocalization.GetTranslationText("BossLose"));
        }

        if (cm.BossFight)
        {
            // A duration of 12.3456 is shown with two decimals, as ": 12.35s" after the translated
            // label.
            bossFightTimer.text = LeanLocalization.GetTranslationText("BossFightTimer") + ": " + ProgressManager.Instance.bossFightDuration.ToString("f2") + "s";
        }
        else
        {
            // The timer's grandparent is hidden when the fight was not a boss fight.
            bossFightTimer.transform.parent.parent.gameObject.SetActive(false);
        }

        int i = 0;
        foreach (var sprite in ProgressManager.Instance.lastPartySprites)
        {
            // A slot whose sprite is null is hidden. The bounds and null checks skip sprites
            // beyond heroes.Count and slots left unassigned.
            if (sprite && (i < heroes.Count && heroes[i] != null))
            {
                heroes[i].sprite = sprite;
            }
            else if (i < heroes.Count && heroes[i] != null)
            {
                heroes[i].gameObject.SetActive(false);
            }
            i++;
        }
    }

    void BehaviourDuel()
    {
        if (CombatManager.GetInstance().CombatVictory)
        {
            title.text = ColorManager.Instance.ReplaceColorTags(LeanLocalization.GetTranslationText("BossVictory"));
            SoundManager.Play(winSFX, AudioVolumes.EffectVolume, false);
        }
        else
        {
            if (loseText)
            {
                loseText.SetActive(true);
                winText.SetActive(false);
                loseText.GetComponentInChildren<TMP_Text>().text = ColorManager.Instance.ReplaceColorTags(LeanLocalization.GetTranslationText("BossLose"));
            }

            if (title)
            {
                title.gameObject.SetActive(false);
            }
        }

        int i = 0;
        foreach (var sprite in ProgressManager.Instance.lastPartySprites)
        {
            // Unlike the normal path, this indexes heroes without bounds checks, so more sprites
            // than slots would go out of range.
            if (sprite)
            {
                heroes[i].sprite = sprite;
            }
            else
            {
                heroes[i].gameObject.SetActive(false);
            }
            i++;
        }

        DuelProgressManager.ResetRun(false);
    }
}
