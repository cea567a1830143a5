/*
 * Gives the entity a damage buff and a movement-speed buff whose values grow linearly with the
 * frenzy level that DuelFrenzyVariantController broadcasts. Both buff objects are built in Awake,
 * so level events that arrive after OnEnable can already change them. Start registers them with
 * the BuffController and then syncs them to the current level.
 */
using UnityEngine;

public class DuelFrenzyVariantOnHero : MonoBehaviour
{
    /// <summary>
    /// Added per frenzy level. The speed field below works the same way.
    /// </summary>
    [SerializeField]
    private float damageIncrease = 10f;

    [SerializeField]
    private float speedIncrease = 20;

    [SerializeField]
    private Sprite buffIcon;

    private EntityController entity;
    private BuffController buffController;

    private GenericAttributeBuff damageBuff;
    private GenericAttributeBuff speedBuff;

    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        buffController = gameObject.GetComponentPlugged<BuffController>();

        damageBuff = new GenericAttributeBuff
        {
            Id = "FrenzyDuelDMG",
            AttributeKey = "dmg",
        };

        speedBuff = new GenericAttributeBuff
        {
            Id = "FrenzyDuelSpeed",
            AttributeKey = "mSpeed",
        };
    }

    private void OnEnable()
    {
        DuelFrenzyVariantController.OnLevelChange += OnFrenzyLevelChange;
    }

    private void OnDisable()
    {
        DuelFrenzyVariantController.OnLevelChange -= OnFrenzyLevelChange;
    }

    private void Start()
    {
        buffController.ReceiveBuff(damageBuff, entity);
        buffController.ReceiveBuff(speedBuff, entity);

        // Reads CurrentLevel once, because a level raised before this hero existed never fires
        // OnFrenzyLevelChange for it.
        OnFrenzyLevelChange(DuelFrenzyVariantController.CurrentLevel);
    }

    private void OnFrenzyLevelChange(int level)
    {
        // Example: level 3 gives 10 × 3 = 30 in the second AttributeValue argument for damage and
        // 20 × 3 = 60 for speed. Level 0 sets both to 0.
        damageBuff.ChangeAttribute(new AttributeValue(0f, damageIncrease * level));
        speedBuff.ChangeAttribute(new AttributeValue(0f, speedIncrease * level));
    }
}
