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

        // This mode copies stats from the spawner instead and skips loop scaling, even in duel
        // mode.
        if(getNanaStats)
        {
            if (CombatSpawner.Instance)
            { 
                attributeController.AddFullAttributes(CombatSpawner.Instance.GetAttributeController(false), scale);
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
