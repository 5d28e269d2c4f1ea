// Stand-in for UnityEngine.Application (Unity engine): platform, language, data folder, frame rate and Quit.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        WebGLPlayer
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Belarusian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hindi, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown, ChineseSimplified, ChineseTraditional
    }

    public static class Application
    {
        private const string Languages =
            "af Afrikaans ar Arabic be Belarusian ca Catalan zh ChineseSimplified cs Czech da Danish nl Dutch en English et Estonian "
            + "fo Faroese fi Finnish fr French de German el Greek he Hebrew hi Hindi hu Hungarian is Icelandic id Indonesian "
            + "it Italian ja Japanese ko Korean lv Latvian lt Lithuanian nb Norwegian nn Norwegian no Norwegian pl Polish "
            + "pt Portuguese ro Romanian ru Russian sr SerboCroatian hr SerboCroatian bs SerboCroatian sk Slovak "
            + "sl Slovenian es Spanish sv Swedish th Thai tr Turkish uk Ukrainian vi Vietnamese";
        private static string _persistentDataPath;
        private static volatile bool _quitRequested;

        public static event Action quitting;

        // HOST: the host and tests may point the data folder elsewhere.
        public static string persistentDataPath
        {
            get => _persistentDataPath ??= Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Program");
            set => _persistentDataPath = value;
        }

        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer
            : OperatingSystem.IsAndroid() ? RuntimePlatform.Android
            : OperatingSystem.IsIOS() ? RuntimePlatform.IPhonePlayer
            : OperatingSystem.IsBrowser() ? RuntimePlatform.WebGLPlayer
            : RuntimePlatform.LinuxPlayer;

        public static SystemLanguage systemLanguage
        {
            get
            {
                var words = Languages.Split(' ');
                var code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                // Chinese is reported by its script (simplified unless the culture is a traditional one).
                var name = CultureInfo.CurrentUICulture.Name;
                if (code == "zh" && (name.Contains("Hant") || name.EndsWith("TW") || name.EndsWith("HK") || name.EndsWith("MO")))
                {
                    return SystemLanguage.ChineseTraditional;
                }
                for (var i = 0; i < words.Length; i += 2)
                {
                    if (words[i] == code)
                    {
                        return Enum.Parse<SystemLanguage>(words[i + 1]);
                    }
                }
                return SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Settable, with a fixed default, whereas Unity's version is read-only and comes from the
        /// player settings.
        /// </summary>
        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;

        internal static bool QuitRequested
        {
            get => _quitRequested;
            set => _quitRequested = value;
        }

        /// <summary>
        /// The process keeps running: only the first call sets the flag and raises quitting,
        /// whereas Unity's player shuts down.
        /// </summary>
        public static void Quit()
        {
            if (!_quitRequested)
            {
                _quitRequested = true;
                quitting?.Invoke();
            }
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    /// <summary>
    /// Unlike Unity's Camera, this one has no members.
    /// </summary>
    public sealed class Camera : Behaviour
    {
    }
}
