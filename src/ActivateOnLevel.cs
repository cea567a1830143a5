/*
 * Turns on one group of objects chosen by the owning entity's level. Groups are scanned in list
 * order and the last one reached is used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using TMPro;

[System.Serializable]
internal class ActivationAux{
    public int Level;
    public List<GameObject> GameObjects = new List<GameObject>();
}
public class ActivateOnLevel : MonoBehaviour
{
    [SerializeField] private List<ActivationAux> objectsPerLevel = new List<ActivationAux>();
    void Start()
    {
        var level = WickedExtensions.GetComponentPlugged<AttributeController>(gameObject).GetLevel();
        var toActivate = new List<GameObject>();
        
        for (int i = 0; i < objectsPerLevel.Count; i++)
        {
            // The scan stops at the first group above level + 1, so the list is expected in
            // ascending Level order. For example, level 2 with groups 1, 3 and 5 activates group 3
            // only. Groups are not cumulative.
            if (objectsPerLevel[i].Level > level + 1)
            {
                break;
            }

            toActivate = objectsPerLevel[i].GameObjects;
        }

        foreach (var gameObject in toActivate)
        {
            gameObject.SetActive(true);
        }
    }
}
