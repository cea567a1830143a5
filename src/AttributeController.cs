/*
 * Stores an entity's attributes as a map from string key to AttributeValue, which is a flat amount
 * plus a percent multiplier. The single-key add, remove and set methods raise OnAttributeChange. A
 * controller can have an owner: while it does, level and attribute reads come from the owner and
 * the owner's change events are passed on. A snapshot also listens for its owner's OnDeath. When
 * that fires, it copies the owner's values into its own map and drops the owner. Cooldowns come
 * from summing chosen attributes and passing the sum to CooldownHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AttributeController : MonoBehaviour
{
    /// <summary>
    /// Non-snapshot controllers add these seed values in Awake. For a snapshot, the list names the
    /// keys to copy from the owner when it dies, and an empty list means copy everything.
    /// </summary>
    [SerializeField] protected List<AttKeyValue> startingKeyValues = new List<AttKeyValue>();

    public Dictionary<string, AttributeValue> attributeValues = new Dictionary<string, AttributeValue>();

    /// <summary>
    /// A snapshot skips its seed values and instead freezes its owner's attributes when the owner's
    /// OnDeath fires.
    /// </summary>
    [SerializeField] private bool isSnapshot;
    [SerializeField] private int level = 0;
    public AttributeController ownerAttributeController;
    
    public event Action<string> OnAttributeChange;
    public event Action<int> OnLevelChange;
    /// <summary>
    /// This is raised from OnDisable, so disabling this object, not only destroying it, makes
    /// snapshot children copy values and detach.
    /// </summary>
    public Action OnDeath;
    
    /// <summary>
    /// Stays false on snapshots, because Awake returns before it is set.
    /// </summary>
    public bool Initialized = false;

    private bool isBoss;
    
    private void Awake()
    {
        // The owner is handled before the snapshot return so that snapshots still take the owner's
        // level and subscribe to its death.
        SetUpOwner();
        if (isSnapshot)
        {
            return;
        }

        foreach (var kv in startingKeyValues)
        {
            AddAttributeValue(kv.Key, kv.Value);
        }

        // isBoss is assigned only here, so snapshots always compute cooldowns with it false.
        var entity = this.gameObject.GetComponentPlugged<EntityController>();
        this.isBoss = entity && entity.IsOfTag("boss");
        
        Initialized = true;
    }

    public virtual List<AttKeyValue> GetStartingKeyValues()
    {
        return startingKeyValues;
    }

    /// <summary>
    /// Reruns only the level copy and the snapshot death subscription. The relay of change events
    /// is hooked up in OnEnable.
    /// </summary>
    public void SetNewOwner(AttributeController newOwner)
    {
        ownerAttributeController = newOwner;
        SetUpOwner();
    }

    private void SetUpOwner()
    {
        if (!ownerAttributeController)
        {
            return;
        }

        // Copies the owner's level into the local field, although GetLevel keeps reading the owner
        // directly while one is set.
        SetLevel(ownerAttributeController.GetLevel());

        if (!isSnapshot)
        {
            return;
        }

        ownerAttributeController.OnDeath += OnParentDeath;
    }

    private void OnEnable()
    {
        if (ownerAttributeController)
        {
            ownerAttributeController.OnAttributeChange += TriggerAttributeChange;
            if (isSnapshot)
            {
                // Removing before adding leaves exactly one subscription, because SetUpOwner in
                // Awake has already added one before the first OnEnable.
                ownerAttributeController.OnDeath -= OnParentDeath;
                ownerAttributeController.OnDeath += OnParentDeath;
            }
        }
    }

    private void OnDisable()
    {
        // Raised first, even when there is no owner, so that controllers using this one as their
        // owner react to it being disabled.
        OnDeath?.Invoke();

        if (!ownerAttributeController)
        {
            return;
        }

        ownerAttributeController.OnAttributeChange -= TriggerAttributeChange;

        if (!isSnapshot)
        {
            return;
        }

        ownerAttributeController.OnDeath -= OnParentDeath;
    }

    private void OnParentDeath()
    {
        if (!ownerAttributeController)
        {
            return;
        }

        // With no listed keys, every owner attribute is summed in. Otherwise only the listed keys
        // are copied, each read through the owner's GetAttribute, which returns a copy.
        if (startingKeyValues.IsEmpty())
        {
            AddFullAttributes(ownerAttributeController);
        }
        else
        {
            foreach (var kv in startingKeyValues)
            {
                AddAttributeValue(kv.Key, ownerAttributeController.GetAttribute(kv.Key));
            }
        }

        // Once the owner is cleared, GetAttribute and GetLevel use the local map and level.
        ownerAttributeController = null;
    }

    public int GetLevel()
    {
        // While an owner is set, its level takes precedence over the local field.
        return ownerAttributeController ? ownerAttributeController.GetLevel() : level;
    }

    public void AddFullAttributes(AttributeController originalController, float scale = 1f)
    {
        // The level here can only rise, never fall.
        if (GetLevel() < originalController.GetLevel())
        {
            SetLevel(originalController.GetLevel());
        }

        // The bulk overload multiplies each value by scale before storing it, which creates new
        // AttributeValue objects, so the source entries are not shared.
        var clonedList = originalController.attributeValues.Select(x => new AttKeyValue(x.Key, x.Value));
        AddFullAttributes(clonedList, scale);
    }

    public void AddFullAttributes(IEnumerable<AttKeyValue> attributes, float scale = 1f, bool triggerChange = false)
    {
        foreach (var attKeyValue in attributes)
        {
            // Keys that already exist are summed, not replaced. For example, a local (2, 10) plus
            // an incoming (3, 5) at scale 2 gives (8, 20).
            if (!attributeValues.TryAdd(attKeyValue.Key, attKeyValue.Value * scale))
            {
                attributeValues[attKeyValue.Key] += attKeyValue.Value * scale;
            }

            // Change events fire only when requested, once per key.
            if (triggerChange)
            {
                OnAttributeChange?.Invoke(attKeyValue.Key);
            }
        }
    }

    public void CloneAttributes(AttributeController originalController, float scale = 1f)
    {
        CloneAttributes(originalController.attributeValues, scale, originalController.GetLevel());
    }

    public void CloneAttributes(List<string> toCopyList, AttributeController originalController, float scale = 1f, int level = 0)
    {
        // An empty list copies everything and takes the source's level. A non-empty list uses the
        // level argument instead, which defaults to 0.
        if (toCopyList.IsEmpty())
        {
            CloneAttributes(originalController.attributeValues, scale, originalController.GetLevel());
            return;
        }

        var copyDict = new Dictionary<string, AttributeValue>();
        foreach (var toCopy in toCopyList)
        {
            // A duplicate name in the list makes Dictionary.Add throw. A name the source lacks is
            // copied as a zero value.
            copyDict.Add(toCopy, new AttributeValue(originalController.GetAttribute(toCopy)));
        }

        CloneAttributes(copyDict, scale, level);
    }

    public void CloneAttributes(Dictionary<string, AttributeValue> copyDict, float scale = 1f, int level = 0)
    {
        var clonedDict = copyDict.ToDictionary(entry => entry.Key, entry => entry.Value);
        // Scaling multiplies both Flat and Mult. For example, (10, 50) times 2 becomes (20, 100),
        // whose Value is 40, not twice the original 15.
        if (scale != 1)
        {
            var keys = new List<string>(clonedDict.Keys);
            foreach (var key in keys)
            {
                clonedDict[key] = clonedDict[key] * scale;
            }
        }

        // The whole map is replaced, which drops keys the source lacks, and no OnAttributeChange
        // is raised.
        attributeValues = clonedDict;
        SetLevel(level);
    }

    public virtual Dictionary<string, AttributeValue> GetAttributeValues()
    {
        return attributeValues;
    }

    public List<AttKeyValue> GetAttributeValuesList()
    {
        var retList = new List<AttKeyValue>();
        foreach (var kv in attributeValues)
        {
            retList.Add(new AttKeyValue(kv.Key, kv.Value));
        }

        return retList;
    }

    public void AddAttributeValue(AttKeyValue attKeyValue)
    {
        AddAttributeValue(attKeyValue.Key, attKeyValue.Value);
    }

    public void AddAttributeValue(string attributeKey, float value)
    {
        AddAttributeValue(attributeKey, new AttributeValue(value));
    }

    public void AddAttributeValue(string attributeKey, AttributeValue value)
    {
        if (attributeValues.TryGetValue(attributeKey, out _))
        {
            attributeValues[attributeKey] += value;
        }
        else
        {
            attributeValues.Add(attributeKey, value);
        }


        // Flat is rounded to two decimals after every add, so 1 plus 0.333 stores 1.33. Mult is
        // not rounded.
        attributeValues[attributeKey].Flat = Mathf.Round(attributeValues[attributeKey].Flat * 100f) / 100f;
        
        OnAttributeChange?.Invoke(attributeKey);
    }

    public void RemoveAttributeValue(AttKeyValue attKeyValue)
    {
        RemoveAttributeValue(attKeyValue.Key, attKeyValue.Value);
    }

    public void RemoveAttributeValue(string attributeKey, AttributeValue value)
    {
        // A missing key is ignored and raises no event. An entry that reaches zero stays in the
        // map.
        if (attributeValues.TryGetValue(attributeKey, out _))
        {
            attributeValues[attributeKey] -= value;
            OnAttributeChange?.Invoke(attributeKey);
        }
    }

    public virtual AttributeValue GetAttribute(string attributeKey)
    {
        // While an owner is set, the local map is ignored entirely, even for keys that only this
        // controller holds.
        if (ownerAttributeController)
        {
            return ownerAttributeController.GetAttribute(attributeKey);
        }

        if (attributeValues.TryGetValue(attributeKey, out var value))
        {
            // Returns a copy, so callers can change it without touching stored values. A missing
            // key gives a zero value.
            return new AttributeValue(value);
        }

        return new AttributeValue();
    }

    public void SetAttribute(string attributeKey, AttributeValue value)
    {
        // Stores the given object itself and adds the key if it is not there.
        attributeValues[attributeKey] = value;
        OnAttributeChange?.Invoke(attributeKey);
    }

    public void ClearAllAttributes()
    {
        // No OnAttributeChange is raised for the cleared keys.
        attributeValues.Clear();
    }

    public void SetLevel(int newLevel)
    {
        // Sets the local field even when an owner is set, in which case GetLevel still reports the
        // owner's level.
        level = newLevel;
        OnLevelChange?.Invoke(level);
    }

    public void StartingValuesAdd(AttKeyValue attKeyValue)
    {
        // Changes only the seed list, not attributeValues. A matching key is summed into the
        // existing entry, and otherwise a copy is appended.
        var index = startingKeyValues.FindIndex(x => x.Key == attKeyValue.Key);

        if (index >= 0)
        {
            startingKeyValues[index].Value += attKeyValue.Value;
            return;
        }

        startingKeyValues.Add(new AttKeyValue(attKeyValue));
    }

    public void StartingValuesRemove(AttKeyValue attKeyValue)
    {
        var index = startingKeyValues.FindIndex(x => x.Key == attKeyValue.Key);

        if (index < 0)
        {
            return;
        }

        startingKeyValues[index].Value -= attKeyValue.Value;

        // The entry is dropped only when Flat and Mult are both exactly zero.
        if (startingKeyValues[index].Value.IsClear())
        {
            startingKeyValues.RemoveAt(index);
        }
    }

    public float CalculateCooldown(float value)
    {
        var baseValue = value;
        var scales = new List<string> { AttributeConstants.Cooldown };
        return CalculateCooldown(baseValue, scales);
    }

    public float CalculateCooldown(AttributeValue baseCooldown)
    {
        return CalculateCooldown(baseCooldown.Value);
    }

    public float CalculateCooldown(AttributeValue baseCooldown, List<string> scales)
    {
        return CalculateCooldown(baseCooldown.Value, scales);
    }

    public float CalculateCooldown(float value, List<string> scales)
    {
        // All scale attributes are summed into one AttributeValue, Flat with Flat and Mult with
        // Mult. The reads go through GetAttribute, and so through the owner if one is set.
        var multipliers = new AttributeValue();
        foreach (var scale in scales)
        {
            multipliers += GetAttribute(scale);
        }

        return CooldownHelper.CalculateCooldown(value, multipliers, isBoss);
    }


    /// <summary>
    /// Subscribed to the owner's OnAttributeChange in OnEnable. It raises each owner change again
    /// as this controller's own change.
    /// </summary>
    private void TriggerAttributeChange(string attribute)
    {
        OnAttributeChange?.Invoke(attribute);
    }

    public void LoadSavableData(List<AttKeyValue> saveData)
    {
        // Because the map is cleared first, null save data leaves it empty. Duplicate keys in the
        // data make Dictionary.Add throw.
        attributeValues.Clear();
        
        if (saveData == null)
        {
            return;
        }

        foreach (var attKeyValue in saveData)
        {
            attributeValues.Add(attKeyValue.Key, attKeyValue.Value);
        }
    }

    public List<AttKeyValue> GetSavableData()
    {
        var retList = new List<AttKeyValue>();
        foreach (var kv in attributeValues)
        {
            retList.Add(new AttKeyValue { Key = kv.Key, Value = kv.Value });
        }

        return retList;
    }

    [ContextMenu("Add 1 debug stat")]
    private void AddDebug()
    {
        AddAttributeValue("debug", new AttributeValue(1, 0));                
    }
    
    [ContextMenu("PrintStats")]
    public void PrintStats()
    {
        // The level is printed one higher than stored, and the local field is printed even when an
        // owner is set.
        print("Level: " + (level + 1));
        foreach (var kv in attributeValues)
        {
            print($"{kv.Key}: {kv.Value}");
        }

        if (!ownerAttributeController)
        {
            return;
        }

        print("Owner:");
        // Recurses up the owner chain.
        ownerAttributeController.PrintStats();
    }

    public List<string> PrintStartingValues()
    {
        return startingKeyValues.Select(item => $"{item.Key}: {item.Value}").ToList();
    }
}

[System.Serializable]
public class AttKeyValue
{
    public string Key;
    public AttributeValue Value;

    public AttKeyValue()
    {
    }

    /// <summary>
    /// Copies the value into a new AttributeValue, unlike the key-and-value constructor, which
    /// keeps the object it is given.
    /// </summary>
    public AttKeyValue(AttKeyValue toCopy)
    {
        Key = toCopy.Key;
        Value = new AttributeValue(toCopy.Value);
    }

    public AttKeyValue(string key, AttributeValue value)
    {
        Key = key;
        Value = value;
    }

    public override string ToString()
    {
        return $"{Key}: {Value}";
    }
}

[System.Serializable]
public class AttKeyValueList
{
    public string Key;
    public List<AttributeValue> Values = new List<AttributeValue>();
    public AttKeyValueList() { }

    public AttKeyValueList(string key, List<AttributeValue> values)
    {
        Key = key;
        Values = values;
    }

    public AttKeyValueList(string key, params int[] values)
    {
        Key = key;
        // Each integer becomes a Flat with zero Mult. Its index is the level that GetAttKeyLevel
        // picks.
        values.ForEach(x => { Values.Add(new AttributeValue(x)); });
    }

    public AttKeyValue GetAttKeyLevel(int level)
    {
        return new AttKeyValue(Key, Values.SafeIndex(level));
    }
}

[System.Serializable]
public class AttributeValue
{
    public float Flat;
    public float Mult;
    /// <summary>
    /// Mult is a percentage on Flat. Flat 10 with Mult 50 gives 10 × 150 / 100 = 15, and Mult -100
    /// gives 0.
    /// </summary>
    public float Value => Flat * ((100 + Mult) / 100f);

    public static AttributeValue operator +(AttributeValue a, AttributeValue b)
    {
        return new AttributeValue(a.Flat + b.Flat, a.Mult + b.Mult);
    }

    /// <summary>
    /// Treats the float as a Flat with zero Mult, adds the two and returns the resulting Value. For
    /// example, 4 + (6, 50) = 10 × 1.5 = 15.
    /// </summary>
    public static float operator +(float a, AttributeValue b)
    {
        return (new AttributeValue(a) + b).Value;
    }

    public static AttributeValue operator -(AttributeValue a, AttributeValue b)
    {
        return new AttributeValue(a.Flat - b.Flat, a.Mult - b.Mult);
    }

    public static AttributeValue operator *(AttributeValue a, float b)
    {
        return new AttributeValue(a.Flat * b, a.Mult * b);
    }

    public static AttributeValue operator /(AttributeValue a, float b)
    {
        return new AttributeValue(a.Flat / b, a.Mult / b);
    }

    public AttributeValue()
    {
        Flat = 0;
        Mult = 0;
    }

    public AttributeValue(float flat = 0, float mult = 0)
    {
        Flat = flat;
        Mult = mult;
    }

    public AttributeValue(AttributeValue baseAttribute)
    {
        Flat = baseAttribute.Flat;
        Mult = baseAttribute.Mult;
    }

    public bool IsClear()
    {
        // Both fields have to be exactly zero, so a leftover such as 0.0001 does not count as
        // clear.
        return Flat == 0 && Mult == 0;
    }

    public override string ToString()
    {
        return $"{Value} ({Flat} * {Mult})";
    }
}
