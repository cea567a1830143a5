/*
 * Detaches this object from its parent as it wakes.
 */
using UnityEngine;

public class RemoveParent : MonoBehaviour
{
    private void Awake()
    {
        transform.SetParent(null);
    }

}
