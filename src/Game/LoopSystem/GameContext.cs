/*
 * Declares a service context that registers nothing and only calls the base class on disposal. It
 * also declares a static accessor that resolves the app service from the shared service injector
 * on every read.
 */
using Core.LoopSystem;
using Core.Services;
using Core.Utils;
using Cysharp.Threading.Tasks;
using Game.Configs;
using Game.Services;
using GameCore.Configs;
using GameCore.LoopSystem;
using GameCore.Services;
using UnityEngine;

namespace Game.LoopSystem
{
    public class GameContext : ServiceContext
    {
        protected override void OnRegisterContext()
        {
            
        }

        protected override void OnDisposeContext()
        {
            base.OnDisposeContext();
        }
    }

    public class GameServiceContainer
    {
        public static IAppService AppService => Get<AppService>();
        
        /// <summary>
        /// Resolves through ServiceContext's static injector, so the requested type has to be
        /// registered first, as Bootstrap does for AppService.
        /// </summary>
        private static T Get<T>() where T : Service => ServiceContext.ServiceInjector.Get<T>();
    }
}
