using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
namespace Core.Services
{
    public class ResourceService : LoopSystem.Service, IResourceService
    {
        private readonly Dictionary<string, object> _loadedAssets = new();

        private string GenerateKey<T>() where T : Object => typeof(T).FullName;

        public async UniTask<T> LoadResourceByTypeAsync<T>() where T : Object
        {
            string key = GenerateKey<T>();
            AsyncOperationHandle<T> handle = Addressables.LoadAssetAsync<T>(key);
            await handle.Task;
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
