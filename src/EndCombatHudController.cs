/*
 * Runs the end-of-combat screen. Setup fills the hero displays (the duel or the normal path) and
 * brings the canvas to the front. A caller then picks a result with one of the SetTitleAs methods,
 * which set gameState, and adds income rows with the SetIncome methods, which share the
 * incomeIndex counter. EndLevel, EndlessContinue and CallLoop hand control back to CombatManager.
 * Death markers stay in sync through Health.OnDiedEvent and PartyController.OnHeroSpawn
 * subscriptions, which re-read the party one frame later.
 */
using DG.Tweening;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Linq;
using Audio;

public class EndCombatHudController : MonoBehaviour
{
    /*Main comps*/
    [SerializeField] private TextMeshProUGUI mainText;
    [SerializeField] private List<GameObject> characterDisplays;
    /// <summary>
    /// Holds the EndCombatHudHero components of characterDisplays in the same order, filled in
    /// Awake. Duel setup reads indices 0-3 for player one and 4-7 for player two, so the duel
    /// layout needs at least eight displays.
    /// </summary>
    private List<EndCombatHudHero> characterDisplaysDescagado = new();
    [SerializeField] private EndCombatHudIncomeControl incomeList;
    [SerializeField] private GameObject goldPrefab;
    [SerializeField] private GameObject itemPrefab;
    [SerializeField] private GameObject tokenPrefab;
    [SerializeField] private GameObject trophyPrefab;
    [SerializeField] private Sprite suspiciousBagSprite;
    [SerializeField] private Sprite mvpSprite;
    [SerializeField] private Sprite svpSprite;
    [SerializeField] private AudioClip failSound;
    [SerializeField] private Button continueButton;
    [SerializeField] private Button loopButton;

    [SerializeField] private Sprite redTrophySprite;
    [SerializeField] private Sprite blueTrophySprite;
    [SerializeField] private Sprite drawTrophySprite;

    /// <summary>
    /// Slot passed to incomeList.SetIncome for the next row. Each SetIncome method that adds a row
    /// advances it once, even when SetIncome returns no object, so later rows keep their positions.
    /// </summary>
    private int incomeIndex = 0;
    /// <summary>
    /// Set to true by the victory and end-game titles and to false by the defeat titles, then
    /// passed to CombatManager.LevelComplete in EndLevel.
    /// </summary>
    private bool gameState;
    /// <summary>
    /// Copied from MapGlobalInfo in SetTitleAsEndGame; CallLoop and the Endless branch prepare loop
    /// currentLoop + 1 from it.
    /// </summary>
    private int currentLoop;

    void Awake()
    {
        // Caches the components once, so SetMvP and the duel setup can match and index displays
        // without calling GetComponent again.
        foreach (GameObject obj in characterDisplays) {
            characterDisplaysDescagado.Add(obj.GetComponent<EndCombatHudHero>());
        }
    }

    /// <summary>
    /// Fills the displays first, then hides any EndGameDisplay in the scene. It draws the canvas
    /// through the main camera on the Foreground layer at sorting order 100, so it sits above lower
    /// orders on that layer.
    /// </summary>
    public void Setup() {
        if (DuelProgressManager.IsGameModeDuel) {
            SetPartyCharactersDuel();
        } else {
            SetPartyCharacters();
        }
 
        ProgressManager.Instance.SaveLastHeroesSprites();

        var a = FindFirstObjectByType<EndGameDisplay>();
        if (a) {
            a.gameObject.SetActive(false);
        }

        GetComponentInChildren<Canvas>().worldCamera = Camera.main;
        GetComponentInChildren<Canvas>().sortingLayerName = "Foreground";
        GetComponentInChildren<Canvas>().sortingOrder = 100;
    }

    /// <summary>
    /// Takes an EntityController only so it matches a delegate signature; the argument is ignored.
    /// </summary>
    public void UpdateHeroDeath(EntityController a) 
    {
        UpdateHeroDeath();
    }

