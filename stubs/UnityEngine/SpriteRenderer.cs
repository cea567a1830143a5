// Stand-in for Unity's UnityEngine.SpriteRenderer (with SpriteMaskInteraction): kept state only.
namespace UnityEngine
{
    public enum SpriteMaskInteraction
    {
        None,
        VisibleInsideMask
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipY { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
    }
}
