/*
 * Tracks a unit's hit points and runs every damage, heal and percentage change through ordered
 * hooks before applying it. Maximum health is rebuilt from a base value, a per-level bonus and the
 * "hp" attribute, keeping the current fraction whenever the attribute changes. Each applied change
 * raises OnChangedEvent and static global events, and shows a floating number. Reaching zero calls
 * Die, which runs once and then plays effects and removes or hides the object. Awake must run
 * before OnEnable, because the subscription there uses the AttributeController found in Awake.
 */
using System;
using FM.FloatingText;
using BRAVETOR.Utilities;
using UnityEngine;

public class Health : MonoBehaviour
{
    #region EditorVariables
    [SerializeField] ParticleSystem deathParticles;
    [SerializeField] AudioClip deathSFX;
    /// <summary>
    /// Base maximum before level and attribute bonuses; values under it are floored at 5 by
    /// UpdateHealth.
    /// </summary>
    [SerializeField] float max = 20;
    [SerializeField] float hpPerLevel = 5;
    /// <summary>
    /// Effective maximum that every clamp and percentage uses; set by UpdateHealth and SetHealth.
    /// </summary>
    [SerializeField] float totalMaxHealth = 0;
    [SerializeField] float current = 0;
    [SerializeField] bool screenShakeOnDeath = true;
    /// <summary>
    /// When set, Die deactivates the object and destroys it 20 seconds later instead of at once.
    /// </summary>
    [SerializeField] bool hideDontKill = false;
    [SerializeField] Transform damageSpawnPoint;
    #endregion

    #region Variables

    public PriorityConverter<DamagePayload> OnBeforeDamageDealt =
        new PriorityConverter<DamagePayload>();

    public PriorityConverter<DamagePayload> OnBeforeDamagePercentDealt =
        new PriorityConverter<DamagePayload>();

    public PriorityConverter<DamagePayload> OnBeforeHealDealt =
        new PriorityConverter<DamagePayload>();

    public PriorityConverter<DamagePayload> OnBeforeHealPercentDealt =
        new PriorityConverter<DamagePayload>();

    /// <summary>
    /// Receives the payload before armor and other hooks change it.
    /// </summary>
    public Action<DamagePayload> OnBeforeCausingDamageTrigger;
    public bool IsHero;
    bool dead = false;
    AttributeController attributeController;
    public static event Action<DamagePayload> GlobalDamageBefore;
    public static event Action<DamagePayload> GlobalDamageAfter;
    public static event Action<DamagePayload> GlobalHealAfter;
    public static event Action<EntityController> GlobalSpawn;

    /// <summary>
    /// Carries the change in health: positive for damage and negative for healing.
    /// </summary>
    public event Action<float> OnChangedEvent;

    public event Action<Health> OnDiedEvent;
    GraphicsContainer graphicsContainer;
    Color mainColor;
    EntityController entityController;
    FloatingTextInfo floatingText = new FloatingTextInfo
    {
        Color = Color.white,
        Lifetime = 2f,
        Speed = 2f,
        Size = 4
    };
    #endregion

    void Awake()
    {
        // Setting current equal to max makes GetPercentage return 1, so the UpdateHealth call
        // below starts the unit at full health.
        totalMaxHealth = max;
        current = max;
        entityController = gameObject.GetComponentPlugged<EntityController>();
        graphicsContainer = GetComponent<GraphicsContainer>();
        attributeController = GetComponent<AttributeController>();
        mainColor = graphicsContainer.MainColor;
        UpdateHealth();

        OnBeforeDamageDealt += (0,
            delegate (DamagePayload payload)
            {
                bool willKill = payload.Value > 0;
                float armor = attributeController.GetAttribute("armor").Value;
                // Armor reduction approaches but never reaches 1: armor 5 gives 1 / 2 = 0.5, so 10
                // damage becomes 5; armor -5 gives -0.5, so 10 damage becomes 15.
                float value = (0.2f * armor) / (1 + 0.2f * Mathf.Abs(armor));
                payload.Value *= 1 - value;
                if (willKill) payload.Value = Mathf.Max(1, payload.Value); // assure min damage is 1
                return payload;
            }
        );

        OnBeforeHealDealt += (0,
           delegate (DamagePayload payload)
           {
               if (payload.Owner
                   || payload.Owner == entityController) return payload;

               AttributeValue heal = attributeController.GetAttribute("heal");
               payload.Value += heal;
               return payload;
           }
        );

        // Registered at priority -1, apart from the "heal" hook at priority 0.
        OnBeforeHealDealt += (
           -1, delegate (DamagePayload payload)
           {
               AttributeValue heal = attributeController.GetAttribute("healReduction");
               payload.Value += heal;
               return payload;
           }
        );
    }

    void Start()
    {
        // Recomputes the maximum a second time while keeping the fraction from Awake.
        UpdateHealth();
        GlobalSpawn?.Invoke(entityController);
    }
    void OnEnable()
    {
        attributeController.OnAttributeChange += UpdateHealth;
    }
    void OnDisable()
    {
        attributeController.OnAttributeChange -= UpdateHealth;

    }


