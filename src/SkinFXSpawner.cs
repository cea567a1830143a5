/*
 * Spawns, as a child of this object and once at Start, the prefab its skin lists under extraID.
 * Nothing is spawned when no SkinController is found or the skin has no object for that key.
 */
using UnityEngine;

public class SkinFXSpawner : MonoBehaviour
{
    [SerializeField] private string extraID = "";
    [SerializeField] private SkinController skinController;

    private void Awake()
    {
        if (skinController == null)
        {
            skinController = gameObject.GetComponentPlugged<SkinController>();
        }
    }

    void Start()
    {
        if (skinController == null)
        {
            return;
        }

        var skinData = skinController.GetSkinData();

        // The local gameObject hides the component's own property, and GetObject does not consult
        // baseSkin.
        var gameObject = skinData.GetObject(extraID);

        if (!gameObject)
        {
            return;
        }
        
        Instantiate(gameObject, transform);
    }
}
