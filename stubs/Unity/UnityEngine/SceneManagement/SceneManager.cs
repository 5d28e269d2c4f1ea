// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): scenes are builders the host registers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> Scenes = new();

        // HOST: registers the code that builds the named scene's objects.
        public static void RegisterScene(string name, Action build)
        {
            lock (Scenes)
            {
                Scenes[name] = build;
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            void Load()
            {
                try
                {
                    Action build;
                    lock (Scenes)
                    {
                        Scenes.TryGetValue(sceneName ?? "", out build);
                    }
                    // An unknown name logs the error and still completes the returned operation,
                    // where Unity returns null.
                    if (build == null)
                    {
                        Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                        return;
                    }
                    if (mode == LoadSceneMode.Single)
                    {
                        GameObject.DestroyAll(true);
                    }
                    build();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    done.SetResult();
                }
            }
            // With no frame loop, the scene is built before this returns; Unity never finishes an
            // async load inside the call.
            if (Player.HasLoop)
            {
                Player.Post(Load);
            }
            else
            {
                Load();
            }
            return new AsyncOperation(done.Task);
        }
    }
}
