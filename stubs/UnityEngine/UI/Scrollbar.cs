// Stand-in for Unity's UnityEngine.UI.Scrollbar: only its object is used (shown or hidden).
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
    }
}
