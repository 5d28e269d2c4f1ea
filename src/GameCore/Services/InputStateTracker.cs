/*
 * Watches one input action through IInputService until the given CompositeDisposable is disposed,
 * latching each start and tracking whether the action is currently active.
 */
using UniRx;
using UnityEngine.InputSystem;

namespace GameCore.Services
{
    public class InputStateTracker
    {
        private bool _started;
        private bool _momentary;

        public bool Started
        {
            get
            {
                // Reading consumes the latch: it returns true once after a Started phase, then
                // false until the next one.
                var started = _started;
                _started = false;

                return started;
            }
        }

        public bool Momentary => _momentary;

        public InputStateTracker(IInputService inputService, InputActionType actionType,
            CompositeDisposable compositeDisposable)
        {
            inputService.SubscribeBool(actionType, inputActionPhase =>
                {
                    if (inputActionPhase == InputActionPhase.Started)
                        _started = true;

                    // Any other phase, such as Canceled, sets this back to false.
                    _momentary = inputActionPhase is InputActionPhase.Performed or InputActionPhase.Started;
                })
                .AddTo(compositeDisposable);
        }
    }
}
