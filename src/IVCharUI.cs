/*
 * Drives a Spine SkeletonGraphic on the same object for UI display. It tints fixed groups of named
 * slots, replaces the whole texture for a costume and swaps skins. Start caches the graphic and
 * its skeleton, so no other method should run before Start.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class IVCharUI : MonoBehaviour
{
    protected SkeletonGraphic skGraphic;
    protected Skeleton skeleton;

    protected void Start()
    {
        skGraphic = GetComponent<SkeletonGraphic>();
        skeleton = skGraphic.Skeleton;
        InitColor();
    }

    protected void InitColor()
    {
    }

    public void SetHairColor(Color clr2x)
    {
        // Hair colour covers the eyebrow2 slot as well as the hair slots, while hair_h takes its
        // colour separately through SetHair2Color.
        skeleton.FindSlot("eyebrow2").SetColor(clr2x);
        skeleton.FindSlot("hair_0").SetColor(clr2x);
        skeleton.FindSlot("hair_a1").SetColor(clr2x);
        skeleton.FindSlot("hair_a2").SetColor(clr2x);
        skeleton.FindSlot("hair_b").SetColor(clr2x);
        skeleton.FindSlot("hair_c").SetColor(clr2x);
        skeleton.FindSlot("hair_d1").SetColor(clr2x);
        skeleton.FindSlot("hair_d2").SetColor(clr2x);
    }

    public void SetHair2Color(Color clr2x)
    {
        skeleton.FindSlot("hair_h").SetColor(clr2x);
    }

    public void SetEyeColor(Color clr2x)
    {
        skeleton.FindSlot("eye").SetColor(clr2x);
        skeleton.FindSlot("eye2").SetColor(clr2x);
        skeleton.FindSlot("eye3").SetColor(clr2x);
        skeleton.FindSlot("eye4").SetColor(clr2x);
        skeleton.FindSlot("eye5").SetColor(clr2x);
        skeleton.FindSlot("eye6").SetColor(clr2x);        
    }

    public void SetCostume(Texture2D tx2d)
    {
        if (tx2d == null) return;
        // OverrideTexture replaces the texture for the whole graphic instead of targeting one
        // material by name.
        skGraphic.OverrideTexture = tx2d;
    }

    // 스파인 객체에서 뿐만 아니라 toolattachment 에서도 호출됨.
    public void SetWeapon(Skin skincustom, Texture2D tx2drunatlas)
    {
        if (skincustom == null) return;
        skeleton.SetSkin(skincustom);        
        // SetToSetupPose resets bones as well as slots. The atlas texture is assigned only after
        // the refresh, and InitColor runs last.
        skeleton.SetToSetupPose();
        skGraphic.Update(0.0f);
        skGraphic.OverrideTexture = tx2drunatlas;
        InitColor();        
    }

    public Skeleton GetSkeleton()
    {
        return skeleton;
    }
}
