/*
 * Scene context that wires game-level objects and services into the service container. During
 * registration it publishes the root config to GameCoreConfigUtil, registers the serialized scene
 * objects, a serializer and a data store as custom dependencies, and then registers the service
 * types. After initialization it switches the game to LaunchState.
 */
using GameCore.Configs;
using GameCore.Services;
using UnityEngine;
using Core.LoopSystem;
using Core.Services;

using UnityEngine.Audio;
using UnityEngine.InputSystem;

namespace GameCore.LoopSystem
{
    public class GameCoreContext : CoreContext
    {
        [SerializeField] private GameCoreConfiguration _gameCoreConfiguration;
        [SerializeField] private Camera _mainCamera;
        [SerializeField] private AudioMixer _audioMixer;
        [SerializeField] private InputActionAsset _inputActionAsset;
        [SerializeField] private GameObject _audioListener;

        protected override void OnRegisterContext()
        {
            // The base registrations run first.
            base.OnRegisterContext();
            // Assigned before any of the registrations below, so GameCoreConfigUtil is usable from
            // here on.
            GameCoreConfigUtil.GameCoreConfiguration = _gameCoreConfiguration;

            //Custom dependencies
            RegisterCustomDependency(_gameCoreConfiguration);
            RegisterCustomDependency(_mainCamera);
            RegisterCustomDependency(_audioMixer);
            RegisterCustomDependency(_inputActionAsset);
            RegisterCustomDependency(_audioListener);
            RegisterCustomDependency<ISerializer>(SavingUtils.GetDefaultSerializer());
            RegisterCustomDependency<ISaveDataStorage>(SavingUtils.GetDefaultDataStorage());
            
            
            // The service types are registered after all custom dependencies.
            Register<AtlasSpriteService>();
            Register<AudioService>();
            Register<SaveService>();
            Register<LocalizationService>();
            Register<InputService>();
            Register<CameraService>();
            Register<PauseService>();
        }

        protected override void OnPostInitContext()
        {
            // LaunchState is entered before the base post-init runs.
            CoreServiceContainer.GameStateService.SwitchState<LaunchState>(false);
            
            base.OnPostInitContext();
        }
    }
}
