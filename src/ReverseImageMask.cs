using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class ReverseImageMask : Image
{
    private static readonly int StencilComp = Shader.PropertyToID("_StencilComp");

    /// <summary>
    /// A new material each time it is read; the stencil test passes where the mask is absent, so
    /// the image shows outside it.
    /// </summary>
    public override Material materialForRendering
    {
        get
        {
            Material material = new Material(base.materialForRendering);
            material.SetInt(StencilComp, (int) CompareFunction.NotEqual);
            return material;
        }
    }
}
