using UnityEngine;

/// <summary>
/// Projectile effect that carries a thrown boulder and puts it back into the world where the
/// projectile ends.
/// </summary>
public class CyclopsBoulderProjectile : EffectBase
{
    [SerializeField]
    private SpriteRenderer spriteRenderer = default;
    [SerializeField]
    private ManualSwitchLegoEffect manualSwitch = default; // Block pausing while the CyclopsBoulder is alive
    [SerializeField]
    private BaseSkill destructionFXSkill = default;

    private CyclopsBoulderController loadedBoulder;
    private SmartProjectile smartProjectile;

    private void Awake()
    {
        smartProjectile = gameObject.GetComponentPlugged<SmartProjectile>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // A missing boulder means SetUp never ran, or the boulder was already restored by an
        // earlier activation.
        if (!loadedBoulder)
        {
            // There should've been a boulder to activate = No boulder = Something weird happened = Return
            return;
        }
        else if (loadedBoulder.IsRock && target)
        {
            // If this is a rock, then it shouldn't activate either upon hitting something, only at the end of its trajectory
            return;
        }

        RestoreBoulder();
    }

    private void RestoreBoulder()
    {
        // The landing point is clamped to the screen so the boulder stays where it can be reached.
        loadedBoulder.transform.position = CombatSpawner.ClampToScreenStatic(transform.position); // We'll leave the boulder where the projectile died
        loadedBoulder.gameObject.SetActive(true); // Restore the boulder
        // Trigger runs after reactivation so the ending skill starts from the landing position.
        loadedBoulder.Trigger();
        loadedBoulder = null;
    }

    public override void LoadAttributes(AttributeController attributeController)
    {

    }

    public void SetUp(CyclopsBoulderController cyclopsBoulder)
    {
        loadedBoulder = cyclopsBoulder;
        spriteRenderer.sprite = loadedBoulder.SpriteRenderer.sprite;
        spriteRenderer.material = loadedBoulder.SpriteRenderer.material;
        // Rocks use a penetration targeter and others a single-target one, so only non-rocks
        // restore on their first hit.
        smartProjectile.ChangeTargeter(loadedBoulder.GetTargeter());

        if (!loadedBoulder.IsRock)
        {
            // Only rocks can't active pause, as they should not block reaching the target
            manualSwitch.SetState(false);
        }

        // Grabbed is called again to stop any auto trigger and keep the boulder hidden while it
        // flies.
        loadedBoulder.Grabbed();
    }
}
