/*
 * Declares a service that exposes the current game state and switches to a new state by type,
 * optionally with a context and an endScene flag; it also extends IServiceUpdatable and
 * IDisposable.
 */
using System;
using Core.LoopSystem;

namespace Core.Services
{
    public interface IGameStateService : IServiceUpdatable, IDisposable
    {
        IGameState CurrentState { get; }

        void SwitchState<T>(bool endScene = false) where T : IGameState, new();

        void SwitchState<TState, TContext>(TContext context, bool endScene = false)
            where TState : IGameState<TContext>, new()
            where TContext : IGameStateContext;
    }
}
