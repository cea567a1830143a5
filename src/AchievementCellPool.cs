/*
 * Shows one achievement as a cell in a grid. Setup copies an AchievementData into the icon and
 * background and greys out the cell when the achievement is not completed. When the data asks for
 * a notification, Setup also links the cell's alert icon under the shared achievements alert.
 * SetPageWithContent marks the data viewed, clears that alert and opens the achievement on the
 * shared detail page. Pointer and tooltip handlers bounce the cell, play a hover sound and end the
 * tooltip.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AchievementCellPool : MonoBehaviour, ITooltipHaver, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image bg;
    [SerializeField]
    private Color innactiveColor;
    [SerializeField]
    private Sprite innactiveBg;

    public AchievementPool pool;

    public AchievementData data;

    public AlertIconEntity notification;

    public void Setup(AchievementData achievementData)
    {
        data = achievementData;
        icon.sprite = achievementData.Icon;
        bg.sprite = ItemManager.Instance.RarityStringToSpriteBorder("legendary");
        // Incomplete cells are set to white here and then recoloured by SetVisualState, while
        // completed cells keep the border sprite and the colours they already had.
        if (!achievementData.Completed)
        {
            bg.color = Color.white;
            icon.color = Color.white;
        }
        SetVisualState(achievementData.Completed);

        if (achievementData.ShouldShowNotification() && notification)
        {
            // The alert is linked both ways, child to parent and parent to child, before
            // AlertStart runs.
            notification.ParentAlerts.Add(CrowpendiumController.instance.ParentAchievmentsNotif);
            CrowpendiumController.instance.ParentAchievmentsNotif.ChildAlerts.Add(notification);
            notification.AlertStart();
        }

    }

    private void SetVisualState(bool _state)
    {
        if (!_state)
        {
            bg.color = innactiveColor;
            icon.color = innactiveColor;
            bg.sprite = innactiveBg;
        }
    }

    public void SetPageWithContent() 
    {
        data.MarkAsViewed();

        if (notification)
        {
            notification.AlertRemover();
        }

        // Relies on the detail page's static Instance having been set in its Awake.
        AchievementPageInCrownpendium.Instance.SetPageWithData(data);
    }

    public void JoystickClick()
    {
        GetComponent<Button>().onClick.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        GetComponent<BounceOnTrigger>().AnimateBounce(false);
        AudioMenuOpener.Play(Data.SoundType.SfxHover);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance?.End();
    }


    public void ShowTooltip()
    {
        TooltipManager.SetControllerPosition(this.transform.position);
    }

    public void HideTooltip()
    {
        TooltipManager.Instance?.End();
    }
}
