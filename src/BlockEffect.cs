/*
 * Activate gives the target's BuffController a new BlockBuff with the current quantity, duration,
 * icon and id. The buff hooks the target's Health before-damage event and zeroes positive hits
 * until its charges or its timer run out. Stack takes a newer instance, and only a larger count
 * wins. Deactivate unhooks the handler and stops the timer.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Gives the target charges that each cancel one incoming hit. SetQuantity sets the charges the
/// next activation gives.
/// </summary>
public class BlockEffect : EffectBase
{
    [SerializeField] private string buffId = "Block";
    [SerializeField] private int quantity = 1;
    /// <summary>
    /// A duration of zero or less, such as the default -1, starts no timer, so the charges last
    /// until they are spent.
    /// </summary>
    [SerializeField] private float duration = -1f;
    [SerializeField] private Sprite buffIcon;

    public void SetQuantity(int newQuantity)
    {
        quantity = newQuantity;
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // Zero or a negative quantity gives nothing, so SetQuantity(0) turns off later
        // activations.
        if (!target || quantity <= 0)
        {
            return;
        }

        var buffController = target.GetComponent<BuffController>();
        if (!buffController)
        {
            return;
        }

        buffController.ReceiveBuff(new BlockBuff(quantity, duration, buffIcon, buffId), owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }

    /// <summary>
    /// Sets each positive hit to zero and spends a charge; it removes itself with the last charge
    /// or when a positive duration ends.
    /// </summary>
    private class BlockBuff : BuffBase
    {
        private int quantity;
        private readonly float duration;
        private float timer;
        private BuffController controller;
        private BuffIcon icon;
        private Health health;
        private Coroutine timerCoroutine;

        public BlockBuff(int quantity, float duration, Sprite sprite, string id)
        {
            this.quantity = quantity;
            this.duration = duration;
            Sprite = sprite;
            Id = id;
        }

        public override bool Activate(BuffController buffController, EntityController owner)
        {
            controller = buffController;
            health = buffController.GetComponent<Health>();
            // This (-5, TakeHit) pair must match the one removed in Deactivate, or the handler
            // stays hooked after the buff ends.
            health.OnBeforeDamageDealt += (-5, TakeHit);

            if (duration > 0f)
            {
                timerCoroutine = buffController.StartCoroutine(Timer());
            }

            if (Sprite)
            {
                icon = buffController.RequestBuffIcon(Id);
                icon.SetUp(Sprite);
                icon.SetCounter(quantity);
            }

            return true;
        }

        /// <summary>
        /// Only a larger charge count replaces the current one and refreshes the timer.
        /// </summary>
        public override void Stack(BuffBase newInstance)
        {
            var newBuff = (BlockBuff)newInstance;
            // Equal or smaller counts are ignored entirely, so they also leave the timer alone.
            if (newBuff.quantity <= quantity)
            {
                return;
            }

            quantity = newBuff.quantity;
            // Timer reads this field every frame, so moving it extends a running countdown. For
            // example, at Time.time 10 with a new 4 s duration, the buff now ends at 14. Without a
            // running timer this write changes nothing.
            timer = Time.time + newBuff.duration;

            if (icon)
            {
                icon.StopBlinking();
                icon.SetCounter(quantity);
            }
        }

        public override void Deactivate()
        {
            health.OnBeforeDamageDealt -= (-5, TakeHit);

            if (timerCoroutine != null)
            {
                controller.StopCoroutine(timerCoroutine);
            }
        }

        private DamagePayload TakeHit(DamagePayload payload)
        {
            // Zero or negative values pass through untouched and spend no charge.
            if (payload.Value <= 0f)
            {
                return payload;
            }

            payload.Value = 0f;
            quantity--;

            if (icon)
            {
                icon.SetCounter(quantity);
            }

            if (quantity <= 0)
            {
                controller.RemoveBuff(Id);
            }

            return payload;
        }

        private IEnumerator Timer()
        {
            // The deadline is kept in a field so that Stack can push it later.
            timer = Time.time + duration;

            while (Time.time < timer)
            {
                yield return null;
            }

            controller.RemoveBuff(Id);
        }
    }
}
