/*
 * Publishes the most recently started instance through a static field.
 */
using UnityEngine;

public class SinergyMenuButton : MonoBehaviour
{

    public static SinergyMenuButton instance;
    void Start()
    {
        instance = this;
    }
}
