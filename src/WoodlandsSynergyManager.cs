/*
 * A singleton running a clue quest. It places a tree stump one unit above the origin, then, after
 * each delay, a clue pickup near one corner of the spawn offset. The pickup is launched
 * stationary, aims at the closest pet and carries pickUpEffects. Each UpdateQuest call upgrades
 * the stump, and the next clue is scheduled only while the stump reports it is not finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WoodlandsSynergyManager : MonoBehaviour
{
    [SerializeField] int cluesToFind = 6;
    [SerializeField] float clueSpawnDelay = 5;

    [SerializeField] DummyProjectile cluePickUp;
    [SerializeField] WoodlandsTreeStump woodlandsTreeStump;

    [SerializeField] List<EffectBase> pickUpEffects = new List<EffectBase>();

    public static WoodlandsSynergyManager Instance;

    private int cluesFound = 0;
    private int lastPos;
    private EntityController entity;
    private AttributeController attributeController;
    /// <summary>
    /// Corners not yet used in the current round; each of the four is used once before the list
    /// refills.
    /// </summary>
    private List<int> positions = new List<int> { 0, 1, 2, 3 };

    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        entity = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    private void Start()
    {
        // Replaces the prefab reference with the spawned instance, so UpdateQuest upgrades the
        // copy in the scene.
        woodlandsTreeStump = Instantiate(woodlandsTreeStump, Vector3.up, Quaternion.identity);
        woodlandsTreeStump.gameObject.SetActive(true);
        StartCoroutine(SpawnNextClue());
    }

    public void UpdateQuest()
    {
        if (woodlandsTreeStump.Upgrade())
        {
            StartCoroutine(SpawnNextClue());
        }
    }

    private IEnumerator SpawnNextClue()
    {
        // Counts before the delay. With cluesToFind 6, calls one through six spawn a clue and the
        // seventh stops.
        cluesFound++;

        if (cluesFound > cluesToFind)
        {
            yield break;
        }

        yield return new WaitForSeconds(clueSpawnDelay);

        // Pulled 2 units inward from the corner before mirroring.
        Vector2 spawnOffset = CombatSpawner.Instance.SpawnOffset - new Vector2(2, 2);

        if (positions.IsEmpty())
        {
            positions = new List<int> { 0, 1, 2, 3 };
            // Excluding the corner just used means the same corner never comes twice in a row
            // across a refill. For example, after 2, 0, 3, 1, the next pick comes from {0, 2, 3}.
            positions.Remove(lastPos);
        }

        int pos = positions.Random();
        lastPos = pos;
        positions.Remove(pos);

        switch (pos)
        {
            default:
            case 0:
                break;

            case 1:
                spawnOffset.x *= -1;
                break;

            case 2:
                spawnOffset.y *= -1;
                break;

            case 3:
                spawnOffset.y *= -1;
                spawnOffset.x *= -1;
                break;
        }

        //Slight variance
        spawnOffset += Random.insideUnitCircle;

        DummyProjectile projectile = Instantiate(cluePickUp, spawnOffset, Quaternion.identity);
        projectile.gameObject.SetActive(true);

        // Effects load this manager's attributes just before each pickup is launched.
        pickUpEffects.ForEach(x => x.LoadAttributes(attributeController));
        projectile.Launch(Vector3.zero, entity, pickUpEffects, new NoMove(), new SingleTargeterTagged(TargetType.Closest, new List<string> { "pet" }));
    }
}
