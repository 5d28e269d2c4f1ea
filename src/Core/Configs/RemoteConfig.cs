/*
 * Config asset describing where remote spreadsheet data comes from: a general game table, further
 * tables, a URL pattern, a load timeout and several flags.
 */
using System.Collections.Generic;
using Core.Services;
using UnityEngine;

namespace Core.Configs
{
    [CreateAssetMenu(menuName = AssetMenuPaths.GameConfigurations + nameof(RemoteConfig), fileName = nameof(RemoteConfig))]
    public class RemoteConfig : Config
    {
        public const string GeneralGameTableName = "Game_Config";
        public const string GeneralSheetName = "general";

        public Table GeneralGameTable;
        public string GeneralRemoteVersionRow = "value";
        public string GeneralRemoteVersionKey = "remote_data_version";
        public bool IsLoadFromAbTests;
        public Object FolderForCsv;
        
        void OnValidate() 
        {
            // OnValidate runs in the editor when the asset changes. A name that differs from the
            // expected one replaces the whole table, dropping its id and sheets, and leaves a
            // single general sheet with id 0.
            if (GeneralGameTable.Name != GeneralGameTableName)
                GeneralGameTable = new Table
                {
                    Id = "",
                    Name = GeneralGameTableName,
                    Sheets = new List<Sheet>
                    {
                        new Sheet { Title = GeneralSheetName, Id = 0 }
                    }
                };
        }
        /// <summary>
        /// Formatted with a spreadsheet id as {0} and a sheet gid as {1}, giving a CSV export
        /// address.
        /// </summary>
        public string UrlPattern = "https://docs.google.com/spreadsheets/d/{0}/export?format=csv&gid={1}";
        public double MaxLoadTime = 5;

        public List<Table> Tables = new();
        
        public bool IsDeletePrefs = true;
    }
}
