// Stand-in for Unity's UnityEngine.EventSystems.RaycastResult and BaseRaycaster: what lies under a pointer, and who found it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's RaycastResult also carries distance, depth, sorting layer and order, and world
    /// position and normal; this one keeps four members.
    /// </summary>
    public struct RaycastResult
    {
        private GameObject m_GameObject;

        public GameObject gameObject
        {
            get => m_GameObject;
            set => m_GameObject = value;
        }

        public BaseRaycaster module;
        public int index;
        public Vector2 screenPosition;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> active = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public virtual int sortOrderPriority => int.MinValue;

        protected override void OnEnable()
        {
            active.Add(this);
        }

        protected override void OnDisable()
        {
            active.Remove(this);
        }
    }
}
