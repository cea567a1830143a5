using UnityEngine;

/// <summary>
/// Adds LoopStats once per completed loop, each time times scale, e.g. loop 3 and scale 0.5 add 1.5
/// times LoopStats.
/// </summary>
public class LoopAttributeScaler : MonoBehaviour
{
    [SerializeField] float scale = 1;
    [SerializeField] bool getNanaStats = false;
    private AttributeController attributeController;

    private void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();

        // This mode copies the spawner's stats for the unit's kind instead and skips loop scaling,
        // even in duel mode.
        if(getNanaStats)
        {
            if (CombatSpawner.Instance)
            { 
                attributeController.AddFullAttributes(CombatSpawner.Instance.GetAttributeController(GetComponent<EntityController>().IsOfTag("hero")), scale);
            }
            return;
        }

        if (DuelProgressManager.IsGameModeDuel) return;

        for(int i = 0; i < MapGlobalInfo.currentLoop; i++)
        {
            attributeController.AddFullAttributes(TooltipAttributeOperator.LoopStats, scale);
        }
    }
}
