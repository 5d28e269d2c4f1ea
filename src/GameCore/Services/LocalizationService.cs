using System;
using System.Collections.Generic;
using Core.LoopSystem;
using Core.Services;
using Core.Utils;
using Cysharp.Threading.Tasks;
using GameCore.Configs;
using TMPro;
using UniRx;
using UnityEngine;

namespace GameCore.Services
{
    /// <summary>
    /// Reads translation sheets from remote configuration during initialization, picks the device
    /// language if the sheets mark it available, and re-translates subscribed text when
    /// CurrentLanguage changes.
    /// </summary>
    public sealed class LocalizationService : Service, ILocalizationService
    {
        private const string LIST_NAME_AVAILABLE = "available_translate_language";
        
        private readonly GameCoreConfiguration _gameCoreConfiguration;
        private readonly IRemoteConfigurationService _remoteConfigurationService;
        private readonly LocalizationConfig _localizationConfig;
        private readonly IReactiveProperty<Language> _currentLanguage;
        public IReadOnlyList<Language> LanguageAvailable => _languageAvailable;
        public IReactiveProperty<Language> CurrentLanguage => _currentLanguage;

        private readonly List<Language> _languageAvailable = new();
       
        private Dictionary<LocalizationTable, SheetData> _dictionaryLocalization = new();
        private SheetData _dictionaryAvailableLanguage;
        private HashSet<GameObject> _subscribedObjects = new();

        public LocalizationService(GameCoreConfiguration gameCoreConfiguration, IRemoteConfigurationService remoteConfigurationService)
        {
            _gameCoreConfiguration = gameCoreConfiguration;
            _localizationConfig = _gameCoreConfiguration.LocalizationConfig;
            _currentLanguage = new ReactiveProperty<Language>(_localizationConfig.DefaultLanguage);
            _remoteConfigurationService = remoteConfigurationService;
        }

        /// <summary>
        /// Changes the language to the specified language identifier.
        /// </summary>
        /// <param name="id">The identifier of the language to change to.</param>
        public void ChangeLanguage(string id)
        {
            // The id must match a LanguageCode member name. The Language built from it carries
            // only the code, so any other fields keep their defaults.
            if(!Enum.TryParse(id, out LanguageCode code))
            {
                CustomDebug.Error("Invalid language code: " + id);
                return;
            }
           
            ChangeLanguage(new Language() { LanguageCode = code });
        }
        
        /// <summary>
        /// Changes the language to the specified new language.
        /// </summary>
        /// <param name="newLanguage">The languages to change to.</param>
        public void ChangeLanguage(Language newLanguage)
        {
            // Languages compare by code only, so switching to the same code emits nothing to
            // subscribers.
            if (_currentLanguage.Value.LanguageCode == newLanguage.LanguageCode)
            {
                return;
            }
            
            _currentLanguage.Value = newLanguage;
        }
        
        /// <summary>
        /// Translates the specified key into the current language and returns the translated string.
        /// </summary>
        /// <param name="key">The key to be translated.</param>
        /// <param name="args">Any additional arguments to be used in the translation.</param>
        /// <returns>The translated string based on the key and the current language.</returns>
        public string Translate(string key, LocalizationTable localizationTable = LocalizationTable.Main, params object[] args)
        {
            return GetTranslation(key, localizationTable, args);
        }

        public void TranslateByKey(string key, Action<string> onLanguageChanged, CompositeDisposable compositeDisposable, LocalizationTable localizationTable = LocalizationTable.Main, params object[] args)
        {
            // ReactiveProperty emits its current value on subscribe, so the callback runs once
            // right away and again on every language change.
            CurrentLanguage.Subscribe(_ =>
            {
                onLanguageChanged.Invoke(Translate(key, localizationTable, args));
            }).AddTo(compositeDisposable);
        }
    
        /// <summary>
        /// Translates the text contained in the specified TextMeshProUGUI component and updates it with the translated text.
        /// </summary>
        /// <param name="textMeshProUGUI">The TextMeshProUGUI component containing the text to be translated.</param>
        /// <param name="localizationTable"></param>
        /// <param name="args">Additional arguments to be used in the translation process.</param>
        public void TranslateTextByKey(string key, TextMeshProUGUI textMeshProUGUI, 
            bool isChangedFont = true, LocalizationTable localizationTable = LocalizationTable.Main, params object[] args)
        {
            textMeshProUGUI.text = GetTranslation(key, localizationTable, args);

            if (isChangedFont)
                textMeshProUGUI.font = _currentLanguage.Value.FontAsset;
            
            // Only the first call for a given GameObject subscribes. Later calls update the text
            // once with their own key, but language changes re-run the first call's key and args.
            // The subscription ends when the GameObject is destroyed, and destroyed objects are
            // dropped from the set here.
            _subscribedObjects.RemoveWhere(subscribed => subscribed == null);
            if (!_subscribedObjects.Contains(textMeshProUGUI.gameObject))
            {
                CurrentLanguage.Subscribe(_ =>
                {
                    textMeshProUGUI.text = GetTranslation(key, localizationTable, args);

                    // A language given by its code alone has no font, so the current one stays.
                    if (isChangedFont && _currentLanguage.Value.FontAsset != null)
                        textMeshProUGUI.font = _currentLanguage.Value.FontAsset;
                }).AddTo(textMeshProUGUI.gameObject);
                
                _subscribedObjects.Add(textMeshProUGUI.gameObject);
            }
        }

