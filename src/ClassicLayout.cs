using System;
using System.Collections.Generic;
using UnityEngine;

/// Applies classic's shop layout to a slot: the components keep their behaviour,
/// and only where they are, how they size, and what they show changes.
///
/// Each step works on one component. Placement is in the coordinates of the
/// slot's body, measured from its top-left corner.
[DefaultExecutionOrder(50)]
public class ClassicLayout : MonoBehaviour
{
    public enum StepKind
    {
        /// The target moves into the body and fills it.
        Host,

        /// Stretch the target over its current parent.
        Fill,

        /// Position with the target's top-left corner at the given coordinates.
        Place,

        /// Center on the given point.
        Center,

        /// Reparent under the reference (world position held).
        Follow,

        /// SetActive(false) and leave it.
        Hide,

        /// Disable just the target's enabled flag.
        Disable
    }

    [Serializable]
    public class Step
    {
        public string Label;
        public StepKind Kind;

        /// What the step operates on.
        public Component Target;

        public Transform Reference;

        /// Body coordinates, top-left origin. For Center, the target's center.
        public Vector2 Position;

        public Vector2 Size;

        /// Scale relative to the body. Zero leaves the scale as it is.
        public float Scale;
    }

    private RectTransform body;

    [SerializeField]
    private List<Step> steps = new List<Step>();

    public void Apply(RectTransform slotBody)
    {
        // Kept for Place and ScaleInBody, which measure against the body.
        body = slotBody;

        foreach (Step step in steps)
        {
            // A step with no target is skipped, and the steps after it still run.
            if (!step.Target)
            {
                Debug.LogWarning("ClassicLayout: step '" + step.Label + "' has no target", this);
                continue;
            }

            switch (step.Kind)
            {
                case StepKind.Host:
                    step.Target.transform.SetParent(body, false);
                    // Host, Fill, Place and Center need a target on a RectTransform, or the cast
                    // throws.
                    Fill((RectTransform)step.Target.transform);
                    break;
                case StepKind.Fill:
                    Fill((RectTransform)step.Target.transform);
                    break;
                case StepKind.Place:
                    Place((RectTransform)step.Target.transform, step, false);
                    break;
                case StepKind.Center:
                    Place((RectTransform)step.Target.transform, step, true);
                    break;
                case StepKind.Follow:
                    // A null Reference moves the target to the scene root.
                    step.Target.transform.SetParent(step.Reference, true);
                    break;
                case StepKind.Hide:
                    step.Target.gameObject.SetActive(false);
                    break;
                case StepKind.Disable:
                    // Components that are not Behaviours, such as a Renderer or Collider, are left
                    // as they are.
                    Behaviour behaviour = step.Target as Behaviour;
                    if (behaviour != null)
                    {
                        behaviour.enabled = false;
                    }
                    break;
            }
        }
    }

    private static void Fill(RectTransform target)
    {
        target.anchorMin = Vector2.zero;
        target.anchorMax = Vector2.one;
        target.offsetMin = Vector2.zero;
        target.offsetMax = Vector2.zero;
        // Fill always resets the scale to one.
        target.localScale = Vector3.one;
    }

    private void Place(RectTransform target, Step step, bool fromCenter)
    {
        // The step's scale is relative to the body, whatever the parent's scale.
        if (step.Scale > 0f)
        {
            // Example: Scale 0.5 under a parent at twice the body's scale gives a local scale of
            // 0.25.
            target.localScale = Vector3.one * (step.Scale / ScaleInBody(target.parent));
        }
        // Size is applied only when not both zero. One zero axis with the other set sets that axis
        // to zero.
        if (step.Size != Vector2.zero)
        {
            target.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, step.Size.x);
            target.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, step.Size.y);
        }

        // The target's size in body units, and where its pivot lands from the
        // given top-left corner.
        Vector2 scale = target.rect.size * ScaleInBody(target);
        // Example: Position (100, 50), a size of (40, 20) in body units and pivot (0.5, 0.5) put
        // the pivot at (120, 60). With Center, (100, 50) is first moved back by (20, 10), so the
        // pivot lands on (100, 50).
        Vector2 topLeft = (fromCenter ? step.Position - scale * 0.5f : step.Position)
                          + new Vector2(target.pivot.x * scale.x, (1f - target.pivot.y) * scale.y);

        // Body coordinates run right and down from the body's top-left corner.
        Rect bodyRect = body.rect;
        // Body y runs down, so it is subtracted from the rect's top edge before converting to
        // world space.
        Vector3 world = body.TransformPoint(
            new Vector3(bodyRect.xMin + topLeft.x, bodyRect.yMax - topLeft.y, 0f));
        target.position = world;
    }

    /// The target's world scale relative to the body's.
    private float ScaleInBody(Transform target)
    {
        // Reads only the x axis, so a non-uniform scale counts by its x. The absolute value keeps
        // a mirrored scale positive.
        return Mathf.Abs(target.lossyScale.x / body.lossyScale.x);
    }

}
