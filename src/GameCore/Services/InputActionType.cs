/*
 * Bit-flag input maps and numbered input action identifiers.
 */
using System;

namespace GameCore.Services
{
    [Flags]
    public enum InputMap
    {
        None = 0,
        /// <summary>
        /// All is its own bit, not the union of the other flags.
        /// </summary>
        All = 1 << 0,
        
        PlayerInGame = 1 << 1,
        Views = 1 << 2,
    }

    public enum InputActionType
    {
        None = -1,
 
        Pause = 51,
        Dev = 52,
    }
}
