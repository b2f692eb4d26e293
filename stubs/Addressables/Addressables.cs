// Stand-in for Unity Addressables (no asset host or bundles here): every load and download completes on a later frame, a load with a blank placeholder of the requested type.
using System;
using System.Collections.Generic;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    // The shared state behind the handle structs.
    internal class AsyncOp
    {
        internal object result;
        internal bool done;
        internal bool released;
        internal Action<AsyncOp> completed;

        internal void Finish(object value)
        {
            result = value;
            done = true;
            var cb = completed;
            completed = null;
            if (cb == null) return;
            try
            {
                cb(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal void AddCompleted(Action<AsyncOp> cb)
        {
            if (cb == null) return;
            // Like Addressables, a handler added after completion still runs, on the next frame.
            if (done) UnityStandIn.EngineLoop.NextFrame(() => cb(this));
            else completed += cb;
        }
    }

    public struct AsyncOperationHandle
    {
        internal AsyncOp op;

        internal AsyncOperationHandle(AsyncOp op)
        {
            this.op = op;
        }

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                if (op == null) return;
                op.AddCompleted(o => value(new AsyncOperationHandle(o)));
            }
            // Removing a handler does nothing in this stub, unlike Addressables, which drops it.
            remove { }
        }

        public object Result { get { return op != null ? op.result : null; } }
        public bool IsDone { get { return op != null && op.done; } }
        public AsyncOperationStatus Status { get { return IsDone ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.None; } }
        public float PercentComplete { get { return IsDone ? 1f : 0f; } }

        public bool IsValid()
        {
            return op != null && !op.released;
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal AsyncOp op;

        internal AsyncOperationHandle(AsyncOp op)
        {
            this.op = op;
        }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (op == null) return;
                op.AddCompleted(o => value(new AsyncOperationHandle<TObject>(o)));
            }
            remove { }
        }

        public TObject Result { get { return op != null && op.result is TObject t ? t : default(TObject); } }
        public bool IsDone { get { return op != null && op.done; } }
        public AsyncOperationStatus Status { get { return IsDone ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.None; } }
        public float PercentComplete { get { return IsDone ? 1f : 0f; } }

        public bool IsValid()
        {
            return op != null && !op.released;
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h)
        {
            return new AsyncOperationHandle(h.op);
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
        string InternalId { get; }
        Type ResourceType { get; }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        // Every key resolves: the stand-in serves a placeholder for anything asked for.
        sealed class Location : IResourceLocation
        {
            public string PrimaryKey { get; set; }
            public string InternalId { get; set; }
            public Type ResourceType { get; set; }
        }

        sealed class Locator : IResourceLocator
        {
            public bool Locate(object key, Type type, out IList<IResourceLocation> locations)
            {
                string k = key != null ? key.ToString() : null;
                locations = new List<IResourceLocation> { new Location { PrimaryKey = k, InternalId = k, ResourceType = type ?? typeof(object) } };
                return key != null;
            }
        }

        static readonly IResourceLocator[] locators = { new Locator() };

        public static IEnumerable<IResourceLocator> ResourceLocators { get { return locators; } }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var op = new AsyncOp();
            // Every load succeeds on the next frame, even for a key with no asset, where
            // Addressables reports Failed. Status here is never Failed.
            UnityStandIn.EngineLoop.NextFrame(() => op.Finish(Placeholder(typeof(TObject), key)));
            return new AsyncOperationHandle<TObject>(op);
        }

        /// <summary>Nothing to download here: completes on the next frame.</summary>
        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false)
        {
            // autoReleaseHandle is ignored, so the handle stays valid after completion.
            // Addressables releases it when the flag is true.
            var op = new AsyncOp();
            UnityStandIn.EngineLoop.NextFrame(() => op.Finish(null));
            return new AsyncOperationHandle(op);
        }

        public static void Release(AsyncOperationHandle handle)
        {
            // Only marks the handle invalid. Addressables also lowers the asset's reference count
            // and may unload it.
            if (handle.op != null) handle.op.released = true;
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            if (handle.op != null) handle.op.released = true;
        }

        /// <summary>
        /// Does nothing here. Addressables releases the load that gave obj.
        /// </summary>
        public static void Release<TObject>(TObject obj)
        {
        }

        // A blank object of the requested type named after the key's file name, as Unity names a loaded asset.
        static object Placeholder(Type type, object key)
        {
            string path = key != null ? key.ToString() : "";
            string name = System.IO.Path.GetFileNameWithoutExtension(path);
            if (type == typeof(GameObject)) return UnityStandIn.EngineLoop.CreatePrefab(name);
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
            Object o;
            try
            {
                o = (Object)Activator.CreateInstance(type, true);
            }
            catch (Exception)
            {
                return null;
            }
            o.name = name;
            return o;
        }
    }
}
