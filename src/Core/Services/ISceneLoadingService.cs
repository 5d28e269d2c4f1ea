/*
 * Async scene loading by name, with an optional isUntilContext flag.
 */
using Cysharp.Threading.Tasks;

namespace Core.Services
{
    public interface ISceneLoadingService
    {
        UniTask LoadSceneAsync(string sceneName, bool isUntilContext = true);
    }
}
