/*
 * Reactive pause flag, notified from input action phases.
 */
using UniRx;
using UnityEngine.InputSystem;

namespace GameCore.Services
{
    public interface IPauseService
    {
        ReactiveProperty<bool> IsPause { get; }
        
        void NotifyChangePause(InputActionPhase inputActionPhase);
    }
}
