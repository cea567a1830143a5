/*
 * Binds one UI toggle to one difficulty modifier. It reads the stored flag on Start and on each
 * enable, writes changes back through DifficultyManager, and raises OnDifficultyToggleChange after
 * each change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DifficultyToggler : MonoBehaviour
{
    [SerializeField]
    public bool state;

    [SerializeField]
    public string OptionKey;

    [SerializeField]
    private DifficultyModifierOptions ModifierKey;

    public Action OnDifficultyToggleChange;

    public Toggle myToggle;

    private void Awake() {
        // OptionKey only prompts this warning; the modifier is chosen by ModifierKey.
        if (OptionKey != "") {
            print($"DEPRECATED DifficultyToggler USE {gameObject.name}");
        }

        if (myToggle) {
            // Setting isOn in LoadOption to a new value fires onValueChanged, so loading can
            // itself run Toggle and save.
            myToggle.onValueChanged.AddListener(Toggle);
        }
    }

    private void Start() {
        LoadOption();
    }

    private void OnEnable() {
        LoadOption();
    }

    public void Toggle(bool value) {
        state = value;
        // Saves before notifying, so listeners read the new stored value.
        SaveOption();
        OnDifficultyToggleChange?.Invoke();
    }


    public virtual void SaveOption() {
        DifficultyManager.SetModifierStatus(ModifierKey, state);
    }

    public virtual void LoadOption() {
        state = DifficultyManager.GetModifierStatus(ModifierKey);
        if (myToggle != null) {
            myToggle.isOn = state;
        } else {
            Debug.LogWarning("Missing toggle component");
        }
    }
}
