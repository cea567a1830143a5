/*
 * One cell of the item pool screen: it shows an item's icon and rarity border and lets the player
 * cycle the item between neutral, favorite and banned, storing each choice through ItemManager.
 * Setup must run first, because Toggle and the visual methods read data. The state field mirrors
 * what is shown, and SetVisualState turns a banned request for a basic item into neutral. Pointer
 * and Submit input lead to ExecuteShowInfo, which fills the side tooltip and the display sprite.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemCellPool : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ITooltipHaver, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] Image icon;
    [SerializeField] Image bg;
    [SerializeField] Image selectedPointer;
    [SerializeField] Image selectedButton;
    [SerializeField] Sprite bannedIcon;
    [SerializeField] Sprite favoritedIcon;
    [SerializeField] Sprite basicIcon;
    [SerializeField] Image statusIcon;
    public ItemPool pool;
    /// <summary>
    /// The state currently shown; Toggle reads it to choose the next step.
    /// </summary>
    public ItemPoolState state;
    public ItemData data;


    public void OnEnable()
    {
        // Every enabled cell hears every Submit; ShowInfoWithJoystick filters by the current
        // selection.
        InputManager.PlayerControls.UI.Submit.performed += ShowInfoWithJoystick;
    }
    private void OnDisable()
    {
        InputManager.PlayerControls.UI.Submit.performed -= ShowInfoWithJoystick;
    }

    public void Setup(ItemData itemData)
    {
        data = itemData;
        icon.sprite = itemData.Sprite;
        bg.sprite = ItemManager.Instance.RarityStringToSpriteBorder(itemData.Rarity.ToLower());
        // Basic items get a transparent button, white colours and the basic status icon.
        if (itemData.IsBasic)
        {
            if (selectedButton != null)
                selectedButton.color = new Color(Color.white.r, Color.white.g, Color.white.b, 0);
            bg.color = Color.white;
            icon.color = Color.white;

            if (statusIcon != null)
            {
                statusIcon.enabled = true;
                statusIcon.sprite = basicIcon;
            }
        }

        // Favorite wins when ItemManager reports an item as both favorite and removed.
        SetVisualState(ItemManager.IsItemFavorite(data) ? ItemPoolState.favorite :
            ItemManager.IsItemPlayerRemoved(data) ? ItemPoolState.banned : ItemPoolState.neutral);

        if (GetComponent<UnityEngine.EventSystems.EventTrigger>())
            GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
    }

    /// <summary>
    /// Neutral goes to favorite for rare or epic items and to banned for others. Favorite goes to
    /// neutral for basic items and to banned for others. Banned goes to neutral. For example, a
    /// rare item cycles neutral, favorite, banned, neutral, while a common item flips between
    /// neutral and banned. A basic common item sent to banned is still reported to ItemManager, but
    /// it is shown as neutral.
    /// </summary>
    public void Toggle()
    {
        bool isBasic = data.IsBasic;

        // Rarity is compared as exact lowercase strings.
        bool isRareOrEpic = data.Rarity == "rare" || data.Rarity == "epic";
        switch (state)
        {
            case ItemPoolState.neutral:
                if (isRareOrEpic)
                {
                    ItemManager.PlayerFavoriteItem(data);
                    SetVisualState(ItemPoolState.favorite);
                }
                else if (!isRareOrEpic)
                {
                    ItemManager.PlayerRemoveItem(data);
                    SetVisualState(ItemPoolState.banned);
                }
                break;
            case ItemPoolState.favorite:
                if (isBasic)
                {
                    ItemManager.PlayerNeutralItem(data);
                    SetVisualState(ItemPoolState.neutral);
                }
                else
                {
                    ItemManager.PlayerRemoveItem(data);
                    SetVisualState(ItemPoolState.banned);
                }
                break;
            case ItemPoolState.banned:
                ItemManager.PlayerNeutralItem(data);
                SetVisualState(ItemPoolState.neutral);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sets state directly and skips the basic-item check in SetVisualState.
    /// </summary>
    public void SetFavoriteVisual()
    {
        if (selectedPointer != null)
            selectedPointer.enabled = true;
        if (selectedButton != null)
            selectedButton.color = Color.green;
        if (data.IsBasic)
        {
            bg.color = Color.white;
            icon.color = Color.white;
        }

        if (statusIcon != null)
        {
            statusIcon.enabled = true;
            statusIcon.sprite = favoritedIcon;
        }

        state = ItemPoolState.favorite;
    }

    /// <summary>
    /// Leaves the bg and icon colours unchanged.
    /// </summary>
    public void SetBanVisual()
    {
        if (selectedPointer != null)
            selectedPointer.enabled = true;
        if (selectedButton != null)
            selectedButton.color = Color.red;

        if (statusIcon != null)
        {
            statusIcon.enabled = true;
            statusIcon.sprite = bannedIcon;
        }

        state = ItemPoolState.banned;
    }

    public void SetNeutralVisual()
    {
        if (selectedButton != null)
            selectedButton.color = Color.white;
        // Basic items keep the basic icon in neutral; other items hide the status icon and show
        // the pointer.
        if (data.IsBasic)
        {
            if (selectedButton != null)
                selectedButton.color = new Color(Color.white.r, Color.white.g, Color.white.b, 0);
            bg.color = Color.white;
            icon.color = Color.white;
            if (statusIcon != null)
            {
                statusIcon.enabled = true;
                statusIcon.sprite = basicIcon;
            }
        }
        else
        {
            if (selectedButton != null)
                selectedButton.color = Color.white;

            if (selectedPointer != null)
                selectedPointer.enabled = true;

            if (statusIcon != null)
                statusIcon.enabled = false;
        }

        state = ItemPoolState.neutral;
    }

    /// <summary>
    /// A basic item can never be shown as banned; that request becomes neutral.
    /// </summary>
    private void SetVisualState(ItemPoolState _state)
    {
        state = _state;

        if (data.IsBasic && _state == ItemPoolState.banned)
        {
            state = ItemPoolState.neutral;
        }

        switch(state)
        {
            case ItemPoolState.neutral:
                SetNeutralVisual();
                break;
            case ItemPoolState.favorite:
                SetFavoriteVisual();
                break;
            case ItemPoolState.banned:
                SetBanVisual();
                break;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        GetComponent<BounceOnTrigger>().AnimateBounce(false);
        AudioMenuOpener.Play(Data.SoundType.ButtonHover);

        if (ClassicTooltips.Enabled)
        {
            ExecuteShowInfo();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (ClassicTooltips.Enabled)
        {
            TooltipManager.Instance?.End();
        }
    }

    /// <summary>
    /// Empty interface members; info is shown through ExecuteShowInfo instead.
    /// </summary>
    public void ShowTooltip() {}
    public void HideTooltip() {}

    /// <summary>
    /// With classic tooltips off, both press and release show info; with them on, hover does.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (ClassicTooltips.Enabled)
        {
            return;
        }
        ExecuteShowInfo();
    }

    public void ShowInfoWithJoystick(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (!context.performed) return;

        // When this cell is not yet selected, the coroutine waits a frame and shows info only if
        // the Submit left it selected.
        if (EventSystem.current?.currentSelectedGameObject != gameObject)
        {
            StartCoroutine(WaitAndShowInfo());
        }
        else
        {
            ExecuteShowInfo();
            ExecuteShowInfo();
        }
    }

    private System.Collections.IEnumerator WaitAndShowInfo()
    {
        // after one frame, event system's safe to use
        yield return null;

        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            ExecuteShowInfo();
        }
    }

    /// <summary>
    /// Does nothing until Setup has set data.
    /// </summary>
    public void ExecuteShowInfo()
    {
        if (data == null)
            return;

        SideToolTipManager.Instance.ShowShopItem(data);
        CrowpendiumController.instance.UpdateCurrentDisplaySprite(data.Sprite);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (ClassicTooltips.Enabled)
        {
            return;
        }
        ExecuteShowInfo();
    }
}
