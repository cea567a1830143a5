/*
 * Shows a hero tooltip while the pointer is over a duel slot, but only when classic tooltips are
 * enabled. On enable, it reads the spawned entity and hero card at its index from its team's
 * spawner. It then turns the card's ID into hero data, which the pointer handlers pass to the
 * tooltip manager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class DuelHeroTooltips : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    
    [SerializeField] private int team = 1;
    [SerializeField] private int index;

    private HeroDataRework heroDataRework;
    private EntityController entityController;

    /// <summary>
    /// Uses the spawned entity's attributes, which carry the spawner's level and item changes, and
    /// falls back to the hero data's; null when neither is set.
    /// </summary>
    public AttributeController GetAttributeController {
        get {
            if (entityController) return entityController.GetComponent<AttributeController>();
            return heroDataRework ? heroDataRework.GetComponent<AttributeController>() : null;
        }
    }

    private void OnEnable () {
        var duelSpawner = DuelSpawnerHub.GetDuelSpawner(team);
        entityController = duelSpawner.GetSpawnedHeroAtPosition(index);
        
        heroDataRework = null;
        var heroCard = duelSpawner.GetHeroCardAtPosition(index);
        if (heroCard == null) return;
        heroDataRework = HeroDataManager.Instance.GetHeroByID(heroCard.ID);
    }

    public void OnPointerEnter (PointerEventData eventData) {
        if (!ClassicTooltips.Enabled) return;
        
        TooltipManager.Instance?.SetHeroRework(heroDataRework, GetAttributeController, false);
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (!ClassicTooltips.Enabled) return;
        
        TooltipManager.Instance?.End();
    }
}
