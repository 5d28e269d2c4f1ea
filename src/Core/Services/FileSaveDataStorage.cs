/*
 * Stores save strings as files, by default one per slot under the app's persistent data path. The
 * int overloads build the path with GetDefaultDirectory and GetDefaultFileName and pass it to the
 * directory/file overloads, so the prefix set by SetupPrefixSaveFileName applies to every later
 * call. Saving skips empty data, creates the directory, and logs then rethrows write errors.
 * Loading returns an empty string for a missing or unreadable file. Deleting logs failures without
 * rethrowing them.
 */
using Cysharp.Threading.Tasks;
using System.IO;
using Core.Utils;
using UnityEngine;

namespace Core.Services
{
    public class FileSaveDataStorage : ISaveDataStorage
    {
        private const string kDefaultSaveDirectory = "/Saves/";
        private const string kSaveFileExtension = ".json";
        private const string kSaveFileNamePrefix = "save_";
        
        /// <summary>
        /// Empty until SetupPrefixSaveFileName is called. It is read each time a file name is
        /// built, so changing it points later saves and loads at other files.
        /// </summary>
        private string _prefix = string.Empty;
        
        public void SetupPrefixSaveFileName(string prefix) => _prefix = prefix;
        
        public async UniTask SaveData(int dataIndex, string data)
        {
            string defaultDirectory = GetDefaultDirectory();
            string defaultFileName = GetDefaultFileName(dataIndex);
            await SaveData(defaultDirectory, defaultFileName, data);
        }

        public async UniTask SaveData(string directory, string fileName, string data)
        {
            // Empty strings are refused as well as null, so a serializer that returns an empty
            // string on failure causes nothing to be written.
            if (string.IsNullOrEmpty(data))
            {
                CustomDebug.Error($"[FileSaveDataStorage]: Data is null, cannot save to {fileName}");
                return;
            }

            try
            {
                CreateSaveDirectory(directory);
                
                var filePath = Path.Combine(directory, fileName);
                await File.WriteAllTextAsync(filePath, data);
                
                CustomDebug.Log($"[FileSaveDataStorage]: Save to ({fileName}) - by path: {filePath}");
            }
            catch (System.Exception ex)
            {
                CustomDebug.Error($"[FileSaveDataStorage]: Failed to save data to ({fileName}): {ex.Message}");
                // Unlike a failed load, a failed write reaches the caller after it is logged.
                throw;
            }
        }

        public async UniTask<string> LoadData(int dataIndex)
        {
            string defaultDirectory = GetDefaultDirectory();
            string defaultFileName = GetDefaultFileName(dataIndex);
            return await LoadData(defaultDirectory, defaultFileName);
        }

        public async UniTask<string> LoadData(string directory, string fileName)
        {
            var filePath = Path.Combine(directory, fileName);
            
            // A missing file returns the same empty string as a read failure, so callers cannot
            // tell the two apart by the result.
            if (!File.Exists(filePath))
            {
                CustomDebug.Warning($"[FileSaveDataStorage]: Save file not found for slot {filePath}");
                return string.Empty;
            }

            try
            {
                string json = await File.ReadAllTextAsync(filePath);
                
                CustomDebug.Log($"[FileSaveDataStorage]: Load from file ({fileName}) - by path: {filePath}");
                return json;
            }
            catch (System.Exception ex)
            {
                CustomDebug.Error($"[FileSaveDataStorage]: Failed to load data from ({fileName}): {ex.Message}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. A missing file is logged as an error; a
        /// delete failure is logged and not rethrown.
        /// </summary>
        public UniTask DeleteData(int dataIndex)
        {
            string defaultFileName = GetDefaultFileName(dataIndex);
            var filePath = Path.Combine(GetDefaultDirectory(), defaultFileName);
            
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                    CustomDebug.Log($"[{nameof(FileSaveDataStorage)}]: Deleted save file at ({dataIndex}) - by path: {filePath}");
                    return UniTask.CompletedTask;
                }
                catch (System.Exception ex)
                {
                    CustomDebug.Error($"[{nameof(FileSaveDataStorage)}]: Failed to delete data at ({dataIndex}): {ex.Message}");
                }
            }
            else
            {
                CustomDebug.Error($"[{nameof(FileSaveDataStorage)}]: Save file not found for {dataIndex}, nothing to delete");
            }
            
            return UniTask.CompletedTask;
        }

        public async UniTask<bool> HasSave(int dataIndex)
        {
            string defaultFileName = GetDefaultFileName(dataIndex);
            var filePath = Path.Combine(GetDefaultDirectory(), defaultFileName);
            bool exists = File.Exists(filePath);
            // This line only makes the method async; the existence check above is synchronous.
            await UniTask.CompletedTask;

            return exists;
        }
        
        /// <summary>
        /// Plain string concatenation: "/Saves/" supplies the separator after persistentDataPath
        /// and a trailing one before the file name.
        /// </summary>
        private string GetDefaultDirectory() =>
            Application.persistentDataPath + kDefaultSaveDirectory;

        /// <summary>
        /// Example: prefix "p1_" and index 3 give "p1_save_3.json"; with no prefix the name is
        /// "save_3.json".
        /// </summary>
        private string GetDefaultFileName(int dataIndex) =>
            _prefix + kSaveFileNamePrefix + dataIndex + kSaveFileExtension;
        
        /// <summary>
        /// CreateDirectory also creates missing parent directories; the Exists check skips the call
        /// when the folder is already there.
        /// </summary>
        private void CreateSaveDirectory(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }
    }
}
