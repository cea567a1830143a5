/*
 * Disables the object at start when the map is on layer 0.
 */
using UnityEngine;

public class HideIfFirstNode : MonoBehaviour
{
    void Start()
    {
        if (MapGlobalInfo.IsLayer0())
        {
            gameObject.SetActive(false);
        }
    }
}