    public void UpdateHeroDeath()
    {
        // Item1 is the display index and Item3 the live entity; a null entity marks that display
        // dead. Each living hero gets a died handler, so a later death refreshes the screen one
        // frame afterwards.
        foreach((int, HeroDataRework, EntityController) tupla in PartyController.Instance.PartyPairingList) {
            characterDisplays[tupla.Item1].GetComponent<EndCombatHudHero>().SetDeathState(tupla.Item3 == null);
            if (tupla.Item3) {
                tupla.Item3.GetComponent<Health>().OnDiedEvent += DelayUpdateAux;
            }
        }
        // Display 4 is used for the king, shown dead when no KingController instance exists.
        characterDisplays[4].GetComponent<EndCombatHudHero>().SetDeathState(KingController.Instance == null);
    }

    void OnEnable()
    {
        // Spawned heroes trigger a delayed refresh while the screen is enabled; OnDisable removes
        // the handler.
        if (PartyController.Instance) {
            PartyController.Instance.OnHeroSpawn += DelayUpdateAux;
        }

        if (CombatCanvas.VirtualMobileButtons != null) {
            CombatCanvas.VirtualMobileButtons.SetActive(false);
        }
    }

    void OnDisable()
    {
        if (PartyController.Instance) {
            PartyController.Instance.OnHeroSpawn -= DelayUpdateAux;
        }

        // Drops the ranked callback added by SetTitleAsFinalVictoryDuel, in case the screen is
        // disabled before validation returns.
        DuelRankManager.OnRankedValidationReturn -= ContinueRanked;
    }

    /// <summary>
    /// Both overloads end in the same coroutine, so a death (Health) and a spawn (EntityController)
    /// trigger the same refresh.
    /// </summary>
    private void DelayUpdateAux(Health a) {
        StartCoroutine(DelayUpdate());
    }

    private void DelayUpdateAux(EntityController a) {
        DelayUpdateAux((Health)null);
    }

    /// <summary>
    /// Defers UpdateHeroDeath to the next frame, after the event that triggered it has returned.
    /// </summary>
    private System.Collections.IEnumerator DelayUpdate()
    {
        yield return null;
        UpdateHeroDeath();
    }

    public void SetTitleAsVictory()
    {
        AchievementManager.OnLevelComplete?.Invoke(true);
        mainText.text = LeanLocalization.GetTranslationText("Victory");
        gameState = true;
    }

    public void SetTitleAsDefeat()
    {
        AchievementManager.OnLevelComplete?.Invoke(false);
        mainText.text = LeanLocalization.GetTranslationText("TheKingIsDead");
        gameState = false;

        SoundManager.Play(failSound, AudioVolumes.EffectVolume, false);
    }

    /// <summary>
    /// Endless mode hides Continue and wires the loop button to EndlessContinue. It prepares loop
    /// currentLoop + 1 right away and returns early. Otherwise, once the Dreek zone is beaten, the
    /// loop button appears: on loop 0 it first opens a warning whose green button calls CallLoop,
    /// and on later loops it calls CallLoop directly. For example, Endless on loop 2 prepares loop
    /// 3 here, while a campaign prepares loop 3 only when CallLoop runs.
    /// </summary>
    public void SetTitleAsEndGame()
    {
        AchievementManager.OnLevelComplete?.Invoke(true);
        AchievementManager.OnBossDefeated?.Invoke();
        mainText.text = LeanLocalization.GetTranslationText("Congratulations");
        gameState = true;

        currentLoop = MapGlobalInfo.currentLoop;
        if (WickedSaveManager.CurrentGameMode == "Endless")
        {
            continueButton.gameObject.SetActive(false);
            loopButton.gameObject.SetActive(true);
            loopButton.onClick.AddListener(EndlessContinue);
            BRAVETOR.Levels.MapProgress.Instance.Clear();
            RunStateManager.SetRunReset(false);
            MapGlobalInfo.PrepareLoop(currentLoop + 1);
            return;
        }
        else if (ZonesManager.Instance.GetZoneStatus(ZoneId.Dreek) == ZoneStates.Beaten)
        {
            loopButton.gameObject.SetActive(true);
            if (currentLoop == 0)
            {
                loopButton.onClick.AddListener(() =>
                {
                    WarningManager.SetMessage("LoopWarningMessage");
                    WarningManager.SetButtonCancel(ButtonColor.Red);
                    WarningManager.SetButtonCustom(CallLoop, "EndHudLoopButton", ButtonColor.Green);
                });
            }
            else
            {
                loopButton.onClick.AddListener(CallLoop);
            }
        }
        // Map progress is cleared on both non-Endless paths, whether or not the loop button was
        // shown.
        BRAVETOR.Levels.MapProgress.Instance.Clear();
    }

