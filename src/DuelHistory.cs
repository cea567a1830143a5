/*
 * Represents one finished duel match as a card that round-trips through JSON, shows it in a
 * history slot, and gives each hero icon in that slot a hover tooltip. DuelMatchCard reads and
 * writes Round, Victory, Date and two hero lists. MatchSlotController.LoadData pushes one card
 * into text, crown and hero slots. RunHistoryHeroTooltip takes its hero data from the
 * EndCombatHudHero on its parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lean.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DuelMatchCard
{
    public List<DuelHeroCard> PlayerHeroes = new List<DuelHeroCard>();
    public List<DuelHeroCard> EnemyHeroes = new List<DuelHeroCard>();

    public int Round;
    public bool Victory;
    public DateTime Date;

    public DuelMatchCard() { }

    /// <summary>
    /// A null or empty token leaves the defaults. Date is rebuilt from ticks, and null hero entries
    /// stay as null items, so hero positions still line up with the slots.
    /// </summary>
    public DuelMatchCard(JToken data)
    {
        if (data.IsNullOrEmpty())
            return;

        Round = (int)data["Round"];
        Victory = (bool)data["Victory"];
        Date = new DateTime((long)data["Date"]);

        PlayerHeroes = new List<DuelHeroCard>();
        foreach (JToken jToken in (JArray)data["PlayerHeroes"])
        {
            PlayerHeroes.Add(jToken.IsNullOrEmpty() ? null : new DuelHeroCard(jToken));
        }

        EnemyHeroes = new List<DuelHeroCard>();
        foreach (JToken jToken in (JArray)data["EnemyHeroes"])
        {
            EnemyHeroes.Add(jToken.IsNullOrEmpty() ? null : new DuelHeroCard(jToken));
        }
    }

    /// <summary>
    /// Writes the keys the JToken constructor reads; Date becomes its tick count, and a null hero
    /// becomes a null array entry.
    /// </summary>
    public JObject Serialize()
    {
        JObject data = new JObject();

        data.Add("Round", Round);
        data.Add("Victory", Victory);
        data.Add("Date", Date.Ticks);
        data.Add("PlayerHeroes", new JArray(PlayerHeroes.Select(x => x?.Serialize())));
        data.Add("EnemyHeroes", new JArray(EnemyHeroes.Select(x => x?.Serialize())));

        return data;
    }
}

public class MatchSlotController : MonoBehaviour
{
    public TextMeshProUGUI RoundText;
    public TextMeshProUGUI DateText;
    public bool ReversedDMY = false;
    public List<EndCombatHudHero> SlotPlayerHeroes = new List<EndCombatHudHero>();
    public List<EndCombatHudHero> SlotEnemyHeroes = new List<EndCombatHudHero>();
    public Image CrownImage;

    public void LoadData(DuelMatchCard duelPartyCard)
    {
        DateTime date = duelPartyCard.Date;
        bool victory = duelPartyCard.Victory;
        int round = duelPartyCard.Round;
        // A win colours the localized round label with the key rare, a loss with unique.
        RoundText.text = $"<color={ColorManager.Instance.GetKeyHex(victory? "rare": "unique")}>" + LeanLocalization.GetTranslationText("DuelLevelIndicator", "", null, true) + $" {round}</color>";
        // Day 3 of month 4 shows as 3/4 before the year by default, and as 4/3 when ReversedDMY is
        // set.
        DateText.text = $"{date.Day}/{date.Month}/{date.Year}";
        if (ReversedDMY)
        {
            DateText.text = $"{date.Month}/{date.Day}/{date.Year}";
        }

        CrownImage.gameObject.SetActive(victory);

        // Heroes beyond the slot count are ignored, and slots beyond the hero count keep whatever
        // they showed before.
        for (int i = 0; i < duelPartyCard.PlayerHeroes.Count; i++)
        {
            DuelHeroCard heroCard = duelPartyCard.PlayerHeroes[i];
            if (i < SlotPlayerHeroes.Count)
            {
                SlotPlayerHeroes[i].SetHeroDuel(heroCard);
            }
        }

        for (int i = 0; i < duelPartyCard.EnemyHeroes.Count; i++)
        {
            DuelHeroCard heroCard = duelPartyCard.EnemyHeroes[i];
            if (i < SlotEnemyHeroes.Count)
            {
                SlotEnemyHeroes[i].SetHeroDuel(heroCard);
            }
        }
    }
}

public class RunHistoryHeroTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private HeroDataRework heroDataRework;

    /// <summary>
    /// The hero data is read once here, so if the parent's heroData is replaced later, this keeps
    /// the earlier reference.
    /// </summary>
    private void Start()
    {
        EndCombatHudHero component = transform.parent.GetComponent<EndCombatHudHero>();
        heroDataRework = component.heroData;
    }

    /// <summary>
    /// Acts only when classic tooltips are enabled, and does nothing when there is no
    /// TooltipManager instance.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (ClassicTooltips.Enabled)
            TooltipManager.Instance?.SetHeroRework(heroDataRework, null, false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (ClassicTooltips.Enabled)
            TooltipManager.Instance?.End();
    }
}
