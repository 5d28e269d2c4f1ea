using System;
using System.Linq;
using Core.LoopSystem;
using Core.Services;
using Core.Utils;
using Cysharp.Threading.Tasks;

namespace GameCore.Services
{
	/// <summary>
	/// Each slot i keeps its game data under storage key i and its slot details under key 1024 + i.
	/// </summary>
	public class SaveService : Service, ISaveService
	{
		private readonly IRemoteConfigurationService _configsService;
		private int _totalSaveSlots = 4;
		/// <summary>
		/// 1 &lt;&lt; 10 = 1024, so slot 2's details are stored at 1026. Slot counts must stay
		/// below 1024 so these keys never meet the game data keys.
		/// </summary>
		private const int BitShiftForSlotSave = 10;

		private readonly ISaveDataStorage _saveDataStorage;
		private readonly ISerializer _serializer;

		public event Action OnDeletedSave;

		public GameModel GameModel { get; private set; } = new();
		public SettingsModel SettingsModel { get; private set; } = new();

		public int CountSaveSlots => _saveSlots.Length;

		private SaveSlot[] _saveSlots;
		private SaveSlot _currentCacheSlot;
		/// <summary>
		/// This throws until OnInitializeAsync has picked a cache slot.
		/// </summary>
		private int CurrentCacheSlotIndex => _currentCacheSlot.SlotIndex;

		private bool _savingInProcess;
		private bool _loadingInProcess;
		private bool _deleteInProcess;

		public SaveService(ISaveDataStorage saveDataStorage, ISerializer serializer,
			IRemoteConfigurationService configsService)
		{
			_configsService = configsService;
			
			_saveDataStorage = saveDataStorage;
			_serializer = serializer;
		}

		/// <summary>
		/// Retrieves the index of the last save slot that had a save.
		/// </summary>
		/// <returns>
		/// The index of the last save slot that had a save.
		/// Returns -1 if there are no save slots with saves.
		/// </returns>
		public int GetLastSaveSlot()
		{
			// Slots order by SaveDate, so this returns the most recently saved slot. It returns -1
			// when none has a save.
			return _saveSlots.Where(slot => slot.HasSave)
				.OrderByDescending(slot => slot)
				.FirstOrDefault()?.SlotIndex ?? -1;
		}

		/// <summary>
		/// Retrieves a save slot from the list of save slots based on the given index.
		/// </summary>
		/// <param name="slot">The index of the save slot to retrieve.</param>
		/// <returns>The save slot at the specified index.</returns>
		public SaveSlot GetSaveInSlot(int slot)
		{
			return _saveSlots[slot];
		}

		/// <summary>
		/// Changes the current cache slot to the specified index slot.
		/// </summary>
		/// <param name="indexSlot">The index of the slot to change to.</param>
		public void ChangeCurrentCacheSlot(uint indexSlot)
		{
			_currentCacheSlot = _saveSlots[indexSlot];
		}

		/// <summary>
		/// Checks if a saved game exists in the specified slot.
		/// </summary>
		/// <param name="slot">The slot to check if a saved game exists.</param>
		/// <returns>True if a saved game exists in the specified slot, false otherwise.</returns>
		public async UniTask<bool> HasSave(int slot)
		{
			return await _saveDataStorage.HasSave(slot);
		}

		/// <summary>
		/// Checks if there are any save slots that have a save.
		/// </summary>
		/// <returns>True if there is at least one save slot with a save, false otherwise.</returns>
		public bool HasSaves()
		{
			return _saveSlots.Any(x => x.HasSave);
		}

		/// <summary>
		/// Deletes the save in the specified slot.
		/// </summary>
		/// <param name="slot">The index of the save slot to delete.</param>
		/// <returns>An awaitable task.</returns>
		public async UniTask DeleteSave(int slot)
		{
			// A second call while one is running returns at once instead of waiting. Save and load
			// work the same way.
			if (_deleteInProcess)
			{
				CustomDebug.Error($"[SaveService] Delete process is already in progress.");
				return;
			}

			_deleteInProcess = true;

			try
			{
				// Both storage keys are removed: game data at the slot and details at 1024 + slot.
				_saveSlots[slot].Clear();
				await _saveDataStorage.DeleteData(slot);

				int dataSlotIndex = GetDataIndexForSlotSave(_saveSlots[slot].SlotIndex);
				await _saveDataStorage.DeleteData(dataSlotIndex);
			}
			finally
			{
				_deleteInProcess = false;
			}

			OnDeletedSave?.Invoke();

			int lastSaveSlot = GetLastSaveSlot();
			// The cache moves to the newest remaining save, or to slot 0 if none remain.
			ChangeCurrentCacheSlot(lastSaveSlot != -1 ? (uint)lastSaveSlot : 0);
		}

