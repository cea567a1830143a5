/*
 * Applies a buff that carries only an id, an icon and a duration. The id comes from buffIdNew, or
 * from the BuffId enum name when buffIdNew is empty.
 */
using UnityEngine;

public class EmptyBuffEffect : EffectBase
{
    [SerializeField] private string buffIdNew = "";
    [SerializeField] private BuffId id;
    [SerializeField] private Sprite sprite;
    [SerializeField] private float duration = -1;

    private void Awake()
    {
        // Resolved once in Awake, so a later change to id is not picked up.
        if (buffIdNew == "") buffIdNew = id.ToString();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;
        target.gameObject.GetComponentPlugged<BuffController>().ReceiveBuff(new EmptyBuff(buffIdNew, sprite, duration), owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