    public DamagePayload TakeDamage(DamagePayload payload)
    {
        // Zero or negative damage is returned unchanged, with no events fired.
        if (payload.Value <= 0) return payload;

        payload.Target = entityController;
        // The global event and the trigger see the value before armor reduction.
        GlobalDamageBefore?.Invoke(payload);
        OnBeforeCausingDamageTrigger?.Invoke(payload);
        payload = OnBeforeDamageDealt.Invoke(payload);
        // Hooks may cancel the hit by dropping its value to zero or below.
        if (payload.Value <= 0) return payload;


        GlobalDamageAfter?.Invoke(payload);


        SpawnFloatingText(payload.Value);

        float oldValue = current;
        // Non-lethal damage that reaches or exceeds current health leaves the unit at exactly 1, so
        // it cannot die from this hit.
        if (!payload.IsLethal && payload.Value >= current)
        {
            current = 1;
        }
        else
        {
            current -= payload.Value;
        }
        OnChangedEvent?.Invoke(oldValue - current);


        // Clamped to zero so the health value never goes negative before Die runs.
        if (current <= 0)
        {
            current = 0;
            Die(payload);
        }
        return payload;
    }

    public DamagePayload TakeHeal(DamagePayload payload)
    {
        // Units tagged "noheal" ignore every heal.
        if (entityController.IsOfTag("noheal")) return payload;
        if (payload.Value <= 0) return payload;
        payload = OnBeforeHealDealt.Invoke(payload);
        if (payload.Value <= 0) return payload;
        GlobalHealAfter?.Invoke(payload);
        current += payload.Value; ;
        // Overheal is discarded, but the events still report the full amount: with 18 of 20 HP, a
        // heal of 5 ends at 20 and reports -5.
        if (current > totalMaxHealth) current = totalMaxHealth;
        SpawnFloatingText(-payload.Value);
        OnChangedEvent?.Invoke(-payload.Value);
        return payload;
    }

    /// <summary>
    /// Sets maximum and current together; the next "hp" attribute change rebuilds the maximum
    /// through UpdateHealth and keeps only the fraction.
    /// </summary>
    public void SetHealth(float value)
    {
        totalMaxHealth = value;
        current = value;
    }

    public float GetPercentage()
    {
        // A zero maximum counts as full health, which avoids dividing by zero.
        if (totalMaxHealth == 0)
        {
            return 1;
        }
        return current / totalMaxHealth;
    }
    public void RemovePercentage(DamagePayload payload)
    {
        payload = OnBeforeDamagePercentDealt.Invoke(payload);
        if (payload.Value <= 0) return;
        float percent = payload.Value;
        // This local shadows the field, so the field is written as this.current below.
        bool current = payload.Tags.Contains("current");
        bool lethal = payload.IsLethal;
        // With the "current" tag the fraction scales what is left; otherwise it is subtracted from
        // the whole. At 50% health with 0.2: 0.5 × 0.8 = 0.4 versus 0.5 - 0.2 = 0.3.
        float newPercent = current ?
            Mathf.Max(0, GetPercentage() * (1 - percent)) :
            Mathf.Max(0, GetPercentage() - percent);

        float oldValue = this.current;
        float newValue = totalMaxHealth * newPercent;
        // A loss below one point is replaced by exactly one point.
        if (this.current - newValue < 1)
        {
            this.current--;
        }
        else
        {
            this.current = newValue;
        }
        // oldValue now holds the hit points actually lost, which the events and floating text
        // report.
        oldValue -= this.current;
        GlobalDamageBefore?.Invoke(new(payload) { Value = oldValue });
        SpawnFloatingText(oldValue);
        OnChangedEvent?.Invoke(oldValue);
        if (this.current > 0) return;
        // Non-lethal removals leave one point, applied after the events have fired.
        if (!lethal)
        {
            this.current = 1;
            return;
        }
        this.current = 0;
        Die(payload);
    }

    public void AddPercentage(DamagePayload payload)
    {
        payload = OnBeforeHealPercentDealt.Invoke(payload);
        // The fraction is capped at 1, so healing never passes the maximum.
        float newPercent = Mathf.Min(1, GetPercentage() + payload.Value);

        float oldValue = this.current;
        float newValue = totalMaxHealth * newPercent;
        this.current = newValue;
        oldValue -= this.current;
        if (this.current > totalMaxHealth)
        {
            this.current = totalMaxHealth;
        }
        // oldValue is negative only when health rose; otherwise no events or text fire.
        if (oldValue >= 0) return;
        GlobalHealAfter?.Invoke(new(payload) { Value = -oldValue });

        SpawnFloatingText(oldValue);
        OnChangedEvent?.Invoke(oldValue);
    }


    public float GetMax()
    {
        return totalMaxHealth;
    }
    public void SetCurrent(float value, bool isPercentage = true)
    {
        // A percentage is scaled by the maximum without clamping; an absolute value is clamped to
        // zero through the maximum.
        if (isPercentage)
        {
            this.current = totalMaxHealth * value;
        }
        else
        {
            this.current = Mathf.Clamp(value, 0, totalMaxHealth);
        }
    }
    public float GetCurrent()
    {
        return current;
    }

