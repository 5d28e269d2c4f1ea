/*
 * Client-side room menu: on activation it fills a dropdown with available room numbers, shows the
 * password field only for rooms the app service reports as protected, and on connect joins the
 * chosen room and switches to the client app state. Index 0 of the dropdown is a placeholder, so
 * the handlers treat 0 or below as no room and read the room number back from the option text.
 */
using Core.Services;
using Core.Utils;
using Cysharp.Threading.Tasks;
using Game.Services;
using System;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Core.LoopSystem;
using Game.LoopSystem;

public class MenuClientPanel : View, IPanel
{
    [SerializeField] private TextMeshProUGUI _log;
    [SerializeField] private AnimatedButtonView _connectClick;
    [SerializeField] private TMP_Dropdown _dropdownRooms;
    [SerializeField] private AnimatedButtonView _backButton;
    [SerializeField] private TMP_InputField _inputPassword;

    [SerializeField] private GameObject _loading;
    [SerializeField] private GameObject _upPanel;
    [SerializeField] private GameObject _downPanel;

    private IAppService _appService => GameServiceContainer.AppService;
    private IGameStateService _gameStateService => CoreServiceContainer.GameStateService;


    protected override void OnActivate()
    {
        _connectClick.AddOnClickListener(HandleConnectClicked);
        _backButton.AddOnClickListener(() => _gameStateService.SwitchState<MenuState>());

        // Errors are moved to the main thread before they touch the label, and the subscription is
        // added to CompositeDisposableDeactivate.
        _appService.Error
            .Where(msg => !string.IsNullOrEmpty(msg))
            .ObserveOnMainThread()
            .Subscribe(Log)
            .AddTo(CompositeDisposableDeactivate);

        LoadAvailableRooms().Forget();
        _dropdownRooms.onValueChanged.AddListener(HandleRoomSelected);

        base.OnActivate();
    }

    protected override void OnDeactivate()
    {
        _dropdownRooms.onValueChanged.RemoveListener(HandleRoomSelected);
        base.OnDeactivate();
    }

    private async void HandleRoomSelected(int value)
    {
        if (value <= 0)
        {
            _inputPassword.gameObject.SetActive(false);
            return;
        }

        // The option text was built from the room id, so parsing recovers it; for example, options
        // placeholder, "12", "40" with value 2 give room 40.
        int roomId = int.Parse(_dropdownRooms.options[value].text);
        bool hasPassword = await _appService.HasPassword(roomId);
        // The password and log are cleared only after the lookup returns, and the down panel is
        // shown or hidden together with the password field.
        _inputPassword.text = "";
        _log.text = "";

        _inputPassword.gameObject.SetActive(hasPassword);
        _downPanel.SetActive(hasPassword);
    }

    private async UniTaskVoid LoadAvailableRooms()
    {
        var rooms = await _appService.GetAvailableRoomsAsync();
        _dropdownRooms.ClearOptions();
        // The placeholder goes in first after clearing, so a room's option index is its position
        // in the returned list plus one.
        _dropdownRooms.options.Add(new TMP_Dropdown.OptionData("Выберите комнату"));

        foreach (var roomId in rooms)
        {
            _dropdownRooms.options.Add(new TMP_Dropdown.OptionData(roomId.ToString()));
        }

        if (rooms.Count > 0) 
        {
            _loading.SetActive(false);
            _upPanel.SetActive(true);
            _connectClick.Show().Forget();
            _dropdownRooms.gameObject.SetActive(true);
        }
        else
        {
            // With no rooms, the loading indicator stays up, and the selection controls and
            // connect button are hidden.
            _loading.SetActive(true);
            _upPanel.SetActive(false);
            _connectClick.Hide().Forget();
            _dropdownRooms.gameObject.SetActive(false);
        }
    }

    private async void HandleConnectClicked()
    {
        if (_dropdownRooms.value <= 0)
        {
            Log("Выберите комнату из списка");
            return;
        }

        int roomId = int.Parse(_dropdownRooms.options[_dropdownRooms.value].text);
        bool hasPassword = await _appService.HasPassword(roomId);
        string password = null;
        
        if (hasPassword)
        {
            password = _inputPassword.text;
            if (string.IsNullOrWhiteSpace(password))
            {
                Log("Введите пароль");
                return;
            }    
        }

        // A room without a password is joined with a null password, and if the join fails the
        // panel stays as it is.
        if (await _appService.TryJoinRoom(roomId, password))
        {
            _gameStateService.SwitchState<AppClientState>();
        }
    }

    private void Log(string text)
    {
        _log.text = text;
        CustomDebug.Log(text);
    }
}
