/*
 * After a three-second delay, swaps one slot's attachment on a Spine skeleton for a copy rebuilt
 * from a sprite, on a SkeletonAnimation or a SkeletonGraphic. It can also repack the resulting
 * skin into a runtime atlas. Start caches the skeleton from the assigned component and calls
 * ChangeWeapon once. Both branches of ChangeWeapon use that one skeleton field and fill the shared
 * atlas fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using Spine.Unity.AttachmentTools;

public class WpTest : MonoBehaviour
{
    [Header("Universal")]
    public bool rePack = false;
    public TextureFormat txFormat = TextureFormat.RGBA32;
    public string skinName = "base";
    public string slotName = "gun";
    public string attachmentName = "gun";
    public Material matBase;
    public Sprite sprWeapon;

    Skeleton skeleton;
    Texture2D tx2dRunAtlas;
    Material matRunAtlas;
    Skin skinCustom, skinRepack;

    [Header("Skeleton Animation")]
    public bool useSkeletonAnimation = false;
    public SkeletonAnimation skAnim;
    MeshRenderer mrendAnim;

    [Header("Skeleton Graphic")]
    public bool useSkeletonGraphic = false;
    public SkeletonGraphic skGraphic;

    IEnumerator Start()
    {
        // If both components are assigned, the graphic's skeleton overwrites this one, so both
        // branches of ChangeWeapon act on it.
        if (skAnim != null)
        {
            skeleton = skAnim.Skeleton;
            mrendAnim = skAnim.GetComponent<MeshRenderer>();
        }
        if (skGraphic != null)
        {
            skeleton = skGraphic.Skeleton;
        }
        yield return null;
        yield return new WaitForSeconds(3f);
        ChangeWeapon();
    }
    void ChangeWeapon()
    {
        if (useSkeletonAnimation)
        {
            // The custom skin is created once and reused, so a later call replaces the same slot
            // entry instead of building a new skin.
            skinCustom = skinCustom ?? new Skin("customskin");

            var skintemp = skeleton.Data.FindSkin(skinName);
            var islotindexwp = skeleton.Data.FindSlot(slotName).Index;
            var atchtemp = skintemp.GetAttachment(islotindexwp, attachmentName);
            // Clones the attachment with its region remapped onto the sprite; a null result leaves
            // the custom skin unchanged.
            var atchwp = atchtemp.GetRemappedClone(sprWeapon, matBase, true, true, false, false);
            if (atchwp != null) skinCustom.SetAttachment(islotindexwp, attachmentName, atchwp);

            if (rePack)
            {
                skinRepack = new Skin("repackskin");
                // The default skin goes in first and the custom skin second, so the weapon
                // overrides any default entry with the same slot and name.
                skinRepack.AddSkin(skeleton.Data.DefaultSkin);
                skinRepack.AddSkin(skinCustom);

                // Frees the material and texture from a previous repack before the out parameters
                // overwrite the fields.
                if (matRunAtlas) Destroy(matRunAtlas);
                if (tx2dRunAtlas) Destroy(tx2dRunAtlas);
                // 1024 is the atlas size limit and 2 the padding between regions.
                skinRepack = skinRepack.GetRepackedSkin("repackskin", matBase,
                    out matRunAtlas, out tx2dRunAtlas, 1024, 2, txFormat);
                skeleton.SetSkin(skinRepack);
            }
            else
            {
                skeleton.SetSkin(skinCustom);
            }
            // Resets slot attachments so the new skin's attachment shows, and Update(0f) reapplies
            // the animation without advancing time.
            skeleton.SetSlotsToSetupPose();
            skAnim.Update(0f);
        }
        if (useSkeletonGraphic)
        {
            skinCustom = skinCustom ?? new Skin("customskin");

            var skintemp = skeleton.Data.FindSkin(skinName);
            var islotindexwp = skeleton.Data.FindSlot(slotName).Index;
            var atchtemp = skintemp.GetAttachment(islotindexwp, attachmentName);
            var atchwp = atchtemp.GetRemappedClone(sprWeapon, matBase, true);
            if (atchwp != null) skinCustom.SetAttachment(islotindexwp, attachmentName, atchwp);

            if (rePack)
            {
                skinRepack = new Skin("repackskin");
                skinRepack.AddSkin(skeleton.Data.DefaultSkin);
                skinRepack.AddSkin(skinCustom);

                if (matRunAtlas) Destroy(matRunAtlas);
                if (tx2dRunAtlas) Destroy(tx2dRunAtlas);
                skinRepack = skinRepack.GetRepackedSkin("repackskin", matBase,
                    out matRunAtlas, out tx2dRunAtlas,
                    1024, 2, txFormat);
                skeleton.SetSkin(skinRepack);
            }
            else
            {
                skeleton.SetSkin(skinCustom);
            }
            // Resets bones as well as slots to the setup pose.
            skeleton.SetToSetupPose();
            skGraphic.Update(0f);
            // Without a repack this field is still null.
            skGraphic.OverrideTexture = tx2dRunAtlas;
        }
    }
}
