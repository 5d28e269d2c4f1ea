/*
 * Checks connectivity by sending a GET to the configured test URL. The availability check stores
 * its result in CacheAvailableValue, and the speed check turns bytes downloaded over elapsed
 * seconds into bytes per second. IsInternetFastEnough runs both in turn and compares the speed to
 * the configured threshold. Initialization performs one availability check so the cached value is
 * filled in early. With no config, every check returns false or 0 without sending anything or
 * touching the cache.
 */
using System;
using Core.Configs;
using Core.LoopSystem;
using Core.Utils;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace Core.Services
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public sealed class InternetCheckService: Service, IInternetCheckService
    {
        private readonly InternetCheckConfig _internetCheckConfig;
        /// <summary>
        /// Holds the result of the most recent availability check; it stays false until a check
        /// finishes and turns false when the check throws.
        /// </summary>
        public bool CacheAvailableValue { get; private set; }

        public InternetCheckService(CoreConfiguration coreConfiguration)
        {
            _internetCheckConfig = coreConfiguration.InternetCheckConfig;
        }
        
        /// <summary>
        /// A missing config returns false and leaves CacheAvailableValue as it was.
        /// </summary>
        public async UniTask<bool> IsInternetAvailable()
        {
            try
            {
                if (_internetCheckConfig != null)
                {
                    // Moves onto the main thread first, because UnityWebRequest has to be created
                    // and sent from Unity's main thread.
                    await UniTask.SwitchToMainThread();
                    // The using declaration disposes the request when the block ends, on every
                    // path.
                    using var request = UnityWebRequest.Get(_internetCheckConfig.TestUrl);
                    request.timeout = _internetCheckConfig.TimeoutInSeconds;
                    await request.SendWebRequest().ToUniTask();
                    CacheAvailableValue = request.result == UnityWebRequest.Result.Success;
                    return CacheAvailableValue;
                }
            }
            catch (Exception e)
            {
                CustomDebug.Error("Internet check failed: " + e.Message);
                CacheAvailableValue = false;
                return false;
            }
            return false;
        }
        
        public async UniTask<long> CheckInternetSpeed()
        {
            try
            {
                if (_internetCheckConfig != null)
                {
                    await UniTask.SwitchToMainThread();
                    using var request = UnityWebRequest.Get(_internetCheckConfig.TestUrl);
                    request.timeout = _internetCheckConfig.TimeoutInSeconds;
                    // Real time, so a request finishing within one frame or during a pause is still
                    // measured.
                    float startTime = Time.realtimeSinceStartup;
                    await request.SendWebRequest().ToUniTask();
                    float endTime = Time.realtimeSinceStartup;

                    if (request.result != UnityWebRequest.Result.Success)
                    {
                        Debug.LogError("Failed to check internet speed.");
                        return 0;
                    }

                    // Example: 500000 bytes in 0.25 s gives 2000000 bytes per second. The cast to
                    // long drops the fraction.
                    var duration = endTime - startTime;
                    var downloadedBytes = request.downloadedBytes;

                    // Guards the division when no measurable time has passed.
                    if (duration <= 0)
                        return 0;

                    return (long)(downloadedBytes / duration);
                }
            }
            catch (Exception e)
            {
                CustomDebug.Error("Speed check failed: " + e.Message);
                return 0;
            }
            return 0;
        }

        public async UniTask<bool> IsInternetFastEnough()
        {
            // Each part sends its own request to the same URL, so a fast-enough check makes two
            // requests.
            bool isInternetAvailable = await IsInternetAvailable();
            if (isInternetAvailable)
            {
                var downloadingSpeed = await CheckInternetSpeed();
                // The speed must be strictly above the threshold, and a failed speed check yields
                // 0.
                return _internetCheckConfig != null && downloadingSpeed > _internetCheckConfig.MinSpeedThreshold;
            }
            
            return false;
        }

        /// <summary>
        /// Fills CacheAvailableValue during startup; the result itself is not used here.
        /// </summary>
        protected override async UniTask OnInitializeAsync()
        {
            await IsInternetAvailable();
        }
    }
}
