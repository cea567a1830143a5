/*
 * Shows the gold, silver and bronze trophy counts held by the duel server. It updates at Start and
 * again whenever the connection becomes Connected. Nothing changes until at least one count is
 * non-zero. After that every slot is activated, and a zero count shows an empty label over a
 * half-transparent background.
 */
using DG.Tweening;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DuelTrophies : MonoBehaviour
{
    [SerializeField] private TMP_Text goldTrophyText;
    [SerializeField] private TMP_Text silverTrophyText;
    [SerializeField] private TMP_Text bronzeTrophyText;

    private void OnEnable()
    {
        DuelServerComs.OnComsStateChange += OnServerStateChange;
    }

    private void OnDisable()
    {
        DuelServerComs.OnComsStateChange -= OnServerStateChange;
    }

    private void OnServerStateChange(DuelServerComs.ConnectionState comsState)
    {
        if (comsState != DuelServerComs.ConnectionState.Connected)
            return;

        UpdateTrophies();
    }

    private void Start()
    {
        UpdateTrophies();
    }

    private void UpdateTrophies()
    {
        // A total of zero leaves every slot untouched.
        if (DuelServerComs.TrophyGold + DuelServerComs.TrophySilver + DuelServerComs.TrophyBronze == 0)
            return;

        SetTrophy(goldTrophyText, DuelServerComs.TrophyGold);
        SetTrophy(silverTrophyText, DuelServerComs.TrophySilver);
        SetTrophy(bronzeTrophyText, DuelServerComs.TrophyBronze);
    }

    private void SetTrophy(TMP_Text trophyText, int value)
    {
        Transform trophyParent = trophyText.transform.parent;
        trophyParent.gameObject.SetActive(true);

        trophyText.text = value.ToString();

        if (value == 0)
        {
            Image trophyBg = trophyParent.GetComponent<Image>();
            // Only the alpha changes, to 0.5; the non-zero branch never touches the background.
            trophyBg.color = new(trophyBg.color.r, trophyBg.color.g, trophyBg.color.b, .5f);

            trophyText.text = "";
        }
        else
            trophyText.text = value.ToString();
    }
}
