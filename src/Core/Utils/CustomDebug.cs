using UnityEngine;

namespace Core.Utils
{
    public static class CustomDebug
    { 
        private const bool TranslateLog = false; 
        
        private const bool CreateLogs = true; 
        
        /// <summary>
        /// Метод для вывода обычного лога.
        /// </summary>
        /// <param name="message">Текст сообщения</param>
        /// <param name="isLogManager">Если true, лог также добавляется в консоль LogManager</param>
        public static void Log(string message, bool isLogManager = false)
        {
            Debug.Log(message);
            if (isLogManager)
            {
                // If no LogManager exists, AddLog reports it through Error with isLogManager left
                // false, so that report is not routed back to AddLog and cannot recurse.
                LogManager.AddLog(message, Color.green);
            }
        }

        /// <summary>
        /// Метод для вывода ошибки (лог уровня Error), не блокируется флагами. в IsLogManager добавляется в консоль
        /// </summary>
        /// <param name="message">Текст сообщения об ошибке</param>
        /// <param name="isLogManager">Если true, ошибка также добавляется в LogManager</param>
        public static void Error(string message, bool isLogManager = false)
        {
            Debug.LogError(message);
            if (isLogManager)
            {
                LogManager.AddLog(message, Color.red);
            }
        }

        /// <summary>
        /// Метод для вывода предупреждения (лог уровня Warning), не блокируется флагами. в IsLogManager добавляется в консоль
        /// </summary>
        /// <param name="message">Текст предупреждения</param>
        /// <param name="isLogManager">Если true, предупреждение также добавляется в LogManager</param>
        public static void Warning(string message, bool isLogManager = false)
        {
            Debug.LogWarning(message);
            if (isLogManager)
            {
                LogManager.AddLog(message, Color.yellow);
            }
        }
        
    }
}
