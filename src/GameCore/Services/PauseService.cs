/*
 * Flips a pause flag on each Performed phase of the Pause input and sets Time.timeScale to 0 while
 * paused and to 1 otherwise; the input subscription is disposed through DisposableOnDeinitialize.
 */
using Core.LoopSystem;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;

namespace GameCore.Services
{
	public class PauseService : Service, IPauseService
	{
		public ReactiveProperty<bool> IsPause { get; private set; } = new();
		
		private readonly InputService _inputService;

		public PauseService(InputService inputService)
		{
			// Starts from normal speed whatever time scale was set before.
			Time.timeScale = 1f;
			
			_inputService = inputService;
		}

		protected override UniTask OnInitializeAsync()
		{
			_inputService.SubscribeBool(InputActionType.Pause, NotifyChangePause)
				.AddTo(DisposableOnDeinitialize);

			return base.OnInitializeAsync();
		}

        public void NotifyChangePause(InputActionPhase inputActionPhase)
		{
			// Started and Canceled phases are ignored, so one press toggles the pause once.
			if (inputActionPhase == InputActionPhase.Performed)
			{
				IsPause.Value = !IsPause.Value;
				Time.timeScale = IsPause.Value ? 0 : 1;
			}
		}
	}
}
