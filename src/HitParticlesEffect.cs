/*
 * Spawns a copy of the particle prefab at the activator's position. It tints the start colour with
 * the target's main colour unless the base colour is forced or there is no target, then activates
 * the copy.
 */
using UnityEngine;

public class HitParticlesEffect : EffectBase
{
    [SerializeField]
    private ParticleSystem hitParticles;
    [SerializeField]
    private Color baseColor = Color.white;
    [SerializeField]
    private bool focerBaseColor;

    public override void Activate (EntityController target, EntityController owner, GameObject activator = null)
    {
        // Needs a non-null activator.
        ParticleSystem spawnedParticles = Instantiate(hitParticles, activator.transform.position, Quaternion.identity, null);

        Color color = baseColor;
        if (!focerBaseColor && target)
        {
            color = target.gameObject.GetComponentPlugged<GraphicsContainer>().MainColor;
        }

        ParticleSystem.MainModule main = spawnedParticles.main;
        main.startColor = color;
        // Activated after tinting, so it starts with the chosen colour.
        spawnedParticles.gameObject.SetActive(true);
    }

    public override void LoadAttributes (AttributeController attributeController)
    {
    }
}