    /// <summary>
    /// With waitForRankedResult set, Continue stays disabled and shows a loading label until
    /// DuelRankManager raises OnRankedValidationReturn, which runs ContinueRanked.
    /// </summary>
    public void SetTitleAsFinalVictoryDuel(bool waitForRankedResult)
    {
        mainText.text = LeanLocalization.GetTranslationText("Congratulations");
        gameState = true;

        if (!waitForRankedResult) {
            return;
        }

        continueButton.interactable = false;
        TMP_Text continueText = continueButton.GetComponentInChildren<TMP_Text>();
        if (continueText != null) {
            continueText.text = LeanLocalization.GetTranslationText("EnteringRankedButtonLoad");
        }
        DuelRankManager.OnRankedValidationReturn += ContinueRanked;
    }

    private void ContinueRanked() {
        // Unsubscribes itself first, so a single subscription restores the button only once.
        DuelRankManager.OnRankedValidationReturn -= ContinueRanked;
        continueButton.interactable = true;
        TMP_Text continueText = continueButton.GetComponentInChildren<TMP_Text>();
        if (continueText != null) {
            continueText.text = LeanLocalization.GetTranslationText("Continue");
        }
    }

    /// <summary>
    /// When the player still has lives, the title reads pre-text, count, then a singular suffix for
    /// exactly 1 life or a plural one otherwise. For example, 2 lives gives the
    /// DuelDefeatLifeLossPre text, " 2 ", then the DuelDefeatLifeLossPosMult text. With no lives
    /// left it shows the full-loss text.
    /// </summary>
    public void SetTitleAsDefeatDuel(bool stillAlive)
    {
        int lifeCount = DuelProgressManager.CurrentLives;
        mainText.text = 
            stillAlive ? 
                $"{LeanLocalization.GetTranslationText("DuelDefeatLifeLossPre")} {lifeCount} {(lifeCount == 1 ? LeanLocalization.GetTranslationText("DuelDefeatLifeLossPosSingle") : LeanLocalization.GetTranslationText("DuelDefeatLifeLossPosMult"))}"
                :
                LeanLocalization.GetTranslationText("DuelDefeatLifeFull");
        
        gameState = false;
        SoundManager.Play(failSound, AudioVolumes.EffectVolume, false);
    }

    /// <summary>
    /// Resets the time scale before ending the level, then reports the stored result to
    /// CombatManager.
    /// </summary>
    public void EndLevel()
    {
        Chronos.TimeManager.ResetTimeScale();
        ProgressManager.Instance.EndLevel();
        CombatManager.GetInstance().LevelComplete(gameState);
    }

    /// <summary>
    /// The next loop was already prepared in SetTitleAsEndGame's Endless branch, so this only ends
    /// the level and starts the loop.
    /// </summary>
    private void EndlessContinue()
    { 
        Chronos.TimeManager.ResetTimeScale();
        ProgressManager.Instance.EndLevel();
        RunStateManager.SetRunReset(false);
        CombatManager.GetInstance().LevelLoop();
    }

    void CallLoop() 
    {
        // A campaign run sets the reset flag, saves everything and is switched to Endless before
        // the loop is prepared.
        if (WickedSaveManager.CurrentGameMode == "Campaign")
        {
            RunStateManager.SetRunReset(true);
            WickedSaveManager.Instance.SaveAll();
            WickedSaveManager.SwapCampaignToEndless();
        }
        // Disables both buttons so a second click cannot start the loop sequence again.
        loopButton.interactable = false;
        continueButton.interactable = false;
        Chronos.TimeManager.ResetTimeScale();
        MapGlobalInfo.PrepareLoop(currentLoop + 1);
        ProgressManager.Instance.EndLevel();
        // The reset flag set for the campaign save is cleared again after EndLevel, just before
        // the loop starts.
        RunStateManager.SetRunReset(false);
        CombatManager.GetInstance().LevelLoop();
    }

