/*
 * Downloads the Addressables content groups at startup, loads the shared icon atlases and the
 * goods icon table, and serves sprites from them once loading is done. I_LoadingCnt is the shared
 * gate: every download or atlas completion handler lowers it by one, and each icon getter returns
 * null until it reaches zero. Cosmetic cloth textures and weapon sprites are loaded per key and
 * reference-counted, with callbacks queued while a load is in flight. A weapon sprite is turned
 * into a Spine skin, which needs InitWeaponSkin to have run first. Releases that drop a count to
 * zero free the handle and feed a counter that triggers Resources.UnloadUnusedAssets.
 */
using Spine.Unity;
using Spine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.U2D;
using Spine.Unity.AttachmentTools;
using Skin = Spine.Skin;

/// <summary>
/// All state is static, so it is shared by every caller and lives as long as the loaded class.
/// </summary>
public class AddressableMgr
{
    public static string AssetUrl { get; private set; }
    /// <summary>
    /// Starts at 24: Init starts 12 group downloads, and the BASE completion starts 11 atlas loads
    /// plus the goods table, 12 more. Each of those 24 completions subtracts one, so zero means
    /// every one has finished.
    /// </summary>
    public static int I_LoadingCnt { get; private set; } = 24;

    /// <summary>
    /// Guards Init so a second call does not start the downloads again, which would decrement
    /// I_LoadingCnt more than 24 times.
    /// </summary>
    private static bool bInit = false;

    public static void Init(int iserver)
    {
        if(bInit)
            return;
        bInit = true;

        // Server index 0, 1 and any other value each pick the URL stored in AssetUrl, which this
        // class only exposes and does not read.
        if (iserver == 0)
            AssetUrl = "https://cdn-asset.example/build";
        else if(iserver == 1)
            AssetUrl = "https://cdn-asset.example/build";
        else
            AssetUrl = "https://cdn-asset.example/build";

        // Only the BASE group's completion goes on to load the icon atlases, so no icon can be
        // served before BASE has downloaded.
        Addressables.DownloadDependenciesAsync("BASE", false).Completed += ADownBaseComp;
        // The other groups only need their download finished; their handler releases the handle
        // and counts one step down.
        Addressables.DownloadDependenciesAsync("BG", false).Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("BGM", false).Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("CLOTH", false).Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("EFFECT", false).Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("EVENT", false).Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("IMG", false).Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("AREA", false).Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("MON", false).Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("PET", false).Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("SPINE", false).Completed += ADownEtcComp;
        Addressables.DownloadDependenciesAsync("WEAPON", false).Completed += ADownEtcComp;
    }

    #region ETC
    private const string PathCosCloth = "coscloth/";
    private const string PathCosWeapon = "cosweapon/";

    /// <summary>
    /// The key fills both {0} slots, so key 12 gives "mon/12/12_SkeletonData.asset"; PathPet and
    /// PathGuardian follow the same folder-and-file pattern.
    /// </summary>
    public const string PathMon = "mon/{0}/{0}_SkeletonData.asset";
    public const string PathBg = "bg/{0}";
    public const string PathBgEffect = "bgefc/{0}";
    public const string PathBgm = "bgm/{0}";
    public const string PathBgmClip = "bgm/ac{0}.wav";
    public const string PathPet = "pet/{0}/{0}_SkeletonData.asset";
    public const string PathGuardian = "spine/Guardian/{0}/{0}_SkeletonData.asset";

    /// <summary>
    /// Reports whether a key can be loaded, without loading it.
    /// </summary>
    public static bool AssetExists(object key)
    {
        if (Application.isPlaying)
        {
            // In play mode the key exists if any registered resource locator finds at least one
            // location for it.
            foreach (var locator in Addressables.ResourceLocators)
            {
                {
                    IList<IResourceLocation> locs;
                    if (locator.Locate(key, null, out locs))
                        return true;
                }
            }
            return false;
        }
        else if (Application.isEditor && !Application.isPlaying)
        {
            // Outside play mode in the editor, the key is cast to string and treated as a path
            // under the Assets folder, so a non-string key throws InvalidCastException here.
            return File.Exists(Path.Combine(Application.dataPath, (string)key));
        }
        return false;
    }
    #endregion

