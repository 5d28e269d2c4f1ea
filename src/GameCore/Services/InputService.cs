/*
 * Enables the input action that a type names and passes the phase of its started, performed and
 * canceled events to a callback. Disposing the handle unhooks all three events but leaves the
 * action enabled.
 */
using System;
using Core.LoopSystem;
using Core.Utils;
using UniRx;
using UnityEngine.InputSystem;

namespace GameCore.Services
{
    public class InputService : Service, IInputService
    {
        private readonly InputActionAsset _inputActionAsset;

        public InputService(InputActionAsset inputActionAsset)
        {
            _inputActionAsset = inputActionAsset;
        }

        public IDisposable SubscribeBool(InputActionType actionType, Action<InputActionPhase> callback)
        {
            var action = _inputActionAsset.FindAction(actionType.GetInputActionName());

            if (action == null)
            {
                // When the action is missing, an error is logged and an empty handle is returned,
                // so disposing it does nothing.
                CustomDebug.Error($"Input action {actionType.GetInputActionName()} not found.");
                return Disposable.Empty;
            }

            // One delegate instance serves all three events so that the same reference can be
            // removed later; a new lambda at removal would not match.
            Action<InputAction.CallbackContext> handler = ctx => callback(ctx.phase);
            action.Enable();
            action.started += handler;
            action.performed += handler;
            action.canceled += handler;

            return Disposable.Create(() =>
            {
                action.started -= handler;
                action.performed -= handler;
                action.canceled -= handler;
            });
        }
    }
}
