/*
 * Client-side room screen: it shows the room number and tints a circle by the room's colour index.
 * It moves a slider to the server-synced position and plays a clip on each bounce unless locally
 * muted, and it offers exit, mute and hide buttons. OnActivate wires the buttons and subscribes to
 * IAppService streams, each moved onto the main thread and disposed through
 * CompositeDisposableDeactivate. The OnSyncState handler only stores the position; OnUpdate copies
 * it to the slider once per frame, so network callbacks never touch the slider directly.
 */
using Core.LoopSystem;
using Core.Services;
using Game.Configs;
using Game.LoopSystem;
using GameCore.LoopSystem;
using GameCore.Services;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Services
{
    public class AppClientPanel : View, IPanel
    {
        [SerializeField] private TextMeshProUGUI _roomIdText;
        [SerializeField] private Slider _slider;
        [SerializeField] private Image _circle;
        [SerializeField] private AnimatedButtonView _exitButton;
        [SerializeField] private AnimatedButtonView _toggleSoundButton;
        [SerializeField] private AnimatedButtonView _hidedButton;
        [SerializeField] private CanvasGroup _panel;
        /// <summary>
        /// Latest position pushed by OnSyncState, written by the subscription and read every frame
        /// in OnUpdate.
        /// </summary>
        private float _targetPosition;
        
        private IAppService _appService => GameServiceContainer.AppService;
        private IGameStateService _gameStateService => CoreServiceContainer.GameStateService;
        private IAudioService _audioService => GameCoreServiceContainer.AudioService;

        protected override void OnActivate()
        {
            _roomIdText.text = $"Комната: {_appService.RoomId}";
            SetupButtons();
            SubscribeToEvents();
            _hidedButton.AddOnUpClickListener(() =>
            {
                // Any alpha other than 0 counts as visible and is set to 0; an alpha of 0 becomes
                // 1.
                _panel.alpha = _panel.alpha == 0 ? 1 : 0;
                // Raycast blocking flips along with the alpha, so a hidden panel stops catching
                // clicks.
                _panel.blocksRaycasts = !_panel.blocksRaycasts;
                // The hide button's own canvas group is flipped by the same rule on each click.
                _hidedButton.CanvasGroup.alpha = _hidedButton.CanvasGroup.alpha == 0 ? 1 : 0;
            });
            base.OnActivate();
        }

        private void SetupButtons()
        {
            _exitButton.AddOnUpClickListener(() =>
            {
                // The returned exit task isn't awaited, so the switch to MenuState happens
                // immediately.
                _appService.TryExitRoom(_appService.RoomId);
                _gameStateService.SwitchState<MenuState>(false);
            });

            _toggleSoundButton.AddOnUpClickListener(() =>
            {
                // The mute flag is local to this client; nothing is sent to the server.
                _appService.IsLocalSoundMuted.Value = !_appService.IsLocalSoundMuted.Value;
                UpdateSoundButtonText();
            });

            // Sets the initial label from the current mute flag.
            UpdateSoundButtonText();
        }

        private void UpdateSoundButtonText()
        {
            _toggleSoundButton.Text.text = _appService.IsLocalSoundMuted.Value ? "Звук ВКЛ" : "Звук ВЫКЛ";
        }

        private void SubscribeToEvents()
        {
            _appService.CurrentColor
                .ObserveOnMainThread()
                .Subscribe(color =>
                {
                    // Out-of-range indices leave the previous tint. For example, with 4 configured
                    // colours, an index of 4 or -1 changes nothing.
                    if (color >= 0 && color < GameConfigUtil.GameConfiguration.Colors.Count)
                    {
                        _circle.color = GameConfigUtil.GameConfiguration.Colors[color];
                    }
                })
                .AddTo(CompositeDisposableDeactivate);

            _appService.CurrentVolume
                .ObserveOnMainThread()
                .Subscribe(vol =>
                {
                    // While muted, volume updates are dropped, so the listener keeps its last
                    // value.
                    if (!_appService.IsLocalSoundMuted.Value)
                    {
                        AudioListener.volume = vol;
                    }
                })
                .AddTo(CompositeDisposableDeactivate);

            _appService.OnBounce
                .ObserveOnMainThread()
                .Subscribe(_ =>
                {
                    if (!_appService.IsLocalSoundMuted.Value)
                    {
                        // The sound id is cast directly to Clip, so server sound ids must match
                        // Clip's numeric values.
                        _audioService.Play((Clip)_appService.CurrentSoundId.Value);
                    }
                })
                .AddTo(CompositeDisposableDeactivate);

            _appService.OnSyncState
                .ObserveOnMainThread()
                .Subscribe(position => _targetPosition = position)
                .AddTo(CompositeDisposableDeactivate);
        }

        protected override void OnUpdate()
        {
            _slider.value = _targetPosition;
            base.OnUpdate();
        }
    }
}
