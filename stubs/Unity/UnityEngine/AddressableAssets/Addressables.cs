// Stand-in for UnityEngine.AddressableAssets and ResourceManagement (Addressables): a catalogue of assets the host fills by key.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly Dictionary<string, object> Catalogue = new();

        // HOST: makes an asset loadable under the key.
        public static void Register(string key, object asset)
        {
            lock (Catalogue)
            {
                Catalogue[key] = asset;
            }
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            object asset;
            lock (Catalogue)
            {
                Catalogue.TryGetValue(key?.ToString() ?? "", out asset);
            }
            if (asset is TObject found)
            {
                return new AsyncOperationHandle<TObject>(found, AsyncOperationStatus.Succeeded);
            }
            Debug.LogError($"No asset of type {typeof(TObject)} found for key '{key}'.");
            return new AsyncOperationHandle<TObject>(default, AsyncOperationStatus.Failed);
        }

        // Assets are kept by the catalogue; releasing a handle frees nothing.
        public static void Release(AsyncOperationHandle handle)
        {
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    public readonly struct AsyncOperationHandle<TObject>
    {
        internal AsyncOperationHandle(TObject result, AsyncOperationStatus status)
        {
            Task = System.Threading.Tasks.Task.FromResult(result);
            Status = status;
        }

        public Task<TObject> Task { get; }
        public TObject Result => Task.Result;
        public AsyncOperationStatus Status { get; }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => default;
    }

    // The untyped handle a typed one converts to.
    public readonly struct AsyncOperationHandle
    {
    }
}
