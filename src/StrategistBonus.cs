/*
 * Creates a StrategistSpawner copy and gives it this component's effects; this happens before the
 * copy's own Start spawns its first circle.
 */
using System.Collections.Generic;
using UnityEngine;

public class StrategistBonus : MonoBehaviour
{
    [SerializeField] List<EffectBase> effects;
    [SerializeField] StrategistSpawner spawner;

    private void Start()
    {
        var _ = Instantiate(spawner).Effects = effects;
    }
}
