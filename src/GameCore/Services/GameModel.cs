/*
 * Implements ISavableModel for GameSaveInfo, a serializable class with no fields, with Save and
 * Load bodies that change nothing.
 */
using System;
using Core.Utils;

namespace GameCore.Services 
{
    public class GameModel : ISavableModel<GameSaveInfo>
    {
        public void Save(GameSaveInfo saveInfo)
        {
        }

        public void Load(GameSaveInfo saveInfo)
        {
        }
    }


	[Serializable]
    public class GameSaveInfo
    {
      
    }
}
