/*
 * Shop screen that fills a container with HeroDisplay cards drawn at random from shopPool and
 * moves heroes between those cards and the party's SlotContainers. Start runs Initialize, which
 * loads the pool and party, refreshes gold and generates the first roll. Buy places a card's hero
 * in a slot, Sell returns tokens and empties a slot, and Swap exchanges two slots. ToggleLock
 * switches the lock state and its visuals.
 */
using System;
using System.Collections.Generic;
using Data;
using Heroes;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Party;

namespace UI
{
    public class ShopWindow : MonoBehaviour
    {
        [SerializeField] private List<Hero> shopPool;

        [SerializeField] private Transform container;
        [SerializeField] private TMP_Text goldText;
        [SerializeField] private HeroDisplay heroDisplayPrefab;
        [SerializeField] private SlotContainer[] heroSlots;
        [SerializeField] private Image lockRenderer;

        [SerializeField] private int spawnAmount = 3;

        [SerializeField] private Sprite[] lockSprites;
        [SerializeField] private QuickTooltip[] lockTooltip;
        [SerializeField] private TokenWindow tokenWindow;

        public DraggerContainer Dragger;
        public ShopTooltip Tooltip;

        private readonly int sellValue = 1;

        private bool lockedFlag;
        private List<HeroDisplay> rolledHeroes;

        #region MonoBehaviour Methods

        private void Start()
        {
            Initialize();
        }

        #endregion

        #region Queries

        public bool Buy(HeroDisplay display, SlotContainer container)
        {
            Hero heroData = display.MyHero;

            if (!CanBuy(heroData))
            {
                return false;
            }

            RefreshGoldUI();
            container.SetHero(heroData);
            display.SetSold();
            UpdatePartyPositions();

            // When the shop is locked, Lock runs again so LockSwitch is applied to the cards that
            // still hold a hero.
            if (lockedFlag)
            {
                Lock();
            }
            return true;
        }

        public void Sell(SlotContainer slot)
        {
            RefreshGoldUI();
            // Tokens are scavenged before slot.Clear, while the slot still holds its HeroData.
            tokenWindow.ScavengeTokens(slot.HeroData);

            slot.Clear();
            UpdatePartyPositions();
        }

        public void Swap(SlotContainer slotA, SlotContainer slotB)
        {
            // slotA takes B's hero and hands back its previous one, which then goes into slotB: if
            // A holds X and B holds Y, A ends with Y and B with X.
            HeroData heroA = slotA.Swap(slotB.HeroData);
            slotB.Swap(heroA);

            UpdatePartyPositions();
        }

        public bool DirectSell(HeroDisplay display)
        {
            var cost = display.MyHero.Cost;
            if (sellValue <= 0)
            {
                return false;
            }
            return false;
        }

        #endregion

        #region Public Methods

        public void RollShop()
        {
        }


        public void ToggleLock()
        {
            if (lockedFlag)
            {
                Unlock();
                // The sound matches the new state: unlocking plays Unlock and locking plays Lock.
                AudioMenuOpener.Play(SoundType.Unlock);
            }
            else
            {
                Lock();
                AudioMenuOpener.Play(SoundType.Lock);
            }
        }

        #endregion

        #region Private Methods

        private void Initialize()
        {
            LoadPool();
            LoadParty();

            RefreshGoldUI();
            GenerateShop(true);
        }

        private bool CanBuy(Hero hero)
        {
            return false;
        }

        private void LoadPool()
        {
        }

        private void Lock()
        {
            List<Hero> list = new List<Hero>();

            foreach (HeroDisplay display in rolledHeroes)
            {
                if (display.MyHero)
                    list.Add(display.MyHero);
            }
            // Sprite index 1 and tooltip index 1 mark the locked state, so both arrays need at
            // least two entries. rolledHeroes must already exist, which GenerateShop ensures.
            lockRenderer.sprite = lockSprites[1];
            lockTooltip[0].enabled = false;
            lockTooltip[1].enabled = true;

            foreach (var display in rolledHeroes)
            {
                if (display.MyHero)
                    display.LockSwitch(true);
            }

            if (!lockedFlag)
            {
                lockedFlag = true;
            }
        }

        private void Unlock()
        {
        }

        private void LoadParty()
        {
        }

        private void GenerateShop(bool initialized = false)
        {
            // clean slate
            foreach (Transform transform in container)
            {
                // Destroy is deferred to the end of the frame, so the old cards stay in the
                // container until then while the new ones are added beside them.
                Destroy(transform.gameObject);
            }
            rolledHeroes = new List<HeroDisplay>();

            for (int i = 0; i < spawnAmount; i++)
            {
                // Draws with replacement, so one hero can appear on several cards. The integer
                // Random.Range excludes Count, and an empty pool makes the indexer throw.
                Hero hero = shopPool[UnityEngine.Random.Range(0, shopPool.Count)];

                var display = Instantiate(heroDisplayPrefab, container);
                display.Initialize(hero, this);

                rolledHeroes.Add(display);
            }
        }

        private void RefreshGoldUI()
        {
        }

        private void UpdatePartyPositions()
        {
        }

        #endregion
    }
}
