/*
 * Startup game state. On entering, it waits for the game scene named in the scene config to load,
 * then switches to the menu state without ending the scene.
 */
using Core.LoopSystem;
using Core.Services;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using Game.Configs;
using Game.LoopSystem;
using Game.Services;
using GameCore.Configs;

namespace GameCore.Services
{
    public class LaunchState : GameState
    {
        private IGameStateService _gameStateService => CoreServiceContainer.GameStateService;
        
        protected override async UniTask OnEnter()
        {
            await CoreServiceContainer.SceneLoadingService.LoadSceneAsync(GameCoreConfigUtil.SceneConfig.GameSceneName, true);
                
            _gameStateService.SwitchState<MenuState>(endScene: false);
        }
    }
}
