/*
 * Keeps button references and provides helpers that restore a saved run and link menu navigation
 * ends.
 */
using BRAVETOR.Levels;
using Synergies;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContinueDisabler : MonoBehaviour
{
    [SerializeField]
    private TMP_Text text;
    [SerializeField]
    private SimpleButtonSelector newGameButton;
    [SerializeField]
    private Button finalButton;
    private Button button;
    private BounceOnHover bounceHover;
    private SelectMenuButton selectMenu;

    private void Awake()
    {
        button = GetComponent<Button>();
        bounceHover = GetComponent<BounceOnHover>();
        selectMenu = GetComponent<SelectMenuButton>();
    }

    public void LoadCorrectZone()
    {
        // Restores the zone, node picks, party items and progress flag. This is the sequence the
        // campaign routine runs before the shop.
        ZonesManager.Instance.ResetLoadedZone();
        InteractionNodeData.Instance.LoadNodesToPick();
        ItemManager.Instance.LoadPartyItems();
        DreekProgressController.SetInitialized(true);
    }

    /// <summary>
    /// Makes navigation wrap: pressing up on first selects last, and pressing down on last selects
    /// first.
    /// </summary>
    void ConnectEnds(Selectable first, Selectable last)
    {
        // Navigation is a struct, so it is copied, edited and assigned back for the change to
        // apply.
        var nav = first.navigation;
        nav.selectOnUp = last;
        first.navigation = nav;

        nav = last.navigation;
        nav.selectOnDown = first;
        last.navigation = nav;
    }

}
