/*
 * Draws one area object as a line from this object toward a target point. DrawArea works out the
 * length, places the object at the midpoint, rotates it along the direction and scales it. The
 * object is instantiated once and reused. Clear lets it fade and detaches it, while Abort destroys
 * it at once. Both drop the reference, so the next DrawArea makes a new one.
 */
using UnityEngine;

public class LineAoEDrawer : EffectBase
{
    [SerializeField] bool fixedLength;
    [SerializeField] private float maxLength = -1;
    [SerializeField] private float width = 1;
    [SerializeField] private GameObject areaObjectPrefab;
    private GameObject areaObjectRef;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;

        DrawArea(target.transform.position);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }

    /// <summary>
    /// Target is the ending of the Line
    /// </summary>
    public void DrawArea(Vector2 target)
    {
        Vector2 origin = transform.position;

        Vector2 dir = target - origin;
        Ray ray = new Ray(origin, dir);

        float distance;

        if(fixedLength)
        {
            distance = maxLength;
        }
        else
        {
            distance = Vector2.Distance(origin, target);
            // A maxLength of zero or less leaves the length uncapped. For example, a target at
            // (6,8) from the origin is 10 away, and with maxLength 4 the line is 4 long.
            if (maxLength > 0)
            {
                distance = Mathf.Min(maxLength, distance);
            }
        }

        // Ray normalizes its direction, so this is the midpoint. In the example the direction is
        // (0.6,0.8), which gives the point (1.2,1.6).
        Vector3 position = ray.GetPoint(distance / 2);

        if (!areaObjectRef)
        {
            areaObjectRef = Instantiate(areaObjectPrefab, position, Quaternion.identity, transform);
        }

        Transform areaTransform = areaObjectRef.transform;
        areaTransform.position = position;

        // Rotates the object to face along the direction. For example, a direction of (0,1) gives
        // 90 degrees.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        areaTransform.eulerAngles = new Vector3(0, 0, angle);

        areaObjectRef.SetActive(true);

        // Dividing by the root's scale makes the object's size come out as distance by width under
        // a scaled root.
        Vector3 parentScale = areaTransform.root.localScale;
        areaTransform.localScale = new Vector2(distance / parentScale.x, width / parentScale.y);
    }

    public GameObject GetAreaObject()
    {
        return areaObjectRef;
    }

    public void Clear()
    {
        if (!areaObjectRef) return;

        // Detaching the object from this transform lets a fading object outlive this drawer.
        areaObjectRef.GetComponent<FadeAndDieImage>()?.Activate();
        areaObjectRef.transform.SetParent(null);
        areaObjectRef = null;
    }

    public void Abort()
    {
        if (!areaObjectRef) return;

        Destroy(areaObjectRef.gameObject);
        areaObjectRef = null;
    }
}
