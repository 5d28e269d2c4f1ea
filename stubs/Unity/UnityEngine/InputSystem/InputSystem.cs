// Stand-in for UnityEngine.InputSystem.InputSystem (Unity Input System): the enabled actions and HOST key presses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        internal static readonly List<InputAction> Enabled = new List<InputAction>();

        // HOST: a full press and release of a keyboard key: every enabled action bound to <Keyboard>/keyName
        // goes started, performed, then canceled.
        public static void PressKey(string keyName)
        {
            var path = "<Keyboard>/" + keyName;
            Enabled.Where(a => a.bindings.Any(b => string.Equals(b.path, path, StringComparison.OrdinalIgnoreCase)))
                .ToList().ForEach(a => a.Press());
        }

        // For Player.Reset: a fresh run starts with no action enabled.
        internal static void DisableAll()
        {
            Enabled.ToList().ForEach(a => a.Disable());
        }
    }
}