    /// <summary>
    /// For each display index, reads the hero in that party position; an empty position clears the
    /// display. After filling heroes and items it sets the stat bars and MVP markers, then the
    /// death states.
    /// </summary>
    public void SetPartyCharacters()
    {
        PartyData aux = PartyData.Instance;

        for (int i = 0; i < characterDisplays.Count; i++) {
            HeroDataRework heroAtI = aux.GetHeroInPosition(i);
            EndCombatHudHero heroDisplayAux = characterDisplays[i].GetComponent<EndCombatHudHero>();

            if (!heroAtI) {
                heroDisplayAux.SetHero(null);
                continue;
            }

            heroDisplayAux.SetHero(heroAtI);
            // A hero above level 1 shows three item slots and a level-1 hero shows one. For
            // example, Level 2 fills slots 0, 1 and 2, while Level 1 fills only slot 0. Slots the
            // display lacks are skipped, and an empty item gets the "none" state with the first
            // rarity border.
            int itemCount = heroAtI.Level > 1 ? 3 : 1;
            for (int j = 0; j < itemCount; j++) {
                var itemSlotAux = heroDisplayAux.GetItemSlot(j);
                if (itemSlotAux != null) {
                    ItemData itemAux = heroAtI.GetItemInIndex(j);
                    if (itemAux != null) {
                        itemSlotAux.SwapItemImage(itemAux.Sprite);
                        itemSlotAux.SetItemData(itemAux);
                        itemSlotAux.SetItemBg(ItemManager.Instance.RarityStringToSpriteBorder(itemAux.GetRarity()));
                    } else {
                        itemSlotAux.SetItemNoone();
                        itemSlotAux.SetItemBg(ItemManager.Instance.rarityBorders[0]);
                    }
                }
            }

        }

        SetCharacterBars();
        UpdateHeroDeath();
    }

    /// <summary>
    /// Does nothing in creative mode. A level-gold row is added only for positive gold, and the
    /// suspicious-bag bonus row follows whenever a ShadyBusinessBonus instance exists. Totals show
    /// the shop gold at the time of the call.
    /// </summary>
    public void SetIncomeGold(int _goldIncome)
    {
        if (IsCreativeModeAux.IsCreativeMode) {
            return;
        }

        if (_goldIncome > 0)
        {
            GameObject newGold = incomeList.SetIncome(goldPrefab, incomeIndex);
            if (newGold)
            {
                newGold.GetComponent<EndCombatHudGoldIncome>().SetSource(LeanLocalization.GetTranslationText("Level Gold"));
                newGold.GetComponent<EndCombatHudGoldIncome>().SetGold(_goldIncome);
                newGold.GetComponent<EndCombatHudGoldIncome>().SetGoldTotal(ShopData.Instance.Gold);
            }

            incomeIndex++;
        }

        if (ShadyBusinessBonus.Instance)
        {
            SetIncomeSuspiciousGold(ShadyBusinessBonus.Instance.bonusGold);
        }

    }

    public void SetIncomeSuspiciousGold(int _goldIncome)
    {
        // Adds its row whatever the amount, with the suspicious-bag sprite and source label.
        GameObject goldObject = incomeList.SetIncome(goldPrefab, incomeIndex);
        if (goldObject)
        {
            goldObject.GetComponent<EndCombatHudGoldIncome>().SetSource(LeanLocalization.GetTranslationText("Suspicious Bag"));
            goldObject.GetComponent<EndCombatHudGoldIncome>().SetGold(_goldIncome);
            goldObject.GetComponent<EndCombatHudGoldIncome>().SetGoldTotal(ShopData.Instance.Gold);
            goldObject.GetComponent<EndCombatHudGoldIncome>().SwapGoldBagSprite(suspiciousBagSprite);
            goldObject.GetComponent<EndCombatHudGoldIncome>().SetSource(LeanLocalization.GetTranslationText("Suspicious Bag"));
        }

        incomeIndex++;
    }

