/*
 * Registers a spawned entity with the spawner that tracks it. In duels every entity goes to its
 * original team's duel spawner. Otherwise only entities whose original team is not 1 are added as
 * enemies to CombatSpawner.
 */
using UnityEngine;

public class RegisterNewEnemy : MonoBehaviour
{
    private EntityController entityController;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
    }

    private void Start()
    {
        if (DuelProgressManager.IsGameModeDuel)
        {
            RegisterDuel();

            return;
        }

        // Outside duels, entities of original team 1 are not enemies and are not registered.
        if (entityController.OriginalTeam == 1)
        {
            return;
        }

        CombatSpawner.Instance.AddEnemy(entityController);
    }

    private void RegisterDuel()
    {
        // Duel spawners are looked up by original team and take the Health component rather than
        // the controller.
        DuelSpawnerHub.GetDuelSpawner(entityController.OriginalTeam).RegisterEntity(entityController.GetComponent<Health>());
    }
}