        protected override UniTask OnInitializeAsync()
        {
            Construct();

            return base.OnInitializeAsync();
        }

        private void Construct()
        {
            // A missing sheet is only logged. Its table stays absent from the dictionary.
            foreach (var tableConfig in _localizationConfig.TableLocalizationConfigs)
            {
                if (_remoteConfigurationService.TryGetSheetInTable(_localizationConfig.NameTable, tableConfig.ListName, out var sheetData))
                {
                    _dictionaryLocalization.TryAdd(tableConfig.LocalizationTable, sheetData);
                }
                else
                {
                    CustomDebug.Error($"List {tableConfig.ListName} is empty");
                }
            }
            
            if (_remoteConfigurationService.TryGetSheetInTable(_localizationConfig.NameTable, LIST_NAME_AVAILABLE, out var sheetAvailableLanguage))
            {
                _dictionaryAvailableLanguage = sheetAvailableLanguage;
            }
            else
            {
                CustomDebug.Error($"List {LIST_NAME_AVAILABLE} is empty");
            }
            
            // The device language counts only if it is listed in LanguageGames and marked
            // available. Otherwise the language stays at the configured default.
            var deviceLanguageCode = LanguageDeviceProvider.GetLanguage(_localizationConfig.DefaultLanguage.LanguageCode);

            foreach (var language in _gameCoreConfiguration.LocalizationConfig.LanguageGames)
            {
                // Languages are matched by their ToString value against the ids in the
                // availability sheet.
                if (HasThereTranslation(language.ToString()))
                {
                    if (deviceLanguageCode == language.LanguageCode)
                    {
                        // This sets the value directly instead of going through ChangeLanguage.
                        // Subscribers created later still see it because the property replays its
                        // current value.
                        _currentLanguage.Value = language;
                    }

                    _languageAvailable.Add(language);
                }
            }
        }
        
        /// <summary>
        /// Gets the translation for the given key, using the current language and any additional arguments. If the translation is not found, a default translation is returned.
        /// </summary>
        /// <param name="key">The key to lookup for translation.</param>
        /// <param name="args">Additional arguments to be inserted into the translated string.</param>
        /// <returns>The translated string, or "[key]" if the translation is not found.</returns>
        private string GetTranslation(string key, LocalizationTable localizationTable, object[] args)
        {
            var currentLanguageCode = CurrentLanguage.ToString();
            var defaultLanguageCode = _localizationConfig.DefaultLanguage.ToString();

            // Fallback order: current language, then the default language, then "[key]". For
            // example, a missing key "play", or a table whose sheet is missing, gives "[play]".
            if (!_dictionaryLocalization.ContainsKey(localizationTable) || !_dictionaryLocalization[localizationTable].ParsedData.ContainsKey(key))
            {
                CustomDebug.Warning($"Translate (in code country: '{currentLanguageCode}') not found, text replaced to [{key}] ");
                return $"[{key}]";
            }
            
            var translation = _dictionaryLocalization[localizationTable].ParsedData[key].ContainsKey(currentLanguageCode) ? _dictionaryLocalization[localizationTable].ParsedData[key][currentLanguageCode] : string.Empty;

            if (string.IsNullOrEmpty(translation))
            {
                CustomDebug.Warning($"Translation not found: {key} ({currentLanguageCode}).");
                if (_dictionaryLocalization[localizationTable].ParsedData[key].ContainsKey(defaultLanguageCode))
                {
                    translation = _dictionaryLocalization[localizationTable].ParsedData[key][defaultLanguageCode];
                }
                else
                {
                    translation = $"[{key}]";
                }
            }

            // string.Format runs only when args are passed, so text with literal braces is safe
            // without args. With args, the text must hold valid placeholders or Format throws.
            if (args != null && args.Length > 0)
            {
                return string.Format(translation, args);
            }

            return translation;
        }
        
        private bool HasThereTranslation(string id)
        {
            if (_dictionaryAvailableLanguage == null || !_dictionaryAvailableLanguage.ParsedData.ContainsKey(id))
            {
                CustomDebug.Error($"Language not found: value");
                return false;
            }
            
            var valuesTranslationAvailable = _dictionaryAvailableLanguage.ParsedData[id].ContainsKey("value")
                ? _dictionaryAvailableLanguage.ParsedData[id]["value"]
                : null;

            // An absent, empty or non-boolean "value" cell counts as unavailable.
            if (string.IsNullOrEmpty(valuesTranslationAvailable))
            {
                return false;
            }

            if (bool.TryParse(valuesTranslationAvailable, out var available))
            {
                return available;
            }

            return false;
        }
    }
}
