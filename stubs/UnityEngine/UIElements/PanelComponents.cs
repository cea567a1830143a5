// Stand-in for Unity's UIElements PanelEventHandler and PanelRaycaster: the uGUI-side objects of a panel (selection holder, ray caster).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UIElements
{
    public class PanelEventHandler : UIBehaviour
    {
    }

    // A pointer over a pickable element of its panel hits this object.
    public class PanelRaycaster : BaseRaycaster
    {
        public IPanel panel { get; set; }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (panel == null) return;
            Vector2 point = RuntimePanelUtils.ScreenToPanel(panel, new Vector2(eventData.position.x, Screen.height - eventData.position.y));
            if (panel.Pick(point) == null) return;
            resultAppendList.Add(new RaycastResult { gameObject = gameObject, module = this, index = resultAppendList.Count, screenPosition = eventData.position });
        }

        public override int sortOrderPriority => int.MaxValue;
    }
}
