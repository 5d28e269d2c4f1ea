/*
 * Localization contract with a reactive current language and a list of available ones. Text can be
 * translated once into a string, written into a TextMeshPro label, or delivered through a callback
 * tied to a CompositeDisposable. Each option takes formatting args and a table that defaults to
 * Main.
 */
using System;
using System.Collections.Generic;
using GameCore.Configs;
using TMPro;
using UniRx;

namespace GameCore.Services
{
    public interface ILocalizationService
    {
        IReactiveProperty<Language> CurrentLanguage { get; }
        
        IReadOnlyList<Language> LanguageAvailable { get; }

        void ChangeLanguage(string id);
        void ChangeLanguage(Language newLanguage);
        
        void TranslateTextByKey(string key, TextMeshProUGUI textMeshProUGUI, bool isChangedFont = true, LocalizationTable localizationTable = LocalizationTable.Main, params object[] args);
        void TranslateByKey(string key, Action<string> onLanguageChanged, CompositeDisposable compositeDisposable, LocalizationTable localizationTable = LocalizationTable.Main, params object[] args);
        string Translate(string key, LocalizationTable localizationTable = LocalizationTable.Main, params object[] args);
    }
}
