/*
 * Serializable summary of one save slot, marked empty by a default date together with a day count
 * of -1; slots order by save date.
 */
using System;
using UnityEngine;

namespace GameCore.Services
{
	[Serializable]
	public class SaveSlot : IComparable<SaveSlot>
	{
		public int SlotIndex { get; set; }
		public DateTime SaveDate { get; set; }
		public int SaveGameDays { get; set; }
		public string CurrentLocationId { get; set; } = string.Empty;
		/// <summary>
		/// Either field alone marks a save, so a slot written with 0 days counts as saved.
		/// </summary>
		public bool HasSave => SaveDate != default || SaveGameDays > -1;

		public SaveSlot(int slotIndex)
		{
			SlotIndex = slotIndex;
			SaveDate = default; 
			SaveGameDays = -1;
		}

		public void Write(DateTime saveDate, int saveGameDays, string currentLocationId)
		{
			SaveDate = saveDate;
			SaveGameDays = saveGameDays;
			CurrentLocationId = currentLocationId;
		}

		public void Clear()
		{
			SaveDate = default;
			SaveGameDays = -1;
			CurrentLocationId = string.Empty;
		}

		public int CompareTo(SaveSlot other)
		{
			// A null slot sorts before any real slot.
			if (other is null)
				return 1;

			return SaveDate.CompareTo(other.SaveDate);
		}
	}
}
