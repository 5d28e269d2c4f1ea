/*
 * Sets a TextMeshPro label's text once at Awake from a localization key, which can be taken from
 * the label's initial text. By default it hands the key, table and font flag to the global
 * localization service. In local-only mode it looks the text up in the assigned config for the
 * device language.
 */
using GameCore.Configs;
using GameCore.LoopSystem;
using NaughtyAttributes;
using TMPro;
using UnityEngine;

/// <summary>
/// Компонент для перевода текста
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public sealed class TMPTextTranslator : MonoBehaviour
{
    [SerializeField] private string _localizationKey = string.Empty;
    private TextMeshProUGUI _text;

    [Tooltip("At startup, id will be taken from the property (text) of the TMP text or text component")]
    [Space(10)]
    [SerializeField] private bool _getIdFromText;
    [SerializeField] private bool _isChangedFont = true;
    [SerializeField] private LocalizationTable _localizationTable;
    [SerializeField] private bool _isOnlyLocalTranslate;
    [ShowIf(nameof(_isOnlyLocalTranslate))]
    [SerializeField] private LocalizationConfig _localizationConfig;

    private void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
        
        if (_getIdFromText)
        {
            _localizationKey = _text.text;
        }

        if (_isOnlyLocalTranslate == false)
        {
            GameCoreServiceContainer.LocalizationService
                .TranslateTextByKey(_localizationKey, _text, _isChangedFont, _localizationTable);

            return;
        }

        // In local-only mode with no config assigned, the label keeps its text.
        if (_localizationConfig != null)
        {
            // The config's default language code is passed to the device-language lookup, and the
            // resulting code selects both the text and the font.
            var currentLanguageCode = Core.Services.LanguageDeviceProvider.
                GetLanguage(_localizationConfig.DefaultLanguage.LanguageCode);
            _text.text = _localizationConfig.GetLocalizedText(_localizationKey, currentLanguageCode);
            if (_isChangedFont == false) return;
            var language = _localizationConfig.LanguageGames
                .Find(l => l.LanguageCode == currentLanguageCode);
            if (language != null && language.FontAsset != null)
            {
                _text.font = language.FontAsset;
            }
        }
    }
}
