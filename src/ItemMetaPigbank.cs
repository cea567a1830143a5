/*
 * At combat end, this component turns its item into gold, once only, when the entity holding it
 * has a HeroDataRef. It grants bonusGold and plays a sound. It then registers itself in the
 * spawner's piggybanks list and removes the item from the hero's data. Finally it calls EquipItem
 * on the item and destroys the item's object. ItemData comes from the required sibling ItemMeta.
 */
using UnityEngine;

[RequireComponent(typeof(ItemMeta))]
public class ItemMetaPigbank : MonoBehaviour
{
    [SerializeField]
    private AudioClip piggybankSfx;
    public ItemData itemData;
    public int bonusGold = 2;

    private EntityController entityController;
    private bool triggerOnce;

    private void Awake()
    {
        itemData = GetComponent<ItemMeta>().ItemData;
        entityController = gameObject.GetComponentPlugged<EntityController>();
    }
    private void OnEnable()
    {
        CombatSpawner.Instance.OnCombatEnd += CombatEnd;
    }
    private void OnDisable()
    {
        CombatSpawner.Instance.OnCombatEnd -= CombatEnd;
    }

    [ContextMenu("Combat End")]
    private void CombatEnd()
    {
        // triggerOnce blocks a second payout if the event, or the context menu, fires again before
        // the destroy takes effect.
        if (triggerOnce) return;

        HeroDataRef heroRef = entityController.GetComponent<HeroDataRef>();
        if (!heroRef)
            return;

        ShopData.Instance.ChangeGold(bonusGold,false);

        AudioMenuOpener.PlayDirect(piggybankSfx);
        CombatSpawner.Instance.piggybanks.Add(this);
        triggerOnce=true;

        heroRef.HeroData.RemoveItem(itemData);

        itemData.EquipItem(entityController, true);
        Destroy(itemData.gameObject);
    }
}
