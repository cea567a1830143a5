/*
 * Has an empty Start and adds no behaviour when attached.
 */
using UnityEngine;

public class DisableEvents : MonoBehaviour
{
    void Start()
    {
    }
}
