/*
 * Turns an InputActionType value into its enum name or into a lowercase localization key.
 */
namespace GameCore.Services 
{
    public static class InputGameActionExtensions
    {
        public static string GetLocalizedKey(this InputActionType inputActionType)
        {
            // A value named Pause gives "input_action_pause"; the whole string is lowercased,
            // prefix included.
            return $"input_action_{inputActionType}".ToLower();
        }

        public static string GetInputActionName(this InputActionType inputActionType)
        {
            return inputActionType.ToString();
        }
    }
}
