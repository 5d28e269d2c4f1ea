/*
 * Sets up the persistent root context. The first instance to wake sets the frame rate, turns off
 * vSync and survives scene loads; any later copy destroys itself. During context registration it
 * publishes the serialized game configuration both as a static field and as an injectable
 * dependency, then registers the app service.
 */
using Core.LoopSystem;
using Core.Utils;
using Cysharp.Threading.Tasks;
using Game.Configs;
using Game.Services;
using GameCore.LoopSystem;
using GameCore.Services;
using UnityEngine;

namespace Game.LoopSystem
{
    public class Bootstrap : GameCoreContext
    {
        private static Bootstrap _instance;
        
        [SerializeField] private int _targetFrameRate = 60;
        [SerializeField] private GameConfiguration _gameConfiguration;
        
        private void Awake()
        {
            if (_instance == null)
            {
                Application.targetFrameRate = _targetFrameRate;
                // vSync is set to zero because Unity ignores targetFrameRate while vSync is on.
                QualitySettings.vSyncCount = 0;
                
                _instance = this;

                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
        
        protected override void OnRegisterContext()
        {
            base.OnRegisterContext();

            // UI code reads GameConfigUtil.GameConfiguration directly, so this assignment has to
            // happen before any panel uses the colors.
            GameConfigUtil.GameConfiguration = _gameConfiguration;
            
            RegisterCustomDependency<GameConfiguration>(_gameConfiguration);

            Register<AppService>();
        }
    }
}
