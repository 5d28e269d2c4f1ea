/*
 * Stores save strings in PlayerPrefs, one key per slot, using the same prefix-plus-"save_N" naming
 * as the file storage but without an extension. Each operation runs synchronously and returns an
 * already completed UniTask. Save and delete call PlayerPrefs.Save to write changes at once.
 * Errors are logged and never rethrown, and a missing key loads as an empty string.
 */
using Core.Utils;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Core.Services
{
    public class PlayerPrefsSaveDataStorage : ISaveDataStorage
    {
        private string _prefix = string.Empty;
        
        public void SetupPrefixSaveFileName(string prefix) => _prefix = prefix;

        public UniTask SaveData(int dataIndex, string data)
        {
            // Empty data is skipped silently, with no log, so any existing save for the slot is
            // kept.
            if (string.IsNullOrEmpty(data))
                return UniTask.CompletedTask;

            string key = GetPlayerPrefsKey(dataIndex);

            try
            {
                PlayerPrefs.SetString(key, data);
                // Writes to disk right away instead of waiting for the application to quit.
                PlayerPrefs.Save();
                
                CustomDebug.Log($"[{nameof(PlayerPrefsSaveDataStorage)}]: Save to slot ({dataIndex}) - by key: {key}");
            }
            catch (System.Exception ex)
            {
                CustomDebug.Error($"[{nameof(PlayerPrefsSaveDataStorage)}]: Failed to save data to slot ({dataIndex}): {ex.Message}");
            }
            
            return UniTask.CompletedTask;
        }

        public UniTask DeleteData(int dataIndex)
        {
            string key = GetPlayerPrefsKey(dataIndex);
            
            // A missing key only produces a warning here, not an error.
            if (PlayerPrefs.HasKey(key))
            {
                try
                {
                    PlayerPrefs.DeleteKey(key);
                    PlayerPrefs.Save();
                    CustomDebug.Log($"[{nameof(PlayerPrefsSaveDataStorage)}]: Deleted save at slot ({dataIndex}) - by key: {key}");
                }
                catch (System.Exception ex)
                {
                    CustomDebug.Error($"[{nameof(PlayerPrefsSaveDataStorage)}]: Failed to delete data at slot ({dataIndex}): {ex.Message}");
                }
            }
            else
            {
                CustomDebug.Warning($"[{nameof(PlayerPrefsSaveDataStorage)}]: Save file not found for slot {dataIndex}, nothing to delete");
            }
            
            return UniTask.CompletedTask;
        }

        public UniTask<string> LoadData(int dataIndex)
        {
            string key = GetPlayerPrefsKey(dataIndex);
                
            try
            {
                // HasKey separates a missing slot from a stored value; both cases still return a
                // string.
                if (!PlayerPrefs.HasKey(key))
                {
                    CustomDebug.Warning($"[{nameof(PlayerPrefsSaveDataStorage)}]: Save file not found for slot {dataIndex}");
                    return UniTask.FromResult(string.Empty);
                }
                
                string json = PlayerPrefs.GetString(key);
                
                CustomDebug.Log($"[{nameof(PlayerPrefsSaveDataStorage)}]: Load from slot ({dataIndex}) - by key: {key}");
                return UniTask.FromResult(json);
            }
            catch (System.Exception ex)
            {
                CustomDebug.Error($"[{nameof(PlayerPrefsSaveDataStorage)}]: Failed to load data from slot ({dataIndex}): {ex.Message}");
                return UniTask.FromResult(string.Empty);
            }
        }
        
        public UniTask<bool> HasSave(int dataIndex) =>
            UniTask.FromResult(PlayerPrefs.HasKey(GetPlayerPrefsKey(dataIndex)));

        /// <summary>
        /// Example: prefix "p1_" and slot 2 give the key "p1_save_2".
        /// </summary>
        private string GetPlayerPrefsKey(int slot) => $"{_prefix}save_{slot}";
    }
}
