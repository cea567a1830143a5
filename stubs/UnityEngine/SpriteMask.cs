// Stand-in for Unity's UnityEngine.SpriteMask: kept state only.
namespace UnityEngine
{
    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }
}
