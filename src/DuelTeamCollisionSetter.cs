/*
 * In Start, moves each entity whose original team is not 1 from the Duel or Pets layer onto its
 * Duel2 or Pets2 counterpart, so the two duel sides sit on separate layers. Entities on other
 * layers are left unchanged.
 */
using UnityEngine;

public class DuelTeamCollisionSetter : MonoBehaviour
{
    void Start()
    {
        var entityController = gameObject.GetComponentPlugged<EntityController>();
        if (entityController.OriginalTeam == 1) return;//Player character
        switch(LayerMask.LayerToName(entityController.gameObject.layer)) {
            case "Duel":
                entityController.gameObject.layer = LayerMask.NameToLayer("Duel2");
                break;
            case "Pets":
                entityController.gameObject.layer = LayerMask.NameToLayer("Pets2");
                break;
            default:
                break;
        }
    }
}
