/*
 * Pools damage-over-time contributions from several sources into one hit on a target's Health.
 * Stack adds entries that are unique by source team, or by attribute controller for neutral
 * sources, and can merge in another operator's entries. ApplyDamage works out each entry's damage,
 * credits each source team with its share, then deals one combined payload. Each entry reads its
 * source's live attributes and falls back to a snapshot taken when the source dies. Dispose drops
 * those death subscriptions.
 */
using System.Collections.Generic;

using UnityEngine;

public class DoTStackerOperator {
    public List<AttributeScale> KeyScales = new List<AttributeScale>();
    public Health TargetHealth;
    public int Team;
    public bool IsLethal = true;
    public Color ColorOverride = Color.red;

    private List<DoTStackerEntry> entries = new List<DoTStackerEntry>();

    public void Stack(DoTStackerEntry entry) {
        // A neutral entry is unique per attribute controller, and one with no controller is
        // dropped; any other entry is unique per team, so a second entry from the same team is
        // ignored even if its damage differs.
        if (entry.OriginalTeamPosition == (int)TeamId.Neutral) {
            if (entry.AttributeController != null 
                && entries.FindIndex(x => x.AttributeController == entry.AttributeController) == -1) {
                entries.Add(entry);
            }
            return;
        }
        if (entries.FindIndex(x => x.OriginalTeamPosition == entry.OriginalTeamPosition) != -1) {
            return;
        }
        entries.Add(entry);
    }

    public void Stack(DoTStackerOperator stackerOperator) {
        // Merged entries go through the same duplicate checks, and the same entry objects end up
        // held by both operators.
        stackerOperator.entries.ForEach(x => Stack(x));
    }

    public void ApplyDamage() {
        if (!TargetHealth) {
            return;
        }

        var accumulatedDamage = 0f;
        foreach (var entry in entries) {
            var dmg = CalculateDamage(entry);
            // Damage is credited to each source team before the combined total is dealt.
            ProgressManager.Instance.DamageDeltAddValue(entry.OriginalTeamPosition, Team, dmg);
            accumulatedDamage += dmg;
        }

        TargetHealth.TakeDamage(new DamagePayload(accumulatedDamage) {
            IsLethal = IsLethal,
            ColorOverride = ColorOverride
        });
        AchievementManager.OnDamageDealt?.Invoke(accumulatedDamage);
    }
    public float GetAccumulatedDamage() {
        Debug.Log("entries count: " + entries.Count);
        var accumulatedDamage = 0f;
        foreach (var entry in entries) {
            accumulatedDamage += CalculateDamage(entry);
        }
        return accumulatedDamage;
    }

    private float CalculateDamage(DoTStackerEntry entry) {
        AttributeValue damage = new AttributeValue(entry.BaseDamage, 0f);
        var entryAtts = entry.GetAttributes();

        foreach (var scale in KeyScales) {
            Debug.Log(scale.Type + ": " + scale.Scale[0]);
            Debug.Log("entryAtts.Count: " + entryAtts.Count);
            entryAtts.ForEach(x => Debug.Log(x.Key + " -> " + x.Value));
            var att = entryAtts.Find(x => x.Key == scale.Type);
            Debug.Log(att?.Key);
            if (att != null) {
                // Scale[0] acts as a percentage: an attribute of 40 with a scale of 25 adds 10 to
                // the base damage. Only the first scale value is read.
                var val = att.Value * scale.Scale[0] / 100f;
                Debug.Log("val: " + val);
                damage += (att.Value * scale.Scale[0] / 100f);
            }
        }

        return new AttributeValue(damage).Value;
    }

    public void Dispose() {
        foreach (var entry in entries) {
            entry.Dispose();
        }
    }
}
public class DoTStackerEntry {
    public float BaseDamage;
    public int OriginalTeamPosition;
    public AttributeController AttributeController;
    public List<AttKeyValue> AttributeFallback = new List<AttKeyValue>();

    /// <summary>
    /// The death hook lets the entry keep its source's attributes after that source dies.
    /// </summary>
    public DoTStackerEntry(AttributeController attributeController) {
        AttributeController = attributeController;
        if (AttributeController) {
            AttributeController.OnDeath += CaptureSnapShot;
        }
    }

    public void Dispose() {
        if (AttributeController) {
            AttributeController.OnDeath -= CaptureSnapShot;
        }
    }

    public List<AttKeyValue> GetAttributes() {
        // Once the controller is destroyed, the snapshot taken on death is returned, or the
        // initial empty list if no snapshot was taken.
        if (!AttributeController) {
            return AttributeFallback;
        }

        return AttributeController.GetAttributeValuesList();
    }

    private void CaptureSnapShot() {
        if (!AttributeController) {
            return;
        }
        AttributeFallback = AttributeController.GetAttributeValuesList();
    }
}
