/*
 * Hides this object at start when MapGlobalInfo.IsLayerLast(1) holds.
 */
using UnityEngine;

public class XmasButtonHide : MonoBehaviour
{
    void Start()
    {
        if (MapGlobalInfo.IsLayerLast(1))
            gameObject.SetActive(false);
    }
}
