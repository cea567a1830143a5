/*
 * Holds an entity's active buffs, keyed by Id. A buff whose owner belongs to a different
 * OriginalTeam is treated as a debuff: it can be blocked by immunity sources and is what Cleanse
 * and HasDebuff look for. A buff whose Id is already present stacks into the existing instance
 * instead of being added. Icons are created lazily, one per id, and removed along with their buff;
 * events report each receive, stack and removal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuffController : MonoBehaviour
{
    [SerializeField] private BuffIcon buffIconPrefab;
    [SerializeField] private RectTransform rectTransform;

    public List<string> DebuffImmunitySources = new List<string>();
    
    public Action<BuffBase> OnBeforeDebuffReceive;
    public Action<BuffBase> OnBuffReceive;
    public Action<BuffBase> OnBuffStack;
    public Action<BuffBase> OnBuffRemove;

    private EntityController entityController;

    private readonly Dictionary<string, BuffIcon> buffIcons = new Dictionary<string, BuffIcon>();
    private readonly Dictionary<string, BuffBase> buffs = new Dictionary<string, BuffBase>();


    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
    }

    public void ReceiveBuff(BuffBase buff, int team = -1)
    {
        // Must run before SetTeam, because the other overload sets the team to -1 when there is no
        // owner; this order lets the given team replace it.
        ReceiveBuff(buff, null);
        
        buff.SetTeam(team);
    }

    public void ReceiveBuff(BuffBase buff, EntityController owner)
    {
        // A null or destroyed owner counts as not hostile.
        var ownerIsEnemy = owner && owner.OriginalTeam != entityController.OriginalTeam;

        // Raised before the immunity check, so listeners see a debuff even if it is then blocked.
        if(ownerIsEnemy)
            OnBeforeDebuffReceive?.Invoke(buff);

        // Any immunity source at all blocks every enemy-owned buff.
        if (!DebuffImmunitySources.IsEmpty() & ownerIsEnemy) return;
        
        // The incoming instance is passed to Stack and to OnBuffStack but is never stored itself.
        if (buffs.TryGetValue(buff.Id, out var exisiting))
        {
            exisiting.Stack(buff);
            
            OnBuffStack?.Invoke(buff);
            
            return;
        }

        // Only a buff whose Activate returns true is stored and announced.
        if (buff.Activate(this, owner))
        {
            buff.SetTeam(owner != null ? owner.OriginalTeam : -1);
            
            buffs.Add(buff.Id, buff);
            
            OnBuffReceive?.Invoke(buff);
        }
    }
    
    public bool TryGetBuff(string buffId, out BuffBase buff)
    {
        return buffs.TryGetValue(buffId, out buff);
    }

    public BuffIcon RequestBuffIcon(string buffId)
    {
        if (buffIcons.TryGetValue(buffId, out var icon))
            return icon;

        // Created under rectTransform the first time an id asks for an icon; later requests return
        // the same icon.
        icon = Instantiate(buffIconPrefab, rectTransform);
            
        buffIcons.Add(buffId, icon);
            
        return icon;
    }

    public void RemoveBuff(string buffId)
    {
        // Unknown ids do nothing, so removing a buff twice is harmless.
        if (!buffs.TryGetValue(buffId, out var exisiting)) return;

        RemoveBuffIcon(buffId);
        
        exisiting.Deactivate();
        
        buffs.Remove(buffId);
            
        // The event receives the instance that was just removed and deactivated.
        OnBuffRemove?.Invoke(exisiting);
    }

    public void RemoveBuffIcon(string buffId)
    {
        if (!buffIcons.TryGetValue(buffId, out var buffIcon)) return;
        
        buffIcons.Remove(buffId);

        if(buffIcon) Destroy(buffIcon.gameObject);
    }

    public void ClearDebuffs(bool hard = false)
    {
        if (hard)
        {
            // The keys are copied first because RemoveBuff changes the dictionary, which would
            // break a loop running over it directly.
            var bufffIdsCache = new List<string>(buffs.Keys);

            foreach (var buffId in bufffIdsCache) RemoveBuff(buffId);
            
            return;
        }

        // The soft path removes only these named ids; any that are absent do nothing.
        RemoveBuff(ImpDoTBuff.StaticId);
        RemoveBuff("PyroBurn");
        RemoveBuff("HopliteBreak");
        RemoveBuff("Frostbite");
        RemoveBuff("Bleed");
        RemoveBuff("HuntressHunted");
        RemoveBuff("ThePlague2");
    }

    [ContextMenu("CleanseDebuffs")]
    public void Cleanse()
    {
        // Keys are collected first, then removed, so the dictionary is not changed while it is
        // being looped over.
        var enemyBuffKeys = new List<string>();
        
        foreach (var (key, buff) in buffs)
        {
            // A buff with team -1 counts as an enemy buff unless the entity's own OriginalTeam is
            // also -1.
            if (buff.Team != entityController.OriginalTeam)
            {
                enemyBuffKeys.Add(key);
            }
        }
        
        enemyBuffKeys.ForEach(key =>
        {
            RemoveBuff(key);
        });
    }

    public bool HasDebuff()
    {
        foreach (var (key, buff) in buffs)
        {
            // Uses the same team rule as Cleanse.
            if (buff.Team != entityController.OriginalTeam) return true;
        }

        return false;
    }
}
