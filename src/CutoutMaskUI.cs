/*
 * An Image drawn through a copy of its normal material whose stencil comparison is NotEqual, so it
 * renders only where the stencil value differs from the reference, the inverse of a Mask's child.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutoutMaskUI : Image
{
    Material baseMaterial;
    Material cutoutMaterial;

    public override Material materialForRendering
    {
        get
        {
            // One Material is kept per base material; the one it replaces is destroyed.
            if (cutoutMaterial == null || baseMaterial != base.materialForRendering)
            {
                if (cutoutMaterial != null) Destroy(cutoutMaterial);
                baseMaterial = base.materialForRendering;
                cutoutMaterial = new Material(baseMaterial);
                cutoutMaterial.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            }
            return cutoutMaterial;
        }
    }

}
