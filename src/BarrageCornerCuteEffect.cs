/*
 * Shows the shared barrage overlay. The overlay is spawned under the combat canvas pivot if none
 * exists, reskinned when the caster's skin is not the default, and then activated for duration
 * seconds.
 */
using UnityEngine;

public class BarrageCornerCuteEffect : EffectBase
{
    [SerializeField] private BarrageFXEntrance effectToSpawnPrefab;
    [SerializeField] private float duration = 5;
    private SkinController skinController;

    private void Awake()
    {
        skinController = gameObject.GetComponentPlugged<SkinController>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // If the prefab is active, instantiating runs its Awake, which sets Instance, so the lines
        // below can use it at once.
        if (!BarrageFXEntrance.Instance) Instantiate(effectToSpawnPrefab, CombatCanvas.Pivot);
        // Skin index 0 keeps the overlay's own sprite. SetSkin also ignores a null sprite.
        if (skinController.GetSkinData().Index != 0 )
        {
            BarrageFXEntrance.Instance.SetSkin(skinController.GetSkinData().GetExtraSkin("barrageFellas", skinController.IsShadow));
        }
        BarrageFXEntrance.Instance.Activate(duration);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
