/*
 * Draws a line from an origin transform to one or more targets and keeps it updated every frame.
 * Optional marker effects are parented to each end and fade out when the link ends. CreateLink
 * ends any earlier link before it builds the new one. The update coroutine ends the link once the
 * origin is gone, all targets are gone, or the duration runs out. EndLink is also called on
 * destroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

public class LinkFXEffect : EffectBase
{
    [SerializeField] private FadeAndDie pointEnderFX;
    [SerializeField] private LineRenderer lineRendererRef;
    [SerializeField] private Vector3 targetOffset;
    /// <summary>
    /// A negative duration keeps the link alive until the origin or all targets disappear.
    /// </summary>
    [SerializeField] private float duration = -1;
    private List<Transform> targetTransforms = new List<Transform>();

    private Transform originTransform;
    private LineRenderer lineRenderer;
    
    private List<(FadeAndDie fader, Transform pivot)> pointEnders = new List<(FadeAndDie fader, Transform pivot)>();
    private Coroutine linkUpdater;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || (!owner && !activator)) return;
        Transform activatorTransform = activator ? activator.transform : owner.transform;
        CreateLink(activatorTransform, new List<Transform>(){target.transform});
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }

    public void CreateLink(Transform origin, List<Transform> targets)
    {
        if (!origin || targets.Count < 1) return;

        originTransform = origin;
        targetTransforms = new List<Transform>(targets);
        
        // Any earlier link is ended first so its line is removed and its markers fade.
        EndLink();
        // Old markers were faded by EndLink just above; clearing the list stops a later EndLink
        // from fading them again.
        pointEnders.Clear();

        if (pointEnderFX)
        {
            AddFader(originTransform, false);
            targets.ForEach(x => AddFader(x.transform));
        }
        
        lineRenderer = Instantiate(lineRendererRef);
        lineRenderer.gameObject.SetActive(true);
        UpdatePositions();

        if (linkUpdater != null)
        {
            StopCoroutine(linkUpdater);
        }

        linkUpdater = StartCoroutine(UpdateLink());
    }

    private void AddFader(Transform transformPivot, bool isTarget = true)
    {
        // Each marker is parented to its pivot so it moves with it. Only target markers get
        // targetOffset; the origin marker sits exactly on the origin.
        FadeAndDie fader = Instantiate(pointEnderFX,
            transformPivot.transform.position + (isTarget ? targetOffset : Vector3.zero),
            Quaternion.identity, transformPivot);

        fader.gameObject.SetActive(true);

        pointEnders.Add((fader, transformPivot));
    }

    private void UpdatePositions()
    {
        // One slot for the origin plus one per target: two targets give three line points, with
        // index 0 as the origin.
        int targetCount = 1 + targetTransforms.Count;

        lineRenderer.positionCount = targetCount;
        Vector3[] positions = new Vector3[targetCount];

        positions[0] = originTransform.position;

        int index = 1;
        targetTransforms.ForEach(x =>
        {
            positions[index] = x.transform.position + targetOffset;
            index++;
        });

        lineRenderer.SetPositions(positions);
    }

    public void EndLink()
    {
        if (linkUpdater != null)
        {
            StopCoroutine(linkUpdater);
        }

        if (lineRenderer)
        {
            Destroy(lineRenderer.gameObject);
        }
        
        // Markers whose pivot or fader has been destroyed are skipped; the rest play their fade.
        pointEnders.ForEach(x =>
        {
            if (x.pivot && x.fader)
            {
                x.fader?.Activate();
            }
        });
    }

    private void OnDestroy()
    {
        EndLink();
    }

    private IEnumerator UpdateLink()
    {
        // With duration 2 started at time 10, the loop stops once Time.time reaches 12.
        float timer = duration + Time.time;
        while (duration < 0 || timer > Time.time)
        {
            yield return null;
            
            if (!originTransform)
            {
                break;
            }

            // Destroyed targets are dropped each frame, so the line shrinks to the ones still
            // alive.
            targetTransforms = targetTransforms.Where(x => x != null).ToList();
            
            if (targetTransforms.Count < 1)
            {
                break;
            }
            
            UpdatePositions();
        }

        EndLink();
    }
}
