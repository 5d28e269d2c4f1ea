/*
 * Scene singleton that copies log messages into a TextMeshPro panel. The first instance to wake
 * becomes the static Instance, and later ones are destroyed. AddLog wraps each message in a
 * rich-text color tag made from the color's RGBA hex, so Color.green gives 00FF00FF, and appends
 * it on a new line.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Utils
{
    
    public class LogManager : MonoBehaviour
    {
        
        
        [SerializeField]
        private TextMeshProUGUI _log;
        
        // Экземпляр LogManager
        private static LogManager Instance;
        
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // Calls CustomDebug.Error without the panel flag, so this cannot recurse into
                // AddLog.
                CustomDebug.Error("Multiple instances of LogManager detected. Destroying duplicate.");
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Метод для добавления лога в панель с цветовой кодировкой
        /// </summary>
        /// <param name="log">Текст сообщения</param>
        /// <param name="color">Цвет текста</param>
        public static void AddLog(string log, Color color)
        {
            // Messages sent before Awake, or with no instance in the scene, are dropped after a
            // console error that does not call back into AddLog.
            if (Instance == null)
            {
                CustomDebug.Error("LogManager instance is not initialized.");
                return;
            }

            // Цветовая разметка
            string coloredLog = $"<color=#{ColorUtility.ToHtmlStringRGBA(color)}>{log}</color>";

            // Добавление нового лога в общую панель
            Instance._log.text += (string.IsNullOrEmpty(Instance._log.text) ? "" : "\n") + coloredLog;
        }
        
        public void Clear()
        {
            if (_log != null)
            {
                // Clears only the panel text; Instance stays set.
                _log.text = string.Empty;
            }
        }
    }
}
