// Stand-in for Unity's UIElements.UIDocument: a root element on its own panel while enabled; no UXML is loaded (build the tree with Add()).
using System.Runtime.CompilerServices;

namespace UnityEngine.UIElements
{
    public sealed class UIDocument : MonoBehaviour
    {
        private sealed class State
        {
            public readonly Panel panel = new Panel();
            public readonly VisualElement root = new VisualElement();
        }

        // Kept outside the component's fields so that Instantiate, which copies fields, gives a copy its own empty tree.
        private static readonly ConditionalWeakTable<UIDocument, State> states = new ConditionalWeakTable<UIDocument, State>();

        private State Current => states.GetValue(this, _ => new State());

        public VisualElement rootVisualElement => Current.root;

        private void OnEnable()
        {
            Current.panel.visualTree.hierarchy.Add(Current.root);
        }

        private void OnDisable()
        {
            Current.root.RemoveFromHierarchy();
            Current.panel.captures.Clear();
        }

        private void Update()
        {
            Scheduler.Run(Current.panel);
        }
    }
}
