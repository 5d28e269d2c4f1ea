/*
 * Locks and hides the mouse cursor, or frees and shows it again, through Unity's Cursor settings.
 */
using UnityEngine;

namespace Core.Utils
{
    public static class CursorUtil
    {
        public static void DisableCursor()
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        public static void EnableCursor()
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
}
