/*
 * Keeps a wrapping index into a list of localization keys for input options, saves it in
 * PlayerPrefs under "InputType", and shows its translated label in a text field. NextInput and
 * PrevInput change the index, save it, refresh the label and raise the static OnInputTypeChange
 * event. Awake loads the saved index and refreshes the label before the singleton check, so a
 * duplicate does both and then destroys itself.
 */
using System;
using System.Collections;
using Lean.Localization;
using UnityEngine;
using TMPro;

public class InputTypeManager : MonoBehaviour
{
    [SerializeField] private TMP_Text inputDisplay;
    private string[] inputSelected;

    public int inputNumber = 4;
    private string[] inputNames = new string[]
    {
        "InputOption1", "InputOption2", "InputOption3", "InputOption4"
    };

    [Header("Use to enable mobile inputs in Editor mode")]
    public bool EnableMobileInputs = false;

    private string[] inputNamesMobile = new string[]
    {
        "InputOption5", "InputOption6"
    };
    public int inputType = 0;

    public static Action<int> OnInputTypeChange;
    public static InputTypeManager Instance;
    public static bool MobileInputs;

    public void Awake()
    {
        MobileInputs = EnableMobileInputs;
        inputSelected = inputNames;
        // Replaces any Inspector value, so the wrap bound always matches the four keys.
        inputNumber = inputSelected.Length;

        LoadInput();
        UpdateText();


        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;

        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Refreshes the label again two frames after startup, on top of the refresh in Awake.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;
        yield return null;
        UpdateText();
    }

    public void NextInput()
    {
        inputType++;

        // Wraps forward: with four options, 3 becomes 4, which resets to 0.
        if (inputType >= inputNumber) inputType = 0;

        SaveInput();
        UpdateText();
        OnInputTypeChange?.Invoke(inputType);
    }

    public void PrevInput()
    {
        inputType--;

        if (inputType < 0) inputType = inputNumber - 1;

        SaveInput();
        UpdateText();
        OnInputTypeChange?.Invoke(inputType);
    }

    public void UpdateText()
    {
        // A stored index past the list, such as 5 loaded from PlayerPrefs, resets to 0 before it
        // is used as an index.
        if (inputType >= inputSelected.Length)
        {
            inputType = 0;
        }

        if (inputDisplay != null)
            inputDisplay.text = LeanLocalization.GetTranslationText(inputSelected[inputType]);
    }

    public void SaveInput()
    {
        PlayerPrefs.SetInt("InputType", inputType);
    }

    public void LoadInput()
    {
        if (PlayerPrefs.HasKey("InputType"))
        {
            inputType = PlayerPrefs.GetInt("InputType", inputType);
        }
    }
}
