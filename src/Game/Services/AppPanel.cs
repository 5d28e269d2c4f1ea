/*
 * Drives the room screen UI on top of the app service. Activation wires up buttons, sliders, digit
 * validation for the timer fields and reactive subscriptions; deactivation removes the input and
 * slider handlers. Values observed from the service (color, passes, elapsed time, user count,
 * bounces, end of time, synced position) are moved to the main thread and written into texts,
 * image colors and a slider. A run starts through a popup where minutes and seconds are confirmed,
 * after which the service gets a target duration and a start speed. Switching between sound and
 * color mode rebuilds a row of buttons, and each button sends its choice back to the service.
 */
using System;
using System.Linq;
using Core.LoopSystem;
using Core.Services;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using GameCore.Configs;
using Game.Configs;
using Game.LoopSystem;
using GameCore.LoopSystem;
using GameCore.Services;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Image = UnityEngine.UI.Image;
using Slider = UnityEngine.UI.Slider;

namespace Game.Services
{
    public class AppPanel : View, IPanel
    {
        [SerializeField] private Color _connectedAny = Color.green;
        [SerializeField] private Color _notConnectedAny = Color.red;
        [SerializeField] private TextMeshProUGUI _roomIdText;
        [SerializeField] private Slider _slider;
        [SerializeField] private AnimatedButtonView _soundsClick;
        [SerializeField] private AnimatedButtonView _colorsClick;
        [SerializeField] private Image _circle;
        [SerializeField] private Image _connectAlertCircle;
        [SerializeField] private AnimatedButtonView _exitButton;
        [SerializeField] private AnimatedButtonView _startStopButton;
        [SerializeField] private AnimatedButtonView _resetButton;
        [SerializeField] private AnimatedButtonView _toggleSoundButton;
        [SerializeField] private TextMeshProUGUI _passesText;
        [SerializeField] private TextMeshProUGUI _timerText;
        [SerializeField] private TextMeshProUGUI _clientsText;
        [SerializeField] private Slider _speedSlider;
        [SerializeField] private Slider _volumeSlider;
        [SerializeField] private TextMeshProUGUI _currentSpeed;
        [SerializeField] private TextMeshProUGUI _currentVolume;
        [SerializeField] private RectTransform _dynamicButtonsContainer;
        [SerializeField] private SoundButtonView _soundButtonPrefab;
        [SerializeField] private ColorButtonView _colorButtonPrefab;
        [SerializeField] private RectTransform _timerPopup;
        [SerializeField] private AnimatedButtonView _confirmTimerClick;
        [SerializeField] private AnimatedButtonView _closePopup;
        [SerializeField] private TMP_InputField _min;
        [SerializeField] private TMP_InputField _sec;
        
        /// <summary>
        /// These services are looked up from their containers on every access rather than cached.
        /// </summary>
        private IAppService _appService => GameServiceContainer.AppService;
        private IGameStateService _gameStateService => CoreServiceContainer.GameStateService;
        private IAudioService _audioService => GameCoreServiceContainer.AudioService;
        private AudioConfig _audioConfig => GameCoreConfigUtil.GameCoreConfiguration.AudioConfig;
        
        /// <summary>
        /// Whether this panel last started the movement. Confirm sets it; the stop button, the
        /// end-of-time event and each SetupButtons call clear it. It drives the start/stop label.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Latest position received from OnSyncState. OnUpdate copies it into _slider once per
        /// frame.
        /// </summary>
        private float _targetPosition;

        protected override void OnActivate()
        {
            _roomIdText.text = $"Комната: {_appService.RoomId}";
            SetupButtons();
            SetupSliders();
            // The validator is attached on each activation and removed in OnDeactivate, so
            // repeated activations do not stack handlers.
            _min.onValidateInput += ValidateInput;
            _sec.onValidateInput += ValidateInput;
            // Every subscription made here is tied to CompositeDisposableDeactivate, so the base
            // class disposes it on deactivation.
            SubscribeToEvents();

            base.OnActivate();
        }

