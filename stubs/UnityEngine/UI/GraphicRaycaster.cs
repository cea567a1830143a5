// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster: finds the ray-cast target Graphics of its Canvas under a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        private Canvas Canvas => GetComponent<Canvas>();

        public override Camera eventCamera => Canvas && Canvas.renderMode != RenderMode.ScreenSpaceOverlay ? Canvas.worldCamera : null;

        public override int sortOrderPriority => Canvas ? Canvas.sortingOrder : 0;

        // Graphics later in the hierarchy draw on top, so hits are reported last-drawn first.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = Canvas;
            if (!canvas) return;
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            int depth = 0;
            var hits = new List<RaycastResult>();
            foreach (Graphic g in graphics)
            {
                depth++;
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.GetComponentInParent<Canvas>() != canvas || Blocked(g.transform)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, eventCamera)) continue;
                hits.Add(new RaycastResult { gameObject = g.gameObject, module = this, depth = depth, screenPosition = eventData.position });
            }
            hits.Reverse();
            for (int i = 0; i < hits.Count; i++)
            {
                RaycastResult hit = hits[i];
                hit.index = resultAppendList.Count;
                resultAppendList.Add(hit);
            }
        }

        private static bool Blocked(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.blocksRaycasts) return true;
                }
            }
            return false;
        }
    }
}
