// Stand-in for spine-unity (Spine.Unity; no skeleton data here): components holding a placeholder skeleton and an AnimationState ticked from Update with their timeScale.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData data;

        /// <summary>
        /// The quiet flag is ignored and the data is an empty placeholder named after the asset,
        /// not read from a skeleton file as in spine-unity.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (data == null) data = new SkeletonData { Name = name };
            return data;
        }

        public void Clear()
        {
            data = null;
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        [NonSerialized] public Skeleton skeleton;
        [NonSerialized] public bool valid;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void Awake()
        {
            Initialize(false);
        }

        /// <summary>
        /// A missing data asset still gives a placeholder skeleton and valid set to true, where
        /// spine-unity leaves the renderer invalid.
        /// </summary>
        public virtual void Initialize(bool overwrite, bool quiet = false)
        {
            if (valid && !overwrite) return;
            skeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(quiet) : null);
            valid = true;
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1f;
        [NonSerialized] public Spine.AnimationState state;

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public string AnimationName
        {
            get
            {
                var entry = AnimationState.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
        }

        public override void Initialize(bool overwrite, bool quiet = false)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite, quiet);
            state = new Spine.AnimationState();
        }

        public void ClearState()
        {
            if (state != null) state.ClearTracks();
        }

        // The engine's per-frame message.
        protected virtual void Update()
        {
            Update(Time.deltaTime);
        }

        /// <summary>
        /// Only advances the animation state; spine-unity also applies it to the skeleton and
        /// updates world transforms.
        /// </summary>
        public virtual void Update(float deltaTime)
        {
            Initialize(false);
            state.Update(deltaTime * timeScale);
        }
    }

    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        [NonSerialized] Skeleton skeleton;
        [NonSerialized] Spine.AnimationState state;

        public Texture OverrideTexture { get; set; }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            skeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : null);
            state = new Spine.AnimationState();
        }

        protected virtual void Update()
        {
            Update(Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            Initialize(false);
            state.Update(deltaTime * timeScale);
        }
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Slot slot, Color color)
        {
            slot.R = color.r;
            slot.G = color.g;
            slot.B = color.b;
            slot.A = color.a;
        }

        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }
    }
}

namespace Spine.Unity.AttachmentTools
{
    /// <summary>No atlases here: remapping and repacking return copies of their inputs.</summary>
    public static class AtlasUtilities
    {
        public static void ClearCache()
        {
        }

        public static Attachment GetRemappedClone(this Attachment o, Sprite sprite, Material sourceMaterial, bool premultiplyAlpha = true,
            bool cloneMeshAsLinked = true, bool useOriginalRegionSize = false, bool pivotShiftsMeshUVCoords = true,
            bool useOriginalRegionScale = false, TextureFormat pmaCloneTextureFormat = TextureFormat.RGBA32, bool pmaCloneMipmaps = false)
        {
            return new Attachment(o != null ? o.Name : (sprite != null ? sprite.name : null));
        }

        public static Skin GetRepackedSkin(this Skin o, string newName, Material materialPropertySource, out Material outputMaterial,
            out Texture2D outputTexture, int maxAtlasSize = 1024, int padding = 2, TextureFormat textureFormat = TextureFormat.RGBA32,
            bool mipmaps = false, bool useOriginalNonrenderables = true, bool clearCache = false)
        {
            outputMaterial = materialPropertySource;
            outputTexture = null;
            return o == null ? new Skin(newName) : o.CopyAs(newName);
        }
    }
}
