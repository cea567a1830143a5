using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class ReverseImageMask : Image
{
    private static readonly int StencilComp = Shader.PropertyToID("_StencilComp");

    private Material sourceMaterial;
    private Material reversedMaterial;

    /// <summary>
    /// A copy of the base material, made again only when the base material changes; the stencil
    /// test passes where the mask is absent, so the image shows outside it.
    /// </summary>
    public override Material materialForRendering
    {
        get
        {
            Material baseMaterial = base.materialForRendering;
            if (reversedMaterial == null || sourceMaterial != baseMaterial)
            {
                Destroy(reversedMaterial);
                sourceMaterial = baseMaterial;
                reversedMaterial = new Material(baseMaterial);
                reversedMaterial.SetInt(StencilComp, (int) CompareFunction.NotEqual);
            }
            return reversedMaterial;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(reversedMaterial);
    }
}