    public void SetIncomeGoldFromItem(int _goldIncome, Sprite icon, string itemName)
    {
        if (IsCreativeModeAux.IsCreativeMode) {
            return;
        }

        GameObject goldObject = incomeList.SetIncome(goldPrefab, incomeIndex);
        if (goldObject)
        {
            // The tooltip source key is "itemTitle_" plus the item name with its spaces removed,
            // so "Lucky Coin" looks up "itemTitle_LuckyCoin". A null icon falls back to the row's
            // default sprite.
            goldObject.GetComponent<EndCombatHudGoldIncome>().SetSource(LeanLocalization.GetTranslationText("itemTitle_" + itemName.Replace(" ", "")));
            goldObject.GetComponent<EndCombatHudGoldIncome>().SetGold(_goldIncome);
            goldObject.GetComponent<EndCombatHudGoldIncome>().SetGoldTotal(ShopData.Instance.Gold);
            goldObject.GetComponent<EndCombatHudGoldIncome>().SwapGoldBagSprite(icon);
        }

        incomeIndex++;
    }

    public void SetIncomeToken(SynergyData _tokenIncome, int _quantity)
    {
        GameObject newGold = incomeList.SetIncome(tokenPrefab, incomeIndex);

        if (newGold)
        {
            newGold.GetComponent<EndCombatHudTokenIncome>().SetTokenName(_tokenIncome.Name);
            newGold.GetComponent<EndCombatHudTokenIncome>().SwapTokenSprite(_tokenIncome.Sprite);
            newGold.GetComponent<EndCombatHudTokenIncome>().SetTokenIncome(_quantity);
            // The running total comes from the shop token panel display for the same synergy,
            // found by its index.
            newGold.GetComponent<EndCombatHudTokenIncome>().SetTokenTotal(ShopTokenPanel.Instance.GetTokenDisplayInIndex(ShopTokenPanel.Instance.FindTokenDisplayIndex(_tokenIncome)).GetComponent<ShopTokenDisplay>().GetCount());
        }

        incomeIndex++;
    }

    public void SetIncomeTrophy(int _trophyIncome)
    {
        GameObject newGold = incomeList.SetIncome(trophyPrefab, incomeIndex);
        if (newGold)
        {
            // 0 is the red trophy, 1 the blue and 2 the draw trophy. Any other value leaves the
            // row unconfigured but still advances incomeIndex.
            switch (_trophyIncome)
            {
                case 0:
                    newGold.GetComponent<EndCombatHudTrophyIncome>().SetName(LeanLocalization.GetTranslationText("Trophy1Name"));
                    newGold.GetComponent<EndCombatHudTrophyIncome>().SwapTrophySprite(redTrophySprite);
                    newGold.GetComponent<EndCombatHudTrophyIncome>().SetTokenTooltip("Trophy1Name", "Trophy1Desc", "Trophy1Flavor");
                    break;

                case 1:
                    newGold.GetComponent<EndCombatHudTrophyIncome>().SetName(LeanLocalization.GetTranslationText("Trophy2Name"));
                    newGold.GetComponent<EndCombatHudTrophyIncome>().SwapTrophySprite(blueTrophySprite);
                    newGold.GetComponent<EndCombatHudTrophyIncome>().SetTokenTooltip("Trophy2Name", "Trophy2Desc", "Trophy2Flavor");
                    break;

                case 2:
                    newGold.GetComponent<EndCombatHudTrophyIncome>().SetName(LeanLocalization.GetTranslationText("Trophy3Name"));
                    newGold.GetComponent<EndCombatHudTrophyIncome>().SwapTrophySprite(drawTrophySprite);
                    newGold.GetComponent<EndCombatHudTrophyIncome>().SetTokenTooltip("Trophy3Name", "Trophy3Desc", "Trophy3Flavor");
                    break;
                
            }
        }

        incomeIndex++;
    }

    public void SetIncomeItem(ItemData _itemIncome)
    {
        GameObject newGold = incomeList.SetIncome(itemPrefab, incomeIndex);
        if (newGold)
        {
            string refineText = "";
            // Only a positive refine adds a suffix: Refine 2 gives " +2" after the name, and
            // Refine 0 gives nothing. Here the name is used without removing spaces.
            if (_itemIncome.Refine > 0)
            {
                refineText = " +" + _itemIncome.Refine.ToString();
            }

            newGold.GetComponent<EndCombatHudItemIncome>().SetItemData(_itemIncome);
            newGold.GetComponent<EndCombatHudItemIncome>().SetName(LeanLocalization.GetTranslationText("itemTitle_" + _itemIncome.Name) +  refineText);
            newGold.GetComponent<EndCombatHudItemIncome>().SwapItemSprite(_itemIncome.Sprite, ItemManager.Instance.RarityStringToSpriteBorder(_itemIncome.Rarity));
        }
        incomeIndex++;
    }

