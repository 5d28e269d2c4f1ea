/*
 * Chooses a LanguageCode from the device's system language. This happens only on the listed
 * mobile, desktop and WebGL platforms; every other platform gets the caller's default. Known
 * system languages map straight to a code. Anything else falls back to a region check on the
 * current culture name for Kazakh and then Uzbek before using the default.
 */
using System.Globalization;
using UnityEngine;

namespace Core.Services
{
    public static class LanguageDeviceProvider
    {
        public static LanguageCode GetLanguage(LanguageCode defaultCode)
        {
            // Platforms not listed, such as the editor ones, return defaultCode without reading
            // the system language.
            switch (Application.platform)
            {
                // Both mobile platforms use the mobile path.
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer:
                    return GetMobileLanguage(defaultCode);
                // Desktop players and WebGL share the desktop path.
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.WebGLPlayer:
                    return GetDesktopLanguage(defaultCode);
                default:
                    return defaultCode;
            }
        }

        /// <summary>
        /// Gives the same result as GetDesktopLanguage, since both read Application.systemLanguage
        /// and apply the same mapping.
        /// </summary>
        private static LanguageCode GetMobileLanguage(LanguageCode defaultCode)
        {
            return MapSystemLanguageToLanguageCode(Application.systemLanguage, defaultCode);
        }

        private static LanguageCode GetDesktopLanguage(LanguageCode defaultCode)
        {
            return MapSystemLanguageToLanguageCode(Application.systemLanguage, defaultCode);
        }

        /// <summary>
        /// A one-to-one mapping from Unity's SystemLanguage to LanguageCode. No case consults the
        /// culture except the default.
        /// </summary>
        private static LanguageCode MapSystemLanguageToLanguageCode(SystemLanguage systemLanguage, LanguageCode defaultCode)
        {
            switch (systemLanguage)
            {
                case SystemLanguage.Russian:
                    return LanguageCode.ru;
                case SystemLanguage.English:
                    return LanguageCode.en;
                case SystemLanguage.Spanish:
                    return LanguageCode.es;
                case SystemLanguage.Portuguese:
                    return LanguageCode.pt;
                case SystemLanguage.German:
                    return LanguageCode.de;
                case SystemLanguage.French:
                    return LanguageCode.fr;
                case SystemLanguage.Hindi:
                    return LanguageCode.hi;
                case SystemLanguage.Arabic:
                    return LanguageCode.ar;
                // All three Chinese variants collapse into the single zh code.
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    return LanguageCode.zh;
                case SystemLanguage.Italian:
                    return LanguageCode.it;
                case SystemLanguage.Korean:
                    return LanguageCode.ko;
                case SystemLanguage.Japanese:
                    return LanguageCode.ja;
                case SystemLanguage.Turkish:
                    return LanguageCode.tr;
                case SystemLanguage.Indonesian:
                    return LanguageCode.id;
                case SystemLanguage.Polish:
                    return LanguageCode.pl;
                case SystemLanguage.Norwegian:
                    return LanguageCode.no;
                case SystemLanguage.Afrikaans:
                    return LanguageCode.af;
                case SystemLanguage.Catalan:
                    return LanguageCode.ca;
                case SystemLanguage.Czech:
                    return LanguageCode.cs;
                case SystemLanguage.Dutch:
                    return LanguageCode.nl;
                case SystemLanguage.Faroese:
                    return LanguageCode.fo;
                case SystemLanguage.Finnish:
                    return LanguageCode.fi;
                case SystemLanguage.Greek:
                    return LanguageCode.el;
                case SystemLanguage.Hebrew:
                    return LanguageCode.he;
                case SystemLanguage.Hungarian:
                    return LanguageCode.hu;
                case SystemLanguage.Icelandic:
                    // The @ prefix is required because "is" is a C# keyword.
                    return LanguageCode.@is;
                case SystemLanguage.Latvian:
                    return LanguageCode.lv;
                case SystemLanguage.Lithuanian:
                    return LanguageCode.lt;
                case SystemLanguage.Romanian:
                    return LanguageCode.ro;
                // SerboCroatian maps to the Serbian code sr.
                case SystemLanguage.SerboCroatian:
                    return LanguageCode.sr;
                case SystemLanguage.Slovak:
                    return LanguageCode.sk;
                case SystemLanguage.Slovenian:
                    return LanguageCode.sl;
                case SystemLanguage.Swedish:
                    return LanguageCode.sv;
                case SystemLanguage.Thai:
                    return LanguageCode.th;
                case SystemLanguage.Ukrainian:
                    return LanguageCode.uk;
                case SystemLanguage.Vietnamese:
                    return LanguageCode.vi;
                case SystemLanguage.Danish:
                    return LanguageCode.da;
                case SystemLanguage.Estonian:
                    return LanguageCode.et;
                case SystemLanguage.Belarusian:
                    return LanguageCode.be;
                // Reached for any system language without a case, such as Unknown. Example:
                // Unknown with a culture named "kk-KZ" gives kk, while "en-US" gives defaultCode.
                default:
                    // The Kazakh check runs first, so a culture name containing both region
                    // strings resolves to kk.
                    if (IsKazakhRegion())
                    {
                        return LanguageCode.kk;
                    }
                    if (IsUzbekRegion())
                    {
                        return LanguageCode.uz;
                    }

                    return defaultCode;
            }
        }
        
        /// <summary>
        /// String.Contains is an ordinal, case-sensitive match on the culture name, so the match is
        /// on the uppercase region part.
        /// </summary>
        private static bool IsKazakhRegion()
        {
            return CultureInfo.CurrentCulture.Name.Contains("KZ");
        }
        
        private static bool IsUzbekRegion()
        {
            return CultureInfo.CurrentCulture.Name.Contains("UZ");
        }
    }
}
