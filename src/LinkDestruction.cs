/*
 * Destroys every object in linkedObjects when this object is destroyed, so they share its
 * lifetime.
 */
using UnityEngine;

public class LinkDestruction : MonoBehaviour
{
    [SerializeField] private GameObject[] linkedObjects;
    void OnDestroy()
    {
        foreach (GameObject linkedObject in linkedObjects)
        {
            Destroy(linkedObject);
        }
    }
}
