/*
 * Loads a scene by name, then by default waits until the active ServiceContext whose SceneName
 * matches reports IsInitialized. With no matching context, or with isUntilContext false, it
 * returns once loading finishes.
 */
using Core.LoopSystem;
using Cysharp.Threading.Tasks;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace Core.Services
{
    public class SceneLoadingService : Service, ISceneLoadingService
    {
        public async UniTask LoadSceneAsync(string sceneName, bool isUntilContext = true)
        {
            await SceneManager.LoadSceneAsync(sceneName);
            var contexts = Object.FindObjectsByType<ServiceContext>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
            var sceneContext = contexts.FirstOrDefault(x => x.SceneName == sceneName);
            
            if (sceneContext != null && isUntilContext)
                await UniTask.WaitUntil(() => sceneContext.IsInitialized);
        }
    }
}
