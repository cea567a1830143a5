/*
 * Runs the game's scripted tutorial as a chain of steps, each configured by SpawnTutorial from a
 * TutorialType. A step instantiates the tutorial prefab, fills its TutorialManager with
 * localisation keys and highlighted UI targets, and sets an OnFinish callback. StartActiveTutorial
 * then starts that manager after a short delay. Most OnFinish callbacks spawn and start the next
 * step, while other steps end through ForceEnd when a shop event or button press occurs. While
 * steps run, static state shared with other systems is toggled: back button and scene change
 * blocks, map node locks, shop cell locks and a cursor whitelist.
 */
using System.Collections;
using System.Collections.Generic;
using BRAVETOR.Levels;
using Synergies;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TutorialFlow : MonoBehaviour
{
    /// <summary>
    /// Instantiated once per spawned step; it must hold a TutorialManager in its children or
    /// SpawnTutorial logs an error and stops.
    /// </summary>
    [SerializeField]
    private GameObject tutorialPrefab;

    /// <summary>
    /// Step identifiers switched on in SpawnTutorial; NONE and SELL have no case there and fall
    /// through to default.
    /// </summary>
    public enum TutorialType
    {
        FIRST_TUTORIAL,
        NONE,
        SHOP_BUTTON,
        BUY_HERO,
        START_BUTTON,
        SECOND_SHOP,
        SELECT_NODES,
        SELECT_NODES2,
        OPEN_TOOLTIP,
        OPEN_SYNERGY,
        BUY_ITEM,
        SELL,
        BATTLE,
        END_COMBAT,
        GET_TOKEN,
        USE_TOKEN,
        END_TUTORIAL,
        THIRD_SHOP,
        THIRD_SHOP_2,
        USE_AUTO_LEVEL,
        SELECT_NODES3,
        FOURTH_SHOP,
        FOURTH_SHOP_2
    }

    /// <summary>
    /// Process-wide singleton set in Awake; the static EndTutorial reaches the current step through
    /// it.
    /// </summary>
    public static TutorialFlow Instance;

    /// <summary>
    /// Manager of the most recently spawned step, replaced on every SpawnTutorial call, including
    /// when the prefab lacks a manager and this becomes null.
    /// </summary>
    public TutorialManager ActiveInstance;
    
    /// <summary>
    /// Type of the most recent step; the static EndTutorial compares against it to decide whether
    /// to end the active manager.
    /// </summary>
    public TutorialType tutorialType = TutorialType.FIRST_TUTORIAL;

    /// <summary>
    /// Null means no cursor restriction; an empty set allows no object; otherwise only members are
    /// allowed.
    /// </summary>
    public static HashSet<GameObject> CursorWhitelist;

    /// <summary>
    /// For example, with the whitelist holding only seller cell 0, that cell returns true and a
    /// party slot returns false, while with a null whitelist every object returns true.
    /// </summary>
    public static bool IsCursorAllowed(GameObject cursorOwner)
    {
        return CursorWhitelist == null || CursorWhitelist.Contains(cursorOwner);
    }

    // Flags to control events
    public static bool SynergyFlag = false;
    /// <summary>
    /// Set means the matching shop step is skipped on spawn; all four are reset only when
    /// FIRST_TUTORIAL runs ClearFlags.
    /// </summary>
    public static bool Shop2Flag = false;
    public static bool Shop3Flag = false;
    public static bool Shop4Flag = false;
    /// <summary>
    /// Record whether this object is subscribed to each static or singleton event, so OnDestroy
    /// unsubscribes only what was added.
    /// </summary>
    private bool synergySubscribe = false;
    private bool buyHeroSubscribe = false;
    private bool upgradeHeroSubscribe = false;
    
    /// <summary>
    /// A second copy destroys itself and returns before touching Instance, so the first one keeps
    /// running across scene loads.
    /// </summary>
    void Awake()
    {
        // Singleton setup — keep one persistent instance
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // A missing prefab is only logged; the instance stays registered and SpawnTutorial would
        // fail on Instantiate later.
        if (tutorialPrefab == null)
        {
            Debug.LogError("TutorialFlow: Nenhum prefab de TutorialManager atribuído.");
            return;
        }
    }

    /// <summary>
    /// Sets Locked on every party slot; empty or destroyed entries fail Unity's object truth test
    /// and are skipped.
    /// </summary>
    private void LockHeroes(bool value)
    {
        foreach (var hero in ShopPartyCellOwner.Instance.HeroSlots)
        {
            if (hero)
            {
                hero.Locked = value;
            }
        }
    }
    
    /// <summary>
    /// Same pattern over the seller item cells.
    /// </summary>
    public void LockShopItens(bool value)
    {
        foreach (var item in ShopSellerItems.instance.cells)
        {
            if (item)
            {
                item.Locked = value;
            }
        }
    }
    
    /// <summary>
    /// Same pattern over the seller hero cells.
    /// </summary>
    public void LockShopHeroes(bool value)
    {
        foreach (var hero in ShopSellerHeroes.Instance.cells)
        {
            if (hero)
            {
                hero.Locked = value;
            }
        }
    }

    /// <summary>
    /// Builds one step: creates the prefab, records the type, then per type fills lines, highlight
    /// targets, finish mode and OnFinish, and toggles the global locks. Outside the "Tutorial" game
    /// mode nothing is created.
    /// </summary>
    public void SpawnTutorial(TutorialType _tutorialType)
    {
        if (WickedSaveManager.CurrentGameMode != "Tutorial")
        {
            return;
        }
        
        // The prefab is instantiated and tutorialType updated before the manager check, so even a
        // failed spawn replaces ActiveInstance and the type.
        var tutorialObject = Instantiate(tutorialPrefab);
        tutorialType = _tutorialType;
        ActiveInstance = tutorialObject.GetComponentInChildren<TutorialManager>();
        // SetParent keeps world scale by default, so the local scale is reset to 1 after
        // reparenting under the tutorial point.
        tutorialObject.transform.SetParent(TutorialPoint.Instance.gameObject.transform);
        tutorialObject.transform.localScale = new Vector3(1,1,1);
        if (ActiveInstance == null)
        {
            Debug.LogError("TutorialFlow: O prefab não contém um TutorialManager!");
            return;
        }
        
        // Every configured step starts with scene changes blocked; some cases below lift the block
        // immediately, others only in their finish or button handlers.
        LoadSceneOnTrigger.BlockSceneChange = true;

        switch (_tutorialType)
        {
            // Unhandled types such as NONE and SELL end with an empty manager and scene changes
            // still blocked.
            default:
                break;
            // Entry point of the whole flow: flags are cleared and difficulty is forced to Easy
            // before the first shop text, which highlights party slot 1.
            case TutorialType.FIRST_TUTORIAL:
                ClearFlags();
                DifficultyManager.SetDifficultyEnum(DifficultyOptions.Easy);
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                   "Tutorial_FirstShop_1", "Tutorial_FirstShop_2", "Tutorial_FirstShop_3",
                });
                ActiveInstance.AddToTutorial(ShopPartyCellOwner.Instance.HeroSlots[1].transform as RectTransform,false);
                ActiveInstance.autoFinish = true;
                // Chains straight into SHOP_BUTTON once this step finishes.
                ActiveInstance.OnFinish = () =>
                {
                    SpawnTutorial(TutorialType.SHOP_BUTTON);
                    StartActiveTutorial();
                };
                break;
            
            // The shop button is disabled while its text shows and re-enabled in OnFinish, so the
            // player can press it only after reading.
            case TutorialType.SHOP_BUTTON:
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_FirstShop_4"
                });
                var shopButton = ShopMenuButton.instance.gameObject.GetComponent<Button>();
                shopButton.interactable = false;
                ActiveInstance.AddToTutorial(ShopMenuButton.instance.transform as RectTransform);
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = () =>
                {
                    shopButton.interactable = true;
                };
                // Declared null first so the lambda can refer to itself and remove its own
                // listener, making the handler run for one press only.
                UnityAction shopButtonPressed = null;
                shopButtonPressed = () =>
                {
                    // BUY_HERO is spawned through a coroutine so it is built a frame after the
                    // click rather than inside the click handler.
                    StartCoroutine(StartBuyHeroDelay());
                    shopButton.onClick.RemoveListener(shopButtonPressed);
                };
                
                shopButton.onClick.AddListener(shopButtonPressed);
                break;
            
            // Highlights every seller hero cell and only party slots whose HeroDataL is empty,
            // pointing at where a bought hero can go.
            case TutorialType.BUY_HERO:
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_FirstShop_5","Tutorial_FirstShop_6"
                });
                foreach (var sellerHero in ShopSellerHeroes.Instance.cells)
                {
                    ActiveInstance.AddToTutorial(sellerHero.transform as RectTransform, false);
                }
                foreach (var partySlot in ShopPartyCellOwner.Instance.HeroSlots)
                {
                    if (!partySlot.HeroDataL)
                    {
                        ActiveInstance.AddToTutorial(partySlot.transform as RectTransform);
                    }
                }
                
                // With autoFinish off the step ends only through ForceEnd, here driven by the
                // OnBuyHero event.
                ActiveInstance.autoFinish = false;
                buyHeroSubscribe = true;
                ShopSellerHeroes.OnBuyHero += ForceEnd;
                ShopSellerController.Instance.CloseUI.interactable = false;
                // Inputs stay usable during this step and the flag is cleared again in OnFinish.
                TutorialManager.canUseInputsWhileTutorial = true;
                TutorialManager.RaiseFreeMovementGranted();
                BackButtonManager.Locked = true;
                // The next step is spawned before the inputs flag is reset; since
                // StartActiveTutorial delays the actual start, START_BUTTON begins with the flag
                // already false.
                ActiveInstance.OnFinish = () =>
                {
                    buyHeroSubscribe = false;
                    ShopSellerHeroes.OnBuyHero -= ForceEnd;
                    BackButtonManager.Locked = false;
                    SpawnTutorial(TutorialType.START_BUTTON);
                    StartActiveTutorial();
                    TutorialManager.canUseInputsWhileTutorial = false;
                };
                break;
            
            // Last step of the first shop; scene change is unblocked so the play button can leave,
            // and no follow-up step is chained.
            case TutorialType.START_BUTTON:
                LoadSceneOnTrigger.BlockSceneChange = false;
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_FirstShop_7"
                });
                
                ActiveInstance.AddToTutorial(ShopPlayButtonEnabler.instance.transform as RectTransform, false);
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = null;
                break;
            
            // Skipped once Shop2Flag is set, leaving the created manager without lines or targets.
            case TutorialType.SECOND_SHOP:
                if (Shop2Flag) break;
                
                RerollTooltipSelector.Instance.Button.gameObject.SetActive(false);
                LoadSceneOnTrigger.BlockSceneChange = false;
                ShopSellVisual.Instance.gameObject.SetActive(false);
                // Hides the reroll button and the sell visual and blocks selling, so the second
                // shop only teaches buying; the reroll button is shown again in FOURTH_SHOP_2.
                ShopSellPoint.Instance.TutorialSellBlocked = true;
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_SecondShop_1"
                });
                
                ActiveInstance.AddToTutorial(ShopSellerController.Instance.transform as RectTransform, false);
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = () =>
                {
                    SpawnTutorial(TutorialType.BUY_ITEM);
                    StartActiveTutorial();
                };
                break;
            
            // Points at the first seller item and the bag; the back button stays locked until
            // OPEN_TOOLTIP finishes.
            case TutorialType.BUY_ITEM:
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_SecondShop_2","Tutorial_SecondShop_3"
                });
                
                ActiveInstance.AddToTutorial(ShopSellerItems.instance.cells[0].transform as RectTransform, false);
                ActiveInstance.AddToTutorial(ShopBag.Instance.gameObject.transform as RectTransform, false);
                ActiveInstance.autoFinish = true;
                BackButtonManager.Locked = true;
                ActiveInstance.OnFinish = () =>
                {
                    SpawnTutorial(TutorialType.OPEN_TOOLTIP);
                    StartActiveTutorial();
                };
                break;
            
            // Besides showing its text, this step subscribes to synergy changes; OnSynergyChanged
            // launches OPEN_SYNERGY when a synergy reaches an amount of two.
            case TutorialType.OPEN_TOOLTIP:
                LoadSceneOnTrigger.BlockSceneChange = false;
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_SecondShop_4"
                });
                
                ActiveInstance.AddToTutorial(ShopSellerHeroes.Instance.cells[0].gameObject.transform as RectTransform,true);
                ActiveInstance.AddToTutorial(ShopSellerItems.instance.cells[0].transform as RectTransform, true);
                BackButtonManager.Locked = true;
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = () =>
                {
                    BackButtonManager.Locked = false;
                };
                // The flag is set together with the subscription so OnDestroy can remove it if the
                // object dies first.
                synergySubscribe = true;
                SynergyManager.OnSynergyChanged += OnSynergyChanged;
                break;

            
            // Lines are added and the synergy handler is removed before the flag check, so even a
            // skipped run stops listening and still holds its lines.
            case TutorialType.OPEN_SYNERGY:
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_SecondShopSynergy_1","Tutorial_SecondShopSynergy_2","Tutorial_SecondShopSynergy_3"
                });
                
                synergySubscribe = false;
                SynergyManager.OnSynergyChanged -= OnSynergyChanged;
                if (SynergyFlag) break;
                
                LoadSceneOnTrigger.BlockSceneChange = false;
                // Setting the flag here keeps a later OPEN_TOOLTIP subscription from running this
                // explanation a second time.
                SynergyFlag = true;
                BackButtonManager.Locked = false;
                // Closes the shop panel by invoking its close button's click handlers, then moves
                // EventSystem selection to party slot 1 when the slots exist.
                ShopSellerController.Instance.CloseUI.onClick.Invoke();
                if(ShopPartyCellOwner.Instance && ShopPartyCellOwner.Instance.HeroSlots != null)
                    EventSystem.current.SetSelectedGameObject(ShopPartyCellOwner.Instance.HeroSlots[1].gameObject);
                // The synergy button is highlighted but disabled until the text finishes, when
                // OnFinish re-enables it.
                ActiveInstance.AddToTutorial(SinergyMenuButton.instance.transform as RectTransform, false);
                var sinergyButton = SinergyMenuButton.instance.gameObject.GetComponent<Button>();
                sinergyButton.interactable = false;
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = () =>
                {
                    sinergyButton.interactable = true;
                    LoadSceneOnTrigger.BlockSceneChange = false;
                };
                break;
            
            // Map steps lock map nodes while the speaker talks and unlock them in OnFinish; the
            // three variants differ in lines, and SELECT_NODES2 also lifts the scene change block.
            case TutorialType.SELECT_NODES:
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_FirstMap_1","Tutorial_FirstMap_2", "Tutorial_FirstMap_3",
                }); 
                ActiveInstance.ActivateSpeaker();
                MapNode.TutorialLocked = true;
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = () =>
                {
                    MapNode.TutorialLocked = false;
                };
                break;
            
            case TutorialType.SELECT_NODES2:
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_SecondMap_1","Tutorial_SecondMap_2", "Tutorial_SecondMap_3",
                }); 
                ActiveInstance.ActivateSpeaker();
                MapNode.TutorialLocked = true;
                LoadSceneOnTrigger.BlockSceneChange = false;
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = () =>
                {
                    MapNode.TutorialLocked = false;
                };
                break;
            
            case TutorialType.SELECT_NODES3:
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_ThirdMap_1","Tutorial_ThirdMap_2", "Tutorial_ThirdMap_3",
                }); 
                ActiveInstance.ActivateSpeaker();
                MapNode.TutorialLocked = true;
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = () =>
                {
                    MapNode.TutorialLocked = false;
                };
                break;

            // Skipped once Shop3Flag is set; otherwise it locks the back button, hides reroll and
            // chains into THIRD_SHOP_2.
            case TutorialType.THIRD_SHOP:
                if (Shop3Flag) break;

                BackButtonManager.Locked = true;
                RerollTooltipSelector.Instance.Button.gameObject.SetActive(false);
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_ThirdShop_1","Tutorial_ThirdShop_2","Tutorial_ThirdShop_3",
                });
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = () =>
                {
                    SpawnTutorial(TutorialType.THIRD_SHOP_2);
                    StartActiveTutorial();
                };
                break;
            
            // Teaches selling: all cells are locked, then seller hero cell 0 is unlocked and made
            // the only cursor target, and the step ends through ForceEnd when ShopSellPoint raises
            // OnMawEat.
            case TutorialType.THIRD_SHOP_2:
                BackButtonManager.Locked = true;
                ShopSellPoint.Instance.OnMawEat += ForceEnd;
                TutorialManager.canUseInputsWhileTutorial = true;
                LockHeroes(true);
                LockShopHeroes(true);
                LockShopItens(true);
                ShopSellerHeroes.Instance.cells[0].Locked = false;
                CursorWhitelist = new HashSet<GameObject> { ShopSellerHeroes.Instance.cells[0].gameObject };
                // Called after each whitelist change so cursors re-evaluate IsCursorAllowed
                // against the new set.
                CursorController.RefreshActiveForWhitelist();
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_ThirdShop_4"
                });
                // Highlights the parent of the sell visual, that is the sell area, alongside the
                // one unlocked seller cell.
                ActiveInstance.AddToTutorial(ShopSellVisual.Instance.gameObject.transform.parent as RectTransform,true);
                ActiveInstance.AddToTutorial(ShopSellerHeroes.Instance.cells[0].transform as RectTransform, false);
                ActiveInstance.autoFinish = false;
                ActiveInstance.canUseInputsAfterText = true;
                ShopSellerController.Instance.CloseUI.interactable = false;
                // Unsubscribes and unlocks everything before spawning GET_TOKEN, which locks again
                // with its own settings; the close button is re-enabled last.
                ActiveInstance.OnFinish = () =>
                {
                    CursorWhitelist = null;
                    BackButtonManager.Locked = false;
                    LockHeroes(false);
                    LockShopHeroes(false);
                    LockShopItens(false);
                    ShopSellPoint.Instance.OnMawEat -= ForceEnd;
                    SpawnTutorial(TutorialType.GET_TOKEN);
                    StartActiveTutorial();
                    ShopSellerController.Instance.CloseUI.interactable = true;
                };
                break;
            
            // Ends when the bag's token button is pressed, through a self-removing listener as in
            // SHOP_BUTTON; the empty whitelist lets no cursor act meanwhile.
            case TutorialType.GET_TOKEN:
                BackButtonManager.Locked = true;
                UnityAction tokenButtonPressed = null;
                tokenButtonPressed = () =>
                {
                    ForceEnd();
                    BagAutoSwitch.Instance.TokenButton.onClick.RemoveListener(tokenButtonPressed);
                };
                BagAutoSwitch.Instance.TokenButton.onClick.AddListener(tokenButtonPressed);
                LockHeroes(true);
                LockShopHeroes(true);
                LockShopItens(true);
                CursorWhitelist = new HashSet<GameObject>();
                CursorController.RefreshActiveForWhitelist();
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_ThirdShop_5"
                });
                ActiveInstance.AddToTutorial(BagAutoSwitch.Instance.transform as RectTransform,true);
                ActiveInstance.autoFinish = false;
                ActiveInstance.canUseInputsAfterText = true;
                // The whitelist is cleared before SpawnTutorial, since USE_TOKEN builds its own
                // whitelist; the reverse order would erase it.
                ActiveInstance.OnFinish = () =>
                {
                    CursorWhitelist = null;
                    SpawnTutorial(TutorialType.USE_TOKEN);
                    StartActiveTutorial();
                    LockShopHeroes(true);
                    LockShopItens(true);
                };
                break;
            
            // Ends when a hero tooltip opens, via OnHeroTooltipOpen; upgradeHeroSubscribe lets
            // OnDestroy unsubscribe if needed.
            case TutorialType.USE_TOKEN:
                BackButtonManager.Locked = true;
                
                upgradeHeroSubscribe = true;
                SideToolTipManager.Instance.OnHeroTooltipOpen += OnHeroTooltipOpen;
                
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_ThirdShop_6"
                });
               // Party heroes are unlocked as a group and then relocked one by one in the loop
               // below.
               LockHeroes(false);
               LockShopItens(true);
               LockShopHeroes(true);
               CursorWhitelist = new HashSet<GameObject>();
               // For example, with slots A (can fast level), B (cannot) and an empty one: A is
               // highlighted, unlocked and whitelisted, B is locked, and the empty slot is
               // skipped; if no hero qualifies the whitelist stays empty.
               foreach (var partyHero in ShopPartyCellOwner.Instance.HeroSlots)
               {
                   if (partyHero.HeroDataL == null) continue;

                   if (!HeroFastLevelUp.CanFastLevelUp(partyHero.HeroDataL))
                   {
                       partyHero.Locked = true;
                   }
                   else
                   {
                       ActiveInstance.AddToTutorial(partyHero.transform as RectTransform,false);
                       partyHero.Locked = false;
                       CursorWhitelist.Add(partyHero.gameObject);
                   }
               }
               CursorController.RefreshActiveForWhitelist();
                ActiveInstance.autoFinish = false;
                ActiveInstance.canUseInputsAfterText = true;
                // BlockSceneChange is set false after SpawnTutorial, which had set it true, so
                // scene changes stay allowed during USE_AUTO_LEVEL.
                ActiveInstance.OnFinish = () =>
                {
                    CursorWhitelist = null;
                    SpawnTutorial(TutorialType.USE_AUTO_LEVEL);
                    StartActiveTutorial();
                    LoadSceneOnTrigger.BlockSceneChange = false;
                };
                break;
            
            // Highlights the auto level button, locks every cell and the hero whose side tooltip
            // is open, and ends when that button is pressed.
            case TutorialType.USE_AUTO_LEVEL:
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_ThirdShop_7"
                });

                var autoLevelButton = LevelBarUI.Instance.AutoLevel;
                ActiveInstance.AddToTutorial(autoLevelButton.transform as RectTransform, true);
                LockHeroes(true);
                LockShopItens(true);
                LockShopHeroes(true);
                CursorWhitelist = new HashSet<GameObject>();
                CursorController.RefreshActiveForWhitelist();
                
                if (SideToolTipManager.Instance.currentSlotHero)
                {
                    SideToolTipManager.Instance.currentSlotHero.Locked = true;
                }
                
                UnityAction levelUpPressed = null;
                // On press: clears the cursor restriction, ends the step, drops the listener,
                // unlocks all cells and lifts the scene change block.
                levelUpPressed = () =>
                {
                    CursorWhitelist = null;
                    // Remove listener so it only runs once
                    ForceEnd();
                    autoLevelButton.onClick.RemoveListener(levelUpPressed);
                    LockHeroes(false);
                    LockShopItens(false);
                    LockShopHeroes(false);
                    LoadSceneOnTrigger.BlockSceneChange = false;
                };

                autoLevelButton.onClick.AddListener(levelUpPressed);
                ActiveInstance.autoFinish = false;
                ActiveInstance.canUseInputsAfterText = true;
                // Only the tooltip hero's lock is undone here, so ending this step by other means
                // leaves the party, item and seller cells locked.
                ActiveInstance.OnFinish = () =>
                {
                    if (SideToolTipManager.Instance.currentSlotHero)
                    {
                        SideToolTipManager.Instance.currentSlotHero.Locked = false;
                    }
                };
                break;
            
            // Skipped once Shop4Flag is set; otherwise chains into FOURTH_SHOP_2.
            case TutorialType.FOURTH_SHOP:
                if (Shop4Flag) break;
                BackButtonManager.Locked = true;
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_FourthShop_1",
                });
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = () =>
                {
                    SpawnTutorial(TutorialType.FOURTH_SHOP_2);
                    StartActiveTutorial();
                };
                break;
            
            // Reactivates the reroll button hidden in earlier shops, unblocks rerolling and makes
            // the button the only way forward while every cell and the close button are disabled.
            case TutorialType.FOURTH_SHOP_2:
                BackButtonManager.Locked = true;
                var rerollButton = RerollTooltipSelector.Instance.Button;
                rerollButton.gameObject.SetActive(true);
                ActiveInstance.AddToTutorial(rerollButton.transform as RectTransform, true);
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_FourthShop_2",
                });
                LockHeroes(true);
                LockShopItens(true);
                LockShopHeroes(true);
                CursorWhitelist = new HashSet<GameObject>();
                CursorController.RefreshActiveForWhitelist();
                ShopSellerController.Instance.CloseUI.interactable = false;
                ShopSellerController.Instance.BlockReroll(false);
                UnityAction rerollPressed = null;
                // The press handler and OnFinish both clear the whitelist and unlock cells, but
                // only OnFinish releases the back button and only the press handler lifts the
                // scene change block and re-enables the close button.
                rerollPressed = () =>
                {
                    CursorWhitelist = null;
                    ForceEnd();
                    rerollButton.onClick.RemoveListener(rerollPressed);
                    LoadSceneOnTrigger.BlockSceneChange = false;
                    ShopSellerController.Instance.CloseUI.interactable = true;
                    LockHeroes(false);
                    LockShopItens(false);
                    LockShopHeroes(false);
                };
                rerollButton.onClick.AddListener(rerollPressed);
                ActiveInstance.autoFinish = false;
                ActiveInstance.canUseInputsAfterText = true;
                ActiveInstance.OnFinish = () =>
                {
                    CursorWhitelist = null;
                    BackButtonManager.Locked = false;
                    LockHeroes(false);
                    LockShopItens(false);
                    LockShopHeroes(false);
                };
                break;
            
            // After the speaker lines the battle is started by the finish callback rather than
            // automatically.
            case TutorialType.BATTLE:
                LoadSceneOnTrigger.BlockSceneChange = false;
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_FirstMap_4","Tutorial_FirstMap_5", "Tutorial_FirstMap_6",
                });
                ActiveInstance.ActivateSpeaker();
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = () =>
                {
                    CombatSpawner.Instance.StartBattle();
                };
                break;
            
            // Post-combat and treasure lines end the flow with an empty finish callback and no
            // further step.
            case TutorialType.END_COMBAT:
                LoadSceneOnTrigger.BlockSceneChange = false;
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_PostCombat_1","Tutorial_PostCombat_2", "Tutorial_PostCombat_3",
                });
                ActiveInstance.ActivateSpeaker();
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = () =>
                {
                };
                break;
            
            case TutorialType.END_TUTORIAL:
                LoadSceneOnTrigger.BlockSceneChange = false;
                ActiveInstance.tutorialLines.AddRange(new List<string>
                {
                    "Tutorial_Treasure_1","Tutorial_Treasure_2"
                });
                ActiveInstance.ActivateSpeaker();
                ActiveInstance.autoFinish = true;
                ActiveInstance.OnFinish = () =>
                {
                };
                break;
        }
        
    }

    /// <summary>
    /// For example, amount 1 or 3 is ignored and amount 2 spawns and starts OPEN_SYNERGY; the
    /// handler stays subscribed until that spawn removes it.
    /// </summary>
    private void OnSynergyChanged(SynergyData data, int amount)
    {
        if (amount != 2)
        {
            return;
        }
        SpawnTutorial(TutorialType.OPEN_SYNERGY);
        StartActiveTutorial();
    }
    
    /// <summary>
    /// Unsubscribes only when the flag says it is attached, then clears the flag and ends the
    /// active step regardless.
    /// </summary>
    private void OnHeroTooltipOpen(HeroDataRework hero)
    {
        if (upgradeHeroSubscribe)
        {
            SideToolTipManager.Instance.OnHeroTooltipOpen -= OnHeroTooltipOpen;
        }
        upgradeHeroSubscribe = false;
        ForceEnd();
    }

    /// <summary>
    /// Entry for starting whatever SpawnTutorial last created; outside the "Tutorial" game mode it
    /// does nothing.
    /// </summary>
    public void StartActiveTutorial()
    {
        if (WickedSaveManager.CurrentGameMode != "Tutorial")
        {
            return;
        }
        
        // A set debugReturnFlag swallows exactly one start request and is cleared.
        if (debugReturnFlag)
        {
            debugReturnFlag = false;
            return;
        }
        StartCoroutine(StartDelay());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so with a time scale of 0 the start never happens;
    /// ActiveInstance is read after the wait, so a newer spawn in between is the one started.
    /// </summary>
    IEnumerator StartDelay()
    {
        yield return new WaitForSeconds(0.01f);
        ActiveInstance.gameObject.SetActive(true);
        ActiveInstance.StartTutorial();
    }

    /// <summary>
    /// Waits one frame and then to the end of the following frame before building BUY_HERO.
    /// </summary>
    IEnumerator StartBuyHeroDelay()
    {
        yield return null;
        yield return new WaitForEndOfFrame();
        SpawnTutorial(TutorialType.BUY_HERO);
        StartActiveTutorial();
    }

    /// <summary>
    /// Lets other systems end a specific step without a reference to this object; for example, with
    /// BATTLE current, EndTutorial(BATTLE) ends it and EndTutorial(SELL) does nothing.
    /// </summary>
    public static void EndTutorial(TutorialType target)
    {
        if (Instance == null || Instance.ActiveInstance == null)
        {
            return;
        }

        if (Instance.tutorialType == target)
        {
            Instance.ActiveInstance.EndTutorial();
        }
    }

    /// <summary>
    /// Ends the active step whatever its type; used as the event handler for buy, sell and button
    /// triggers.
    /// </summary>
    public void ForceEnd()
    {
        if (ActiveInstance)
            ActiveInstance.EndTutorial();
    }

    /// <summary>
    /// Changes which target the static EndTutorial matches, without spawning anything.
    /// </summary>
    public void SetTutorialType(TutorialType type)
    {
        tutorialType = type;
    }

    /// <summary>
    /// Resets the skip flags; only the FIRST_TUTORIAL case calls it.
    /// </summary>
    void ClearFlags()
    {
        SynergyFlag = false;
        Shop2Flag = false;
        Shop3Flag = false;
        Shop4Flag = false;
    }

    /// <summary>
    /// Lifts the back button and map node locks and removes any subscriptions the flags record; a
    /// duplicate destroyed in Awake also runs this and clears those two statics.
    /// </summary>
    private void OnDestroy()
    {
        BackButtonManager.Locked = false;
        MapNode.TutorialLocked = false;
        if (synergySubscribe)
        {
            SynergyManager.OnSynergyChanged -= OnSynergyChanged;
        }
        if (buyHeroSubscribe)
        {
            ShopSellerHeroes.OnBuyHero -= ForceEnd;
        }

        if (upgradeHeroSubscribe)
        {
            SideToolTipManager.Instance.OnHeroTooltipOpen -= OnHeroTooltipOpen;
            upgradeHeroSubscribe = false;
        }
    }
    
    private bool debugReturnFlag = false;
    
    private bool DebugReturn(TutorialType MyType)
    {
        debugReturnFlag = true;

        debugReturnFlag = false;
        return false;
    }
}
