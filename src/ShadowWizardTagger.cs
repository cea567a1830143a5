/*
 * Tags the entity on Awake with either "left" or "back", each with about even odds.
 */
using UnityEngine;

public class ShadowWizardTagger : MonoBehaviour
{
    private void Awake() => this.gameObject.GetComponentPlugged<EntityController>().Tags.Add((double) Random.value > 0.5 ? "left" : "back");
}
