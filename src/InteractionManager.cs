/*
 * When the scene starts, spawns the treasure prefab if the map marked a treasure node and the bard
 * prefab otherwise, and records the choice in a static field. It then clears the map's flag, so
 * the flag only applies to one scene load.
 */
using UnityEngine;

public class InteractionManager : MonoBehaviour
{
    [SerializeField] private GameObject bardInteraction;

    [SerializeField] private GameObject treasureInteraction;

    public static Interaction currentInteraction;

    void Start()
    {
        if (MapGlobalInfo.nodeInteraction == Interaction.Treasure) {
            currentInteraction = Interaction.Treasure;
            Instantiate(treasureInteraction, new Vector3(0, 0, 0), Quaternion.identity);
        } else {
            currentInteraction = Interaction.Noone;
            Instantiate(bardInteraction, new Vector3(0, 0, 0), Quaternion.identity);
        }
        MapGlobalInfo.nodeInteraction = Interaction.Noone;
    }
}
