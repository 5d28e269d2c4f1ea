/*
 * Downloads every configured sheet as CSV during initialisation and answers lookups from the
 * parsed copies. The general game table is loaded first, then each other table, one sheet at a
 * time; each result is parsed by SheetData.Parse and stored under its table name and sheet title.
 * A sheet whose download fails or throws is logged and skipped, so later lookups find it not
 * loaded and return an empty list or the default value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.Configs;
using Core.LoopSystem;
using Core.Utils;
using Cysharp.Threading.Tasks;
using UnityEngine.Networking;

namespace Core.Services
{
    public class RemoteConfigurationService : Service, IRemoteConfigurationService
    {
        private readonly RemoteConfig _remoteConfig;
        private readonly Dictionary<(string Table, string Sheet), SheetData> _sheets = new();

        public RemoteConfigurationService(CoreConfiguration coreConfiguration)
        {
            _remoteConfig = coreConfiguration.RemoteConfig;
        }

        protected override async UniTask OnInitializeAsync()
        {
            foreach (var table in _remoteConfig.Tables.Prepend(_remoteConfig.GeneralGameTable))
            {
                foreach (var sheet in table.Sheets)
                {
                    await LoadSheet(table, sheet);
                }
            }
        }

        private async UniTask LoadSheet(Table table, Sheet sheet)
        {
            var url = string.Format(_remoteConfig.UrlPattern, table.Id, sheet.Id);

            try
            {
                using var request = UnityWebRequest.Get(url);
                // UnityWebRequest takes whole seconds, so MaxLoadTime is rounded up: 2.5 becomes
                // 3.
                request.timeout = (int)Math.Ceiling(_remoteConfig.MaxLoadTime);
                await request.SendWebRequest().ToUniTask();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    // A later sheet with the same table name and title replaces an earlier one.
                    _sheets[(table.Name, sheet.Title)] = SheetData.Parse(request.downloadHandler.text);
                    return;
                }

                CustomDebug.Error($"Failed to load sheet {table.Name}/{sheet.Title} from {url}: {request.error}");
            }
            catch (Exception ex)
            {
                CustomDebug.Error($"Failed to load sheet {table.Name}/{sheet.Title} from {url}: {ex.Message}");
            }
        }

        public bool TryGetSheetInTable(string tableName, string listName, out SheetData sheet) =>
            _sheets.TryGetValue((tableName, listName), out sheet);

        public List<T> GetFilledConfig<T>(string tableName, string sheetName) where T : RemoteConfigDto, new()
        {
            if (!TryGetSheetInTable(tableName, sheetName, out var sheet))
            {
                CustomDebug.Error($"Sheet {tableName}/{sheetName} is not loaded.");
                return new List<T>();
            }

            // Each row's cells go to the parser along with the row's key.
            return sheet.ParsedData.Select(row => ConfigParserUtil.ParseConfig<T>(row.Value, row.Key)).ToList();
        }

        public T GetConfigRemoteDto<T>(string idField)
        {
            var table = _remoteConfig.GeneralGameTable;

            // Reads the row keyed by idField in the general table's first sheet, at the column
            // named by GeneralRemoteVersionRow.
            if (TryGetSheetInTable(table.Name, table.Sheets.FirstOrDefault()?.Title, out var sheet) &&
                sheet.ParsedData.TryGetValue(idField, out var row) &&
                row.TryGetValue(_remoteConfig.GeneralRemoteVersionRow, out var value))
            {
                // Converted with the invariant culture, so a cell of 1.5 becomes the float 1.5 in
                // any locale.
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }

            CustomDebug.Error($"Remote value {idField} is not found.");
            return default;
        }
    }
}