    /// <summary>
    /// For each occupied position that has stats, sets three bars (damage dealt, damage taken,
    /// healing) as that hero's share of the party total. Each bar's text shows the rounded amount,
    /// then a grey slash and the rounded percentage. The MVP markers are set last.
    /// </summary>
    public void SetCharacterBars()
    {
        PartyData aux = PartyData.Instance;

        float auxPercentageSetter = 0;

        for(int i = 0; i < characterDisplays.Count; i++) {
            if (!aux.GetHeroInPosition(i)) {
                continue;
            }

            EndCombatHudHero displayAux = characterDisplays[i].GetComponent<EndCombatHudHero>();
            if(ProgressManager.Instance.partyData[i].hero == null)
            {
                continue;
            }

            ProgressManager.Instance.RecalculateDamageBars();
            // The denominator is never below 1, so a fight with no damage at all does not divide
            // by zero.
            auxPercentageSetter = ProgressManager.Instance.partyData[i].damageDelt / Mathf.Max(ProgressManager.Instance.totalDamageDelt, 1);
            displayAux.SetBar(displayAux.damageDeltBar, auxPercentageSetter);
            displayAux.SetBarText(displayAux.damageDeltText, Mathf.Round(ProgressManager.Instance.partyData[i].damageDelt) + "<color=#333>/" + Mathf.Round(auxPercentageSetter * 100) + "%</color>");

            auxPercentageSetter = ProgressManager.Instance.partyData[i].damageTaken / Mathf.Max(ProgressManager.Instance.totalDamageTaken, 1);
            displayAux.SetBar(displayAux.damageTakenBar, auxPercentageSetter);
            displayAux.SetBarText(displayAux.damageTakenText, Mathf.Round(ProgressManager.Instance.partyData[i].damageTaken) + "<color=#333>/" + Mathf.Round(auxPercentageSetter * 100) + "%</color>");

            auxPercentageSetter = ProgressManager.Instance.partyData[i].totalHeal / Mathf.Max(ProgressManager.Instance.totalHeal, 1);
            displayAux.SetBar(displayAux.healTotalBar, auxPercentageSetter);
            displayAux.SetBarText(displayAux.healTotalText, Mathf.Round(ProgressManager.Instance.partyData[i].totalHeal) + "<color=#333>/" + Mathf.Round(auxPercentageSetter * 100) + "%</color>");
        }

        SetMvP();
    }

    /// <summary>
    /// The list is ranked by ProgressManager. The first hero gets the MVP sprite and the
    /// achievement event, the second the SVP sprite, and any later hero has the marker hidden.
    /// Heroes with no matching display (found by heroData) are skipped.
    /// </summary>
    public void SetMvP() {
        var mvpList = ProgressManager.Instance.GetMVPList();

        for (int i = 0; i < mvpList.Count; i++) {
            var hero = mvpList[i];
            var heroDisplay = characterDisplaysDescagado.Where(x => x.heroData == hero).FirstOrDefault();
            if (heroDisplay) {
                if (i == 0) {
                    heroDisplay.SetMvpSprite(mvpSprite);
                    AchievementManager.OnHeroMVP?.Invoke(hero);
                } else if (i == 1) {
                    heroDisplay.SetMvpSprite(svpSprite);
                } else {
                    heroDisplay.SetMvpSpriteState(false);
                }
            }
        }
    }

