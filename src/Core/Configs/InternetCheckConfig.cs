/*
 * Settings asset for the internet check: a URL to probe, a timeout in seconds and a minimum speed
 * in bytes per second. Field initializers only seed new assets; serialized values override them.
 */
using UnityEngine;

namespace Core.Configs
{
    [CreateAssetMenu(menuName = AssetMenuPaths.GameConfigurations + nameof(InternetCheckConfig), fileName = nameof(InternetCheckConfig))]
    public class InternetCheckConfig : Config
    {
        public string TestUrl = "https://www.google.com";
        public int TimeoutInSeconds = 5;
        public long MinSpeedThreshold = 25600; // 25 KB/s
    }
}