        /// <summary>
        /// Listeners added with AddOnUpClickListener are not removed here (the next activation
        /// replaces them), the sliders' listeners are; subscriptions tied to
        /// CompositeDisposableDeactivate are disposed by the base class.
        /// </summary>
        protected override void OnDeactivate()
        {
            _min.onValidateInput -= ValidateInput;
            _sec.onValidateInput -= ValidateInput;
            _speedSlider.onValueChanged.RemoveAllListeners();
            _volumeSlider.onValueChanged.RemoveAllListeners();
            
            base.OnDeactivate();
        }
        
        /// <summary>
        /// Per-character filter for the minute and second fields. Returning '\0' rejects the typed
        /// character, and returning the character accepts it. Non-digits are always rejected.
        /// </summary>
        private char ValidateInput(string text, int charIndex, char addedChar)
        {
            if (!char.IsDigit(addedChar))
            {
                return '\0';
            }

            // Predicts the field's text as it would look with the new character at the caret.
            string newText = text.Insert(charIndex, addedChar.ToString());

            if (string.IsNullOrEmpty(newText) || (newText == "0" && addedChar == '0'))
            {
                return addedChar;
            }

            // Accepts only when the predicted text parses to 0..59. For example, typing '9' after
            // '5' gives 59 and is kept, while '0' after '6' gives 60 and is refused. Leading zeros
            // parse, so '05' is allowed.
            if (int.TryParse(newText, out int value) && value >= 0 && value <= 59)
            {
                return addedChar;
            }

            return '\0';
        }
        
        private void SetupButtons()
        {
            // Exit stops the movement, switches to MenuState without ending the scene, then asks
            // the service to leave the current room.
            _exitButton.AddOnUpClickListener(() =>
            {
                _appService.StopMoving();
                _gameStateService.SwitchState<MenuState>(endScene: false);
                _appService.TryExitRoom(roomId: _appService.RoomId);
                
            });

            _soundsClick.AddOnUpClickListener(() =>
            {
                _appService.IsSelectedSounds.Value = true;
            });
            
            _colorsClick.AddOnUpClickListener(() =>
            {
                _appService.IsSelectedSounds.Value = false;
            });
            
            // Each change of the mode flag rebuilds the dynamic buttons through
            // UpdateDynamicButtons.
            _appService.IsSelectedSounds.Subscribe(UpdateDynamicButtons).AddTo(CompositeDisposableDeactivate);
            
            // Every activation stops any movement and clears the running flag, so the start/stop
            // label set below always opens in its start text.
            _appService.StopMoving();
            _isRunning = false;

            _resetButton.AddOnUpClickListener(() => _appService.ResetCounters());

            _toggleSoundButton.AddOnUpClickListener(() =>
            {
                // Flips the local mute flag and refreshes the button label from the new value.
                _appService.IsLocalSoundMuted.Value = !_appService.IsLocalSoundMuted.Value;
                
                _toggleSoundButton.Text.text = _appService.IsLocalSoundMuted.Value ? "Звук ВКЛ" : "Звук ВЫКЛ";
            });

            // Sets the initial label from the current mute state, because the click handler only
            // updates it after a press.
            _toggleSoundButton.Text.text = _appService.IsLocalSoundMuted.Value ? "Звук ВКЛ" : "Звук ВЫКЛ";
            
            _startStopButton.Text.text = _isRunning ? "Остановить" : "Начать";

            // While running, a press stops at once. Otherwise it only opens the timer popup; the
            // actual start happens in Confirm.
            _startStopButton.AddOnUpClickListener(() =>
            {
                if (_isRunning)
                {
                    _appService.StopMoving();
                    _isRunning = false;
                    _startStopButton.Text.text = "Начать";
                }
                else
                {
                    _timerPopup.gameObject.SetActive(true);
                }
            });

            // Confirm is asynchronous and fired without awaiting, so the click handler returns
            // immediately.
            _confirmTimerClick.AddOnUpClickListener(() => Confirm().Forget());
            _closePopup.AddOnUpClickListener(() => _timerPopup.gameObject.SetActive(false));
        }