		/// <summary>
		/// Saves the game to the current cached save slot.
		/// </summary>
		/// <returns>An asynchronous task representing the save operation.</returns>
		public async UniTask SaveGame()
		{
			if (_savingInProcess)
			{
				CustomDebug.Warning("[SaveService] Save process is already in progress.");
				return;
			}

			_savingInProcess = true;
			try
			{
				await SaveCurrentCacheSlot();
			}
			finally
			{
				_savingInProcess = false;
			}
		}

		/// <summary>
		/// Loads the game from the specified save slot.
		/// </summary>
		/// <param name="saveSlotIndex">The index of the save slot to load from.</param>
		public async UniTask LoadGame(int saveSlotIndex)
		{
			if (_loadingInProcess)
			{
				CustomDebug.Error($"[SaveService] Load process is already in progress.");
				return;
			}

			_loadingInProcess = true;

			try
			{
				await LoadSaveSlot(saveSlotIndex);
			}
			finally
			{
				_loadingInProcess = false;
			}
		}

		public UniTask LoadGame()
		{
			return LoadGame(CurrentCacheSlotIndex);
		}

		protected override async UniTask OnInitializeAsync()
		{
			// The file name prefix has to be set before any storage access below.
			_saveDataStorage.SetupPrefixSaveFileName(_configsService.GetConfigRemoteDto<string>("prefix_name"));
			
			_totalSaveSlots = _configsService.GetConfigRemoteDto<int>("slots_count");

			_saveSlots = new SaveSlot[_totalSaveSlots];

			for (int i = 0; i < _totalSaveSlots; i++)
			{
				_saveSlots[i] = new SaveSlot(i);
			}

			// Slot 0 is picked first, so the cache is never null even when no saves exist.
			ChangeCurrentCacheSlot(0);

			await LoadAllSaveSlots();

			// Loading can replace slot objects in the array, so the cache slot is chosen again
			// afterwards.
			int lastSaveSlot = GetLastSaveSlot();
			if (lastSaveSlot != -1)
			{
				ChangeCurrentCacheSlot((uint)lastSaveSlot);
			}
		}

		private int GetDataIndexForSlotSave(int index)
		{
			return (1 << BitShiftForSlotSave) + index;
		}

		private async UniTask LoadAllSaveSlots()
		{
			for (int index = 0; index < _saveSlots.Length; index++)
			{
				int dataSlotIndex = GetDataIndexForSlotSave(index);
				if (await HasSave(dataSlotIndex))
				{
					string slotData = await _saveDataStorage.LoadData(dataSlotIndex);
					if (!string.IsNullOrEmpty(slotData))
					{
						// A missing, empty or undeserializable details record keeps the fresh
						// empty slot at that index.
						var slotDataDeserialize = _serializer.Deserialize<SaveSlot>(slotData);
						if (slotDataDeserialize != null)
						{
							_saveSlots[index] = slotDataDeserialize;
						}
					}
				}
			}
		}
		
		private async UniTask LoadSaveSlot(int saveSlotIndex)
		{
			ChangeCurrentCacheSlot((uint)saveSlotIndex);
			int dataSlotIndex = GetDataIndexForSlotSave(CurrentCacheSlotIndex);

			SaveInfo saveInfo;
			// The details record at 1024 + slot decides whether a save exists. The game data
			// itself is read from the plain slot key.
			if (await HasSave(dataSlotIndex))
			{
				var playerSaveInfoJson = await _saveDataStorage.LoadData(saveSlotIndex);
				if (string.IsNullOrEmpty(playerSaveInfoJson))
				{
					saveInfo = CreateNewSaveInfo(_currentCacheSlot);
				}
				else
				{
					saveInfo = _serializer.Deserialize<SaveInfo>(playerSaveInfoJson) ??
					           CreateNewSaveInfo(_currentCacheSlot);
				}
			}
			else
			{
				saveInfo = CreateNewSaveInfo(_currentCacheSlot);
			}

			GameModel.Load(saveInfo.GameSaveInfo);
		}

		private SaveInfo CreateNewSaveInfo(SaveSlot saveSlot)
		{
			// This stamps the slot with the current UTC time, so the slot reports HasSave in
			// memory even before anything is written.
			saveSlot.Write(DateTime.UtcNow, 1, "forest");

			return new SaveInfo(saveSlot.SlotIndex, UnityEngine.Application.version, saveSlot.SaveDate);
		}

		private async UniTask SaveCurrentCacheSlot()
		{
			var saveInfo = CreateNewSaveInfo(_currentCacheSlot);

			GameModel.Save(saveInfo.GameSaveInfo);
			
			var playerSaveInfo = _serializer.Serialize(saveInfo);

			// Game data is written before slot details. A slot with no earlier details therefore
			// only shows up as saved once its game data is stored.
			await _saveDataStorage.SaveData(CurrentCacheSlotIndex, playerSaveInfo);

			var saveSlotData = _serializer.Serialize(_currentCacheSlot);

			int dataSlotIndex = GetDataIndexForSlotSave(CurrentCacheSlotIndex);
			await _saveDataStorage.SaveData(dataSlotIndex, saveSlotData);
		}
	}
}
