/*
 * When a buff whose Id matches buffId is received, stacked or removed on the BuffController of the
 * same object, it tries the skill assigned to that event. Only events that have a skill assigned
 * are subscribed. OnDisable undoes the same subscriptions.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

public class CastBuffWatcher : MonoBehaviour
{
    [SerializeField] string buffId = "ChangeMeee";
    [SerializeField] private BaseSkill skillReceive;
    [SerializeField] private BaseSkill skillStack;
    [SerializeField] private BaseSkill skillRemove;
    private BuffController buffController;
    private void OnEnable()
    {
        // Looked up on the first enable and reused on every later enable.
        if(buffController == null)
        {
            buffController = gameObject.GetComponentPlugged<BuffController>();
        }
        if(skillReceive)
        {
            buffController.OnBuffReceive += OnReceive;
        }
        if(skillStack)
        {
            buffController.OnBuffStack += OnStack;
        }
        if(skillRemove)
        {
            buffController.OnBuffRemove += OnRemove;
        }
    }

    /// <summary>
    /// Unsubscribes with the same null checks as OnEnable. A re-enabled component is subscribed
    /// again in OnEnable.
    /// </summary>
    void OnDisable()
    {
        if(skillReceive)
        {
            buffController.OnBuffReceive -= OnReceive;
        }
        if(skillStack)
        {
            buffController.OnBuffStack -= OnStack;
        }
        if(skillRemove)
        {
            buffController.OnBuffRemove -= OnRemove;
        }
    }

    void OnReceive(BuffBase buff)
    {
        // Every buff whose Id differs from buffId is ignored, so one watcher follows a single buff
        // id.
        if(buff.Id != buffId)
        {
            return;
        }
        // The out result of TrySkill is thrown away, so a failed attempt has no effect here.
        skillReceive?.TrySkill(out _);
    }

    void OnStack(BuffBase buff)
    {
        if(buff.Id != buffId)
        {
            return;
        }
        skillStack?.TrySkill(out _);
    }

    void OnRemove(BuffBase buff)
    {
        if(buff.Id != buffId)
        {
            return;
        }
        skillRemove?.TrySkill(out _);
    }
}