    /// <summary>
    /// Each side is scored on its own totals: player one uses partyData on displays 0-3, and player
    /// two uses duelPartyData and the duel totals on displays 4-7. Every hero with a card scores
    /// damage dealt + damage taken + healing, and the top two per side get MVP and SVP. For
    /// example, scores 300, 500 and 200 make 500 the MVP and 300 the SVP.
    /// </summary>
    public void SetPartyCharactersDuel()
    {
        DuelSpawner playerOne = DuelSpawnerHub.GetDuelSpawner(1);
        DuelSpawner playerTwo = DuelSpawnerHub.GetDuelSpawner(2);

        ProgressManager.Instance.RecalculateDamageBars();
        float totalDamage = Mathf.Max(ProgressManager.Instance.totalDamageDelt, 1);
        float totalTaken = Mathf.Max(ProgressManager.Instance.totalDamageTaken, 1);
        float totalHeal = Mathf.Max(ProgressManager.Instance.totalHeal, 1);
        List<(float, EndCombatHudHero)> mvpList = new();

        //Player One
        for(int i = 0; i < 4; i++)
        {
            EntityController heroEntity = playerOne.GetSpawnedHeroAtPosition(i);
            DuelHeroCard heroCard = playerOne.GetHeroCardAtPosition(i);
            EndCombatHudHero heroDisplay = characterDisplaysDescagado[i];
            HeroPermanence heroStats = ProgressManager.Instance.partyData[i];

            DuelSetUpHeroHud(totalDamage, totalTaken, totalHeal, mvpList, heroEntity, heroCard, heroDisplay, heroStats);
        }

        // OrderByDescending is a stable sort, so tied scores keep their position order.
        mvpList = mvpList.OrderByDescending(x => x.Item1).ToList();
        for (int i = 0; i < mvpList.Count && i < 2; i++) {
            //MVP -> [0], SVP -> [1]
            mvpList[i].Item2.SetMvpSprite(i == 0 ? mvpSprite : svpSprite);
        }      

        //Player Two
        totalDamage = Mathf.Max(ProgressManager.Instance.duelTotalDamageDelt, 1);
        totalTaken = Mathf.Max(ProgressManager.Instance.duelTotalDamageTaken, 1);
        totalHeal = Mathf.Max(ProgressManager.Instance.duelTotalHeal, 1);
        // Clearing the list keeps player one's heroes out of player two's ranking.
        mvpList.Clear();
        for (int i = 0; i < 4; i++)
        {
            EntityController heroEntity = playerTwo.GetSpawnedHeroAtPosition(i);
            DuelHeroCard heroCard = playerTwo.GetHeroCardAtPosition(i);
            EndCombatHudHero heroDisplay = characterDisplaysDescagado[i + 4];
            HeroPermanence heroStats = ProgressManager.Instance.duelPartyData[i];

            DuelSetUpHeroHud(totalDamage, totalTaken, totalHeal, mvpList, heroEntity, heroCard, heroDisplay, heroStats);
        }

        mvpList = mvpList.OrderByDescending(x => x.Item1).ToList();
        for (int i = 0; i < mvpList.Count && i < 2; i++) {
            //MVP -> [0], SVP -> [1]
            mvpList[i].Item2.SetMvpSprite(i == 0 ? mvpSprite : svpSprite);
        }  
    }

    /// <summary>
    /// The card is always set, even when null. A null card stops here with no bars and no ranking
    /// entry. A missing entity or one already dead is marked dead at once; a living one is marked
    /// dead one frame after its OnDiedEvent fires.
    /// </summary>
    private void DuelSetUpHeroHud(float totalDamage, float totalTaken, float totalHeal, 
        List<(float, EndCombatHudHero)> mvpList, EntityController heroEntity, DuelHeroCard heroCard, EndCombatHudHero heroDisplay, HeroPermanence heroStats) {
            
            heroDisplay.SetHeroDuel(heroCard);
            if (heroCard == null) {
                return;
            }

            heroDisplay.SetBarsDuel(heroStats.damageDelt, totalDamage, heroStats.damageTaken, totalTaken, heroStats.totalHeal, totalHeal);
            mvpList.Add((heroStats.damageDelt + heroStats.damageTaken + heroStats.totalHeal, heroDisplay));
            
            if (heroEntity) {
                Health heroHealth = heroEntity.GetComponent<Health>();
                if (heroHealth.IsDead) {
                    heroDisplay.SetDeathState(true);
                    return;
                }
                heroHealth.OnDiedEvent += _ => StartCoroutine(WickedExtensions.Wait1Frame(()=> {heroDisplay.SetDeathState(true);}));
            } else {
                heroDisplay.SetDeathState(true);
            }
    }

}
