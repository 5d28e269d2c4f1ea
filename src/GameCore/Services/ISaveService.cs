/*
 * Save contracts: models write into and read from a save info object. The service saves, loads,
 * deletes and inspects numbered save slots, switches the current cache slot and exposes an
 * OnDeletedSave event.
 */
using System;
using Cysharp.Threading.Tasks;

namespace GameCore.Services
{
    public interface ISavableModel<in T> where T : class
    {
        void Save(T info);
        void Load(T info);
    }

    public interface ISaveService
    {
        UniTask SaveGame();
        event Action OnDeletedSave;
        int CountSaveSlots { get; }

        bool HasSaves();
        UniTask<bool> HasSave(int slot);

        UniTask LoadGame();
        UniTask DeleteSave(int slot);
        UniTask LoadGame(int saveSlotIndex);

        void ChangeCurrentCacheSlot(uint indexSlot);

        SaveSlot GetSaveInSlot(int slot);
        int GetLastSaveSlot();
    }
}
