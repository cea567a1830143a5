/*
 * Casts the configured skill each time the Health found in Awake reports death, and listens only
 * while this component is enabled.
 */
using UnityEngine;

public class CastOnDeath : MonoBehaviour
{
    [SerializeField]
    private BaseSkill nextSkill;
    private Health health;

    private void Awake()
    {
        health = gameObject.GetComponentPlugged<Health>();
    }

    private void OnEnable()
    {
        health.OnDiedEvent += OnDeath;
    }

    private void OnDisable()
    {
        health.OnDiedEvent -= OnDeath;
    }

    private void OnDeath(Health health)
    {
        nextSkill.TrySkill(out _);
    }
}
