using System.Collections.Generic;
using UnityEngine;

public class ParticleBoxManager : MonoBehaviour
{
    public static ParticleBoxManager Instance;
    /// <summary>
    /// The token being held, if any; hero slots light for it only when the hero shares its synergy.
    /// </summary>
    public static ShopTokenDisplay TargetToken;

    public GameObject patParticleBox;

    private readonly List<ParticleBoxControl> litControls = new List<ParticleBoxControl>();

    private void Awake()
    {
        Instance = this;
    }

    public void ActivateTriggers(ParticleBoxTrigger trigger)
    {
        DeactivateTriggers();
        foreach (ParticleBoxControl control in FindObjectsOfType<ParticleBoxControl>())
        {
            if (!control.Accepts(trigger)) continue;
            control.Show(trigger.ParticleColor);
            litControls.Add(control);
        }
    }

    public void DeactivateTriggers()
    {
        foreach (ParticleBoxControl control in litControls)
        {
            if (control) control.IsActive = false;
        }

        litControls.Clear();
    }
}
