/*
 * Shows the Dreek zone's red-versus-blue score and the god bless slots in the shop. Outside the
 * Dreek zone the object destroys itself. Otherwise Start runs a coroutine that sets up
 * DreekProgressController, writes the score, fills the icons, colours the slots and sets the
 * speech balloon text. Winner ids are 1 for red and 2 for blue, and other values mean no winner.
 * LastWin is read once and then reset to -1. BuffDefineAs is a separate public path that reveals
 * one slot tier and colours it for the winning side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Lean.Localization;

public class DreekShopScore : MonoBehaviour
{
    [SerializeField] private TMP_Text text;
    [SerializeField] private Sprite activeSlotArt;
    [SerializeField] private Sprite inactiveSlotArt;
    [SerializeField] private Color activeSlotColor;
    [SerializeField] private Color inactiveSlotColor;
    [SerializeField] private List<Image> redGodSlots;
    [SerializeField] private List<Image> redGodIcons;
    [SerializeField] private List<Image> blueGodSlots;
    [SerializeField] private List<Image> blueGodIcons;
    [SerializeField] private DreekScoreSpeechBalloon redBallon;
    [SerializeField] private DreekScoreSpeechBalloon blueBallon;

    private void Awake()
    {
        if (MapGlobalInfo.zone != ZoneId.Dreek)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        StartCoroutine(StartRoutine());
    }

    IEnumerator StartRoutine()
    {
        // The setup waits until the end of the first frame before it runs.
        yield return new WaitForEndOfFrame();

        DreekProgressController.SetUp();

        UpdateScore();

        //Gods:
        List<DreekBlessData> godsIcons = DreekProgressController.GetDreekBlessDatas();

        (int current, int previous) = DreekProgressController.ScoreResult;

        Debug.Log("Dreek moves" + MapGlobalInfo.GetCurrentLayer());

        // Layers 3 and 6 both raise the Dreek skill notification.
        if (MapGlobalInfo.GetCurrentLayer() == 3)
        {
            Game.Notifications.NotificationAlertManager.instance.RaiseDreekSkillEvent();
        }
        if (MapGlobalInfo.GetCurrentLayer() == 6)
        {
            Game.Notifications.NotificationAlertManager.instance.RaiseDreekSkillEvent();
        }

        UpdateIcons(godsIcons);

        // Above the minimum, the slots follow the recorded current and previous results.
        if (DreekProgressController.IsOverMinimum)
        {
            UpdateHighlights(current, previous);

            // Both first-tier slots and icons are forced to the active colour here, whoever won.
            // The winner differs only by the active art that UpdateHighlights gave it.
            redGodSlots[0].color = activeSlotColor;
            blueGodSlots[0].color = activeSlotColor;
            redGodIcons[0].color = activeSlotColor;
            blueGodIcons[0].color = activeSlotColor;
        }
        else
        {
            // Colours are reset to inactive before the highlight call, so the leading side is
            // recoloured to active afterwards.
            redGodSlots[0].color = inactiveSlotColor;
            blueGodSlots[0].color = inactiveSlotColor;
            redGodIcons[0].color = inactiveSlotColor;
            blueGodIcons[0].color = inactiveSlotColor;

            int delta = DreekProgressController.RedScore - DreekProgressController.BlueScore;
            
            // Maps the score lead to a winner id. For example, red 3 and blue 1 give a delta of 2,
            // which becomes 1 (red). A negative delta becomes 2 (blue), and a tie becomes -1,
            // which highlights neither side.
            delta = delta > 0 ? 1 : delta < 0 ? 2 : -1;
            
            // The previous winner is passed as -1, so the second-tier slots are hidden while below
            // the minimum.
            UpdateHighlights(delta, -1);

            int roundsSomething = DreekProgressController.RoundsToMin;
            string text;

            // Exactly one remaining round uses the singular translation keys, and every other
            // count uses the plural ones.
            if (roundsSomething == 1)
            {

                text = $"{LeanLocalization.GetTranslationText("DreekScoreBalloonRoundsSinglePre")} {roundsSomething} {LeanLocalization.GetTranslationText("DreekScoreBalloonRoundsSinglePost")}";
            }
            else
            {
                text = $"{LeanLocalization.GetTranslationText("DreekScoreBalloonRoundsPre")} {roundsSomething} {LeanLocalization.GetTranslationText("DreekScoreBalloonRoundsPost")}";
            }

            List<DreekScoreSpeechBalloon> balloons = new List<DreekScoreSpeechBalloon>();
            balloons.Add(redBallon);
            balloons.Add(blueBallon);

            // The rounds message goes on one of the two balloons, chosen through the Random list
            // extension.
            balloons.Random().SetUp(text);
        }

        int lastWin = DreekProgressController.LastWin;

        // A value of 0 is a draw, and a random side comments on it. A value of 1 is a red win and
        // 2 is a blue win. Any other value, such as the reset -1, shows no message.
        switch (lastWin)
        {
            case 0:
                if (Random.value > 0.5f)
                {
                    redBallon.SetUp(LeanLocalization.GetTranslationText("DreekScoreBalloonDrawRed"));
                }
                else
                {
                    blueBallon.SetUp(LeanLocalization.GetTranslationText("DreekScoreBalloonDrawBlue"));
                }
                break;
            case 1:
                redBallon.SetUp(LeanLocalization.GetTranslationText("DreekScoreBalloonWinRed"));
                break;
            case 2:
                blueBallon.SetUp(LeanLocalization.GetTranslationText("DreekScoreBalloonWinBlue"));
                break;
        }

        // Clearing LastWin makes the next run of this routine skip the win or draw message until a
        // new result is recorded.
        DreekProgressController.LastWin = -1;
    }

    /// <summary>
    /// Slot index 0 shows the current winner. Slot index 1 shows the previous winner and is hidden
    /// entirely when previousWinner is -1.
    /// </summary>
    private void UpdateHighlights(int currentWinner, int previousWinner)
    {
        UpdateSingleSlot(currentWinner, 0, true);

        if (previousWinner != -1)
        {
            redGodSlots[1].gameObject.SetActive(true);
            blueGodSlots[1].gameObject.SetActive(true);
            UpdateSingleSlot(previousWinner, 1, true);
        }
        else
        {
            redGodSlots[1].gameObject.SetActive(false);
            blueGodSlots[1].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A red or blue winner gets the active art and colour at this index on its side only, and its
    /// tooltip is marked as a bless. Any other id greys both sides at this index when the index
    /// exists in both slot lists.
    /// </summary>
    private void UpdateSingleSlot(int winnerId, int index, bool isActive)
    {
        bool isRed = winnerId == 1;
        bool isBlue = winnerId == 2;

        if (isRed || isBlue)
        {
            var targetSlot = isRed ? redGodSlots[index] : blueGodSlots[index];
            var targetIcon = isRed ? redGodIcons[index] : blueGodIcons[index];

            targetSlot.sprite = activeSlotArt;
            targetSlot.color = activeSlotColor;
            targetIcon.color = activeSlotColor;

            DreekBlessTooltip tt = targetSlot.GetComponent<DreekBlessTooltip>();
            if (tt != null)
            {
                tt.IsBless = true;
            }
        }
        else if (index < redGodSlots.Count && index < blueGodSlots.Count)
        {
            redGodSlots[index].color = inactiveSlotColor;
            blueGodSlots[index].color = inactiveSlotColor;
            redGodIcons[index].color = inactiveSlotColor;
            blueGodIcons[index].color = inactiveSlotColor;
        }
    }

    void UpdateScore()
    {
        // Formats the score as red, then x, then blue. For example, 2 and 1 give "2x1".
        text.text = DreekProgressController.RedScore + "x" + DreekProgressController.BlueScore;
    }

    /// <summary>
    /// Expects at least four entries: 0 and 1 for red tiers, and 2 and 3 for blue tiers. Each entry
    /// is tested for a live object.
    /// </summary>
    void UpdateIcons(List<DreekBlessData> datas)
    {
        if (datas[0])
        {
            redGodIcons[0].sprite = datas[0].Icon;
            redGodSlots[0].GetComponent<DreekBlessTooltip>().TextKey = datas[0].TooltipKey;
        }

        if (datas[1])
        {
            redGodIcons[1].sprite = datas[1].Icon;
            redGodSlots[1].GetComponent<DreekBlessTooltip>().TextKey = datas[1].TooltipKey;
        }
        else
        {
            // A missing second red bless hides only the red icon.
            redGodIcons[1].gameObject.SetActive(false);
        }

        if (datas[2])
        {
            blueGodIcons[0].sprite = datas[2].Icon;
            blueGodSlots[0].GetComponent<DreekBlessTooltip>().TextKey = datas[2].TooltipKey;
        }

        if (datas[3])
        {
            blueGodIcons[1].sprite = datas[3].Icon;
            blueGodSlots[1].GetComponent<DreekBlessTooltip>().TextKey = datas[3].TooltipKey;
        }
        else
        {
            // A missing second blue bless hides the whole blue slot.
            blueGodSlots[1].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Disables the slot images on both sides. ShowBuffTier then re-enables one tier at a time.
    /// </summary>
    private void HideBuffs()
    {
        foreach (Image slot in redGodSlots)
        {
            slot.enabled = false;
        }
        foreach (Image slot in blueGodSlots)
        {
            slot.enabled = false;
        }
    }

    private void ShowBuffTier(int _tier)
    {
        redGodSlots[_tier].enabled = true;
        blueGodSlots[_tier].enabled = true;
    }

    /// <summary>
    /// The round number is used directly as the slot index, and redWon is turned into winner id 1
    /// or 2.
    /// </summary>
    public void BuffDefineAs(bool redWon, int round)
    {
        ShowBuffTier(round);
        UpdateSlotVisual(round, redWon ? 1 : 2);
    }

    /// <summary>
    /// Unlike UpdateSingleSlot, this sets both sides at the index, so the losing side gets the
    /// inactive art and colour.
    /// </summary>
    private void UpdateSlotVisual(int index, int winnerId)
    {
        bool isRed = winnerId == 1;
        bool isBlue = winnerId == 2;

        var redSlot = redGodSlots[index];
        var blueSlot = blueGodSlots[index];

        var redIcon = redGodIcons[index];
        var blueIcon = blueGodIcons[index];

        redSlot.sprite = isRed ? activeSlotArt : inactiveSlotArt;
        blueSlot.sprite = isBlue ? activeSlotArt : inactiveSlotArt;

        redSlot.color = isRed ? activeSlotColor : inactiveSlotColor;
        blueSlot.color = isBlue ? activeSlotColor : inactiveSlotColor;

        redIcon.color = isRed ? activeSlotColor : inactiveSlotColor;
        blueIcon.color = isBlue ? activeSlotColor : inactiveSlotColor;
    }
}
