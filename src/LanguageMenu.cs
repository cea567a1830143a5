/*
 * Exposes a public Show method whose body contains no statements.
 */
using UnityEngine;

public class LanguageMenu : MonoBehaviour
{
    public void Show()
    {

    }
}
