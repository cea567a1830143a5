using System.Linq;
using UnityEngine;

/// <summary>
/// This handles the Cyclopes' passive ability where it chooses one random basic item and upgrades it, using the same logic as the Viking passive.<br/>
/// Enabling this will REDRESS the item, basically re-equipping it, which is the same process the actual vikign passive goes through
/// </summary>
public class CyclopsItemUpgrade : MonoBehaviour
{
    public ItemData LastForgedItem { get; set; }

    private HeroDataRework heroDataRework;
    private EntityController entityController;
    private bool revertFlag; // Revert the changes if the player quits before the combat ends

    private void Awake()
    {
        heroDataRework = gameObject.GetComponentPlugged<HeroDataRework>();
        entityController = gameObject.GetComponentPlugged<EntityController>();
    }

    private void OnEnable()
    {
        JustSaveButton.OnQuitToMenu += OnQuit;
    }

    private void OnDisable()
    {
        JustSaveButton.OnQuitToMenu -= OnQuit;
    }

    public void Activate()
    {
        // Any level other than 3 does nothing and leaves LastForgedItem unchanged.
        if (heroDataRework.Level != 3)
        {
            // We only want to enable this power at level 3 for the cyclops
            return;
        }

        // Only choose basic items that can still be refined
        var refines = heroDataRework.GetItems().Where(x => x != null).Where(x => x.IsBasic).Select(x => x.GetComponent<RefineController>()).Where(x => x != null).Where(x => x.RefineRemaining() > -1);

        // No valid items to upgrade
        if (refines.Count() == 0)
        {
            LastForgedItem = null;
            return;
        }

        // The upgrade is applied and re-equipped right away, and stays provisional until combat
        // ends.
        var item = refines.Random().RefineAndReequip(entityController, false);

        LastForgedItem = item;
        revertFlag = true; // Revert this upgrade if the combat does not end
        // The handler removes itself when it runs, so every Activate that upgrades adds exactly
        // one subscription.
        CombatSpawner.Instance.OnCombatEnd += OnCombatEnd;
    }

    private void OnQuit()
    {
        // The flag means the upgrade is still provisional. Once it is cleared, quitting keeps the
        // item as it is.
        if (!revertFlag || !LastForgedItem)
        {
            // No LastForgedItem = heroDataRework.GetItems() was NULL in the end
            return;
        }

        revertFlag = false;
        // The true argument undoes the refine and re-equip done in Activate.
        LastForgedItem.GetComponent<RefineController>().RefineAndReequip(entityController, true); // Defficiently revert the changes made to the item
    }

    private void OnCombatEnd()
    {
        CombatSpawner.Instance.OnCombatEnd -= OnCombatEnd;

        // Refine the item without reequiping it
        LastForgedItem.GetComponent<RefineController>().IncreaseRefineLevelOnly(false);

        // No need to revert the changes anymore
        revertFlag = false;
    }
}
