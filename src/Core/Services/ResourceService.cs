/*
 * Loads Addressables assets whose address is the full name of the requested type, keeping one
 * handle per address so it can be released later. Loading the same type again releases the earlier
 * handle and stores the new one. ReleaseResource releases and forgets a handle by that same
 * address string.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
namespace Core.Services
{
    public class ResourceService : LoopSystem.Service, IResourceService
    {
        private readonly Dictionary<string, AsyncOperationHandle> _loadedAssets = new();

        /// <summary>
        /// Example: a type Game.Config is loaded from the address "Game.Config".
        /// </summary>
        private string GenerateKey<T>() where T : Object => typeof(T).FullName;

        public async UniTask<T> LoadResourceByTypeAsync<T>() where T : Object
        {
            string key = GenerateKey<T>();
            AsyncOperationHandle<T> handle = Addressables.LoadAssetAsync<T>(key);
            await handle.Task;
            // A handle still held for the key is released, so each load is released once.
            if (_loadedAssets.TryGetValue(key, out var loadedHandle))
            {
                Addressables.Release(loadedHandle);
            }
            _loadedAssets[key] = handle;
            return handle.Result;
        }

        public void ReleaseResource(string key)
        {
            if (_loadedAssets.ContainsKey(key))
            {
                Addressables.Release(_loadedAssets[key]);
                _loadedAssets.Remove(key);
            }
        }
    }
}
