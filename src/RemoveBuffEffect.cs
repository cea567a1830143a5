/*
 * Removes one buff, identified by a string, from the target's BuffController when activated.
 */
using UnityEngine;

public class RemoveBuffEffect : EffectBase
{
    [SerializeField] BuffId buffToRemove;
    [SerializeField] string buffIdNew ="";


    private void Awake()
    {
        // An empty buffIdNew falls back to buffToRemove's enum name, so a non-empty string
        // overrides the enum.
        if(buffIdNew == "")
        {
            buffIdNew = buffToRemove.ToString();

        }
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
            return;

       BuffController buffController = target.GetComponent<BuffController>();

        buffController.RemoveBuff(buffIdNew);
    }

    /// <summary>
    /// No attributes affect this effect.
    /// </summary>
    public override void LoadAttributes(AttributeController attributeController)
    {
        
    }
}
