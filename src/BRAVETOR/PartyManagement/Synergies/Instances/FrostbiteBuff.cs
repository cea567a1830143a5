/*
 * Applies the cold slow as one attribute value that tracks the stack count. Activate gets the
 * attribute controller and optional icon, then UpdateSlow swaps the previous value for a new one.
 * Stack and ReduceStacks change Stacks and call UpdateSlow again. The Timer coroutine, started
 * only for a positive Duration, removes the buff through the controller when the timer runs out.
 */
using System.Collections;
using UnityEngine;

namespace BRAVETOR.PartyManagement.Synergies.Instances
{
    /// <summary>
    /// Cold debuff: each stack slows the holder by SlowPerStack percent. New instances add their
    /// stacks and refresh the timer; a Duration of zero or less never expires.
    /// </summary>
    public class FrostbiteBuff : BuffBase
    {
        public float Stacks = 1f;
        public float SlowPerStack = 2f;
        public float Duration = -1f;

        private float timer;
        private BuffController controller;
        private AttributeController attributeController;
        private BuffIcon icon;
        private Coroutine timerCoroutine;
        /// <summary>
        /// The value last added, kept so UpdateSlow and Deactivate can take that contribution back
        /// off.
        /// </summary>
        private AttributeValue appliedSlow = new AttributeValue();

        public FrostbiteBuff()
        {
            Id = "Frostbite";
        }

        public override bool Activate(BuffController buffController, EntityController owner)
        {
            controller = buffController;
            attributeController = buffController.GetComponent<AttributeController>();

            if (Sprite)
            {
                icon = buffController.RequestBuffIcon(Id);
                icon.SetUp(Sprite);
            }

            UpdateSlow();

            if (Duration > 0f)
            {
                timerCoroutine = buffController.StartCoroutine(Timer());
            }

            return true;
        }

        public override void Stack(BuffBase newInstance)
        {
            // Only the new instance's Stacks are taken; its Duration and SlowPerStack are ignored.
            var newBuff = (FrostbiteBuff)newInstance;

            Stacks += newBuff.Stacks;
            // Timer rereads this each frame, so moving it forward extends the running countdown;
            // without a positive Duration no Timer runs and this has no effect.
            timer = UnityEngine.Time.time + Duration;

            if (icon)
            {
                icon.StopBlinking();
            }

            UpdateSlow();
        }

        public override void Deactivate()
        {
            if (timerCoroutine != null)
            {
                controller.StopCoroutine(timerCoroutine);
            }

            attributeController.RemoveAttributeValue("mSlow", appliedSlow);
            appliedSlow = new AttributeValue();
        }

        /// <summary>
        /// Removing all the stacks removes the buff.
        /// </summary>
        public void ReduceStacks(float amount)
        {
            Stacks -= amount;

            if (Stacks <= 0f)
            {
                controller.RemoveBuff(Id);
                return;
            }

            UpdateSlow();
        }

        private void UpdateSlow()
        {
            // Removing before adding replaces the earlier contribution; e.g. 3 stacks at 2 per
            // stack gives 6.
            attributeController.RemoveAttributeValue("mSlow", appliedSlow);
            appliedSlow = new AttributeValue(0f, Stacks * SlowPerStack);
            attributeController.AddAttributeValue("mSlow", new AttributeValue(appliedSlow));

            if (icon)
            {
                icon.SetCounter(Stacks);
            }
        }

        private IEnumerator Timer()
        {
            timer = UnityEngine.Time.time + Duration;

            // Time.time is scaled time, so the countdown halts while timeScale is 0.
            while (UnityEngine.Time.time < timer)
            {
                // Blinks in the last quarter of Duration, for durations of a second or more; e.g.
                // with 8 seconds it starts with 2 left.
                if (icon && Duration >= 1f && timer < UnityEngine.Time.time + Duration / 4f)
                {
                    icon.StartBlinking();
                }

                yield return null;
            }

            controller.RemoveBuff(Id);
        }
    }
}
