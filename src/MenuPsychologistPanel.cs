/*
 * Psychologist-side room menu: a typed room number either creates a room with whatever password is
 * entered or joins an existing one, and the dropdown of available rooms offers another way to
 * join. A successful create or join switches to the app state, and app service errors and input
 * problems are written to the log label. The dropdown has a placeholder at index 0, and the top
 * panel is shown only when at least one room exists.
 */
using Core.LoopSystem;
using Core.Services;
using Core.Utils;
using Cysharp.Threading.Tasks;
using Game.LoopSystem;
using Game.Services;
using System;
using System.Data;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuPsychologistPanel : View, IPanel
{
    [SerializeField] private TextMeshProUGUI _log;
    [SerializeField] private AnimatedButtonView _createClick;
    [SerializeField] private AnimatedButtonView _connectClick;
    [SerializeField] private TMP_InputField _inputRoom;
    [SerializeField] private TMP_Dropdown _dropdownRooms;
    [SerializeField] private AnimatedButtonView _backButton;
    [SerializeField] private TMP_InputField _inputPassword;
    [SerializeField] private GameObject _upPanel;

    private IAppService _appService => GameServiceContainer.AppService;
    private IGameStateService _gameStateService => CoreServiceContainer.GameStateService;

    protected override void OnActivate()
    {
        _createClick.AddOnClickListener(HandleCreateClicked);
        _connectClick.AddOnClickListener(HandleConnectClicked);
        _backButton.AddOnClickListener(() => _gameStateService.SwitchState<MenuState>());

        _appService.Error
            .Where(msg => !string.IsNullOrEmpty(msg))
            .ObserveOnMainThread()
            .Subscribe(Log)
            .AddTo(CompositeDisposableDeactivate);

        LoadAvailableRooms().Forget();

        base.OnActivate();
    }

    private async UniTaskVoid LoadAvailableRooms()
    {
        var rooms = await _appService.GetAvailableRoomsAsync();
        _dropdownRooms.ClearOptions();
        _dropdownRooms.options.Add(new TMP_Dropdown.OptionData("Выберите комнату"));

        foreach (var roomId in rooms)
        {
            _dropdownRooms.options.Add(new TMP_Dropdown.OptionData(roomId.ToString()));
        }

        if (rooms.Count > 0)
        {
            _upPanel.SetActive(true);
        }
        else
        {
            _upPanel.SetActive(false);
        }
    }

    private async void HandleCreateClicked()
    {
        // Whitespace and non-numeric input are both rejected here, while negative numbers parse
        // and get through.
        if (string.IsNullOrWhiteSpace(_inputRoom.text) || !int.TryParse(_inputRoom.text, out int roomId))
        {
            Log("Введите корректный номер комнаты");
            return;
        }

        // The text is sent as it is, so an empty field passes an empty string rather than null.
        string password = _inputPassword?.text;
        if (await _appService.TryCreateRoom(roomId, password))
        {
            _gameStateService.SwitchState<AppState>();
        }
    }

    private async void HandleConnectClicked()
    {
        // Zero marks no room chosen, so a typed 0 is rejected the same way as no input.
        int roomId = 0;

        // A valid typed number takes priority over the dropdown: typed "15" with "40" selected
        // joins 15, and empty input with "40" selected joins 40.
        if (string.IsNullOrWhiteSpace(_inputRoom.text) == false && int.TryParse(_inputRoom.text, out int newRoomId))
        {
            roomId = newRoomId;
        }    
        else if (_dropdownRooms.value > 0)
        {
            roomId = int.Parse(_dropdownRooms.options[_dropdownRooms.value].text);
        }

        if (roomId == 0)
        {
            Log("Выберите или введите номер комнаты");
            return;
        }

        // Joining always passes a null password, unlike the client menu.
        if (await _appService.TryJoinRoom(roomId, null)) 
        {
            _gameStateService.SwitchState<AppState>();
        }
    }

    private void Log(string text)
    {
        _log.text = text;
        CustomDebug.Log(text);
    }
}
