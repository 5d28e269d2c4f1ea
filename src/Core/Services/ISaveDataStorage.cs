/*
 * Async storage of save strings in integer-indexed slots, with a settable save-file name prefix.
 */
using Cysharp.Threading.Tasks;

namespace Core.Services
{
    public interface ISaveDataStorage
    {
        void SetupPrefixSaveFileName(string prefix);
        UniTask SaveData(int dataIndex, string data);
        UniTask<string> LoadData(int dataIndex);
        UniTask DeleteData(int dataIndex);
        UniTask<bool> HasSave(int dataIndex);
    }
}
