/*
 * Serializable localization data: translations per key by LanguageCode, the selectable languages
 * with their font and sprite, and table references. GetLocalizedText searches the entries for an
 * exact key, then that entry for the language code, and otherwise falls back to returning the key
 * itself with a warning.
 */
using System.Collections.Generic;
using Core.Configs;
using Core.Services;
using TMPro;
using UnityEngine;

#nullable enable

namespace GameCore.Configs
{
    [System.Serializable]
    public class TranslationPair
    {
        public LanguageCode LanguageCode;
        public string Translation;
    }

    [System.Serializable]
    public class LocalizationEntry
    {
        public string Key;
        public List<TranslationPair> Translations = new();
    }

    [System.Serializable]
    public class Language
    {
        public LanguageCode LanguageCode;
        public TMP_FontAsset FontAsset;
        public Sprite Sprite;

        /// <summary>
        /// Shows the language by its enum name.
        /// </summary>
        public override string ToString() => LanguageCode.ToString();
    }

    [System.Serializable]
    public class TableLocalizationConfig
    {
        public LocalizationTable LocalizationTable;
        public string ListName = string.Empty;
    }

    [CreateAssetMenu(menuName = AssetMenuPaths.GameConfigurations + nameof(LocalizationConfig), fileName = nameof(LocalizationConfig))]
    public class LocalizationConfig : Config
    {
        public Language DefaultLanguage;
        public List<Language> LanguageGames;
        public List<TableLocalizationConfig> TableLocalizationConfigs = new();
        public string NameTable = string.Empty;
        public List<LocalizationEntry> LocalizationEntries = new();

        public string GetLocalizedText(string key, LanguageCode languageCode)
        {
            // Keys compare case-sensitively; if a key is listed twice, only its first entry is
            // used.
            var entry = LocalizationEntries.Find(e => e.Key == key);
            if (entry != null)
            {
                // The first pair with a matching code wins.
                var translation = entry.Translations.Find(t => t.LanguageCode == languageCode);
                if (translation != null)
                {
                    return translation.Translation;
                }
            }

            Debug.LogWarning($"Translation not found for key: {key} and language: {languageCode}");
            // A key with no entry, or with no pair for this language, comes back unchanged, so
            // missing text shows up as the raw key.
            return key;
        }
    }
}
