/*
 * Game state contracts: a state is given its GameStateMachine, entered and exited asynchronously,
 * updated, reset, disposed, and can hold a substate. The contravariant generic form adds a context
 * that exposes the previous state.
 */
using System;
using Cysharp.Threading.Tasks;

namespace Core.Services
{
    public interface IGameState : IDisposable
    {
        void SetStateMachine(GameStateMachine stateMachine);
        UniTask Enter();
        UniTask Exit();
        void Update();
        void Reset();
        bool ShouldRemoveFromCache { get; set; }
        void SetSubstate(GameState substate);
    }
    
    public interface IGameStateContext
    {
        IGameState PreviousGameState { get; }
        bool IsPreviousState { get; }
    }
    
    public interface IGameState<in T> : IGameState where T : IGameStateContext
    {
        void SetContext(T context);
    }
}
