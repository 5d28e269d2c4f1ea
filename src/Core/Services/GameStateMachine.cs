/*
 * Keeps one current game state and a per-type cache of state instances, so switching to a type
 * reuses its cached instance. A switch exits the current state, removes and disposes it if it is
 * flagged and being left, then hands the machine to the new state and enters it. Update forwards
 * to the current state.
 */
using System;
using System.Collections.Generic;
using Core.LoopSystem;
using JetBrains.Annotations;

namespace Core.Services
{
    public sealed class GameStateMachine: IServiceUpdatable
    {
        private IGameState _currentState;
        private readonly Dictionary<Type, IGameState> _stateCache = new Dictionary<Type, IGameState>();
        [PublicAPI]
        public IGameState CurrentState => _currentState;

        /// <summary>
        /// The removal flag takes effect only when the instance is first created. A cached instance
        /// keeps the flag it was created with.
        /// </summary>
        public void SwitchState<T>(bool shouldRemoveFromCache) where T : IGameState, new()
        {
            ChangeState(CreateState<T>(shouldRemoveFromCache));
        }

        public void SwitchState<TState, TContext>(TContext context, bool shouldRemoveFromCache) 
            where TState : IGameState<TContext>, new() 
            where TContext : IGameStateContext
        {
            ChangeState(CreateState<TState, TContext>(context, shouldRemoveFromCache));
        }

        /// <summary>
        /// Only the current state is disposed here; other cached instances are left as they are.
        /// </summary>
        public void Dispose()
        {
            _currentState?.Dispose();
        }

        /// <summary>
        /// Example: the current state A was created with the flag set, and the switch goes to B. A
        /// exits and is removed and disposed, and a later switch to A builds a new instance.
        /// Switching from A to A calls Exit and then Enter on the same instance.
        /// </summary>
        private void ChangeState(IGameState gameState)
        {
            if (_currentState != null)
            {
                _currentState.Exit();
                
                var currentStateType = _currentState.GetType();
                // Only evicts when the cached entry is this exact instance, it asked to be removed
                // and it is not entered again; otherwise the state stays cached and is not disposed.
                if (_stateCache.TryGetValue(currentStateType, out var cachedState) && 
                    cachedState == _currentState && cachedState.ShouldRemoveFromCache && cachedState != gameState)
                {
                    _stateCache.Remove(currentStateType);
                    _currentState.Dispose();
                }
            }

            _currentState = gameState;

            if (_currentState != null)
            {
                // SetStateMachine runs before every Enter, including when a cached state is
                // re-entered.
                _currentState.SetStateMachine(this);
                _currentState.Enter();
            }
        }

        private T CreateState<T>(bool shouldRemoveFromCache) where T : IGameState, new()
        {
            Type stateType = typeof(T);
            
            if (!_stateCache.TryGetValue(stateType, out var stateInstance))
            {
                T newState = new T();
                _stateCache[stateType] = newState;
                newState.ShouldRemoveFromCache = shouldRemoveFromCache;
                return newState;
            }

            return (T)stateInstance;
        }

        private IGameState CreateState<TState, TContext>(TContext context, bool shouldRemoveFromCache) 
            where TState : IGameState<TContext>, new() 
            where TContext : IGameStateContext
        {
            TState state = CreateState<TState>(shouldRemoveFromCache);
            // The context is set on every switch, including for a reused cached instance.
            state.SetContext(context);
            return state;
        }

        public void Update()
        {
            _currentState?.Update();
        }
    }
}
