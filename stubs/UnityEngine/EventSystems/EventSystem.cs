// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current selection (with select/deselect events) and UI ray casts.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        private GameObject currentSelected;
        private bool selecting;
        private BaseEventData dummyData;

        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => !s);
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                int index = systems.IndexOf(value);
                if (index < 0) return;
                systems.RemoveAt(index);
                systems.Insert(0, value);
            }
        }

        public GameObject currentSelectedGameObject => currentSelected;

        public bool alreadySelecting => selecting;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, dummyData ??= new BaseEventData(this));

        // The old selection gets OnDeselect, the new one OnSelect; a call made from inside those handlers is refused.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            selecting = true;
            try
            {
                if (selected == currentSelected) return;
                ExecuteEvents.Execute(currentSelected, pointer, ExecuteEvents.deselectHandler);
                currentSelected = selected;
                ExecuteEvents.Execute(currentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                selecting = false;
            }
        }

        // Asks every active ray caster; the top-most hit comes first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Unity raycasts with every active module and then sorts all hits with its raycast
            // comparer (camera depth, sorting layer and order, depth, distance); this stub only
            // orders the casters by sortOrderPriority and keeps each caster's hits in the order
            // that caster appended them.
            var casters = new List<BaseRaycaster>(BaseRaycaster.active);
            casters.Sort((a, b) => b.sortOrderPriority.CompareTo(a.sortOrderPriority));
            foreach (BaseRaycaster caster in casters)
            {
                if (caster.IsActive()) caster.Raycast(eventData, raycastResults);
            }
        }

        protected override void OnEnable()
        {
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
        }
    }
}
