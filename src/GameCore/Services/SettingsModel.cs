/*
 * Declares SettingsModel, a class with no members.
 */
using Core.Services;
using Core.Utils;
using UnityEngine.Audio;

namespace GameCore.Services 
{
    public class SettingsModel 
    {
      
    }
}
