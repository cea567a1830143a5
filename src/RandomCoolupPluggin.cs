/*
 * On Awake, overrides the linked skill's coolup with a random value from minTime to maxTime, both
 * inclusive.
 */
using UnityEngine;

public class RandomCoolupPluggin : MonoBehaviour
{
    [SerializeField]
    private float minTime = 0f;
    [SerializeField]
    private float maxTime = 0f;
    [SerializeField]
    private CooldownLegoSkill cooldownLego;

    private void Awake ()
    {
        cooldownLego.OverrideCoolup(Random.Range(minTime, maxTime));
    }
}
