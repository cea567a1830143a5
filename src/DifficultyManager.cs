/*
 * Keeps the current difficulty level and a table of on/off modifiers in one instance that persists
 * across scenes. It saves and loads them per game-mode run through the IWickedSaveable methods.
 * Tutorial mode reports difficulty 0 and forces every modifier off. Once FirstLoad has run, every
 * setter triggers a full save.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class DifficultyManager : MonoBehaviour, IWickedSaveable
{
    [SerializeField]
    private int difficulty;

    public static bool HasNewEvent;
    public static DifficultyManager Instance;
    /// <summary>
    /// Static, so the flags are shared by all instances and outlive any duplicate; a missing key
    /// reads as false with a warning.
    /// </summary>
    private static Dictionary<DifficultyModifierOptions, bool> Modifiers = new Dictionary<DifficultyModifierOptions, bool>();
    /// <summary>
    /// Set by FirstLoad; before then setters change values without saving, so values applied during
    /// loading do not write a save.
    /// </summary>
    private static bool Initialized = false;
    /// <summary>
    /// Fallback difficulty when loaded data has no Difficulty entry.
    /// </summary>
    private int previousDifficulty = 1;


    private void Awake() {
        if (Instance != null) {
            // Destroy(this) removes only this component; its game object stays.
            Destroy(this);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(Instance);
    }


    // Init Difficulty Values
    public int GetDifficulty() {
        // Tutorial reports 0 without changing the stored field.
        if (WickedSaveManager.CurrentGameMode == "Tutorial") {
            return 0;
        }

        return difficulty;
    }

    private void SetDifficulty(int value) {
        difficulty = value;
    }

    public static string GetCurrentDifficultString() {
        return IntToDifficulty(Instance.GetDifficulty());
    }


    /// <summary>
    /// Any value that is not Easy, Normal or Hard maps to "Personalized".
    /// </summary>
    private static string IntToDifficulty(int _value) {
        return _value switch {
            (int) DifficultyOptions.Easy => "Easy",
            (int) DifficultyOptions.Normal => "Normal",
            (int) DifficultyOptions.Hard => "Hard",
            _ => "Personalized"
        };
    }

    /// <summary>
    /// Unlike the string form, unknown values map to Easy.
    /// </summary>
    public static DifficultyOptions GetDifficultyEnum() {
        int value = Instance.GetDifficulty();
        return value switch {
            (int) DifficultyOptions.Easy => DifficultyOptions.Easy,
            (int) DifficultyOptions.Normal => DifficultyOptions.Normal,
            (int) DifficultyOptions.Hard => DifficultyOptions.Hard,
            _ => DifficultyOptions.Easy
        };
    }

    public static void SetDifficultyEnum(DifficultyOptions difficulty) {
        Instance.SetDifficulty((int) difficulty);
        // Read back through GetDifficulty, so in Tutorial this records 0 rather than the value
        // just set.
        Instance.previousDifficulty = Instance.GetDifficulty();
        if (Initialized) {
            WickedSaveManager.Instance.SaveAll();
        }
    }

    private void SetEasy() {
        SetDifficultyEnum(DifficultyOptions.Easy);
    }

    private void SetNormal() {
        SetDifficultyEnum(DifficultyOptions.Normal);
    }

    private void SetHard() {
        SetDifficultyEnum(DifficultyOptions.Hard);
    }

    // Modifier Values

    public static bool GetModifierStatus(DifficultyModifierOptions modifierOption) {
        if (Modifiers.TryGetValue(modifierOption, out bool result)) {
            return result;
        }

        Debug.LogWarning($"MODIFIER NOT FOUND: {modifierOption}");
        return false;
    }

    public static void SetModifierStatus(DifficultyModifierOptions modifierOptions, bool value) {
        Modifiers[modifierOptions] = value;
        // Any modifier change clears HasNewEvent, so later SlotLoad calls stop forcing event
        // modifiers on.
        HasNewEvent = false;
        if (Initialized) {
            WickedSaveManager.Instance.SaveAll();
        }
    }

    public string GetKey() => "DifficultyManager";

    /// <summary>
    /// Moves the old PlayerPrefs difficulty in, falling back to previousDifficulty, then deletes
    /// the keys. Modifier keys are only deleted, and modifiers not yet in the table become false.
    /// </summary>
    public void LegacyLoad() {
        SetDifficulty(PlayerPrefs.GetInt("Difficulty", previousDifficulty));
        previousDifficulty = GetDifficulty();
        PlayerPrefs.DeleteKey("Difficulty");
        foreach (DifficultyModifierOptions modifierOption in WickedExtensions.GetEnumValues<DifficultyModifierOptions>()) {
            if (!Modifiers.TryGetValue(modifierOption, out bool value)) {
                Modifiers[modifierOption] = false;
            }

            PlayerPrefs.DeleteKey(modifierOption.ToString());
        }
    }

    public void FirstLoad() {
        // Loads first and only then enables saving, so the load itself never saves.
        SlotLoad();
        Initialized = true;
    }

    public void SlotLoad() {
        // Cleared so flags from a previous slot do not carry over; missing entries are refilled as
        // false below.
        Modifiers.Clear();
        JObject data = WickedSaveManager.GetGameModeData(GetKey());
        if (data.TryGetValue("Difficulty", out JToken value)) {
            SetDifficulty((int)value);
        } else {
            SetDifficulty(previousDifficulty);
        }


        if (data.TryGetValue("Modifiers", out value)) {
            foreach (JToken jToken in (JArray) value) {
                var item = new ModifierSave(jToken);
                Modifiers[item.Key] = item.Value;
            }
        }

        // Active event modifiers are switched on over the saved values; other events leave them as
        // loaded.
        if (HasNewEvent) {
            switch (EventSetter.Instance.Event) {
                case EventOptions.Halloween:
                    Modifiers[DifficultyModifierOptions.HalloweenEvent] = true;
                    break;
                case EventOptions.Xmas:
                    Modifiers[DifficultyModifierOptions.XmasEvent] = true;
                    break;
            }
        }

        foreach (DifficultyModifierOptions optionEnum in WickedExtensions.GetEnumValues<DifficultyModifierOptions>()) {
            // Runs after the event step, so Tutorial overrides even event modifiers; outside
            // Tutorial only missing entries are filled.
            if (WickedSaveManager.CurrentGameMode == "Tutorial" || !Modifiers.TryGetValue(optionEnum, out _)) {
                Modifiers[optionEnum] = false;
            }
        }
    }

    /// <summary>
    /// Only run data is kept: both run getters return the same object, and both non-run getters
    /// return null.
    /// </summary>
    public JObject GetSavableDataGlobal() {
        return null;
    }

    public JObject GetSavableDataGlobalRun() {
        return GetSavableData();
    }

    public JObject GetSavableDataLocal() {
        return null;
    }

    public JObject GetSavableDataLocalRun() {
        return GetSavableData();
    }


    private JObject GetSavableData() {
        List<ModifierSave> items = new List<ModifierSave>();
        foreach (KeyValuePair<DifficultyModifierOptions, bool> modifier in Modifiers) {
            items.Add(new ModifierSave(modifier));
        }


        var output = new JObject();
        // Written through GetDifficulty, so a Tutorial save stores 0.
        output.Add("Difficulty", GetDifficulty());
        output.Add("PreviousDifficulty", previousDifficulty);
        output.Add("Modifiers", new JArray(items.Select(x => x.Serialize())));

        return output;
    }
}

/// <summary>
/// Serializes one modifier as {"Key": enum as int, "Value": bool}.
/// </summary>
public class ModifierSave
{
    public DifficultyModifierOptions Key;
    public bool Value;


    public ModifierSave(KeyValuePair<DifficultyModifierOptions, bool> item) {
        Key = item.Key;
        Value = item.Value;
    }

    public ModifierSave(JToken item) {
        // When IsNullOrEmpty reports true, Key keeps the enum's default and Value stays false, and
        // SlotLoad still stores that pair.
        if (item.IsNullOrEmpty()) {
            return;
        }

        Key = (DifficultyModifierOptions)(int)item["Key"];
        Value = (bool)item["Value"];
    }


    public JObject Serialize() {
        var output = new JObject();
        output.Add("Key", (int)Key);
        output.Add("Value", Value);
        return output;
    }
}
