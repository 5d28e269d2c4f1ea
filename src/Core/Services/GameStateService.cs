/*
 * Gives callers a service facade over one GameStateMachine. States stay cached unless a caller
 * passes true for removal, and Dispose and Update reach only the machine's current state.
 */
using Core.LoopSystem;
using JetBrains.Annotations;
using UnityEngine;

namespace Core.Services
{
    /// <summary>
    /// Thin service wrapper that forwards every call to one machine it creates itself.
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Global
    public sealed class GameStateService: Service, IGameStateService
    {
        private readonly GameStateMachine _gameStateMachine;
        
        public IGameState CurrentState
        {
            get => _gameStateMachine.CurrentState;
        }
        
        public GameStateService()
        {
            _gameStateMachine = new GameStateMachine();
        }

        /// <summary>
        /// With the default of false, the state stays cached after it is left and is reused on the
        /// next switch to its type.
        /// </summary>
        public void SwitchState<T>(bool shouldRemoveFromCache = false) where T : IGameState, new()
        {
            _gameStateMachine.SwitchState<T>(shouldRemoveFromCache);
        }

        public void SwitchState<TState, TContext>(TContext context, bool shouldRemoveFromCache = false) 
            where TState : IGameState<TContext>, new() 
            where TContext : IGameStateContext
        {
            _gameStateMachine.SwitchState<TState, TContext>(context, shouldRemoveFromCache);
        }

        /// <summary>
        /// Disposes the machine's current state only.
        /// </summary>
        public void Dispose()
        {
            _gameStateMachine.Dispose();
        }
        
        public void Update()
        {
            _gameStateMachine.Update();
        }
    }
}
