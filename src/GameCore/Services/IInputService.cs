/*
 * Lets callers subscribe to the phases of an input action chosen by type and get back a
 * disposable.
 */
using System;
using UnityEngine.InputSystem;

namespace GameCore.Services
{
    public interface IInputService
    {
        IDisposable SubscribeBool(InputActionType actionType, Action<InputActionPhase> callback);
    }
}
