/*
 * At start, only prints a deprecation notice naming the root object.
 */
using UnityEngine;

public class XmasEventSetter : MonoBehaviour
{
    private void Start()
    {
        print("DEPRECATED " + transform.root.name);
    }
}
