/*
 * Sets the active state of a RectTransform's GameObject and reports whether anything changed.
 */
using UnityEngine;

namespace Core.Utils
{
    public static class RectTransformExtensions
    {
        public static bool TrySetActive(this RectTransform rectTransform, bool isActive)
        {
            if (rectTransform == null)
            {
                return false;
            }

            var gameObject = rectTransform.gameObject;
            // Compares activeSelf, so an object that is inactive only through a parent counts as
            // active; returns true only on a real change.
            if (gameObject.activeSelf != isActive)
            {
                gameObject.SetActive(isActive);
                return true;
            }

            return false;
        }
    }
}
