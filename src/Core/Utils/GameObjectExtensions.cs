/*
 * Helpers that set the active state of one GameObject or a list of them while skipping nulls.
 * Unity's null check also treats destroyed objects as null, so those are skipped as well.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Utils
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The list itself must not be null; only null entries are skipped.
        /// </summary>
        public static void SetActive(this List<GameObject> gameObjects, bool isActive)
        {
            foreach (var gameObject in gameObjects)
            {
                if (gameObject != null)
                {
                    gameObject.SetActive(isActive);
                }
            }
        }

        /// <summary>
        /// Returns false only for a null or destroyed object, and true even when the state was
        /// already as requested.
        /// </summary>
        public static bool TrySetActive(this GameObject gameObject, bool isActive)
        {
            if (gameObject != null)
            {
                gameObject.SetActive(isActive);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Behaves the same as SetActive on a list.
        /// </summary>
        public static void TrySetActive(this List<GameObject> gameObjects, bool isActive)
        {
            foreach (var gameObject in gameObjects)
            {
                if (gameObject != null)
                {
                    gameObject.SetActive(isActive);
                }
            }
        }
    }
}