        /// <summary>
        /// Builds the run length from the two timer fields and starts the movement. If both fields
        /// are blank they are filled with 1 and 30, giving 90 seconds. A field that is blank or
        /// fails to parse counts as 0: minutes "2" and seconds "15" give 135 seconds, while an
        /// empty minute field with seconds "45" gives 45.
        /// </summary>
        private async UniTask Confirm()
        {
            if (string.IsNullOrWhiteSpace(_min.text) && string.IsNullOrWhiteSpace(_sec.text))
            {
                _min.text = "1";
                _sec.text = "30";
            }

            int min = int.TryParse(_min.text, out int minVal) ? minVal : 0;
            int sec = int.TryParse(_sec.text, out int secVal) ? secVal : 0;

            // The multiplication is done in int and then widened to double.
            double totalSeconds = min * 60 + sec;
            
            // The duration is set before starting. Only after both awaits finish does the panel
            // mark itself running and close the popup; if either call throws, the popup stays
            // open.
            await _appService.SetTargetDuration(totalSeconds);
            await _appService.StartMoving(_speedSlider.value);
            
            _isRunning = true;
            _startStopButton.Text.text = "Остановить";

            _timerPopup.gameObject.SetActive(false);
        }

        private void SetupSliders()
        {
            // Each drag updates the speed label and pushes the speed to the service immediately.
            _speedSlider.onValueChanged.AddListener((float val) =>
            {
                UpdateSpeedDisplay(val);
                _appService.UpdateMoveSpeed(val);
            });

            // AddListener does not fire for the current value, so the label is filled once here.
            UpdateSpeedDisplay(_speedSlider.value);

            // Copies the service volume into the slider before the listener is attached. Setting
            // the value here therefore does not call UpdateVolume back into the service.
            _volumeSlider.value = _appService.CurrentVolume.Value;
            
            _volumeSlider.onValueChanged.AddListener((float vol) =>
            {
                _appService.UpdateVolume(vol);
                UpdateVolumeDisplay(vol);
            });

            UpdateVolumeDisplay(_appService.CurrentVolume.Value);
        }
        
        private void UpdateSpeedDisplay(float speed)
        {
            _currentSpeed.text = $"Скорость: {speed:F1}";
        }

        /// <summary>
        /// Besides the label, this writes the volume to the global AudioListener, but only while
        /// local sound is not muted. Slider moves during mute change only the text and the service
        /// value. F1 formatting shows 0.42 as "0.4".
        /// </summary>
        private void UpdateVolumeDisplay(float volume)
        {
            _currentVolume.text = $"Громкость: {volume:F1}";

            if (!_appService.IsLocalSoundMuted.Value)
            {
                AudioListener.volume = volume;
            }
        }
        
        private void SubscribeToEvents()
        {
            _appService.CurrentColor.ObserveOnMainThread().Subscribe(color =>
            {
                // Ids outside the palette leave the circle's color unchanged instead of throwing.
                if (color >= 0 && color < GameConfigUtil.GameConfiguration.Colors.Count)
                {
                    _circle.color = GameConfigUtil.GameConfiguration.Colors[color];
                }
            }).AddTo(CompositeDisposableDeactivate);

            _appService.PassesCount.ObserveOnMainThread().Subscribe(count =>
            {
                _passesText.text = $"Пасы: {count}";
            }).AddTo(CompositeDisposableDeactivate);

            _appService.ElapsedTime.ObserveOnMainThread().Subscribe(seconds =>
            {
                var time = TimeSpan.FromSeconds(seconds);
                // Formats only the minutes and seconds components, so 75 seconds shows 01:15 and
                // 3700 seconds (1 h 1 min 40 s) shows 01:40.
                _timerText.text = time.ToString(@"mm\:ss");
            }).AddTo(CompositeDisposableDeactivate);

            _appService.UserCount.ObserveOnMainThread().Subscribe(count =>
            {
                // Displays the count minus one: 3 users show 2. The indicator uses the connected
                // color only when the count is above one.
                _clientsText.text = $"{count - 1}";
                _connectAlertCircle.color = count > 1 ? _connectedAny : _notConnectedAny;
                
            }).AddTo(CompositeDisposableDeactivate);

            _appService.OnBounce.ObserveOnMainThread().Subscribe(_ =>
            {
    
                // Each bounce plays the clip whose enum value equals the current sound id, unless
                // local sound is muted.
                if (!_appService.IsLocalSoundMuted.Value)
                {
                    _audioService.Play((Clip)_appService.CurrentSoundId.Value);
                } 

            }).AddTo(CompositeDisposableDeactivate);

            _appService.OnEndTime.ObserveOnMainThread().Subscribe(_ =>
            {
                // Mirrors the stop button's effect when the service reports that the timed run has
                // ended.
                _isRunning = false;
                _startStopButton.Text.text = "Начать";
                
            }).AddTo(CompositeDisposableDeactivate);
            
            // Only stores the position; the slider is updated on the next OnUpdate.
            _appService.OnSyncState.ObserveOnMainThread().Subscribe(position => _targetPosition = position).AddTo(CompositeDisposableDeactivate);
        }

