/*
 * At startup, shows the application version in a text label with every hyphen and lowercase x
 * removed, and logs the raw version.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;

public class VersionMenuNumber : MonoBehaviour
{
    [SerializeField] private TMP_Text text;

    private void Start()
    {
        text.text = Application.version.Replace("-", "").Replace("x", "");
        print(Application.version);
    }
}
