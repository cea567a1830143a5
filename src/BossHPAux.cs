/*
 * Drives one boss health bar: it writes the localized boss name into two text fields, sets the
 * fill amount and colour, and slides the bar away when the fight ends.
 */
using DG.Tweening;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BossHPAux : MonoBehaviour
{
    [SerializeField] private Image barFill;
    [SerializeField] private TMP_Text text1;
    [SerializeField] private TMP_Text text2;

    public void SetName(string bossName)
    {
        // If no translation exists, the lookup falls back to bossName itself.
        var nameText = LeanLocalization.GetTranslationText(bossName, "", bossName, true);

        text1.text = nameText;
        text2.text = nameText;
    }

    public void SetUp(string bossName, Color color)
    {
        gameObject.SetActive(true);

        var nameText = LeanLocalization.GetTranslationText(bossName, "", bossName, true);

        text1.text = nameText;
        text2.text = nameText;
        barFill.color = color;
    }

    public void SetHealth(float percentage)
    {
        // Image.fillAmount takes a 0 to 1 fraction, so 0.25 shows a quarter-full bar.
        barFill.fillAmount = percentage;
    }

    public void SetColor(Color color)
    {
        barFill.color = color;
    }

    public void KillAnimation()
    {
        // Slides 75 units down over 1.5 seconds and deactivates the object once the tween
        // completes.
        transform.DOMove(transform.position + Vector3.down * 75, 1.5f)
            .onComplete += () => { gameObject.SetActive(false); };
    }
}