        protected override void OnUpdate()
        {
            _slider.value = _targetPosition;
            
            base.OnUpdate();
        }

        /// <summary>
        /// Clears every dynamic view, then creates one button per option. In sound mode these are
        /// the sound types of the first prefab binding in the audio config; in color mode there is
        /// one button per palette entry, with its index as the id.
        /// </summary>
        private void UpdateDynamicButtons(bool isSoundMode)
        {
            DeleteAllDynamicViews();

            if (isSoundMode)
            {
                var soundTypes = _audioConfig.SoundPrefabBindings[0].Sounds.Select(x => x.Type).ToList();
                
                foreach (var type in soundTypes)
                {
                    var args = new SoundButtonViewArgs(type);
                    
                    CreateDynamicView(args, _soundButtonPrefab, _dynamicButtonsContainer);
                }
            }
            else
            {
                for (int i = 0; i < GameConfigUtil.GameConfiguration.Colors.Count; i++)
                {
                    var args = new ColorButtonViewArgs(i);
                    
                    CreateDynamicView(args, _colorButtonPrefab, _dynamicButtonsContainer);
                }
            }
        }
    }
    
    /// <summary>
    /// Carries a palette index that ColorButtonView uses both to pick its color and as the id sent
    /// to the service.
    /// </summary>
    public class ColorButtonViewArgs : IViewArgs
    {
        public readonly int Id;

        public ColorButtonViewArgs(int id)
        {
            Id = id;
        }
    }

    /// <summary>
    /// A palette swatch. It paints itself from the configured color at its index, shows its
    /// selection marker while the service's current color equals that index, and on click asks the
    /// service to switch to it.
    /// </summary>
    public class ColorButtonView : AnimatedButtonView<ColorButtonViewArgs>
    {
        [SerializeField] private Image _image;
        [SerializeField] private GameObject _selected;
        
        private IAppService _appService => GameServiceContainer.AppService;

        protected override void OnSetup()
        {
            _image.color = GameConfigUtil.GameConfiguration.Colors[Args.Id];

            _appService.CurrentColor.ObserveOnMainThread().Subscribe(x =>
            {
                _selected.SetActive(x == Args.Id);
                
            }).AddTo(CompositeDisposableDeactivate);

            this.AddOnUpClickListener(() => { _appService.UpdateColor(Args.Id); });
            
            base.OnSetup();
        }
    }
    
    /// <summary>
    /// Carries the clip enum value that a SoundButtonView represents and sends.
    /// </summary>
    public class SoundButtonViewArgs : IViewArgs
    {
        public readonly Clip Clip;

        public SoundButtonViewArgs(Clip clip)
        {
            Clip = clip;
        }
    }

    /// <summary>
    /// A sound choice button. Its label is the translation, in the main table, of the clip enum
    /// name in lower case. Its marker is shown while the service's current sound id equals the
    /// clip's integer value, and a click sends that value.
    /// </summary>
    public class SoundButtonView : AnimatedButtonView<SoundButtonViewArgs>
    {
        [SerializeField] private GameObject _selected;
        
        private ILocalizationService _localizationService => GameCoreServiceContainer.LocalizationService;
        private IAppService _appService => GameServiceContainer.AppService;
        
        protected override void OnSetup()
        {
            _appService.CurrentSoundId.ObserveOnMainThread().Subscribe(UpdateSelected).AddTo(CompositeDisposableDeactivate);
            
            Text.text = _localizationService.Translate(Args.Clip.ToString().ToLower(), LocalizationTable.Main);
            this.AddOnUpClickListener(() => { _appService.UpdateSound((int)Args.Clip); });
            
            base.OnSetup();
        }

        private void UpdateSelected(int id)
        {
            _selected.SetActive((int)Args.Clip == id);
        }
    }
}
