/*
 * MoshpitEffect builds a MoshpitBuff from its inspector values and hands it to the target's
 * BuffController. While it runs, the buff puts a non-boss target on a team number of its own and
 * scales incoming damage. It also shows an optional mask object and icon. After Duration it
 * restores the team and normal damage and shows the vaccine icon for a further VaccineDuration,
 * then asks the controller to remove the buff. Remove is guarded by removedFlag, so Deactivate and
 * the countdown can both call it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
    [System.Serializable]
    public class MoshpitBuff : BuffBase
    {
        public Sprite VaccineSprite;
        public float Duration;
        public float VaccineDuration;
        public GameObject MaskRef;
        public AudioClip AudioClip;

        /// <summary>
        /// A counter shared by all instances. The first call returns 101, and the call that would
        /// reach 999 returns 100 instead, so team numbers cycle from 100 to 998.
        /// </summary>
        static int nextTeamRef = 100;
        int newTeam;
        static int GetNextTeam() 
        {
            nextTeamRef++;

            if(nextTeamRef == 999)
            {
                nextTeamRef = 100;
            }

            return nextTeamRef;
        }

        float timer;
        GameObject MaskGO;

        BuffController controller;
        EntityController entityController;
        BuffIcon icon;
        Health health;

        public float IncomeDamageFactor = 1;

        bool removedFlag;
        int originalTeam = -1;

        public MoshpitBuff()
        {
            Id = "MoshpitBuff";
            // Each new buff draws its own team number, so two moshpitted units are on different
            // teams until the counter wraps.
            newTeam = GetNextTeam();
        }

        public override bool Activate(BuffController buffController, EntityController owner)
        {
            controller = buffController;
            // The owner's original team, or -1 when there is no owner. It exempts that team from
            // damage reduction and decides the quest event below.
            originalTeam = owner?.OriginalTeam ?? -1;
            entityController = buffController.GetComponent<EntityController>();
            // Bosses keep their team but still get the damage factor, the mask and the icon.
            if (!entityController.IsOfTag("boss"))
                entityController.SetTeam(newTeam, false);

            // Runs on the buff controller, so it stops if that component is disabled or destroyed.
            buffController.StartCoroutine(Countdown());

            health = entityController.GetComponent<Health>();
            health.OnBeforeDamageDealt += (10, DamageFactor);

            if (MaskRef)
            {
                var targetTransform = buffController.transform;
                // The mask is parented to the body sprite when there is one, so it follows the
                // sprite; otherwise it goes on the controller's transform.
                if (buffController.TryGetComponent<GraphicsContainer>(out var graphicsContainer))
                {
                    targetTransform = graphicsContainer.BodySpriteRenderer.transform;
                }

                // The sound sits inside the MaskRef check, so it plays only when a mask prefab is
                // set.
                if (AudioClip)
                {
                    Audio.SoundManager.Play(AudioClip, AudioVolumes.EffectVolume);
                }

                MaskGO = Object.Instantiate(MaskRef, targetTransform);
                MaskGO.SetActive(true);
            }

            // An icon is requested only when Sprite is set, and the countdown's icon calls rely on
            // that.
            if (Sprite)
            {
                icon = buffController.RequestBuffIcon(Id);
                icon.SetUp(Sprite);
            }

            if (originalTeam == 1)
            {
                QuestManager.OnGeneric?.Invoke(new QuestGenericPayload() { EventID = "bardValentine" });
            }

            return true;
        }

        public override void Deactivate()
        {
            Remove();
        }

        /// <summary>
        /// Stacking another instance changes nothing on this one.
        /// </summary>
        public override void Stack(BuffBase newInstance)
        {
        }

        IEnumerator Countdown()
        {
            timer = Time.time + Duration;

            while (Time.time < timer)
            {
                // Blinking starts once less than a quarter of Duration is left: with Duration 10,
                // that is the last 2.5 seconds.
                if (icon && timer < Time.time + Duration / 4)
                {
                    icon.StartBlinking();
                }

                yield return null;
            }

            // Team and damage are restored here, before the vaccine phase, so the vaccine phase
            // runs with normal team and damage.
            Remove();

            if (Sprite)
            {
                icon.SetUp(VaccineSprite);
                icon.StopBlinking();
            }

            if (MaskGO)
                Object.Destroy(MaskGO);

            timer = Time.time + VaccineDuration;

            while (Time.time < timer)
            {
                // This phase also uses a quarter of Duration as its blink threshold.
                if (icon && timer < Time.time + Duration / 4)
                {
                    icon.StartBlinking();
                }

                yield return null;
            }

            // If this leads to Deactivate, Remove returns at once because removedFlag is already
            // set.
            controller.RemoveBuff(Id);
        }

        void Remove()
        {
            if (removedFlag)
                return;

            removedFlag = true;

            health.OnBeforeDamageDealt -= (10, DamageFactor);

            // Restores the entity's own OriginalTeam, not the owner's team kept in originalTeam.
            if (!entityController.IsOfTag("boss"))
                entityController.SetTeam(entityController.OriginalTeam, true);
        }

        // function that modifies DamagePayload
        DamagePayload DamageFactor(DamagePayload damagePayload)
        {
            var factor = IncomeDamageFactor;

            // Pra mim
            if (factor < 1 && damagePayload.OwnerTeam == originalTeam)
            {
                factor = 1;
            }

            damagePayload.Value *= factor;
            return damagePayload;
        }
    }

    [System.Serializable]
    public class MoshpitEffect : EffectBase
    {
        [SerializeField] private Sprite buffIcon;
        [SerializeField] private Sprite vaccineBuffIcon;
        [SerializeField] private GameObject maskPrefab;
        [SerializeField] private AudioClip audioClip;
        [SerializeField] private float duration = 10;
        [SerializeField] private float vaccineDuration = 5;
        [SerializeField] private float incomingDamageFactor = 0.5f;
        private SkinController skinController;

        private void Awake()
        {
            skinController = gameObject.GetComponentPlugged<SkinController>();
        }

        public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
        {
            if (!target)
            {
                return;
            }
            
            AudioClip audio;
            // Uses the skin's "lv3" sound when this object has skin data; otherwise it uses the
            // audioClip field.
            SkinData _skinData = skinController.GetSkinData();
            if(_skinData)
            {
                audio = _skinData.GetSFX("lv3").AudioClip;
            }
            else
            {
                audio = audioClip;
            }

            // A new buff is built on each activation, so each one draws a new team number.
            MoshpitBuff buff = new MoshpitBuff()
            {
                IncomeDamageFactor = incomingDamageFactor,
                AudioClip = audio,
                Sprite = buffIcon,
                Duration = duration,
                VaccineDuration = vaccineDuration,
                VaccineSprite = vaccineBuffIcon,
                MaskRef = maskPrefab
            };
            
            // A target without a BuffController gets no buff.
            target.GetComponent<BuffController>()?.ReceiveBuff(buff, owner);
        }

        public override void LoadAttributes(AttributeController attributeController) { }
    }
