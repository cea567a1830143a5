// Stand-in for Unity's UnityEngine.Renderer: enabled flag and material kept, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_Material;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get => m_Material ??= new Material((Shader)null);
            set => m_Material = value;
        }
    }
}
