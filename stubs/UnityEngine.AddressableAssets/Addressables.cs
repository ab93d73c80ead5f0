// Stand-in for Unity's Addressables (UnityEngine.AddressableAssets: Addressables, AssetReference, AssetReferenceGameObject): not Unity's code; only the members the game calls. No asset bundles ship: an address loads what Resources holds at that path (a shipped data file, else a blank placeholder of the asked type), a label set loads one blank placeholder; each load completes on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public enum MergeMode
        {
            None = 0,
            UseFirst = 0,
            Union,
            Intersection
        }

        internal static AsyncOperationHandle<T> Run<T>(Func<T> make)
        {
            AsyncOp<T> op = new AsyncOp<T>(make);
            op.Start();
            return new AsyncOperationHandle<T>(op);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) => Run(() => (TObject)Placeholder(typeof(TObject), key?.ToString()));

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback) => LoadAssetsAsync(new[] { key }, callback, MergeMode.None);

        // No asset ships under the labels: one blank placeholder, named after them, stands for what they would load.
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IEnumerable keys, Action<TObject> callback, MergeMode mode)
            => Run<IList<TObject>>(() =>
            {
                var asset = (TObject)Placeholder(typeof(TObject), null);
                if (asset is Object o) o.name = string.Join("+", keys.Cast<object>());
                callback?.Invoke(asset);
                return new List<TObject> { asset };
            });

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.Release();

        // What Resources finds at the key (a shipped data file, else its blank placeholder); a key-less reference gets a blank of its own.
        internal static object Placeholder(Type type, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return type == typeof(GameObject) ? new GameObject("", false, true) { m_Blank = true }
                    : typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type)
                    : Activator.CreateInstance(type, true);
            }
            string ext = System.IO.Path.GetExtension(key);
            return Resources.Load(ext.Length > 0 ? key.Substring(0, key.Length - ext.Length) : key, type) ?? Activator.CreateInstance(type, true);
        }
    }

    [Serializable]
    public class AssetReference
    {
        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            AssetGUID = guid;
        }

        public string AssetGUID { get; private set; } = "";
        public Object Asset { get; private set; }

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            return Addressables.Run(() =>
            {
                TObject asset = (TObject)Addressables.Placeholder(typeof(TObject), AssetGUID);
                Asset = asset as Object;
                return asset;
            });
        }
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT()
        {
        }

        public AssetReferenceT(string guid) : base(guid)
        {
        }

        public AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject()
        {
        }

        public AssetReferenceGameObject(string guid) : base(guid)
        {
        }
    }
}
