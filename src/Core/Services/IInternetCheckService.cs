/*
 * Connectivity checks: async availability and speed probes, plus a cached availability value read
 * synchronously.
 */
using Cysharp.Threading.Tasks;

namespace Core.Services
{
    public interface IInternetCheckService
    {
        bool CacheAvailableValue { get; }
        UniTask<bool> IsInternetAvailable();
        UniTask<long> CheckInternetSpeed();
        UniTask<bool> IsInternetFastEnough();
    }
}
