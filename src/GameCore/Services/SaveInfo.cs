/*
 * Serializable record of one save: its slot index, version string, save time and game state, which
 * starts as an empty GameSaveInfo.
 */
using System;
using Core.Services;

namespace GameCore.Services 
{
	[Serializable]
	public class SaveInfo
	{
		public int SaveSlotIndex { get; set; }
		public string Version { get; set; }
		public DateTime SaveDate { get; set; }

		public GameSaveInfo GameSaveInfo { get; set; } = new();

		public SaveInfo(int saveSlotIndex, string version, DateTime saveDate)
		{
			SaveSlotIndex = saveSlotIndex;
			Version = version;
			SaveDate = saveDate;
		}
	}
}
