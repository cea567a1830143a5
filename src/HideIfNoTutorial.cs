/*
 * Disables the object in Awake unless the current game mode is exactly "Tutorial".
 */
using UnityEngine;

public class HideIfNoTutorial : MonoBehaviour
{
    void Awake()
    {
        if (WickedSaveManager.CurrentGameMode != "Tutorial")
        {
            gameObject.SetActive(false);
        }
    }
}
