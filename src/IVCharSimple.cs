/*
 * Wraps a Spine SkeletonAnimation found under a child named "spine" so callers can swap its
 * costume texture and its skin. Init must run first, because it fills every field that SetCostume,
 * SetWeapon and GetSkeleton use.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class IVCharSimple : MonoBehaviour 
{
    protected SkeletonAnimation skAnim;
	protected Skeleton skeleton;
    protected MeshRenderer mrendAnim;
    protected MaterialPropertyBlock mpbAnim;
	
	public void Init()
    {
        skAnim = transform.Find("spine").GetComponent<SkeletonAnimation>();
        skeleton = skAnim.Skeleton;
        mrendAnim = skAnim.GetComponent<MeshRenderer>();
        mpbAnim = new MaterialPropertyBlock();
        // Seeding _MainTex with the shared material's texture means the block holds a texture
        // before any costume is applied.
        mpbAnim.SetTexture("_MainTex", mrendAnim.sharedMaterial.mainTexture);
    }

    public void InitColor()
    {
    }

    public void SetColor(int iclrtype, Color clr2x)
    {
        // The type code chooses the target: 0 goes to hair, 1 goes to top, and any other value,
        // including negative ones, goes to eye.
        if (iclrtype == 0) SetHairColor(clr2x);
        else if (iclrtype == 1) SetTopColor(clr2x);
        else SetEyeColor(clr2x);
    }

    protected void SetHairColor(Color clr2x)
    {
    }

    protected void SetTopColor(Color clr2x)
    {
    }

    protected void SetEyeColor(Color clr2x)
    {
    }

    public void SetCostume(Texture2D tx2d)
    {
        if (tx2d == null) return;
        mpbAnim.SetTexture("_MainTex", tx2d);
        for (int i = 0; i < mrendAnim.sharedMaterials.Length; i++)
        {
            // The block is applied by material index, and only to materials named jelly_Material,
            // so the other materials keep their shared texture.
            if (mrendAnim.sharedMaterials[i].name.Equals("jelly_Material")) mrendAnim.SetPropertyBlock(mpbAnim, i);
        }
    }

    public void SetWeapon(Skin skincustom)
    {
        if (skincustom == null) return;
        skeleton.SetSkin(skincustom);
        // Resetting slots to the setup pose lets the new skin's attachments show, and Update(0)
        // applies the change without advancing the animation.
        skeleton.SetSlotsToSetupPose();
        skAnim.Update(0.0f);
    }

    public Skeleton GetSkeleton()
    {
        return skeleton;
    }

    public void ResetSpine()
    {
    }
}
