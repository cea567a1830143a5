using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Adds amount to the holder's "arcaneRune" attribute and keeps a ring of orb spawners in step with
/// it. An instance that finds the attribute already positive just adds its amount and destroys
/// itself, so one instance owns the ring. The owner subscribes before adding, so its own addition
/// triggers the first build. UpdateCount rebuilds the spawners from scratch, and UpdatePositions
/// lays them on an arc.
/// </summary>
public class ItemOrbs : MonoBehaviour
{
    [SerializeField]
    private int amount = 3;
    [SerializeField]
    private bool specialPriority;
    [SerializeField]
    private ArcaneRuneProjectileSpawner arcaneSpawnerPrefab;
    [SerializeField]
    private Transform positionsPivot;
    [SerializeField]
    private List<ArcaneRuneProjectileSpawner> floatingPositions = new List<ArcaneRuneProjectileSpawner>();
    private AttributeController attributeController;

    private IEnumerator Start()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        // Instances without specialPriority wait one frame, so specialPriority instances read the
        // attribute first and become the ring owner.
        if (!specialPriority)
            yield return null;

        if (attributeController.GetAttribute("arcaneRune").Value > 0)
        {
            attributeController.AddAttributeValue("arcaneRune", new AttributeValue(amount, 0));
            Destroy(gameObject);
            yield break;
        }

        attributeController.OnAttributeChange += UpdateCount;
        attributeController.AddAttributeValue("arcaneRune", new AttributeValue(amount, 0));
    }

    private void UpdateCount(string attKey)
    {
        if (attKey != "arcaneRune")
            return;

        float runeCount = attributeController.GetAttribute("arcaneRune").Value;
        foreach (ArcaneRuneProjectileSpawner spawner in floatingPositions)
            Destroy(spawner.gameObject);
        floatingPositions.Clear();

        // The loop runs while i < runeCount, so a fractional count rounds up: 2.5 gives 3
        // spawners.
        for (int i = 0; i < runeCount; i++)
        {
            ArcaneRuneProjectileSpawner spawner = Instantiate(arcaneSpawnerPrefab, positionsPivot);
            floatingPositions.Add(spawner);
            spawner.gameObject.SetActive(true);
        }
        UpdatePositions();
    }

    /// <summary>
    /// Spawners sit 0.65 from this object, starting straight up and each rotated stepAngle further
    /// about Z. With 3 spawners the step is 40°, giving 0°, 40° and 80°. Each spawner's right axis
    /// is aimed back at the center.
    /// </summary>
    private void UpdatePositions()
    {
        Vector2 startDirection = Vector2.up;
        Vector3 centerOffset = Vector3.zero;
        float totalAngle = 120f;
        float radius = 0.65f;
        float stepAngle = totalAngle / floatingPositions.Count;
        Vector3 direction = startDirection;
        Vector3 center = transform.position + centerOffset;
        Quaternion stepRotation = Quaternion.AngleAxis(stepAngle, Vector3.forward);

        for (int i = 0; i < floatingPositions.Count; i++)
        {
            Ray2D ray = new Ray2D(center, direction);
            Vector3 point = ray.GetPoint(radius);
            floatingPositions[i].transform.position = point;
            floatingPositions[i].transform.right = center - point;
            direction = stepRotation * direction;
        }
    }
}
