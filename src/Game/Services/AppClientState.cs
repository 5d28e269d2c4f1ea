/*
 * Game state for a client inside a room: entering creates AppClientPanel through the UI service,
 * and leaving hides it and then runs the base exit logic.
 */
using Core.LoopSystem;
using Core.Services;
using Cysharp.Threading.Tasks;

namespace Game.Services
{
    public class AppClientState : GameState
    {
        private IUIService _uiService => CoreServiceContainer.UIService;

        protected override UniTask OnEnter()
        {
            _uiService.CreateView<AppClientPanel>();
            return UniTask.CompletedTask;
        }

        protected override UniTask OnExit()
        {
            _uiService.HideView<AppClientPanel>();
            return base.OnExit();
        }
    }
}
