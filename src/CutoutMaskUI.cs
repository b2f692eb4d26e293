using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws only where the stencil value differs from the reference, which cuts this image out of an
/// area marked by a Mask.
/// </summary>
public class CutoutMaskUI : Image
{
    public override Material materialForRendering
    {
        get
        {
            // A new Material is created on every access of this property.
            Material material = new Material(base.materialForRendering);
            material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            return material;
        }
    }

}
