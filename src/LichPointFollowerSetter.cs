/*
 * Holds inspector references to a health, an entity and point-follower movement.
 */
using UnityEngine;

public class LichPointFollowerSetter : MonoBehaviour
{
    public Health LichHealth;
    public EntityController Entity;
    public PointFollowerMovement Movement;
}
