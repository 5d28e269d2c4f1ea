/*
 * Access to remote spreadsheet data: typed DTO lists per table sheet, a raw sheet try-get, and a
 * single DTO by id field.
 */
using System.Collections.Generic;
using Core.Configs;
using Cysharp.Threading.Tasks;

namespace Core.Services
{
    public interface IRemoteConfigurationService
    {
        List<T> GetFilledConfig<T>(string tableName, string sheetName) where T : RemoteConfigDto, new();
        bool TryGetSheetInTable(string tableName, string listName, out SheetData sheet);
        T GetConfigRemoteDto<T>(string idField);
    }
}
