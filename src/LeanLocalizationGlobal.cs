/*
 * Keeps the first instance across scene loads. Later copies remove only this component, not their
 * GameObject.
 */
using UnityEngine;

public class LeanLocalizationGlobal : MonoBehaviour
{
    public static LeanLocalizationGlobal Instance;

    private void Awake()
    {
        if (!Instance)
        {
            Instance = this;
            DontDestroyOnLoad(Instance);
        }
        else
        {
            Destroy(this);
        }
    }
}
