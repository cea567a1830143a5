/*
 * Switches among a list of shopkeeper pages, showing only the active one's parent object, and
 * routes dragged or quick-acted items and tokens to it. A static Instance set in Awake lets the
 * static ShopkeepersAvailable and QuickAction helpers reach the live controller, so those helpers
 * return false before Awake or in duel mode. Page changes from OnEnable, Next, Previous, the
 * shortcut and the item QuickAction all go through OpenPage. OpenPage wraps the index and, in
 * classic scenes, writes it to BagData so the next OnEnable restores the same page.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Audio;
using Data;

public class ShopkeeperController : MonoBehaviour
{
    public static ShopkeeperController Instance;
    [SerializeField] List<ShopkeeperBase> shopkeepers = new List<ShopkeeperBase>();
    [SerializeField] KeyCode keyboardKey = KeyCode.C;
    [SerializeField] AudioClip clickSfx;
    /// <summary>
    /// Index of the visible shopkeeper; the item QuickAction always targets page 1.
    /// </summary>
    public int CurrentPage = 0;

    // Classic Mode specific only
    private bool classic;


    private void Awake()
    {
        Instance = this;
        // Classic scenes get the click sound, selection handling and a remembered page.
        classic = ClassicTooltips.IsClassicScene(gameObject.scene);
    }
    private void Start()
    {
        ShopMenuTabSwapper.SetEnabledIfTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.ShopKeepers, ShopkeepersAvailable());
    }

    private void OnEnable()
    {

        if (shopkeepers == null || shopkeepers.Count == 0) 
        {
            Debug.LogWarning("Nenhum shopkeeper foi atribuído.");
            return;
        }

        foreach (var shopkeeper in shopkeepers)
        {
            if (shopkeeper != null && shopkeeper.GetParent() != null)
                shopkeeper.GetParent().SetActive(false);
        }

        // Classic scenes resume the page stored in BagData, which OpenPage writes back; other
        // scenes always start on the first shopkeeper.
        CurrentPage = (classic && BagData.Instance) ? BagData.Instance.SelectedShopkeeper : 0;
        OpenPage(CurrentPage);
    }

    public void ChangeShopShortCut(InputAction.CallbackContext callbackContext)
    {
        CurrentPage += 1;
        // Wraps forward only: with 3 shopkeepers, page 2 goes to 0.
        if (CurrentPage >= shopkeepers.Count)   
            CurrentPage = 0;

        OpenPage(CurrentPage);
    }

    public void Next()
    {
        Step(1);
    }
    public void Previous()
    {
        Step(-1);
    }

    private void Step(int direction)
    {
        // Adding Count before OpenPage's modulo keeps a step back from page 0 non-negative: with 3
        // shopkeepers, 0 - 1 + 3 = 2, and 2 % 3 = 2. Without it, -1 % 3 is -1 in C# and would
        // index outside the list.
        OpenPage(CurrentPage + direction + shopkeepers.Count);

        if (!classic)
            return;

        // Classic Mode additions
        SoundManager.Play(clickSfx, AudioVolumes.ShopVolume);
        InputManager.SelectObject(shopkeepers[CurrentPage].gameObject);
        // Controller and keyboard users also get the new shopkeeper as the EventSystem selection;
        // mouse users keep their current selection.
        if (EventSystem.current && !InputManager.IsLastDeviceMouse)
            EventSystem.current.SetSelectedGameObject(shopkeepers[CurrentPage].gameObject);
    }

    /// <summary>
    /// Returns true only when the current shopkeeper accepts the object. A rejection plays the
    /// negative click sound, while unavailable shopkeepers return false with no sound.
    /// </summary>
    public bool SendObjectToShopkeeper(GameObject receivingObject)
    {
        if (!ShopkeepersAvailable())
            return false;

        if (shopkeepers[CurrentPage].ReceiveShopObject(receivingObject))
            return true;

        AudioMenuOpener.Play(SoundType.NegativeClick);
        return false;
    }

    public void OpenPage(int shopkeeperIndex)
    {
        CurrentPage = shopkeeperIndex;
        // The modulo wraps indices at or above Count, so 4 with 3 shopkeepers becomes 1. Negative
        // values are not wrapped, so callers pass non-negative indices.
        CurrentPage %= shopkeepers.Count;

        foreach (var shopkeeper in shopkeepers)
        {
            // Every page's parent is hidden before the chosen one is shown, so exactly one page is
            // visible.
            shopkeeper.transform.parent.gameObject.SetActive(false);
        }

        shopkeepers[CurrentPage].transform.parent.gameObject.SetActive(true);
        if (classic && BagData.Instance)
            BagData.Instance.SelectedShopkeeper = CurrentPage;
    }

    public ShopkeeperBase GetCurrentShopkeeper()
    {
        return shopkeepers[CurrentPage];
    }

    /// <summary>
    /// True only with a live Instance outside duel mode, and then either when the editor unlock
    /// applies or when the Deep zone is beaten and the map is past the first act. The act check is
    /// skipped in the editor.
    /// </summary>
    public static bool ShopkeepersAvailable()
    {
        return Instance != null 
            && !DuelProgressManager.IsGameModeDuel
            && (ClassicTooltips.UnlockAllInEditor(Instance.gameObject)
            || (ZonesManager.Instance.GetZoneStatus(ZoneId.Deep) == ZoneStates.Beaten && (!MapGlobalInfo.IsFirstAct() || Application.isEditor)));
    }

    /// <summary>
    /// The return value says whether the shopkeeper system handled the quick action; consumed says
    /// whether the item was actually handed over.
    /// </summary>
    public static bool QuickAction(PartyItem targetPartyItem, out bool consumed)
    {
        consumed = false;
        if (!ShopkeepersAvailable())
            return false;

        // Minimal checks if currently holding an item
        if (!targetPartyItem || !targetPartyItem.ItemDataL)
            return false;

        // Either opens shopkeepers tab and switches to Selling Items shopkeeper (if disabled) or sends item to shopkeeper nextTurn (if currently open)
        if (Instance.CurrentPage == 1 && ShopMenuTabSwapper.IsOpenOrNoTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.ShopKeepers))
        {
            // A max-level item only shows the refinement warning and counts as handled without
            // being sent.
            if (targetPartyItem.ItemDataL.IsMaxLevel())
            {
                WarningManager.SetMessage("SmithMaxRefinement");
                return true;
            }

            // After a successful hand-off, selection moves to the shopkeeper's auto button when it
            // has one.
            if (Instance.SendObjectToShopkeeper(targetPartyItem.gameObject))
            {
                consumed = true;
                var autoButton = Instance.GetCurrentShopkeeper().GetAutoButton();
                if (autoButton)
                    EventSystem.current.SetSelectedGameObject(autoButton.gameObject);
            }

            return true;
        }

        // When the tab is closed or another page is showing, the first quick action only brings up
        // the tab and page 1; a second one sends the item.
        ShopMenuTabSwapper.SwapIfTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.ShopKeepers);
        Instance.OpenPage(1);
        return true;
    }

    public static bool QuickAction(ShopTokenDisplay tokenDisplay, out bool consumed)
    {
        consumed = false;
        if (!ShopkeepersAvailable())
            return false;

        // Either opens shopkeepers tab and switches to page for selling tokens (if disabled) or sends token to shopkeeper nextTurn (if currently open)
        if (ShopMenuTabSwapper.IsOpenOrNoTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.ShopKeepers))
        {
            // Tokens go to whichever shopkeeper page is current; the page is not switched.
            consumed = Instance.SendObjectToShopkeeper(tokenDisplay.gameObject);
            return true;
        }

        // With the tab closed, only the tab is opened and the token is not sent.
        ShopMenuTabSwapper.SwapIfTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.ShopKeepers);
        return true;
    }
}
