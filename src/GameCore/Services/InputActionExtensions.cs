/*
 * Reads display names and interaction settings from an InputAction, looking only at its first
 * bound control; when the action has no controls, both name methods return an empty string.
 */
using System.Linq;
using UnityEngine.InputSystem;

namespace GameCore.Services
{
    public static class InputActionExtensions
    {
        public static string GetDisplayName(this InputAction inputAction)
        {
            var firstInputControl = inputAction.controls.FirstOrDefault();

            return firstInputControl?.displayName ?? string.Empty;
        }

        public static string GetShortDisplayName(this InputAction inputAction)
        {
            var firstInputControl = inputAction.controls.FirstOrDefault();

            var name = firstInputControl?.shortDisplayName;

            // A control with an empty short name falls back to its full display name.
            if (string.IsNullOrEmpty(name))
                name = firstInputControl?.displayName;

            return name ?? string.Empty;
        }

        public static bool HasHoldInteraction(this InputAction inputAction)
        {
            // This is a substring match on the interactions string, so an entry such as
            // "Hold(duration=1)" also counts.
            return inputAction.interactions.Contains("Hold");
        }
    }
}
