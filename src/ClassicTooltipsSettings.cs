/*
 * Keeps a settings toggle and ClassicTooltips.Preference in step: on each enable the toggle shows
 * the stored preference, and user changes write back to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClassicTooltipsSettings : MonoBehaviour
{
    [SerializeField] private Toggle toggle;

    private void Awake()
    {
        if (toggle) toggle.onValueChanged.AddListener(OnToggle);
    }

    private void OnEnable()
    {
        // Setting it without notify stops this refresh from firing OnToggle and writing the same
        // value straight back.
        if (toggle) toggle.SetIsOnWithoutNotify(ClassicTooltips.Preference);
    }

    private void OnDestroy()
    {
        if (toggle) toggle.onValueChanged.RemoveListener(OnToggle);
    }

    private void OnToggle(bool value) => ClassicTooltips.Preference = value;
}
