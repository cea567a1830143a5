/*
 * Plain component that attaches a hero data asset, a CanSaveData flag and a ShadowHeroEntity
 * reference to a game object.
 */
using UnityEngine;

public class HeroDataRef : MonoBehaviour
{
    public HeroDataRework HeroData;
    public bool CanSaveData;
    public EntityController ShadowHeroEntity;
}
