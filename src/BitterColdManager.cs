using System.Collections;
using System.Collections.Generic;
using BRAVETOR.PartyManagement.Synergies.Instances;
using UnityEngine;

/// <summary>
/// The owl fight's cold: every tickDelay seconds each unit of coldTeam without frostbite immunity
/// gains stacksPerTick frostbite stacks. EternalEntropy makes the cold harsher for the rest of the
/// fight.
/// </summary>
public class BitterColdManager : MonoBehaviour
{
    public static BitterColdManager Instance;

    [SerializeField] private float tickDelay = 1f;
    [SerializeField] private float stacksPerTick = 1f;
    [SerializeField] private float entropyFactor = 2f;
    [SerializeField] private int coldTeam = 1;
    [SerializeField] private Sprite frostbiteSprite;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private IEnumerator Start()
    {
        while (true)
        {
            yield return new WaitForSeconds(tickDelay);

            if (!TargetSelectionHelper.GetAllUnitsInRadius(Vector2.zero, 99f, out List<EntityController> units, coldTeam, true, true))
            {
                continue;
            }

            foreach (var unit in units)
            {
                var buffController = unit.GetComponent<BuffController>();

                // A bonfire's warmth grants FrostbiteImmunity for a while.
                if (!buffController || buffController.TryGetBuff("FrostbiteImmunity", out _))
                {
                    continue;
                }

                buffController.ReceiveBuff(new FrostbiteBuff { Stacks = stacksPerTick, Sprite = frostbiteSprite });
            }
        }
    }

    /// <summary>
    /// Multiplies the stacks given each tick by entropyFactor.
    /// </summary>
    public void EternalEntropy()
    {
        stacksPerTick *= entropyFactor;
    }
}
