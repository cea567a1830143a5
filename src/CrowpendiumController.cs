/*
 * Runs a tabbed book menu. Awake stores this object as the static instance and hooks the
 * NavigationManager on its first child. Each activation then starts a coroutine that moves this
 * object to the end of its siblings, waits for the end of the frame and clicks the first tab
 * button. OpenTab shows only the tab whose key matches, and shows the side tooltip panel only for
 * Heroes and Items.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class CrowpendiumController : SerializedMonoBehaviour
{
    public static CrowpendiumController instance;

    [SerializeField] private GameObject sideTooltipPanel;

    [SerializeField] private Dictionary<CrownpendiumBookTabType, GameObject> tabs = new();

    public UnityEngine.UI.Image CurrentHeroDisplay;

    public AlertIconEntity ParentAchievmentsNotif;

    public UnityEngine.UI.Button firstTabBtn;

    public NavigationManager myNavigate;

    public void Awake()
    {
        instance = this;
        // If the first child lacks a NavigationManager, myNavigate stays null and no activation
        // handlers are hooked.
        transform.GetChild(0).TryGetComponent<NavigationManager>(out myNavigate);

        if (myNavigate)
        {
            myNavigate.OnActivateEnable += ResetUI;
            myNavigate.OnActivateDisable += OnComprendiumDisabled;
        }
    }

    private void ResetUI()
    {
        StartCoroutine(RoutineReset());
    }

    private void OnDestroy()
    {
        if (!myNavigate) return;

        myNavigate.OnActivateEnable -= ResetUI;
        myNavigate.OnActivateDisable -= OnComprendiumDisabled;
    }

    public void OnComprendiumDisabled() { }

    System.Collections.IEnumerator RoutineReset()
    {
        // Being the last sibling makes this panel draw above the other UI under the same parent.
        gameObject.transform.SetAsLastSibling();
        yield return new WaitForEndOfFrame();

        firstTabBtn.onClick.Invoke();
    }

    public void UpdateCurrentDisplaySprite(Sprite img)
    {
        // A null sprite hides the display rather than showing an empty image.
        if (img != null)
        {
            CurrentHeroDisplay.sprite = img;
            CurrentHeroDisplay.gameObject.SetActive(true);
        }

        else CurrentHeroDisplay.gameObject.SetActive(false);

    }

    public void OpenTab(int tabIndex)
    {
        // The int follows the enum order, so 0 is Quests and 4 is Items; a value with no
        // dictionary key hides every tab.
        OpenTab((CrownpendiumBookTabType)tabIndex);
    }

    public void OpenTab(CrownpendiumBookTabType tabType)
    {
        // Desativa todas e ativa a selecionada
        foreach (var (type, tab) in tabs)
            tab.SetActive(type == tabType);

        sideTooltipPanel.SetActive(tabType == CrownpendiumBookTabType.Heroes || tabType == CrownpendiumBookTabType.Items);
    }

    public enum CrownpendiumBookTabType
    {
        Quests, Achievments, Skins, Heroes, Items
    }
}
