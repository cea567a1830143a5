/*
 * Whenever the static petrify event reports a target, fires the assigned shoot effect at that
 * target's current position with a zero vector, for as long as this component is enabled.
 */
using UnityEngine;

public class CastOnPetrify : MonoBehaviour
{
    [SerializeField] private SmartShootEffect shootEffect;

    private void OnEnable()
    {
        MedusaPetrifyManager.OnPetrifyTarget += Cast;
    }

    private void OnDisable()
    {
        MedusaPetrifyManager.OnPetrifyTarget -= Cast;
    }

    private void Cast(Health targetHealth)
    {
        shootEffect.ActivateDirect(targetHealth.transform.position, Vector3.zero);
    }
}