    /// <summary>
    /// The default argument lets this be subscribed to attribute changes and also called directly;
    /// any attribute other than "hp" is ignored.
    /// </summary>
    void UpdateHealth(string updatedValue = "hp")
    {
        if (updatedValue != "hp") return;
        float oldPercent = GetPercentage();
        // Example: base 20, 5 per level, level 2 and hp attribute 3 give 33; at 50% health the
        // current value becomes 16.5.
        float newMax = max + hpPerLevel * attributeController.GetLevel()
                        + attributeController.GetAttribute("hp");
        totalMaxHealth = newMax;
        // Only a result under the base is floored, and only at 5: base 20 with -10 becomes 5,
        // while 12 stays 12.
        if (totalMaxHealth < max) totalMaxHealth = MathF.Max(5, totalMaxHealth);
        current = totalMaxHealth * oldPercent;
    }

    void SpawnFloatingText(float damageValue)
    {
        if (!GlobalOptions.DamageNumbers) return;
        // Flooring turns 0.5 damage into "0" and a heal of 2.5 (-2.5) into -3, which is shown as
        // "3".
        int value = Mathf.FloorToInt(damageValue);
        // Negative values are heals, shown green without a sign; 10 or more is red, larger and
        // marked "!".
        if (value < 0)
        {
            floatingText = new()
            {
                Color = Color.green,
                Lifetime = 2f,
                Speed = 2f,
                Size = 4,
                Text = (value * -1).ToString()
            };
        }
        else if (value >= 10)
        {
            floatingText = new()
            {
                Color = Color.red,
                Lifetime = 2f,
                Speed = 2f,
                Size = 8,
                Text = value.ToString() + "!"
            };
        }
        else
        {
            floatingText = new()
            {
                Color = Color.white,
                Lifetime = 2f,
                Speed = 2f,
                Size = 4,
                Text = value.ToString()
            };
        }
        if (damageSpawnPoint != null)
        {
            floatingText.Position = (Vector2)damageSpawnPoint.position;
        }
        else
        {
            floatingText.Position = (Vector2)transform.position;
        }

        FMFloatingTextSpawner.Instance.Spawn(floatingText, true);
    }


    public bool IsDead { get { return dead; } }

    public void Die(DamagePayload damagePayload = null)
    {
        // A unit already dead ignores further calls, so the effects and events below fire once.
        if (dead) return; // twice
        current = 0;
        dead = true;
        OnDiedEvent?.Invoke(this);
        QuestManager.QuestProgressElimination(entityController);
        // Without a payload the owner position is sent as -1.
        AchievementManager.OnUnitElimination?.Invoke(damagePayload != null ? damagePayload.OwnerPosition : -1, entityController);
        if (DeathTriggerManager.Instance)
        {
            DeathTriggerManager.Instance.Trigger(this);
        }
        if (deathParticles)
        {
            ParticleSystem newParticles = Instantiate(deathParticles, transform.position, Quaternion.identity);
            var main = newParticles.main;
            main.startColor = mainColor; // the colour of the gradient at the start of the particles lifetime
            // The particle copy is destroyed after one cycle of its main duration.
            Destroy(newParticles.gameObject, newParticles.main.duration);
        }
        if (deathSFX) { Audio.SoundManager.Play(deathSFX, AudioVolumes.EffectVolume, false); }
        if (IsHero)
        {
            HelperExtras.Slow(.15f, .8f);
            Audio.MusicManager.Pitch = .8f;
            Audio.MusicManager.SetPitch(1, .8f);
        }
        if (screenShakeOnDeath)
        {
            HelperExtras.Shake(1f, 1f, 0.2f);
        }
        if (hideDontKill)
        {
            gameObject.SetActive(false);
            transform.position = Vector3.one * 99;
            Destroy(gameObject, 20);
            return;
        }
        Destroy(gameObject);
    }



    #region EditorFunctions

    /// <summary>
    /// Editor-only helpers that send fixed damage through the full TakeDamage path.
    /// </summary>
    [ContextMenu("Take 1 damage")]
    void DebugDamage1()
    {
        TakeDamage(new DamagePayload(1));
    }

    [ContextMenu("Take 10 damage")]
    void DebugDamage10()
    {
        TakeDamage(new DamagePayload(10));
    }

    [ContextMenu("Take 100 damage")]
    void DebugDamage100()
    {
        TakeDamage(new DamagePayload(100));
    }

    [ContextMenu("Take 1000 damage")]
    void DebugDamage1k()
    {
        TakeDamage(new DamagePayload(1000));
    }

    [ContextMenu("Take 999999 damage")]
    void DebugDamageALot()
    {
        TakeDamage(new DamagePayload(999999));
    }

    [ContextMenu("Just Die!")]
    void DebugDie()
    {
        Die();
    }

    #endregion
}
