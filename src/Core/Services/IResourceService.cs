/*
 * Async loading of Unity assets chosen by type, and release by key.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Core.Services
{
    public interface IResourceService
    {
        UniTask<T> LoadResourceByTypeAsync<T>() where T : UnityEngine.Object;

        void ReleaseResource(string key);
    }
}
