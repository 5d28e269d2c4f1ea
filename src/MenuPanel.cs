/*
 * Main menu: on activation it wires three buttons, two that switch the game state to the
 * psychologist or client menu and one that quits the application, then hands over to the base
 * activation.
 */
using Core.Services;
using Cysharp.Threading.Tasks;
using Game.Services;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Core.LoopSystem;
using Game.LoopSystem;

public class MenuPanel : View, IPanel
{
    [SerializeField] private AnimatedButtonView _connectAsPsychologist;
    [SerializeField] private AnimatedButtonView _connectAsClient;
    [SerializeField] private AnimatedButtonView _exitAppClick;

    private IGameStateService _gameStateService => CoreServiceContainer.GameStateService;

    protected override void OnActivate()
    {
        _connectAsPsychologist.AddOnClickListener(() => _gameStateService.SwitchState<MenuPsychologistState>());
        _connectAsClient.AddOnClickListener(() => _gameStateService.SwitchState<MenuClientState>());
        _exitAppClick.AddOnClickListener(Application.Quit);

        base.OnActivate();
    }
}
