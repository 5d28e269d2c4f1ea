/*
 * Static shortcuts that look up each game service in ServiceContext.ServiceInjector by its
 * concrete type and return it through its interface. Nothing is cached here, so every property
 * read performs a lookup, and the services must already be registered, as GameCoreContext does.
 */
using Core.LoopSystem;
using GameCore.Services;

namespace GameCore.LoopSystem
{
    public static class GameCoreServiceContainer
    {
        public static ILocalizationService LocalizationService => Get<LocalizationService>();
        public static IAtlasSpriteService AtlasSpriteService => Get<AtlasSpriteService>();
        public static IPauseService PauseService => Get<PauseService>();
        public static ICameraService CameraService => Get<CameraService>();
        public static IInputService InputService => Get<InputService>();
        public static ISaveService SaveService => Get<SaveService>();
        public static IAudioService AudioService => Get<AudioService>();

        /// <summary>
        /// Limited to Service subclasses, matching the concrete types that GameCoreContext
        /// registers.
        /// </summary>
        private static T Get<T>() where T : Service
        {
            return ServiceContext.ServiceInjector.Get<T>();
        }
    }
}