    #region ADDRESSABLE
    public static AsyncOperationHandle<StoIntSpr> handleGoodsIcons;
    private const string PBagWeapon = "wp";
    private const string PBagCape = "cape";
    private const string PBagHat = "hat";
    private const string PBagShoes = "shoes";
    private const string PBagEar = "ear";
    private const string PBagNeck = "neck";
    private const string PBagRing = "ring";
    private const string PBagTreasure = "trs";
    public static AsyncOperationHandle<SpriteAtlas> handleBagIcons;
    public static AsyncOperationHandle<SpriteAtlas> handlePetIcons;
    public static AsyncOperationHandle<SpriteAtlas> handleGradeIcons;
    public static AsyncOperationHandle<SpriteAtlas> handleGradeLatterIcons;
    public static AsyncOperationHandle<SpriteAtlas> handleCosIcons;
    public static AsyncOperationHandle<SpriteAtlas> handleEnhanceIcons;
    public static AsyncOperationHandle<SpriteAtlas> handleSkillIcons;
    public static AsyncOperationHandle<SpriteAtlas> handleWeaponIcons;
    public static AsyncOperationHandle<SpriteAtlas> handlePlayerIcons;

    /// <summary>
    /// Runs when the BASE group download completes and starts the twelve atlas and table loads
    /// whose completions release the loading gate.
    /// </summary>
    private static void ADownBaseComp(AsyncOperationHandle obj)
    {
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasBagIcon").Completed += AInitBagIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasCosIcon").Completed += AInitCosIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasEnhanceIcon").Completed += AInitEnhanceIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasPetIcon").Completed += AInitPetIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasPlayerIcon").Completed += AInitPlayerIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasWeaponIcon").Completed += AInitWeaponIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasSkillIcon").Completed += AInitSkillIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasGradeIcon").Completed += AInitGradeIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasGradeLatterIcon").Completed += AInitGradeLatterIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasRelicIcon").Completed += AInitRelicIcon;
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasDungeonPanel").Completed += AInitDungeonPanel;

        Addressables.LoadAssetAsync<StoIntSpr>("goodsicon").Completed += AInitGoodsIcon;
        // The download handle is released once the loads are started; the loaded atlases keep
        // their own handles in the handle fields.
        Addressables.Release(obj);
        --I_LoadingCnt;
    }

    /// <summary>
    /// Shared completion for every group except BASE.
    /// </summary>
    private static void ADownEtcComp(AsyncOperationHandle obj)
    {
        Addressables.Release(obj);
        --I_LoadingCnt;
    }

    /// <summary>
    /// Maps an item type code and item code to its icon sprite. Gear types look up the rarity
    /// through DataHandler and pick a bag icon per slot and rarity; anything unmatched falls back
    /// to a goods icon keyed 1000000 + itype.
    /// </summary>
    public static Sprite GetIcon(int itype, int icode)
    {
        int irarity = 0;
        switch (itype)
        {
            case 100: return GetGoodsIcon(icode);
            // The bag atlas key is PBagWeapon combined with the rarity, so a weapon of rarity 3
            // uses the "wp" prefix with "3"; the other gear slots below differ only in prefix.
            case 201: irarity = DataHandler.GetGearEquipRarity(itype, icode); return GetBagIcon(FormatString.CombineAllString(PBagWeapon, irarity.ToString()));
            case 211: irarity = DataHandler.GetGearEquipRarity(itype, icode); return GetBagIcon(FormatString.CombineAllString(PBagCape, irarity.ToString()));
            case 212: irarity = DataHandler.GetGearEquipRarity(itype, icode); return GetBagIcon(FormatString.CombineAllString(PBagHat, irarity.ToString()));
            case 213: irarity = DataHandler.GetGearEquipRarity(itype, icode); return GetBagIcon(FormatString.CombineAllString(PBagShoes, irarity.ToString()));
            case 221: irarity = DataHandler.GetGearEquipRarity(itype, icode); return GetBagIcon(FormatString.CombineAllString(PBagEar, irarity.ToString()));
            case 222: irarity = DataHandler.GetGearEquipRarity(itype, icode); return GetBagIcon(FormatString.CombineAllString(PBagNeck, irarity.ToString()));
            case 223: irarity = DataHandler.GetGearEquipRarity(itype, icode); return GetBagIcon(FormatString.CombineAllString(PBagRing, irarity.ToString()));
            // Treasures use the item code itself instead of a rarity.
            case 231: return GetBagIcon(FormatString.CombineAllString(PBagTreasure, icode.ToString()));
            case 251: return GetSkillActiveIcon(icode); 
            case 252: return GetSkillPassiveIcon(icode);
            case 421: return GetCosClothIcon(icode);
            case 422: return GetCosWeaponIcon(icode);
            // These three types have no icon and always yield null.
            case 411:
            case 412:
            case 413:
                return null;
            case 241: return GetPetIcon(icode);
            // A negative code falls back to the generic goods icon for the type, e.g. 1000242 here
            // or 1000600 for type 600.
            case 242:
                if (icode < 0)
                    return GetGoodsIcon(1000000 + itype);
                return GetPetIcon(icode);
            case 600:
                if (icode < 0)
                    return GetGoodsIcon(1000000 + itype);
                return GetBagIcon(DataHandler.GetBox(icode).path);
            case 800:
                return GetPlayerIcon(icode);
        }
        // Default for unlisted types: type 999 asks for goods icon 1000999.
        return GetGoodsIcon(1000000 + itype);
    }

    /// <summary>
    /// Same mapping as the two-argument overload, but the caller supplies the rarity, so
    /// DataHandler is not queried. Type 800 is not listed here and falls to the goods icon 1000800.
    /// </summary>
    public static Sprite GetIcon(int itype, int icode, int irarity)
    {
        switch (itype)
        {
            case 100: return GetGoodsIcon(icode);
            case 201: return GetBagIcon(FormatString.CombineAllString(PBagWeapon, irarity.ToString()));
            case 211: return GetBagIcon(FormatString.CombineAllString(PBagCape, irarity.ToString()));
            case 212: return GetBagIcon(FormatString.CombineAllString(PBagHat, irarity.ToString()));
            case 213: return GetBagIcon(FormatString.CombineAllString(PBagShoes, irarity.ToString()));
            case 221: return GetBagIcon(FormatString.CombineAllString(PBagEar, irarity.ToString()));
            case 222: return GetBagIcon(FormatString.CombineAllString(PBagNeck, irarity.ToString()));
            case 223: return GetBagIcon(FormatString.CombineAllString(PBagRing, irarity.ToString()));
            case 231: return GetBagIcon(FormatString.CombineAllString(PBagTreasure, icode.ToString()));
            case 251: return GetSkillActiveIcon(icode);
            case 252: return GetSkillPassiveIcon(icode);
            case 421: return GetCosClothIcon(icode);
            case 422: return GetCosWeaponIcon(icode);
            case 411:
            case 412:
            case 413:
                return null;
            case 241: return GetPetIcon(icode);
            case 242:
                if (icode < 0)
                    return GetGoodsIcon(1000000 + itype);
                return GetPetIcon(icode);
            case 600:
                if (icode < 0)
                    return GetGoodsIcon(1000000 + itype);
                return GetBagIcon(DataHandler.GetBox(icode).path);
        }
        return GetGoodsIcon(1000000 + itype);
    }

    #endregion

    #region ADDRESSABLE GOODS
    public static StoIntSpr goodsIcons = null;
    private static void AInitGoodsIcon(AsyncOperationHandle<StoIntSpr> obj)
    {
        goodsIcons = obj.Result;
        handleGoodsIcons = obj;
        --I_LoadingCnt;
    }
    /// <summary>
    /// Returns null while loading is unfinished, for a negative key, or when the table has no entry
    /// for the key.
    /// </summary>
    public static Sprite GetGoodsIcon(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        if (key < 0)
            return null;

        // The ContainsKey check keeps an unknown key from reaching the indexer.
        if (goodsIcons.datas.ContainsKey(key))
            return goodsIcons.datas[key];
        return null;
    }
    #endregion
    #region ADDRESSABLE BAG
    public static SpriteAtlas bagIcons = null;
    private static void AInitBagIcon(AsyncOperationHandle<SpriteAtlas> obj)
    {
        bagIcons = obj.Result;
        handleBagIcons = obj;
        --I_LoadingCnt;
    }
    /// <summary>
    /// Like the other atlas getters, it returns null until I_LoadingCnt reaches zero; after that it
    /// hands the key to SpriteAtlas.GetSprite, which gives null for a sprite name not in the atlas.
    /// </summary>
    public static Sprite GetBagIcon(string strpath)
    {
        if (I_LoadingCnt > 0)
            return null;

        return bagIcons.GetSprite(strpath);
    }
    #endregion
    #region ADDRESSABLE PET
    public static SpriteAtlas petIcons = null;
    private static void AInitPetIcon(AsyncOperationHandle<SpriteAtlas> obj)
    {
        petIcons = obj.Result;
        handlePetIcons = obj;
        --I_LoadingCnt;
    }
    public const string PPetInS = "in_s";
    public const string PPetInL = "in_l";
    public const string PPetOutlineS = "outline_s";
    public const string PPetOutlineL = "outline_l";
    /// <summary>
    /// Pet sprites are named by the pet code as a decimal string.
    /// </summary>
    public static Sprite GetPetIcon(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        return petIcons.GetSprite(key.ToString());
    }
    
    #endregion
    #region ADDRESSABLE GRADE
    public static SpriteAtlas GradeIcons = null;
    private static void AInitGradeIcon(AsyncOperationHandle<SpriteAtlas> obj)
    {
        GradeIcons = obj.Result;
        handleGradeIcons = obj;
        --I_LoadingCnt;
    }
    public static Sprite GetGradeIcon(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        return GradeIcons.GetSprite(key.ToString());
    }

    public static SpriteAtlas GradeLatterIcons = null;
    private static void AInitGradeLatterIcon(AsyncOperationHandle<SpriteAtlas> obj)
    {
        GradeLatterIcons = obj.Result;
        handleGradeLatterIcons = obj;
        --I_LoadingCnt;
    }
    public static Sprite GetGradeLatterIcon(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        return GradeLatterIcons.GetSprite(key.ToString());
    }
    #endregion
    #region ADDRESSABLE COS
    public static SpriteAtlas cosIcons = null;
    private static void AInitCosIcon(AsyncOperationHandle<SpriteAtlas> obj)
    {
        cosIcons = obj.Result;
        handleCosIcons = obj;
        --I_LoadingCnt;
    }
    public const string PCosCloth = "c";
    public const string PCosClothBase = "c1";
    /// <summary>
    /// The sprite name is PCosCloth combined with the key, so key 7 uses "c" with "7";
    /// GetCosWeaponIcon does the same with "w" in the same atlas.
    /// </summary>
    public static Sprite GetCosClothIcon(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        return cosIcons.GetSprite(FormatString.CombineAllString(PCosCloth, key.ToString()));
    }

    public const string PCosWeapon = "w";
    public const string PCosWeaponBase = "w2";
    public static Sprite GetCosWeaponIcon(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        return cosIcons.GetSprite(FormatString.CombineAllString(PCosWeapon, key.ToString()));
    }
    #endregion
    #region ADDRESSABLE ENHANCE
    public static SpriteAtlas enhanceIcons = null;
    private static void AInitEnhanceIcon(AsyncOperationHandle<SpriteAtlas> obj)
    {
        enhanceIcons = obj.Result;
        handleEnhanceIcons = obj;
        --I_LoadingCnt;
    }
    public static Sprite GetEnhanceIcon(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        return enhanceIcons.GetSprite(key.ToString());
    }
    #endregion  
    #region ADDRESSABLE SKILL
    public static SpriteAtlas skillIcons = null;
    private static void AInitSkillIcon(AsyncOperationHandle<SpriteAtlas> obj)
    {
        skillIcons = obj.Result;
        handleSkillIcons = obj;
        --I_LoadingCnt;
    }
    /// <summary>
    /// Active, passive and small active skill icons share one atlas and are told apart by an offset
    /// added to the skill key.
    /// </summary>
    public static Sprite GetSkillActiveIcon(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        return skillIcons.GetSprite(key.ToString());
    }
    /// <summary>
    /// Passive icons sit 1000 above the skill key: skill 5 reads sprite "1005".
    /// </summary>
    public static Sprite GetSkillPassiveIcon(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        key += 1000;

        return skillIcons.GetSprite(key.ToString());
    }
    /// <summary>
    /// Small active icons sit 500 above the skill key: skill 5 reads sprite "505".
    /// </summary>
    public static Sprite GetSkillActiveIconS(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        key += 500;
        return skillIcons.GetSprite(key.ToString());
    }
    #endregion    
    #region ADDRESSABLE WEAPON
    public static SpriteAtlas weaponIcons = null;
    private static void AInitWeaponIcon(AsyncOperationHandle<SpriteAtlas> obj)
    {
        weaponIcons = obj.Result;
        handleWeaponIcons = obj;
        --I_LoadingCnt;
    }
    public static Sprite GetWeaponIcon(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        return weaponIcons.GetSprite(key.ToString());
    }
    #endregion    
    #region ADDRESSABLE PLAYER
    public static SpriteAtlas playerIcons = null;
    private static void AInitPlayerIcon(AsyncOperationHandle<SpriteAtlas> obj)
    {
        playerIcons = obj.Result;
        handlePlayerIcons = obj;
        --I_LoadingCnt;
    }
    public static Sprite GetPlayerIcon(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        return playerIcons.GetSprite(key.ToString());
    }
    #endregion

    #region ADDRESSABLE COSCLOTH
    /// <summary>
    /// Per cloth key: the load handle, whether a load is in flight, and how many users hold the
    /// texture.
    /// </summary>
    private static Dictionary<int, TorbeLor.jAddrCnt<Texture2D>> dicClothSpine = new Dictionary<int, TorbeLor.jAddrCnt<Texture2D>>();
    /// <summary>
    /// Callbacks waiting for a cloth load in flight; one key can appear several times.
    /// </summary>
    private static List<KeyValuePair<int, Action<Texture2D>>> clothSpineCompList = new List<KeyValuePair<int, Action<Texture2D>>>();
    /// <summary>
    /// Builds a text description of a cloth entry's state; "null" for a negative key and "Not
    /// Contain" when no entry exists.
    /// </summary>
    public static string GetCosInfo(int key)
    {
        if (key < 0)
            return "null";

        if (!dicClothSpine.ContainsKey(key))
            return "Not Contain";

        return FormatString.CombineAllString("addr loading "
            , dicClothSpine[key].isLoading.ToString(), ", count "
            , dicClothSpine[key].loadCnt.ToString(), ", valid "
            , dicClothSpine[key].handle.IsValid().ToString());
    }

    /// <summary>
    /// Delivers the cloth texture for a key to the callback, loading it on the first request. A
    /// loaded entry counts one more user and calls back at once; a load in flight queues the
    /// callback, and the count is raised only when it is delivered.
    /// </summary>
    public static void LoadClothSpine(int key, Action<Texture2D> actioncomp)
    {
        if (key < 0)
            return;

        if (dicClothSpine.ContainsKey(key))
        {
            // The callback stays queued until ALoadClothComp runs for this key.
            if (dicClothSpine[key].isLoading)
            {
                clothSpineCompList.Add(new KeyValuePair<int, Action<Texture2D>>(key, actioncomp));
            }
            else
            {
                // Each immediate delivery is one more user that needs a matching
                // ReleaseClothSpine.
                ++dicClothSpine[key].loadCnt;
                actioncomp(dicClothSpine[key].handle.Result);
            }
        }
        else
        {
            // The entry is registered before the load starts, so later requests for the same key
            // find it and queue instead of loading twice.
            dicClothSpine.Add(key, new TorbeLor.jAddrCnt<Texture2D>());
            clothSpineCompList.Add(new KeyValuePair<int, Action<Texture2D>>(key, actioncomp));
            Addressables.LoadAssetAsync<Texture2D>(FormatString.CombineAllString(PathCosCloth, DataHandler.GetCosClothPath(key))).Completed += ALoadClothComp;
        }
    }

    /// <summary>
    /// Calls back only when the texture is already loaded; it does nothing for an unknown or
    /// still-loading key and does not change the user count.
    /// </summary>
    public static void LoadClothSpineSoon(int key, Action<Texture2D> actioncomp)
    {
        if (key < 0) return; 
        if (!dicClothSpine.ContainsKey(key)) return;
        if (dicClothSpine[key].isLoading) return;
        actioncomp(dicClothSpine[key].handle.Result);
    }

    /// <summary>
    /// Adds a user to an existing entry without a callback; unknown keys are ignored.
    /// </summary>
    public static void LoadClothAdd(int key)
    {
        if (dicClothSpine.ContainsKey(key))
        {
            ++dicClothSpine[key].loadCnt;
        }
    }

    /// <summary>
    /// Completion for every cloth load: finds the entry from the texture's name, stores the handle,
    /// and delivers the texture to each queued callback for that key.
    /// </summary>
    private static void ALoadClothComp(AsyncOperationHandle<Texture2D> obj)
    {
        // The key is recovered by deleting every "c" from the texture name, so "c15" gives 15; a
        // name with any other non-digit text makes int.Parse throw.
        int ikey = int.Parse(obj.Result.name.Replace("c", ""));
        if (dicClothSpine.ContainsKey(ikey))
        {
            dicClothSpine[ikey].handle = obj;
            dicClothSpine[ikey].isLoading = false;
            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            for (int i = clothSpineCompList.Count - 1; i >= 0; --i)
            {
                if (clothSpineCompList[i].Key == ikey)
                {
                    // Queued users are counted here, once per delivered callback, so three queued
                    // requests raise the count by three.
                    ++dicClothSpine[ikey].loadCnt;
                    clothSpineCompList[i].Value(obj.Result);
                    clothSpineCompList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Drops one user of a cloth texture and frees it when no users remain.
    /// </summary>
    public static void ReleaseClothSpine(int key)
    {
        if (dicClothSpine.ContainsKey(key))
        {
            --dicClothSpine[key].loadCnt;
            // While the load is in flight, only the count is lowered; the entry stays so
            // ALoadClothComp can still deliver to the queued callbacks.
            if (dicClothSpine[key].isLoading)
            {
                return;
            }
            // A count of zero or below after loading releases the handle, if it is valid, and
            // removes the entry, so the next request loads again.
            if (dicClothSpine[key].loadCnt <= 0)
            {
                if (dicClothSpine[key].handle.IsValid())
                    Addressables.Release(dicClothSpine[key].handle);
                dicClothSpine.Remove(key);
                SAddUnload();
            }
        }
    }
    #endregion

    #region ADDRESSBLE COSWEAPON
    private const string SkinName = "default";
    private const string SlotNameWeapon = "weapon";
    private const string AtchNameWeapon = "weapon";
    /// <summary>
    /// Index of the weapon slot, set by InitWeaponSkin and used for every skin built by
    /// CreateWeaponSkin.
    /// </summary>
    private static int iSlotIndexWeapon;

    private static Dictionary<int, TorbeLor.jAddrCnt<Sprite>> dicWeaponSpine = new Dictionary<int, TorbeLor.jAddrCnt<Sprite>>();
    /// <summary>
    /// Holds the built skin per weapon key, with null as a placeholder while the sprite is still
    /// loading.
    /// </summary>
    private static Dictionary<int, Skin> dicWeaponSkin = new Dictionary<int, Skin>();
    private static List<KeyValuePair<int, Action<Skin>>> weaponSpineCompList = new List<KeyValuePair<int, Action<Skin>>>();
    private static Material matWeaponBase = null;
    private static Attachment atchWeaponBase = null;

    /// <summary>
    /// Captures the material, the weapon slot index and that slot's "weapon" attachment from the
    /// "default" skin. It has to run before any weapon load completes, because CreateWeaponSkin
    /// clones that attachment.
    /// </summary>
    public static void InitWeaponSkin(Skeleton skeleton, Material mat)
    {
        matWeaponBase = mat;
        var skinBase = skeleton.Data.FindSkin(SkinName);
        iSlotIndexWeapon = skeleton.Data.FindSlot(SlotNameWeapon).Index;
        atchWeaponBase = skinBase.GetAttachment(iSlotIndexWeapon, AtchNameWeapon);
    }

    /// <summary>
    /// Weapon counterpart of LoadClothSpine, with the same counting and queuing, except that
    /// callers receive a Spine skin built from the loaded sprite.
    /// </summary>
    public static void LoadWeaponSpine(int key, Action<Skin> actioncomp)
    {
        if (key < 0)
            return;

        if (dicWeaponSpine.ContainsKey(key))
        {
            if (dicWeaponSpine[key].isLoading)
            {
                weaponSpineCompList.Add(new KeyValuePair<int, Action<Skin>>(key, actioncomp));
            }
            else
            {
                ++dicWeaponSpine[key].loadCnt;
                // A loaded key hands out the stored skin, so every user of one key shares the same
                // Skin object.
                actioncomp(dicWeaponSkin[key]);
            }
        }
        else
        {
            dicWeaponSpine.Add(key, new TorbeLor.jAddrCnt<Sprite>());
            // The null placeholder makes the key exist in both dictionaries, so ReleaseWeaponSpine
            // and the completion can index it.
            dicWeaponSkin.Add(key, null);
            weaponSpineCompList.Add(new KeyValuePair<int, Action<Skin>>(key, actioncomp));
            Addressables.LoadAssetAsync<Sprite>(FormatString.CombineAllString(PathCosWeapon, DataHandler.GetCosWeaponPath(key))).Completed += ALoadWeaponComp;
        }
    }

    public static void LoadWeaponAdd(int key)
    {
        if (dicWeaponSpine.ContainsKey(key))
        {
            ++dicWeaponSpine[key].loadCnt;
        }
    }

    /// <summary>
    /// Completion for every weapon sprite load: builds the skin once, stores the handle, then
    /// delivers the skin to each queued callback for that key.
    /// </summary>
    private static void ALoadWeaponComp(AsyncOperationHandle<Sprite> obj)
    {
        // Every "w" is deleted from the sprite name to get the key, so "w12" gives 12.
        int ikey = int.Parse(obj.Result.name.Replace("w", ""));
        if (dicWeaponSpine.ContainsKey(ikey))
        {
            // The skin is built before the loading flag is cleared, so every callback below
            // receives the finished skin.
            dicWeaponSkin[ikey] = CreateWeaponSkin(obj.Result);
            dicWeaponSpine[ikey].handle = obj;
            dicWeaponSpine[ikey].isLoading = false;
            for (int i = weaponSpineCompList.Count - 1; i >= 0; --i)
            {
                if (weaponSpineCompList[i].Key == ikey)
                {
                    ++dicWeaponSpine[ikey].loadCnt;
                    weaponSpineCompList[i].Value(dicWeaponSkin[ikey]);
                    weaponSpineCompList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Drops one user of a weapon skin and logs the remaining count. The rules for in-flight loads
    /// and reaching zero match ReleaseClothSpine.
    /// </summary>
    public static void ReleaseWeaponSpine(int key)
    {
        if (dicWeaponSpine.ContainsKey(key))
        {
            --dicWeaponSpine[key].loadCnt;
            Debug.LogWarning("ADDR ReleaseWeaponSpine [" + key + "] " + dicWeaponSpine[key].loadCnt);
            if (dicWeaponSpine[key].isLoading)
            {
                return;
            }
            if (dicWeaponSpine[key].loadCnt <= 0)
            {
                // The skin entry goes together with the sprite entry, so a later request rebuilds
                // both.
                dicWeaponSkin.Remove(key);
                if (dicWeaponSpine[key].handle.IsValid())
                    Addressables.Release(dicWeaponSpine[key].handle);
                dicWeaponSpine.Remove(key);
                SAddUnload();
            }
        }
    }
    
    /// <summary>
    /// Builds a one-slot skin named "customskin" whose weapon attachment shows the given sprite.
    /// </summary>
    private static Skin CreateWeaponSkin(Sprite sprwp)
    {
        var skin = new Skin("customskin");
        // Clones the base weapon attachment remapped to the sprite and base material; clone
        // textures use RGBA32 without mipmaps.
        var newAttach = atchWeaponBase.GetRemappedClone(sprwp, matWeaponBase, true, true, false, false, false, TextureFormat.RGBA32, false);
        // If no clone is produced, the skin carries the base attachment unchanged, so the slot
        // still shows the default weapon.
        if (newAttach != null)
            skin.SetAttachment(iSlotIndexWeapon, AtchNameWeapon, newAttach);
        else
            skin.SetAttachment(iSlotIndexWeapon, AtchNameWeapon, atchWeaponBase);

        // Spine's AtlasUtilities cache is cleared after each build.
        AtlasUtilities.ClearCache();
        return skin;
    }
    #endregion

    #region ADDRESSBLE RELIC
    public static SpriteAtlas RelicIcons = null;
    public static AsyncOperationHandle<SpriteAtlas> handleRelicIcons;
    private static void AInitRelicIcon(AsyncOperationHandle<SpriteAtlas> obj)
    {
        RelicIcons = obj.Result;
        handleRelicIcons = obj;
        --I_LoadingCnt;
    }
    public static Sprite GetRelicIcon(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        return RelicIcons.GetSprite(key.ToString());
    }
    #endregion

    #region ADDRESSBLE DungeonPanel
    public static SpriteAtlas DungeonPanel = null;
    public static AsyncOperationHandle<SpriteAtlas> handleDungeonPanel;
    /// <summary>
    /// Number of SAddUnload calls that triggers one Resources.UnloadUnusedAssets.
    /// </summary>
    private const int I_UnloadMax = 30;
    private static int I_UnloadCount = 0;
    private static void AInitDungeonPanel(AsyncOperationHandle<SpriteAtlas> obj)
    {
        DungeonPanel = obj.Result;
        handleDungeonPanel = obj;
        --I_LoadingCnt;
    }
    public static Sprite GetDungeonPanel(int key)
    {
        if (I_LoadingCnt > 0)
            return null;

        return DungeonPanel.GetSprite(key.ToString());
    }
    /// <summary>
    /// Called for each cloth or weapon entry freed: the 30th call since the last reset unloads
    /// unused assets and sets the counter back to zero.
    /// </summary>
    public static void SAddUnload()
    {
        ++I_UnloadCount;
        if (I_UnloadCount >= I_UnloadMax)
        {
            I_UnloadCount = 0;
            Resources.UnloadUnusedAssets();
        }
    }
    /// <summary>
    /// Unloads unused assets at once and restarts the count, so the next automatic unload comes 30
    /// calls later.
    /// </summary>
    public static void SForceUnload()
    {
        I_UnloadCount = 0;
        Resources.UnloadUnusedAssets();
    }
    #endregion
}
