/*
 * Game state that creates AppPanel on entry, and on exit hides it and then continues with the base
 * class's exit handling.
 */
using Core.LoopSystem;
using Core.Services;
using Cysharp.Threading.Tasks;

namespace Game.Services
{
    public class AppState : GameState
    {
        private IUIService _uiService => CoreServiceContainer.UIService;

        protected override UniTask OnEnter()
        {
            _uiService.CreateView<AppPanel>();
            return UniTask.CompletedTask;
        }

        protected override UniTask OnExit()
        {
            _uiService.HideView<AppPanel>();
            return base.OnExit();
        }
    }
}
