/*
 * Builds one weapon skin from the SkeletonAnimation's skeleton data and applies it to both a
 * SkeletonAnimation and a SkeletonGraphic, spreading the work over several frames. Start caches
 * both skeletons and clears the attachment cache. It unloads unused assets, waits three seconds,
 * then runs ChangeWeapon as a coroutine, which repeats that cleanup at its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using Spine.Unity.AttachmentTools;

public class WpTest2 : MonoBehaviour
{
    [Header("Universal")]
    public bool rePack = false;
    public TextureFormat txFormat = TextureFormat.RGBA32;
    public string skinName = "base";
    public string slotName = "gun";
    public string attachmentName = "gun";
    public Material matBase;
    public Sprite sprWeapon;

    Texture2D tx2dRunAtlas;
    Material matRunAtlas;
    Skin skinCustom, skinRepack;

    [Header("Skeleton Animation")]
    public bool useSkeletonAnimation = true;
    public SkeletonAnimation skAnim;
    Skeleton skeletonAnim;
    MeshRenderer mrendAnim;

    [Header("Skeleton Graphic")]
    public bool useSkeletonGraphic = true;
    public SkeletonGraphic skGraphic;
    Skeleton skeletonGraphic;

    IEnumerator Start()
    {
        // Both skAnim and skGraphic must be assigned, since neither is checked for null.
        skeletonAnim = skAnim.Skeleton;
        mrendAnim = skAnim.GetComponent<MeshRenderer>();
        skeletonGraphic = skGraphic.Skeleton;

        yield return null;
        AtlasUtilities.ClearCache();
        Resources.UnloadUnusedAssets();
        yield return new WaitForSeconds(3f);

        StartCoroutine(ChangeWeapon());
    }
    IEnumerator ChangeWeapon()
    {
        skinCustom = skinCustom ?? new Skin("customskin");

        var skintemp = skeletonAnim.Data.FindSkin(skinName);
        // The slot index comes from the animation skeleton's data and is also used for the
        // graphic, so both must share that slot layout.
        var islotindexwp = skeletonAnim.Data.FindSlot(slotName).Index;
        var atchtemp = skintemp.GetAttachment(islotindexwp, attachmentName);
        var atchwp = atchtemp.GetRemappedClone(sprWeapon, matBase, true, true, false, false);
        if (atchwp != null) skinCustom.SetAttachment(islotindexwp, attachmentName, atchwp);

        if (rePack)
        {
            skinRepack = new Skin("repackskin");
            skinRepack.AddSkin(skeletonAnim.Data.DefaultSkin);
            skinRepack.AddSkin(skinCustom);

            if (matRunAtlas) Destroy(matRunAtlas);
            if (tx2dRunAtlas) Destroy(tx2dRunAtlas);
            skinRepack = skinRepack.GetRepackedSkin("repackskin", matBase, out matRunAtlas, out tx2dRunAtlas,
                1024, 2, txFormat);
        }
        // The skin is built once above, then handed to each enabled component a frame apart.
        yield return null;

        if (useSkeletonAnimation)
        {
            if (rePack) skeletonAnim.SetSkin(skinRepack); else skeletonAnim.SetSkin(skinCustom);
            skeletonAnim.SetSlotsToSetupPose();
            skAnim.Update(0f);
            yield return null;
        }
        if (useSkeletonGraphic)
        {
            if (rePack) skeletonGraphic.SetSkin(skinRepack); else skeletonGraphic.SetSkin(skinCustom);
            skeletonGraphic.SetToSetupPose();
            skGraphic.Update(0f);
            // Without rePack this field stays null.
            skGraphic.OverrideTexture = tx2dRunAtlas;
        }
        yield return null;
        // Clears the attachment tools' cache, then asks Unity to unload assets nothing references
        // any more.
        AtlasUtilities.ClearCache();
        Resources.UnloadUnusedAssets();
    }
}
