using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns on skills depending on whether the entity has any of the listed tags.
/// </summary>
public class TagUnlockSkillLego : MonoBehaviour
{
    [SerializeField]
    private List<string> unlockTags = new List<string>();
    [SerializeField]
    private List<GameObject> skillsToUnlock = new List<GameObject>();
    [SerializeField]
    private bool invertConditional;

    private EntityController entityController;

    private void Awake ()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
    }

    private void Start ()
    {
        // If any listed tag is present, the skills are enabled; when inverted, a match ends the
        // method. With no tags, nothing is enabled unless inverted.
        bool hasTags = true;
        foreach (string tag in unlockTags)
        {
            if (entityController.Tags.Contains(tag))
            {
                if (invertConditional) return;

                hasTags = false;
                break;
            }
        }

        if (hasTags && !invertConditional)
        {
            return;
        }

        skillsToUnlock.ForEach(a => a.SetActive(true));
    }
}
