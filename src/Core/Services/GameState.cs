/*
 * Base class for states run by a GameStateMachine, each able to hold one nested substate. Enter,
 * Exit and Update wrap the virtual OnEnter, OnExit and OnUpdate hooks and pass the calls on to the
 * substate, so subclasses override only the hooks.
 */
using Cysharp.Threading.Tasks;

namespace Core.Services
{
    public abstract class GameState : IGameState
    {
        /// <summary>
        /// The single nested state; SetSubstate exits the old one before replacing it.
        /// </summary>
        private GameState _substate;

        protected GameStateMachine StateMachine { get; private set; }

        public bool ShouldRemoveFromCache { get; set; }

        public void SetStateMachine(GameStateMachine stateMachine) => StateMachine = stateMachine;

        public UniTask Enter() => OnEnter();

        public async UniTask Exit()
        {
            // The substate finishes exiting before this state's own OnExit runs.
            if (_substate != null)
            {
                await _substate.Exit();
            }

            await OnExit();
        }

        public void Update()
        {
            OnUpdate();
            // The substate updates after this state's own OnUpdate.
            _substate?.Update();
        }

        public virtual void Reset() { }

        public void SetSubstate(GameState substate)
        {
            // The old exit and the new enter are not awaited, so they may overlap.
            _substate?.Exit().Forget();
            _substate = substate;
            // Passes on the current machine, so SetStateMachine must be called on this state
            // before any substate is set.
            _substate?.SetStateMachine(StateMachine);
            _substate?.Enter().Forget();
        }

        public virtual void Dispose() => _substate?.Dispose();

        protected virtual UniTask OnEnter() => UniTask.CompletedTask;

        protected virtual UniTask OnExit() => UniTask.CompletedTask;

        protected virtual void OnUpdate() { }
    }
}
